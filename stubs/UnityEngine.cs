// Plain stand-in for the Unity engine (served by no registry here): the members the mod calls, with
// GameObject trees, Awake on AddComponent and SetActive, Instantiate, coroutines and a frame step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Equality here is plain reference equality; Unity's Object also treats a destroyed object as
    /// equal to null.
    /// </summary>
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>Copies the tree and its components' public fields, references inside the tree pointing at the copies; then wakes it.</summary>
        public static GameObject Instantiate(GameObject original)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(original, copies);
            clone.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, copies);
            }
            clone.SetActive(clone.m_active);
            return clone;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<Object, Object> copies)
        {
            var clone = new GameObject(original.name) { m_active = original.m_active };
            copies[original] = clone;
            copies[original.transform] = clone.transform;
            foreach (Component component in original.m_components.Where(c => !(c is Transform)))
            {
                copies[component] = clone.Attach(component.GetType());
            }
            foreach (Transform child in original.transform.m_children)
            {
                CloneTree(child.gameObject, copies).transform.SetParent(clone.transform);
            }
            return clone;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> copies)
        {
            // Only public fields are copied here; Unity's Instantiate also copies private fields
            // marked SerializeField.
            foreach (FieldInfo field in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                field.SetValue(to, Copy(field.GetValue(from), copies));
            }
        }

        /// <summary>Serialized data by value: plain [Serializable] classes are copied, engine objects remapped.</summary>
        private static object Copy(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object engineObject) return copies.TryGetValue(engineObject, out Object copy) ? copy : engineObject;
            if (value == null || value is string || value.GetType().IsValueType || !value.GetType().IsDefined(typeof(SerializableAttribute), false)) return value;
            object clone = Activator.CreateInstance(value.GetType());
            CopyFields(value, clone, copies);
            return clone;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_active = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = (Transform)Attach(typeof(Transform));
        }

        public Transform transform { get; }
        public bool activeInHierarchy => m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Activating wakes every component that has not woken yet.</summary>
        public void SetActive(bool value)
        {
            m_active = value;
            foreach (Component component in GetComponentsInChildren<Component>(false)) component.Wake();
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Attach(typeof(T));
            component.Wake();
            return component;
        }

        internal Component Attach(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            m_components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => m_components.OfType<T>().FirstOrDefault();

        public T GetComponentInParent<T>() where T : Component
            => GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            if (!includeInactive && !m_active) return new T[0];
            return m_components.OfType<T>()
                .Concat(transform.m_children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive)))
                .ToArray();
        }
    }

    public class Component : Object
    {
        private bool m_awake;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() where T : Component => gameObject.GetComponentInParent<T>();

        /// <summary>Runs the component's Awake once, when its GameObject is active.</summary>
        internal void Wake()
        {
            if (m_awake || !gameObject.activeInHierarchy) return;
            m_awake = true;
            GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> m_children = new List<Transform>();

        public Transform parent { get; private set; }

        /// <summary>
        /// Matches only a direct child's exact name; Unity's Transform.Find also takes a path such
        /// as a/b to search deeper.
        /// </summary>
        public Transform Find(string n) => m_children.FirstOrDefault(child => child.name == n);

        public void SetParent(Transform newParent)
        {
            parent?.m_children.Remove(this);
            parent = newParent;
            newParent?.m_children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        internal static readonly List<IEnumerator> s_coroutines = new List<IEnumerator>();

        /// <summary>Runs the routine to its first yield, then one step a frame.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // Whatever the routine yields counts here as a single frame; Unity honours yielded
            // waits such as WaitForSeconds.
            if (routine.MoveNext()) s_coroutines.Add(routine);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Mesh : Object
    {
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying = true;

        /// <summary>
        /// Both arguments are ignored and only this system stops; in Unity, withChildren also stops
        /// child systems, and the stop behaviour decides whether particles are cleared.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => isPlaying = false;
    }

    public static class Time
    {
        public static float time;
        /// <summary>
        /// Every frame here lasts exactly 0.02 seconds, whereas Unity measures deltaTime anew each
        /// frame.
        /// </summary>
        public static float deltaTime = 0.02f;

        /// <summary>Runs one frame: time advances and each coroutine takes a step. True while one still runs.</summary>
        public static bool RunFrame()
        {
            time += deltaTime;
            foreach (IEnumerator routine in MonoBehaviour.s_coroutines.ToArray())
            {
                if (!routine.MoveNext()) MonoBehaviour.s_coroutines.Remove(routine);
            }
            return MonoBehaviour.s_coroutines.Count > 0;
        }
    }

    public static class Mathf
    {
        public const float Rad2Deg = (float)(180.0 / Math.PI);

        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Round(float f) => (float)Math.Round(f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        /// <summary>
        /// Uses a fixed tolerance of 1e-5, whereas Unity's Approximately scales its tolerance with
        /// the size of the values.
        /// </summary>
        public static bool Approximately(float a, float b) => Math.Abs(a - b) < 1e-5f;
    }

    public struct Vector2
    {
        public float x, y;

        public float magnitude => (float)Math.Sqrt(x * x + y * y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);
        /// <summary>
        /// A zero vector gives NaN components here, whereas Unity's normalized returns a zero
        /// vector when the length is very small.
        /// </summary>
        public Vector3 normalized => new Vector3(x / magnitude, y / magnitude, z / magnitude);
    }

    /// <summary>A turn about the up axis only, as the mod looks level.</summary>
    public struct Quaternion
    {
        private float m_yaw;

        public static Quaternion LookRotation(Vector3 forward) => new Quaternion { m_yaw = Mathf.Atan2(forward.x, forward.z) };

        /// <summary>Turns the shorter way round.</summary>
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
            => new Quaternion { m_yaw = a.m_yaw + (float)Math.IEEERemainder(b.m_yaw - a.m_yaw, 2 * Math.PI) * Mathf.Clamp01(t) };

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float cos = (float)Math.Cos(q.m_yaw), sin = (float)Math.Sin(q.m_yaw);
            return new Vector3(v.x * cos + v.z * sin, v.y, v.z * cos - v.x * sin);
        }
    }
}
