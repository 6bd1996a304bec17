// Stand-in for the Unity engine's player loop (not Unity's code): scenes, Awake/Start/Update,
// coroutines, input and time, driven by the host program's frames. Host holds the host's own
// handles: register a scene builder, run a frame, press a key, click an object, reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> Objects = new List<GameObject>();
        static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        static readonly List<Routine> Routines = new List<Routine>();
        static string pendingScene;
        static bool building;
        internal static int FrameCount;

        /// <summary>Set by Application.Quit; the host's loop ends on it.</summary>
        public static bool QuitRequested;
        /// <summary>What the engine showed besides texts (animator triggers), for the host to print.</summary>
        public static readonly List<string> Shown = new List<string>();
        /// <summary>Exceptions thrown by scripts; the engine logs them and goes on, as Unity does.</summary>
        public static readonly List<string> Errors = new List<string>();

        class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public float Wait;
            public int Frame;
        }

        public static void AddScene(string name, Action builder) => Builders[name] = builder;

        /// <summary>Destroys every object, kept ones too, and forgets tweens, coroutines and keys.</summary>
        public static void Reset()
        {
            foreach (GameObject g in Objects.ToList()) g.DestroyTree();
            Routines.Clear();
            DOTween.KillAll();
            Input.NextFrame();
            Input.Clear();
            pendingScene = null;
            QuitRequested = false;
            Shown.Clear();
            Errors.Clear();
        }

        public static void Press(KeyCode key) => Input.Pressed.Add(key);

        /// <summary>A click on the object: its Button's onClick, else OnMouseDown of its scripts.</summary>
        public static void Click(GameObject g)
        {
            Button b = g.GetComponent<Button>();
            if (b == null)
            {
                foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToList()) Call(m, "OnMouseDown");
                return;
            }
            try { b.onClick.Invoke(); }
            catch (Exception e) { Fail(e); }
        }

        /// <summary>One frame: Start where due, Update, coroutines, tweens, then a requested scene load.</summary>
        public static void Frame(float step)
        {
            FrameCount++;
            Time.deltaTime = step;
            Input.NextFrame();
            foreach (MonoBehaviour m in Behaviours().Where(m => !m.started && m.awoken))
            {
                m.started = true;
                Call(m, "Start");
            }
            foreach (MonoBehaviour m in Behaviours().Where(m => m.started)) Call(m, "Update");
            foreach (Routine r in Routines.ToList())
            {
                if (!r.Owner || !r.Owner.gameObject.activeInHierarchy) { Routines.Remove(r); continue; }
                if (r.Frame == FrameCount) continue;
                r.Wait -= step;
                if (r.Wait <= 1e-4f && !Step(r)) Routines.Remove(r);
            }
            DOTween.Step(step);
            Input.Clear();
            if (pendingScene != null) Load();
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            Objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList())
                .Where(m => m && m.enabled && m.gameObject.activeInHierarchy);

        internal static void RequestScene(string name) => pendingScene = name;
        internal static string ActiveScene = string.Empty;

        static void Load()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject g in Objects.Where(g => g.transform.parent == null && !g.keep).ToList()) g.DestroyTree();
            ActiveScene = name;
            building = true;
            try { Builders[name](); }
            finally { building = false; }
            foreach (GameObject g in Objects.Where(g => g.transform.parent == null).ToList()) AwakeAll(g);
        }

        /// <summary>Awake, once, for the scripts of an active hierarchy; after the builder when building.</summary>
        internal static void AwakeAll(GameObject root)
        {
            if (building || !root.activeInHierarchy) return;
            foreach (GameObject g in root.Tree(false).ToList())
                foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().Where(m => !m.awoken).ToList())
                {
                    m.awoken = true;
                    Call(m, "Awake");
                }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { Owner = owner, Body = body };
            if (Step(r)) Routines.Add(r);
            return new Coroutine();
        }

        static bool Step(Routine r)
        {
            try
            {
                if (!r.Body.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Fail(e);
                return false;
            }
            r.Wait = r.Body.Current is WaitForSeconds w ? w.seconds : 0;
            r.Frame = FrameCount;
            return true;
        }

        static void Call(MonoBehaviour m, string method)
        {
            MethodInfo f = Find(m.GetType(), method);
            if (f == null || !m) return;
            try { f.Invoke(m, null); }
            catch (TargetInvocationException e) { Fail(e.InnerException); }
        }

        static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type t, string method)
        {
            if (Methods.TryGetValue((t, method), out MethodInfo f)) return f;
            for (Type b = t; f == null && b != typeof(MonoBehaviour); b = b.BaseType)
                f = b.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return Methods[(t, method)] = f;
        }

        internal static void Fail(Exception e)
        {
            Errors.Add(e.ToString());
            Debug.LogError(e);
        }

        /// <summary>The game's fields of a script, from its class up to the engine's own classes.</summary>
        internal static IEnumerable<FieldInfo> GameFields(Type t)
        {
            var chain = new List<Type>();
            for (Type b = t; b != null && b.Assembly != typeof(Host).Assembly; b = b.BaseType) chain.Insert(0, b);
            return chain.SelectMany(b => b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
        }

        /// <summary>A serialized List or array field still null on a new script becomes empty, as after a scene load.</summary>
        internal static void Prepare(Component c)
        {
            foreach (FieldInfo f in GameFields(c.GetType()))
            {
                bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField));
                bool list = f.FieldType.IsArray || (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>));
                if (serialized && list && f.GetValue(c) == null)
                    f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
            }
        }

        /// <summary>Points a copy's fields (and array items) that led inside the original to the copy.</summary>
        internal static void Remap(Component c, Dictionary<object, object> copies)
        {
            foreach (FieldInfo f in GameFields(c.GetType()))
            {
                object v = f.GetValue(c);
                if (v != null && copies.TryGetValue(v, out object copy)) f.SetValue(c, copy);
                else if (v is Object[] items)
                {
                    var moved = (Object[])items.Clone();
                    for (int i = 0; i < moved.Length; i++)
                        if (moved[i] != null && copies.TryGetValue(moved[i], out object k)) moved[i] = (Object)k;
                    f.SetValue(c, moved);
                }
            }
        }

        internal static IEnumerable<Component> Live(Type t) =>
            Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(t.IsInstanceOfType);
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public enum KeyCode { Space, Return, Escape, UpArrow, DownArrow, LeftArrow, RightArrow, C, I, X, Z, F1, F5, F12, Menu }

    public static class Input
    {
        internal static HashSet<KeyCode> Pressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>True during the one frame after the host pressed the key.</summary>
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void NextFrame()
        {
            down = Pressed;
            Pressed = new HashSet<KeyCode>();
        }

        internal static void Clear() => down.Clear();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string name) => Host.RequestScene(name);

        public static Scene GetActiveScene() => new Scene { name = Host.ActiveScene };
    }
}
