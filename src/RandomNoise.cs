using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomNoise : MonoBehaviour
{
    public AudioClip[] audioClips; // Array to hold the audio clips
    public float minInterval = 3f; // Minimum time interval between audio playbacks
    public float maxInterval = 8f; // Maximum time interval between audio playbacks

    private AudioSource audioSource; // Reference to the AudioSource component

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        StartCoroutine(PlayRandomAudio());
    }

    /// <summary>
    /// Runs for the object's lifetime. Each pass waits 3 to 8 s by default, then plays a random
    /// clip, which restarts the source if a clip is still playing.
    /// </summary>
    IEnumerator PlayRandomAudio()
    {
        while (true)
        {
            // Wait for a random time interval before playing the audio
            yield return new WaitForSeconds(Random.Range(minInterval, maxInterval));
             
            // Play a random audio clip if any are assigned
            if (audioClips.Length > 0)
            {
                AudioClip randomAudioClip = audioClips[Random.Range(0, audioClips.Length)];
                audioSource.clip = randomAudioClip;
                audioSource.Play();
            }
        }
    }
}
