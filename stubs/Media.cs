// Stand-in for Unity's camera, audio and animation (UnityEngine). Not Unity: only what the game's
// scripts call. Nothing is drawn or heard: each clip played is printed as a line. Clips are blank
// placeholders with a name and a length; the host gives each Animator its clips and their events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class AudioClip : Object
    {
        public readonly float length;

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        bool playing;
        double startedAt;

        /// <summary>
        /// From Play until Stop or until the clip's length has passed.
        /// </summary>
        public bool isPlaying => playing && clip != null && Engine.now < startedAt + clip.length;

        public void Play()
        {
            if (clip != null)
            {
                playing = true;
                startedAt = Engine.now;
                Engine.Print($"[sound] {name} plays {clip.name}");
            }
        }

        public void Stop()
        {
            if (isPlaying)
            {
                Engine.Print($"[sound] {name} stops {clip.name}");
            }
            playing = false;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Engine.Print($"[sound] {name} plays {oneShot.name}");
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip
    {
        public float length = 1f;
        public bool loop = true;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    /// <summary>
    /// Each trigger starts the state of that name at once. Its clip's events call a method by
    /// name on the scripts of this object, as Unity's animation events do.
    /// </summary>
    public class Animator : Behaviour
    {
        // Host side: the clip each state plays. A state with no clip plays nothing.
        public readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        AnimationClip playing;
        float clipTime;

        public void SetTrigger(string name)
        {
            clips.TryGetValue(name, out playing);
            clipTime = 0;
        }

        // A trigger is taken as soon as it is set, so none is left waiting to be reset.
        public void ResetTrigger(string name)
        {
        }

        internal void Play(float deltaTime)
        {
            while (playing != null)
            {
                AnimationClip clip = playing;
                float end = clipTime + deltaTime;
                foreach (AnimationEvent animationEvent in clip.events)
                {
                    if (animationEvent.time >= clipTime && animationEvent.time < Math.Min(end, clip.length))
                    {
                        Engine.SendMessage(gameObject, animationEvent.functionName);
                    }
                }
                if (end < clip.length)
                {
                    clipTime = end;
                    return;
                }
                deltaTime = end - clip.length;
                clipTime = 0;
                playing = clip.loop ? clip : null;
            }
        }
    }
}
