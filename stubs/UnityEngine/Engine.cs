// Stand-in for the Unity engine's objects and frame loop: GameObject, components, the MonoBehaviour
// messages (Awake, OnEnable, OnDisable, Start, Update), coroutines and Invoke. Unity cannot run
// here; the host program builds the scene, calls PlayerLoop.Load and steps the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        /// <summary>
        /// Marks the object destroyed at once, so it tests false straight away, and a component
        /// stays in its object's list; Unity destroys at the end of the frame and removes the
        /// component.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (o)
            {
                o.destroyed = true;
                o.OnDestroy();
            }
        }

        internal virtual void OnDestroy() { }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        private bool mEnabled = true;
        internal bool awoken, running, started;
        internal Dictionary<string, float> invokes = new Dictionary<string, float>();

        public bool enabled
        {
            get { return mEnabled; }
            set { mEnabled = value; Refresh(); }
        }

        // Sends Awake the first time the object is active, then OnEnable or OnDisable as it changes.
        internal void Refresh()
        {
            if (PlayerLoop.loading || !gameObject.activeInHierarchy && !running)
            {
                return;
            }
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
            }
            bool on = mEnabled && gameObject.activeInHierarchy;
            if (on != running)
            {
                running = on;
                if (!gameObject.activeInHierarchy)
                {
                    foreach (Coroutine r in PlayerLoop.routines.FindAll(delegate (Coroutine r) { return r.owner == this; }))
                    {
                        r.done = true;
                    }
                }
                Call(on ? "OnEnable" : "OnDisable");
            }
        }

        internal void Call(string method)
        {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m != null)
            {
                PlayerLoop.Guard(delegate () { m.Invoke(this, null); });
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Starts even when the object is inactive, unlike Unity, which refuses and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(this, routine);
            c.Step();
            if (!c.done)
            {
                PlayerLoop.routines.Add(c);
            }
            return c;
        }

        /// <summary>
        /// Keeps one pending call per name, so a second Invoke replaces the first; Unity keeps
        /// both.
        /// </summary>
        public void Invoke(string methodName, float time) { invokes[methodName] = PlayerLoop.now + time; }

        public bool IsInvoking(string methodName) { return invokes.ContainsKey(methodName); }

        public void CancelInvoke(string methodName) { invokes.Remove(methodName); }
    }

    public class GameObject : Object
    {
        public GameObject parent;
        public List<GameObject> children = new List<GameObject>();
        public List<Component> components = new List<Component>();
        private bool mActive = true;

        /// <summary>
        /// The second argument is the parent, unlike Unity, whose constructor takes component
        /// types.
        /// </summary>
        public GameObject(string name, GameObject parent)
        {
            this.name = name;
            this.parent = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            PlayerLoop.objects.Add(this);
        }

        public bool activeSelf { get { return mActive; } }

        public bool activeInHierarchy { get { return mActive && (parent == null || parent.activeInHierarchy); } }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            Refresh();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (mActive != value)
            {
                mActive = value;
                Refresh();
            }
        }

        internal void Refresh()
        {
            foreach (Component c in components.ToArray())
            {
                if (c is Behaviour)
                {
                    ((Behaviour)c).Refresh();
                }
            }
            foreach (GameObject child in children.ToArray())
            {
                child.Refresh();
            }
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal System.Threading.Tasks.Task task;

        public bool isDone { get { return task.IsCompleted; } }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal bool done;
        private IEnumerator mRoutine;
        private object mWait;
        private float mUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            mRoutine = routine;
        }

        internal bool Ready()
        {
            if (mWait is WaitForSeconds)
            {
                return PlayerLoop.now >= mUntil;
            }
            if (mWait is Coroutine)
            {
                return ((Coroutine)mWait).done;
            }
            return !(mWait is AsyncOperation) || ((AsyncOperation)mWait).isDone;
        }

        internal void Step()
        {
            done = true;
            PlayerLoop.Guard(delegate ()
            {
                if (mRoutine.MoveNext())
                {
                    done = false;
                    mWait = mRoutine.Current;
                    if (mWait is WaitForSeconds)
                    {
                        // Counts real elapsed time from the stopwatch, unlike Unity, which counts
                        // scaled game time.
                        mUntil = PlayerLoop.now + ((WaitForSeconds)mWait).seconds;
                    }
                }
            });
        }
    }

    // The host's side of the engine: the scene's objects and the frame loop, in real time.
    public static class PlayerLoop
    {
        public static bool loading = true;
        public static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        private static Stopwatch sClock = Stopwatch.StartNew();

        internal static float now { get { return (float)sClock.Elapsed.TotalSeconds; } }

        public static bool idle { get { return routines.Count == 0; } }

        // A new scene: objects created from now on wait for Load before they get their messages.
        public static void Reset()
        {
            objects.Clear();
            routines.Clear();
            loading = true;
        }

        public static void Load()
        {
            loading = false;
            foreach (GameObject g in objects.FindAll(delegate (GameObject o) { return o.parent == null; }))
            {
                g.Refresh();
            }
        }

        public static void Frame()
        {
            List<Behaviour> behaviours = new List<Behaviour>();
            foreach (GameObject g in objects.ToArray())
            {
                foreach (Component c in g.components)
                {
                    if (c is Behaviour)
                    {
                        behaviours.Add((Behaviour)c);
                    }
                }
            }
            foreach (Behaviour b in behaviours)
            {
                if (b.running && !b.started)
                {
                    b.started = true;
                    b.Call("Start");
                }
                if (b.running)
                {
                    b.Call("Update");
                }
            }
            foreach (Coroutine r in routines.ToArray())
            {
                if (!r.done && r.Ready())
                {
                    r.Step();
                }
            }
            routines.RemoveAll(delegate (Coroutine r) { return r.done; });
            foreach (Behaviour b in behaviours)
            {
                foreach (KeyValuePair<string, float> i in new List<KeyValuePair<string, float>>(b.invokes))
                {
                    if (i.Value <= now && b.invokes.Remove(i.Key))
                    {
                        b.Call(i.Key);
                    }
                }
            }
            Input.Set(false, false, Input.mousePosition);
        }

        public static void Run(float seconds)
        {
            float end = now + seconds;
            do
            {
                Frame();
                Thread.Sleep(5);
            }
            while (now < end);
        }

        // As in Unity, an exception in a script is logged and the frame goes on.
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e is TargetInvocationException ? e.InnerException : e);
            }
        }
    }
}
