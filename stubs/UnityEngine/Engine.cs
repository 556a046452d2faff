// Stand-in for the Unity engine, the host program these scripts run in; it is not rebuilt. This file
// holds the object model and the frame loop: GameObjects and their components, the lifecycle calls
// (Awake, OnEnable, Start, Update, OnDisable) as the engine makes them, coroutines on a simulated
// clock, scene loads, and a fresh start of the whole program (Engine.Boot).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static void Destroy(GameObject obj)
        {
            Engine.Destroy(obj);
        }

        public static void DontDestroyOnLoad(GameObject target)
        {
            target.kept = true;
        }

        /// <summary>The first enabled component of type T on an active object, or null.</summary>
        public static T FindObjectOfType<T>() where T : Component
        {
            return Engine.objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<T>())
                .FirstOrDefault(c => !(c is Behaviour b) || b.enabled);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept, destroyed;

        public bool activeSelf { get; private set; }
        public Transform transform { get; private set; }

        /// <summary>A new object is active, as in the engine; the host deactivates it to set fields first.</summary>
        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            transform = AddComponent<RectTransform>();
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (activeSelf && component is Behaviour behaviour)
            {
                Engine.Wake(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>() where T : class
        {
            return components.OfType<T>().ToArray();
        }

        /// <summary>
        /// The first activation wakes each behaviour (Awake, then OnEnable); later changes call
        /// OnEnable or OnDisable on the enabled ones.
        /// </summary>
        public void SetActive(bool value)
        {
            if (value == activeSelf || destroyed)
            {
                return;
            }
            activeSelf = value;
            foreach (var behaviour in components.OfType<Behaviour>().ToList())
            {
                if (!value)
                {
                    if (behaviour.enabled) Engine.Call(behaviour, "OnDisable");
                }
                else if (!behaviour.awoken)
                {
                    Engine.Wake(behaviour);
                }
                else if (behaviour.enabled)
                {
                    Engine.Call(behaviour, "OnEnable");
                }
                if (destroyed || activeSelf != value)
                {
                    return;
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool awoken, started;
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && gameObject.activeSelf) Engine.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
    }

    public class RectTransform : Transform
    {
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float resumeAt;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>The engine's side: what the host drives (frames, scenes, a fresh start).</summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        private static List<Coroutine> coroutines = new List<Coroutine>();
        private static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static string pendingScene;

        /// <summary>Scene builders by name, registered by the host; LoadScene runs them.</summary>
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        /// <summary>Simulated seconds per frame.</summary>
        private const float FrameStep = 1f / 60f;

        public static IEnumerable<GameObject> Objects { get { return objects; } }

        /// <summary>True while a coroutine runs or a scene load waits for the end of the frame.</summary>
        public static bool Busy { get { return coroutines.Count > 0 || pendingScene != null; } }

        /// <summary>
        /// A new start of the program: every static field of the game's assembly goes back to its
        /// first value, as in a new process, so no object, singleton or queue of a previous run is
        /// left.
        /// </summary>
        public static void Boot()
        {
            const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var assembly = typeof(Engine).Assembly;
            var context = new AssemblyLoadContext("boot", true);
            var pristine = context.LoadFromAssemblyPath(assembly.Location);
            foreach (var type in assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                var fresh = pristine.GetType(type.FullName);
                RuntimeHelpers.RunClassConstructor(fresh.TypeHandle);
                foreach (var field in type.GetFields(statics).Where(f => !f.IsLiteral && !f.IsInitOnly))
                {
                    field.SetValue(null, Initial(field.FieldType, fresh.GetField(field.Name, statics).GetValue(null)));
                }
            }
            context.Unload();
        }

        /// <summary>
        /// A field's first value, read from an untouched copy of the assembly: a number, text or
        /// date as it is, an enum by its number, and an object as a new one of the field's type.
        /// </summary>
        private static object Initial(Type type, object value)
        {
            if (value == null) return null;
            if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt64(value));
            bool plain = value.GetType().Assembly == typeof(object).Assembly && !(value is IEnumerable && !(value is string));
            return plain ? value : Activator.CreateInstance(type, true);
        }

        /// <summary>
        /// One frame: the clock moves on by FrameStep, then Start of each new component, Update of
        /// every active one, the coroutines that may resume, and a scene load asked for this frame.
        /// </summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.deltaTime = FrameStep;
            Time.time += FrameStep;
            var live = objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<Behaviour>()).ToList();
            foreach (var behaviour in live)
            {
                if (!behaviour.started && Alive(behaviour))
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (var behaviour in live)
            {
                if (Alive(behaviour)) Call(behaviour, "Update");
            }
            foreach (var coroutine in coroutines.ToList())
            {
                if (coroutine.owner.gameObject.destroyed || !coroutine.owner.gameObject.activeSelf)
                {
                    coroutines.Remove(coroutine);
                }
                else if (coroutine.frame < Time.frameCount && Ready(coroutine))
                {
                    Advance(coroutine);
                }
            }
            Input.EndFrame();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                scenes[scene]();
            }
        }

        internal static void LoadScene(string name, bool single)
        {
            if (single)
            {
                foreach (var obj in objects.Where(o => !o.kept).ToList()) Destroy(obj);
            }
            pendingScene = name;
        }

        internal static void Destroy(GameObject obj)
        {
            if (obj.destroyed) return;
            if (obj.activeSelf)
            {
                foreach (var behaviour in obj.components.OfType<Behaviour>().Where(b => b.awoken && b.enabled).ToList())
                {
                    Call(behaviour, "OnDisable");
                }
            }
            obj.destroyed = true;
            objects.Remove(obj);
        }

        internal static void Wake(Behaviour behaviour)
        {
            behaviour.awoken = true;
            Call(behaviour, "Awake");
            if (!behaviour.gameObject.destroyed && behaviour.enabled && behaviour.gameObject.activeSelf)
            {
                Call(behaviour, "OnEnable");
            }
        }

        internal static void Call(Behaviour behaviour, string name)
        {
            var key = (behaviour.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
            {
                method = methods[key] = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            }
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>The routine runs at once up to its first yield, as in the engine.</summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        private static void Advance(Coroutine coroutine)
        {
            coroutine.frame = Time.frameCount;
            if (!coroutine.routine.MoveNext())
            {
                coroutines.Remove(coroutine);
                return;
            }
            var wait = coroutine.routine.Current as WaitForSeconds;
            coroutine.resumeAt = wait == null ? 0 : Time.time + wait.seconds;
        }

        /// <summary>A WaitForSeconds waits for the clock, a WWW for its download, anything else one frame.</summary>
        private static bool Ready(Coroutine coroutine)
        {
            var www = coroutine.routine.Current as WWW;
            return www != null ? www.isDone : Time.time >= coroutine.resumeAt;
        }

        private static bool Alive(Behaviour behaviour)
        {
            return !behaviour.gameObject.destroyed && behaviour.gameObject.activeSelf && behaviour.enabled;
        }
    }
}
