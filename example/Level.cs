/*
 * Assembles a playable level entirely in code and drives it from text commands. Build resets the
 * engine and creates every object. It attaches the game's scripts, fills their fields by
 * reflection through Add, turns the doll objects into prefabs, then steps the engine so the
 * scripts start. Do turns one command into held axes, key presses or button clicks and advances
 * the frame loop, while Status and Layout read positions back as text. Only Build fills the
 * instance fields, so Do, Status and Layout need a Level it returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using StarterAssets;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// The engine's part: builds the level in code, as its scene would, sets the serialized fields
/// as the loader would, and passes on the player's commands.
/// </summary>
public class Level
{
    /// <summary>
    /// Do prints this for a blank line or an unknown first word; command words are matched
    /// case-sensitively.
    /// </summary>
    public const string Usage = "commands: walk X Z, look X Z, press E|LeftControl, click N, wait SECONDS, quit";

    // Each doll's riddle, then its answers: the first is the right one.
    public static readonly string[][] Riddles =
    {
        new[] { "What has keys but opens no lock?", "A piano", "A door", "A jailer" },
        new[] { "What gets wetter the more it dries?", "A towel", "The rain", "A sponge" },
        new[] { "What has hands but cannot clap?", "A clock", "A doll", "A glove" },
    };

    /// <summary>
    /// Filled by Build; the commands and reports read these, so a Level made with new has them all
    /// null.
    /// </summary>
    public GameObject Player;
    public GameObject Tinker;
    public GameObject Monkey;
    public GameObject Door;
    public DollController Dolls;
    /// <summary>
    /// The three answer buttons shared by every doll; click N invokes element N-1.
    /// </summary>
    public Button[] AnswerButtons;

    public static Level Build()
    {
        // Each new GameObject adds itself to the engine's scene list, so this must run before any
        // is made. It also clears logged lines, input, contacts, the clock and SceneLoaded, so
        // objects from an earlier Build drop out.
        Engine.Reset();
        Level level = new Level();

        // Player
        GameObject popUp = Text("InteractPopUp", "Press E", null).gameObject;
        level.Player = Make("Player", new Vector3(0, 1, 0), null, "Player");
        // A layer of its own, which the Tinker looks for.
        level.Player.layer = 3;
        Box(level.Player, Vector3.zero, new Vector3(0.6f, 2, 0.6f), false);
        level.Player.AddComponent<FirstPersonController>();
        level.Player.AddComponent<CrouchController>();
        Add<PlayerFootsteps>(level.Player, ("footstepSounds", Clips(0.4f, "Step1", "Step2", "Step3")));
        Add<InteractionRayCast>(level.Player, ("interactPopUp", popUp), ("raycastDistance", 3f));
        // Tagged MainCamera so Camera.main finds it; as a child 0.6 above the player it moves and
        // turns with the player.
        Make("MainCamera", new Vector3(0, 0.6f, 0), level.Player.transform, "MainCamera").AddComponent<Camera>();

        // Dialogue canvas, doll prefabs and spawn points
        GameObject canvas = Make("DialogueCanvas", Vector3.zero, null);
        // Labels made with shown true are active themselves but stay hidden while the canvas is
        // off, so switching the canvas on alone reveals riddle and answers.
        TextMeshProUGUI riddleText = Text("Riddle", "", canvas.transform, true);
        TextMeshProUGUI[] answerTexts = new TextMeshProUGUI[3];
        level.AnswerButtons = new Button[3];
        for (int i = 0; i < 3; i++)
        {
            answerTexts[i] = Text("Answer" + (i + 1), "", canvas.transform, true);
            // Each answer label carries a Button; the same label and button arrays go to all three
            // dolls.
            level.AnswerButtons[i] = answerTexts[i].gameObject.AddComponent<Button>();
        }
        canvas.SetActive(false);
        GameObject[] prefabs = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Tagged Interact, which StandingDolls searches for.
            prefabs[i] = Make("Doll" + (i + 1), Vector3.zero, null, "Interact");
            Box(prefabs[i], new Vector3(0, 1, 0), new Vector3(0.8f, 2, 0.8f), false);
            // Doll i gets riddle i and its three answers in listed order, plus the shared riddle
            // label, answer labels, buttons and canvas.
            Add<DialogueController>(prefabs[i], ("dialogue", Riddles[i][0]), ("dialogueText", riddleText), ("answers", Riddles[i].Skip(1).ToArray()),
                ("answerText", answerTexts), ("answerButton", level.AnswerButtons), ("dialogueCanvas", canvas));
            Zone(prefabs[i]);
            // Takes the doll and its zone child out of the scene list, so they never start, update
            // or turn up in tag searches; copies made from them are new objects and do join the
            // scene.
            Engine.ToPrefab(prefabs[i]);
        }
        List<Transform> spawnPoints = new List<Transform>();
        // Four spawn points at the corners of a 12 by 12 square around the origin, for three
        // dolls.
        foreach (Vector3 point in new[] { new Vector3(-6, 0, 6), new Vector3(6, 0, 6), new Vector3(-6, 0, -6), new Vector3(6, 0, -6) })
        {
            spawnPoints.Add(Make("SpawnPoint", point, null).transform);
        }
        level.Dolls = Add<DollController>(Make("Dolls", Vector3.zero, null), ("numberOfDollsToSpawn", 3), ("dollPrefabs", prefabs),
            ("possibleSpawnLocations", spawnPoints), ("pagesFoundText", Text("CodesFound", "", null)));

        // Escape door: the door itself, a trigger around it and the interaction zone
        level.Door = Make("EscapeDoor", new Vector3(0, 0, 12), null, "Interact");
        // Two boxes on one object: a solid 2 by 3 by 0.4 panel and a 6 by 3 by 6 trigger around
        // it.
        Box(level.Door, new Vector3(0, 1.5f, 0), new Vector3(2, 3, 0.4f), false);
        Box(level.Door, new Vector3(0, 1.5f, 0), new Vector3(6, 3, 6), true);
        // The quit command later reaches this same SceneChanger through GetComponent; the
        // DoorPrompt label starts hidden.
        Add<EscapeDoor>(level.Door, ("changer", level.Door.AddComponent<SceneChanger>()), ("codesNeeded", Text("DoorPrompt", "", null)));
        Zone(level.Door);

        // Tinker, its patrol points and the hunting music
        foreach (Vector3 point in new[] { new Vector3(15, 0, 15), new Vector3(15, 0, -15), new Vector3(-15, 0, -15), new Vector3(-15, 0, 15) })
        {
            // Patrol points sit at the corners of a 30 by 30 square and are found by tag, which is
            // also how Layout lists them.
            Make("PatrolPoint", point, null, "PatrolPoint");
        }
        level.Tinker = Make("Tinker", new Vector3(12, 0, 12), null, "Tinker");
        level.Tinker.AddComponent<NavMeshAgent>();
        Box(level.Tinker, new Vector3(0, 1.25f, 0), new Vector3(1, 2.5f, 1), true);
        // Clips returns one clip per name, so [0] takes the only one, 2 s long.
        AudioSource scream = Sound(level.Tinker, Clips(2, "TinkerScream")[0]);
        GameObject eyes = Make("TinkerEyes", new Vector3(0, 2, 0.3f), level.Tinker.transform);
        // 1 << 3 is the mask with only bit 3 set, the layer the player was put on.
        TinkersController tinker = Add<TinkersController>(level.Tinker, ("LineOfSightOrigin", eyes), ("LineOfSightLayer", (LayerMask)(1 << 3)),
            ("LineOfSightBoxSize", new Vector3(2, 2, 2)), ("HuntingAudioSource", scream));
        GameObject tinkerModel = Make("TinkerModel", Vector3.zero, level.Tinker.transform);
        // Events fall at length * i / count: the 1 s walk clip fires its two foot events at 0 and
        // 0.5 s, the 0.6 s run clip at 0 and 0.3 s; both loop.
        Animate(tinkerModel, "bIsWalking", 1f, true, "LeftFootStep", "RightFootStep");
        Animate(tinkerModel, "bIsRunning", 0.6f, true, "LeftFootStep", "RightFootStep");
        Add<TinkerAudioController>(tinkerModel, ("LeftFootAudioSource", Sound(Make("TinkerLeftFoot", Vector3.zero, tinkerModel.transform), null)),
            ("RightFootAudioSource", Sound(Make("TinkerRightFoot", Vector3.zero, tinkerModel.transform), null)),
            ("FootstepAudioClips", Clips(0.3f, "TinkerStep1", "TinkerStep2")));
        GameObject music = Make("HuntingMusic", Vector3.zero, null);
        Add<HuntingMusicController>(music, ("audioSource", Sound(music, Clips(60, "HuntingMusic")[0])), ("Tinker", tinker));

        // Monkey
        level.Monkey = Make("Monkey", new Vector3(-10, 0, 0), null);
        level.Monkey.AddComponent<NavMeshAgent>();
        // A 1 by 1 by 1 trigger lifted 0.5 so its base sits at the monkey's origin.
        Box(level.Monkey, new Vector3(0, 0.5f, 0), Vector3.one, true);
        level.Monkey.AddComponent<MonkeyController>();
        GameObject monkeyModel = Make("MonkeyModel", Vector3.zero, level.Monkey.transform);
        // One event at time 0 and no loop, so each start of this state fires PlayAudio once and
        // the clip ends after 1.5 s.
        Animate(monkeyModel, "bIsAlert", 1.5f, false, "PlayAudio");
        Sound(monkeyModel, null);
        Add<MonkeySounds>(monkeyModel, ("audioClips", Clips(1, "MonkeyScreech1", "MonkeyScreech2")));

        // Ambience and the jump scare
        GameObject ambience = Make("Ambience", Vector3.zero, null);
        Sound(ambience, null);
        Add<RandomNoise>(ambience, ("audioClips", Clips(2, "Creak", "Whisper", "Drip")));
        GameObject jumpScare = Make("JumpScare", Vector3.zero, null, "JumpScare");
        jumpScare.AddComponent<JumpScareController>();
        Make("JumpScareImage", Vector3.zero, jumpScare.transform).SetActive(false);

        // The level starts: the scripts start and place the dolls, which start in the next frame.
        Engine.Run(2 * Engine.StepTime);
        return level;
    }

    public string Layout()
    {
        // Patrol points come from a tag search, so only active ones in the scene are listed.
        return $"door {At(Door)}\npatrol points: {string.Join(", ", GameObject.FindGameObjectsWithTag("PatrolPoint").Select(At))}\n{Status()}";
    }

    /// <summary>
    /// Where the player (and whether crouched), the Tinker, the monkey and the dolls stand.
    /// </summary>
    public string Status()
    {
        IEnumerable<string> dolls = StandingDolls().Select(doll => $"{doll.name} {At(doll)}");
        // Crouching is read off the player's scale: any local y scale below 1 counts.
        string crouched = Player.transform.localScale.y < 1 ? " crouched" : "";
        return $"player {At(Player)}{crouched}, Tinker {(Tinker.activeSelf ? At(Tinker) : "switched off")}, monkey {At(Monkey)}, dolls: {string.Join(", ", dolls)}";
    }

    public static GameObject[] StandingDolls()
    {
        // The door is also tagged Interact but has no DialogueController, so only dolls match; the
        // prefabs are out of the scene list and never found.
        return GameObject.FindGameObjectsWithTag("Interact").Where(o => o.GetComponent<DialogueController>() != null).ToArray();
    }

    /// <summary>
    /// Carries out one command; false once the player has quit.
    /// </summary>
    public bool Do(string command)
    {
        // Runs of spaces are dropped, so a blank line has no first word, FirstOrDefault gives null
        // and the default branch prints Usage.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "walk":
                // A missing coordinate throws IndexOutOfRangeException and a non-number
                // FormatException; Program's loop catches both.
                Vector3 goal = Point(words);
                // The heading is set once, before walking, and not corrected on the way.
                Look(goal);
                Input.SetAxis("Vertical", 1);
                // Holds forward for at most 500 steps, 10 s of game time, stopping once within
                // 0.08 of the goal on the ground plane.
                for (int step = 0; step < 500 && Away(goal) > 0.08f; step++)
                {
                    Engine.Step();
                }
                Input.SetAxis("Vertical", 0);
                break;
            case "look":
                Look(Point(words));
                Engine.Step();
                break;
            case "press":
                // Key names ignore case, so "press e" works; an unknown name throws
                // ArgumentException. A press only reads as down in the next frame, which this Step
                // runs.
                Input.Press(Enum.Parse<KeyCode>(words[1], true));
                Engine.Step();
                break;
            case "click":
                // N counts from 1, so 0 or 4 fall outside the three buttons; the click is invoked
                // directly, with no pointer or raycast.
                AnswerButtons[int.Parse(words[1]) - 1].onClick.Invoke();
                Engine.Step();
                break;
            case "wait":
                // Seconds become round(seconds / 0.02) steps: wait 1 runs 50, wait 0.005 rounds
                // 0.25 down to none.
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "quit":
                // Returning false ends Program's loop without printing a status.
                Door.GetComponent<SceneChanger>().ExitApplication();
                return false;
            default:
                Console.WriteLine(Usage);
                break;
        }
        return true;
    }

    void Look(Vector3 point)
    {
        Vector3 way = point - Player.transform.position;
        // Only the horizontal part of the direction is used, so the player turns about the
        // vertical axis without tilting.
        Player.transform.rotation = Quaternion.LookRotation(new Vector3(way.x, 0, way.z));
    }

    float Away(Vector3 point)
    {
        Vector3 way = point - Player.transform.position;
        // Height is ignored, so a walk ends on reaching the goal's x and z whatever the player's
        // y.
        return new Vector3(way.x, 0, way.z).magnitude;
    }

    static Vector3 Point(string[] words)
    {
        return new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), 0, float.Parse(words[2], CultureInfo.InvariantCulture));
    }

    static string At(GameObject placed)
    {
        Vector3 position = placed.transform.position;
        // Only x and z, one decimal, with a dot in any culture: (-6, 0, 6) prints as (-6.0, 6.0).
        return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0})", position.x, position.z);
    }

    static GameObject Make(string name, Vector3 localPosition, Transform parent, string tag = "Untagged")
    {
        GameObject made = new GameObject(name) { tag = tag };
        // With worldPositionStays false the next line's position is taken relative to the parent,
        // or to the world when parent is null.
        made.transform.SetParent(parent, false);
        made.transform.localPosition = localPosition;
        return made;
    }

    /// <summary>
    /// Adds a script and sets its serialized fields, private ones too, as the loader does.
    /// </summary>
    public static T Add<T>(GameObject owner, params (string field, object value)[] fields) where T : Component, new()
    {
        T component = owner.AddComponent<T>();
        foreach ((string field, object value) in fields)
        {
            // Looks the field up on T by name, public or not; a name T lacks gives null and
            // SetValue then throws, and the value must fit the field's type.
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        }
        return component;
    }

    static void Box(GameObject owner, Vector3 center, Vector3 size, bool isTrigger)
    {
        // Adds a new collider on every call, so one object can carry several, as the door does.
        BoxCollider box = owner.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = isTrigger;
    }

    /// <summary>
    /// The trigger around an interactable object inside which the player's ray looks for it.
    /// </summary>
    static void Zone(GameObject owner)
    {
        GameObject zone = Make(owner.name + "Zone", Vector3.zero, owner.transform, "InteractionRaycast");
        // The zone sits on the layer named Ignore Raycast, with a 6 by 3 by 6 trigger centred 1.5
        // up.
        zone.layer = LayerMask.NameToLayer("Ignore Raycast");
        Box(zone, new Vector3(0, 1.5f, 0), new Vector3(6, 3, 6), true);
    }

    static TextMeshProUGUI Text(string name, string text, Transform parent, bool shown = false)
    {
        TextMeshProUGUI label = Make(name, Vector3.zero, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        label.gameObject.SetActive(shown);
        return label;
    }

    static AudioClip[] Clips(float length, params string[] names)
    {
        return names.Select(name => new AudioClip(name, length)).ToArray();
    }

    static AudioSource Sound(GameObject owner, AudioClip clip)
    {
        AudioSource source = owner.AddComponent<AudioSource>();
        source.clip = clip;
        return source;
    }

    /// <summary>
    /// The state's clip; its events are spread evenly over its length, in the order given.
    /// </summary>
    static void Animate(GameObject model, string state, float length, bool loop, params string[] events)
    {
        Animator animator = model.GetComponent<Animator>() ?? model.AddComponent<Animator>();
        // Reuses the model's Animator, so several states share one clip table; a second call with
        // the same state replaces its clip.
        animator.clips[state] = new AnimationClip
        {
            length = length,
            loop = loop,
            events = events.Select((name, i) => new AnimationEvent { time = length * i / events.Length, functionName = name }).ToArray(),
        };
    }
}
