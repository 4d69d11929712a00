// Stand-in for the Unity engine's frame loop, time, pointer input and log: only what the game calls.
// EngineLoop is the stand-in's own API for the host, which here plays the part of the engine's player.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        // Time comparisons allow for float drift over many frames.
        const float Tolerance = 1e-4f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float due)> pendingDestroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        static int frame;

        public static void Frame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.NextFrame();

            // Awake: everything added since the last frame whose object is active, in add order.
            for (int i = 0; i < components.Count; i++)
            {
                var c = components[i];
                if (!c.awoken && !c.destroyed && c.gameObject.activeInHierarchy)
                {
                    c.awoken = true;
                    Call(c, "Awake", null, false);
                }
            }

            // Start: all of them before any Update.
            for (int i = 0; i < components.Count; i++)
            {
                var c = components[i];
                if (c.awoken && !c.started && Live(c))
                {
                    c.started = true;
                    Call(c, "Start", null, false);
                }
            }

            // Update: components added during this pass wait for the next frame.
            int count = components.Count;
            for (int i = 0; i < count; i++)
            {
                var c = components[i];
                if (c.started && Live(c))
                {
                    Call(c, "Update", null, false);
                }
            }

            // Coroutines: those started during this pass wait for the next frame.
            foreach (var co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                }
                else if (co.steppedInFrame < frame && Time.time + Tolerance >= co.resumeAt)
                {
                    Step(co);
                }
            }
            coroutines.RemoveAll(co => co.done);

            DestroyDue();
        }

        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            int frames = (int)MathF.Ceiling(seconds / deltaTime - 1e-3f);
            for (int i = 0; i < frames; i++)
            {
                Frame(deltaTime);
            }
        }

        // Destroys every object at once and starts time and the pointer over.
        public static void Clear()
        {
            while (roots.Count > 0)
            {
                var root = roots[0];
                roots.RemoveAt(0);
                DestroyNow(root);
            }
            components.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            Time.time = 0f;
            Time.deltaTime = 0f;
            Input.Reset();
        }

        // Every live object, roots in creation order, each followed depth-first by its children.
        internal static IEnumerable<GameObject> InHierarchyOrder()
        {
            var list = new List<GameObject>();
            foreach (var root in roots)
            {
                list.AddRange(root.Tree(false));
            }
            return list;
        }

        static bool Live(Component c) =>
            !c.destroyed && (!(c is Behaviour b) || b.enabled) && c.gameObject.activeInHierarchy;

        internal static void Step(Coroutine co)
        {
            co.steppedInFrame = frame;
            if (!co.routine.MoveNext())
            {
                co.done = true;
                return;
            }
            co.resumeAt = co.routine.Current is WaitForSeconds w ? Time.time + w.seconds : float.NegativeInfinity;
        }

        internal static void MarkDestroy(Object obj, float t)
        {
            if (obj == null)
            {
                return;
            }
            pendingDestroys.Add((obj, Time.time + t));
        }

        static void DestroyDue()
        {
            // The list may grow while OnDestroy runs; what is due then goes too.
            for (int i = 0; i < pendingDestroys.Count; i++)
            {
                var (obj, due) = pendingDestroys[i];
                if (due <= Time.time + Tolerance)
                {
                    pendingDestroys.RemoveAt(i--);
                    DestroyNow(obj);
                }
            }
            components.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(co => co.owner.destroyed);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                Kill(component);
                return;
            }
            var go = (GameObject)obj;
            var parent = go.transform.parentTransform;
            if (parent != null)
            {
                parent.children.Remove(go.transform);
            }
            else
            {
                roots.Remove(go);
            }
            foreach (var g in go.Tree(false))
            {
                foreach (var c in g.components.ToArray())
                {
                    Kill(c);
                }
                g.destroyed = true;
            }
        }

        static void Kill(Component c)
        {
            if (!c.destroyed && c.awoken)
            {
                Call(c, "OnDestroy", null, false);
            }
            c.destroyed = true;
        }

        // Calls the named method (public or not, on the class or a base class); false if there is none.
        // With an argument allowed, a one-parameter method gets the value.
        internal static bool Call(Component c, string methodName, object value, bool withArgument)
        {
            var key = (c.GetType(), methodName);
            if (!methodCache.TryGetValue(key, out var methods))
            {
                var found = new List<MethodInfo>();
                for (var t = key.Item1; t != null; t = t.BaseType)
                {
                    var flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                    foreach (var m in t.GetMethods(flags))
                    {
                        if (m.Name == methodName && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
                        {
                            found.Add(m);
                        }
                    }
                }
                methods = found.ToArray();
                methodCache[key] = methods;
            }
            MethodInfo none = null;
            MethodInfo one = null;
            foreach (var m in methods)
            {
                var ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    none ??= m;
                }
                else if (withArgument && (value == null || ps[0].ParameterType.IsInstanceOfType(value)))
                {
                    one ??= m;
                }
            }
            var pick = value != null ? one ?? none : none ?? one;
            if (pick == null)
            {
                return false;
            }
            var args = pick == one ? new[] { value } : null;
            pick.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
            return true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    // The pointer (button 0 only). There is no camera: screen and world are one plane.
    public static class Input
    {
        static bool heldNext;
        static bool held;
        static bool heldBefore;

        public static Vector3 mousePosition { get; private set; }

        // The host's setter: the position changes at once, the button at the next frame's start.
        public static void SetMouse(Vector3 position, bool pressed)
        {
            mousePosition = position;
            heldNext = pressed;
        }

        public static bool GetMouseButtonDown(int button) => button == 0 && held && !heldBefore;

        public static bool GetMouseButton(int button) => button == 0 && held;

        public static bool GetMouseButtonUp(int button) => button == 0 && !held && heldBefore;

        internal static void NextFrame()
        {
            heldBefore = held;
            held = heldNext;
        }

        internal static void Reset()
        {
            mousePosition = Vector3.zero;
            heldNext = held = heldBefore = false;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }
}
