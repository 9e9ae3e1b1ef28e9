// Stand-in for the Unity engine's core (UnityEngine): objects, components, the frame loop, time,
// input and logging. Not Unity: only what the game's scripts call, plus the host side (Engine,
// Input.Press / SetAxis) that the example and the tests use to run a level.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host side: runs the frame loop and prints what a player would see and hear.
    /// </summary>
    public static class Engine
    {
        public const float StepTime = 0.02f;
        public static readonly List<string> Lines = new List<string>();
        public static string SceneLoaded;

        internal static double now;
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<GameObject> toDestroy = new List<GameObject>();

        public static void Reset()
        {
            scene.Clear();
            toDestroy.Clear();
            Lines.Clear();
            Physics.touching.Clear();
            Input.Reset();
            now = 0;
            SceneLoaded = null;
        }

        /// <summary>
        /// Takes a built object out of the scene, as a prefab asset is, so it is only copied.
        /// </summary>
        public static void ToPrefab(GameObject prefab)
        {
            scene.Remove(prefab);
            prefab.transform.children.ForEach(child => ToPrefab(child.gameObject));
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / StepTime); i++)
            {
                Step();
            }
        }

        public static void Step()
        {
            now += StepTime;
            Input.NextFrame();
            // This loop sends Start, FixedUpdate and Update only; Unity also sends Awake, OnEnable
            // and LateUpdate, which it never calls.
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>().Where(b => b.enabled && !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            Each("FixedUpdate");
            Live<AI.NavMeshAgent>().ForEach(agent => agent.Move(StepTime));
            Physics.Triggers();
            Each("Update");
            Live<MonoBehaviour>().ForEach(behaviour => behaviour.Resume());
            Live<Animator>().ForEach(animator => animator.Play(StepTime));
            toDestroy.ForEach(gone => gone.Remove());
            toDestroy.Clear();
            Present();
        }

        /// <summary>
        /// The components of type T on the scene's active objects.
        /// </summary>
        internal static List<T> Live<T>() => scene.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        // Passes over what an earlier call of the same pass switched off.
        static void Each(string message)
        {
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>())
            {
                if (behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    Send(behaviour, message);
                }
            }
        }

        /// <summary>
        /// Calls a message by name on every script of the object, private methods too.
        /// </summary>
        internal static void SendMessage(GameObject target, string message, params object[] args)
        {
            target.components.OfType<MonoBehaviour>().ToList().ForEach(behaviour => Send(behaviour, message, args));
        }

        static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null && method.GetParameters().Length == args.Length)
            {
                Guard(() => method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null));
            }
        }

        /// <summary>
        /// As in Unity, a script's exception is logged and the game goes on.
        /// </summary>
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Print($"[error] {e.GetType().Name}: {e.Message}");
            }
        }

        /// <summary>
        /// The screen: objects shown or hidden, and each shown text that is new or changed.
        /// </summary>
        static void Present()
        {
            foreach (GameObject shown in scene)
            {
                if (shown.printedActive != null && shown.printedActive != shown.activeSelf)
                {
                    Print($"[screen] {(shown.activeSelf ? "shown" : "hidden")} {shown.name}");
                }
                shown.printedActive = shown.activeSelf;
            }
            foreach (TMPro.TextMeshProUGUI label in scene.SelectMany(o => o.components.OfType<TMPro.TextMeshProUGUI>()))
            {
                string text = label.gameObject.activeInHierarchy ? label.text : null;
                if (text != null && text != label.printedText)
                {
                    Print($"[screen] {label.name}: {text}");
                }
                label.printedText = text;
            }
        }

        internal static void Print(string line)
        {
            Lines.Add(line);
            Console.WriteLine(line);
        }
    }

    public class Object
    {
        string objectName;
        internal bool destroyed;

        public string name
        {
            get { return this is Component component ? component.gameObject.name : objectName; }
            set { objectName = value; }
        }

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b) => !a || !b ? !a && !b : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o && this == o;

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// The object goes at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => Engine.toDestroy.Add(obj as GameObject ?? ((Component)obj).gameObject);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject copy = (original as GameObject).Copy(null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy as T;
        }

        public static T FindFirstObjectByType<T>() where T : Object => Engine.Live<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal readonly List<Component> components = new List<Component>();
        internal bool? printedActive;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Unity sends OnEnable or OnDisable to the object's scripts when its active state changes;
        /// this stub only sets the flag.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            // Unity runs Awake and OnEnable on a component as it is added; this stub only creates
            // and attaches it.
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool CompareTag(string otherTag) => tag == otherTag;

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        /// <summary>
        /// A tag with no match gives an empty array here, even an undefined one; Unity throws for
        /// an undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.scene.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();

        /// <summary>
        /// Copies the object with its children and components; fields are copied as they are.
        /// </summary>
        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(parent == null ? name + "(Clone)" : name) { tag = tag, layer = layer, activeSelf = activeSelf };
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            // Components are cloned shallowly, so copied fields still point at the original's
            // objects; Unity's Instantiate points references inside the copied hierarchy at the
            // copies.
            copy.components.AddRange(components.Skip(1).Select(component => component.CopyTo(copy)));
            transform.children.ForEach(child => child.gameObject.Copy(copy.transform));
            return copy;
        }

        internal void Remove()
        {
            transform.children.ToList().ForEach(child => child.gameObject.Remove());
            transform.SetParent(null, false);
            destroyed = true;
            components.ForEach(component => component.destroyed = true);
            Engine.scene.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag => gameObject.tag;

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>()
        {
            return new[] { GetComponent<T>() }.Concat(transform.children.Select(child => child.GetComponentInChildren<T>())).FirstOrDefault(found => found != null);
        }

        internal virtual Component CopyTo(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        class Routine
        {
            public IEnumerator steps;
            public double wake;
        }

        internal bool started;
        List<Routine> routines = new List<Routine>();

        /// <summary>
        /// Runs the routine at once up to its first yield.
        /// </summary>
        public void StartCoroutine(IEnumerator steps)
        {
            Routine routine = new Routine { steps = steps };
            routines.Add(routine);
            Advance(routine);
        }

        public void StopAllCoroutines() => routines.Clear();

        void Advance(Routine routine)
        {
            if (!routine.steps.MoveNext())
            {
                routines.Remove(routine);
                return;
            }
            // Anything but WaitForSeconds waits one frame here, including a yielded IEnumerator,
            // which Unity would run as a nested coroutine.
            routine.wake = Engine.now + (routine.steps.Current is WaitForSeconds wait ? wait.seconds : 0);
        }

        /// <summary>
        /// Goes on with each routine whose wait is over; a switched-off object's routines stop.
        /// </summary>
        internal void Resume()
        {
            foreach (Routine routine in routines.ToList())
            {
                if (!gameObject.activeInHierarchy)
                {
                    routines.Clear();
                }
                else if (routines.Contains(routine) && Engine.now + 1e-6 >= routine.wake)
                {
                    Engine.Guard(() => Advance(routine));
                }
            }
        }

        internal override Component CopyTo(GameObject owner)
        {
            MonoBehaviour copy = (MonoBehaviour)base.CopyTo(owner);
            copy.started = false;
            copy.routines = new List<Routine>();
            return copy;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float time => (float)Engine.now;

        /// <summary>
        /// Always 0.02 here; Unity's deltaTime is the time the last frame actually took.
        /// </summary>
        public static float deltaTime => Engine.StepTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print($"[log] {message}");

        public static void LogWarning(object message) => Engine.Print($"[warning] {message}");

        public static void LogError(object message) => Engine.Print($"[error] {message}");
    }

    public enum KeyCode
    {
        E,
        LeftControl
    }

    /// <summary>
    /// The keyboard and mouse: a key pressed is down for the next frame, an axis stays held.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>
        /// Returns the set value at once, with no smoothing, and 0 for a name never set, where
        /// Unity throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axis) => axes.GetValueOrDefault(axis);

        public static void Press(KeyCode key) => pressed.Add(key);

        public static void SetAxis(string axis, float value) => axes[axis] = value;

        internal static void NextFrame()
        {
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
        }

        internal static void Reset()
        {
            NextFrame();
            NextFrame();
            axes.Clear();
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        /// <summary>
        /// Only prints a line; Unity's Quit closes the running player.
        /// </summary>
        public static void Quit() => Engine.Print("[app] quit");
    }

    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }
}
