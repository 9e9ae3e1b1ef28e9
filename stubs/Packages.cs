// Stand-ins for Unity's navigation, UI, events and scene loading (UnityEngine.AI, .UI, .Events,
// .SceneManagement), TextMeshPro's text (TMPro) and Starter Assets' first person controller
// (StarterAssets). Not those packages: only what the game's scripts call.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.AI
{
    /// <summary>
    /// Walks straight at its speed over the ground to the destination and stops exactly on it.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        bool hasPath;
        Vector3 destination;

        /// <summary>
        /// Zero once there, or with no path.
        /// </summary>
        public float remainingDistance => hasPath ? Ground(destination - transform.position).magnitude : 0f;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
        }

        internal void Move(float deltaTime)
        {
            if (!enabled || !hasPath || speed <= 0)
            {
                return;
            }
            Vector3 way = Ground(destination - transform.position);
            if (way.magnitude <= speed * deltaTime)
            {
                transform.position = new Vector3(destination.x, transform.position.y, destination.z);
                hasPath = false;
                return;
            }
            transform.rotation = Quaternion.LookRotation(way);
            transform.position += way.normalized * (speed * deltaTime);
        }

        static Vector3 Ground(Vector3 way)
        {
            return new Vector3(way.x, 0, way.z);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// This project holds one level: loading another is printed and left to the host.
    /// </summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.SceneLoaded = sceneName;
            Engine.Print($"[scene] loaded {sceneName}");
        }
    }
}

namespace TMPro
{
    /// <summary>
    /// A text on the screen: printed when shown or changed while shown.
    /// </summary>
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        internal string printedText;
    }
}

namespace StarterAssets
{
    /// <summary>
    /// While enabled, walks its object by the Horizontal and Vertical axes, along its facing.
    /// </summary>
    public class FirstPersonController : MonoBehaviour
    {
        public float MoveSpeed = 4.0f;

        void Update()
        {
            Vector3 move = transform.rotation * new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
            transform.position += move * (MoveSpeed * Time.deltaTime);
        }
    }
}
