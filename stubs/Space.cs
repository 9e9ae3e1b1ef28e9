// Stand-in for Unity's space and physics (UnityEngine): vectors, turns about the vertical,
// transforms, random numbers, and axis-aligned box colliders with ray, line and box casts and
// trigger messages. Not Unity: only what the game's scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float this[int axis] => axis == 0 ? x : axis == 1 ? y : z;

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        /// <summary>
        /// Unity gives zero for any length below about 1e-5, but this stub divides any length above
        /// exactly zero.
        /// </summary>
        public Vector3 normalized => magnitude > 0 ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        // Equal within a small tolerance, as in Unity.
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public override bool Equals(object other) => other is Vector3 v && this == v;

        public override int GetHashCode() => base.GetHashCode();

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    /// <summary>
    /// Only turns about the vertical, which is all the game uses.
    /// </summary>
    public struct Quaternion
    {
        float yaw;

        public static Quaternion LookRotation(Vector3 forward) => new Quaternion { yaw = (float)(Math.Atan2(forward.x, forward.z) * 180 / Math.PI) };

        public static Quaternion Inverse(Quaternion q) => new Quaternion { yaw = -q.yaw };

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { yaw = a.yaw + b.yaw };

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            double turn = q.yaw * Math.PI / 180;
            float cos = (float)Math.Cos(turn), sin = (float)Math.Sin(turn);
            return new Vector3(v.x * cos + v.z * sin, v.y, v.z * cos - v.x * sin);
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// The upper bound is left out.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);

        /// <summary>
        /// Both bounds can come out.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => Mathf.Lerp(minInclusive, maxInclusive, random.Next(1 << 24) / (float)((1 << 24) - 1));
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition); }
            set
            {
                Vector3 local = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
                Vector3 scale = parent == null ? Vector3.one : parent.lossyScale;
                localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
            }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 forward => rotation * Vector3.forward;

        internal Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 wasAt = position;
            Quaternion wasTurned = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = wasAt;
                rotation = wasTurned;
            }
        }
    }

    public struct LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        /// <summary>
        /// Only Unity's built-in layer names are known here, so a layer defined in the project's
        /// settings gives -1, where Unity returns its number.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(builtIn, layerName);
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;

        public Transform transform => collider.transform;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal abstract (Vector3 min, Vector3 max) Box();

        internal bool Overlaps(Collider other)
        {
            (Vector3 min, Vector3 max) = Box();
            (Vector3 otherMin, Vector3 otherMax) = other.Box();
            for (int axis = 0; axis < 3; axis++)
            {
                if (max[axis] <= otherMin[axis] || otherMax[axis] <= min[axis])
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Axis-aligned: the object's turn does not turn the box.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override (Vector3 min, Vector3 max) Box()
        {
            Vector3 scale = transform.lossyScale;
            Vector3 middle = transform.position + Vector3.Scale(center, scale);
            Vector3 half = Vector3.Scale(size, scale) / 2;
            return (middle - half, middle + half);
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, Vector3.zero, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            return Cast(start, Vector3.zero, end - start, out hitInfo, (end - start).magnitude, layerMask);
        }

        /// <summary>
        /// Sweeps an axis-aligned box; the orientation is not used.
        /// </summary>
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance, int layerMask)
        {
            return Cast(center, halfExtents, direction, out hitInfo, maxDistance, layerMask);
        }

        /// <summary>
        /// The nearest collider on the mask that a box of these half extents meets along the way.
        /// A collider the query starts inside is not hit.
        /// </summary>
        static bool Cast(Vector3 origin, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 way = direction.normalized;
            foreach (Collider collider in Colliders())
            {
                if ((layerMask & 1 << collider.gameObject.layer) == 0)
                {
                    continue;
                }
                (Vector3 min, Vector3 max) = collider.Box();
                float distance = Entry(origin, way, min - halfExtents, max + halfExtents);
                if (distance >= 0 && distance <= maxDistance && (hitInfo.collider == null || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = collider, distance = distance };
                }
            }
            return hitInfo.collider != null;
        }

        static List<Collider> Colliders() => Engine.Live<Collider>().FindAll(collider => collider.enabled);

        /// <summary>
        /// How far along the way the ray enters the box, or -1 when it misses or starts inside.
        /// </summary>
        static float Entry(Vector3 origin, Vector3 way, Vector3 min, Vector3 max)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                if (way[axis] == 0)
                {
                    if (origin[axis] <= min[axis] || origin[axis] >= max[axis])
                    {
                        return -1;
                    }
                    continue;
                }
                float a = (min[axis] - origin[axis]) / way[axis], b = (max[axis] - origin[axis]) / way[axis];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            return near > 0 && near <= far ? near : -1;
        }

        /// <summary>
        /// Enter, stay and exit for each touching pair where at least one collider is a trigger,
        /// sent to the scripts of both objects.
        /// </summary>
        internal static void Triggers()
        {
            List<Collider> colliders = Colliders();
            HashSet<(Collider, Collider)> current = new HashSet<(Collider, Collider)>();
            // Unity sends trigger messages only when one of the two objects has a Rigidbody, but
            // this stub needs none.
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.Overlaps(b))
                    {
                        current.Add((a, b));
                    }
                }
            }
            foreach ((Collider, Collider) pair in current)
            {
                Message(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            foreach ((Collider a, Collider b) pair in touching)
            {
                if (!current.Contains(pair) && pair.a && pair.b)
                {
                    Message(pair, "OnTriggerExit");
                }
            }
            touching = current;
        }

        static void Message((Collider a, Collider b) pair, string message)
        {
            Engine.SendMessage(pair.a.gameObject, message, pair.b);
            Engine.SendMessage(pair.b.gameObject, message, pair.a);
        }
    }

    public struct Color
    {
        public float r;

        public static Color red => new Color { r = 1 };
    }

    /// <summary>
    /// Editor drawing: nothing is drawn here, as in a built game.
    /// </summary>
    public static class Gizmos
    {
        public static Color color;

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }
    }
}
