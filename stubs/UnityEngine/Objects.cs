// Stand-in for the Unity engine's objects, game objects, components and behaviours:
// only what the game calls. The frame loop that drives them is in EngineLoop.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        // Takes effect at the end of the frame in which t seconds have passed.
        public static void Destroy(Object obj, float t = 0f)
        {
            EngineLoop.MarkDestroy(obj, t);
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null)
            {
                return (object)b == null || b.destroyed;
            }
            if ((object)b == null)
            {
                return a.destroyed;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => obj != null;

        /// <summary>
        /// Unlike Unity, where Equals compares the same way as ==, a destroyed object does not
        /// Equals null here.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Unity's ToString adds the type's full name in parentheses after the name; this stub
        /// gives the name alone.
        /// </summary>
        public override string ToString() => name;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public Transform transform { get; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            EngineLoop.roots.Add(this);
            foreach (var type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only sets the flag: unlike Unity, no OnEnable or OnDisable runs on this object's
            // components or its children's.
            active = value;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            // Unity runs Awake and OnEnable on a component added to an active object before
            // AddComponent returns; this stub sends no message here.
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            components.Add(c);
            EngineLoop.components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            foreach (var g in Tree(true))
            {
                var c = g.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            foreach (var g in Tree(true))
            {
                foreach (var c in g.components)
                {
                    if (c is T t)
                    {
                        found.Add(t);
                    }
                }
            }
            return found.ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var c in components.ToArray())
            {
                received |= EngineLoop.Call(c, methodName, value, true);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name + "!");
            }
        }

        // This object and its descendants, depth-first pre-order; activeOnly skips inactive branches.
        internal List<GameObject> Tree(bool activeOnly)
        {
            var list = new List<GameObject>();
            if (!activeOnly || activeInHierarchy)
            {
                AddTree(list, activeOnly);
            }
            return list;
        }

        void AddTree(List<GameObject> list, bool activeOnly)
        {
            list.Add(this);
            foreach (var child in transform.children)
            {
                if (!activeOnly || child.gameObject.activeSelf)
                {
                    child.gameObject.AddTree(list, activeOnly);
                }
            }
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentTransform)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);

        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);

        public void SendMessage(string methodName, object value, SendMessageOptions options) =>
            gameObject.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag: unlike Unity, changing it runs no OnEnable or OnDisable.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine at once up to its first yield; the frame loop resumes it.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because " + name + " is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, routine = routine };
            EngineLoop.coroutines.Add(co);
            EngineLoop.Step(co);
            return co;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal int steppedInFrame;
        internal bool done;

        internal Coroutine()
        {
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
