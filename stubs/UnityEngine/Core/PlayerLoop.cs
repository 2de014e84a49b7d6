// Stand-in for the Unity engine (the player loop: MonoBehaviour messages, frames, destroy, main-thread context): not Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        internal enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnRenderObject, OnDisable, OnDestroy, OnApplicationQuit }
        static readonly string[] s_names = Enum.GetNames(typeof(Msg));
        static readonly Dictionary<Type, MethodInfo[]> s_methods = new Dictionary<Type, MethodInfo[]>();
        internal static readonly List<MonoBehaviour> s_live = new List<MonoBehaviour>();
        internal static readonly List<Tuple<Object, float>> s_pendingDestroy = new List<Tuple<Object, float>>();
        internal static int s_building;
        internal static MainThreadContext s_context = new MainThreadContext();
        internal static Thread s_mainThread = Thread.CurrentThread;
        internal static bool s_quitRequested;

        static MethodInfo[] Methods(Type type)
        {
            lock (s_methods)
            {
                if (s_methods.TryGetValue(type, out MethodInfo[] ms)) return ms;
                ms = new MethodInfo[s_names.Length];
                for (int i = 0; i < ms.Length; i++) ms[i] = FindMethod(type, s_names[i]);
                return s_methods[type] = ms;
            }
        }
        /// <summary>A parameterless method of that name on the class or any base, private ones included.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }
        internal static bool Has(MonoBehaviour mb, Msg msg) { return (mb.m_methods ?? (mb.m_methods = Methods(mb.GetType())))[(int)msg] != null; }
        /// <summary>Sends a message; an exception is logged as Unity logs it and the caller goes on.</summary>
        internal static void Send(MonoBehaviour mb, Msg msg)
        {
            if (mb.m_messages == null) mb.m_messages = new Action[s_names.Length];
            Action a = mb.m_messages[(int)msg];
            if (a == null)
            {
                if (!Has(mb, msg)) return;
                MethodInfo m = mb.m_methods[(int)msg];
                // A message that returns a value is invoked and its result is dropped. By C#
                // iterator rules, the body of an IEnumerator Start therefore never runs here,
                // whereas Unity starts it as a coroutine.
                a = m.ReturnType == typeof(void) ? (Action)m.CreateDelegate(typeof(Action), mb) : () => m.Invoke(mb, null);
                mb.m_messages[(int)msg] = a;
            }
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException, mb); }
            catch (Exception e) { Debug.LogException(e, mb); }
        }

        /// <summary>Brings a component's Awake/OnEnable/OnDisable state in line with its GameObject and enabled flag.</summary>
        internal static void Sync(Component c)
        {
            if (!(c is MonoBehaviour mb) || s_building > 0 || c.m_destroyed) return;
            GameObject go = c.m_gameObject;
            if (go == null || !go.InScene) return;
            bool active = go.activeInHierarchy;
            if (active && !mb.m_awoken)
            {
                mb.m_awoken = true;
                s_live.Add(mb);
                Send(mb, Msg.Awake);
                if (mb.m_destroyed || !go.activeInHierarchy) return;
            }
            bool want = active && mb.enabled && mb.m_awoken;
            if (want && !mb.m_onEnabled) { mb.m_onEnabled = true; Send(mb, Msg.OnEnable); }
            else if (!want && mb.m_onEnabled) { mb.m_onEnabled = false; Send(mb, Msg.OnDisable); }
        }
        internal static void SyncTree(Transform t)
        {
            if (s_building > 0) return;
            foreach (Component c in t.m_gameObject.m_components.ToArray()) Sync(c);
            foreach (Transform child in t.m_children.ToArray()) SyncTree(child);
        }
        /// <summary>OnDisable (and OnDestroy when it had awoken) before a component goes away.</summary>
        internal static void Deactivate(Component c, bool destroy)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (mb.m_onEnabled) { mb.m_onEnabled = false; Send(mb, Msg.OnDisable); }
            if (destroy && mb.m_awoken) { Send(mb, Msg.OnDestroy); s_live.Remove(mb); }
        }

        static bool Runs(MonoBehaviour mb) { return !mb.m_destroyed && mb.m_onEnabled; }
        static void Pass(Msg msg)
        {
            foreach (MonoBehaviour mb in s_live.ToArray())
                if (Runs(mb) && mb.m_started && Has(mb, msg)) Send(mb, msg);
        }
        static void StartPass()
        {
            foreach (MonoBehaviour mb in s_live.ToArray())
                if (Runs(mb) && !mb.m_started) { mb.m_started = true; Send(mb, Msg.Start); }
        }

        /// <summary>Runs one frame as Unity does.</summary>
        internal static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(s_context);
            s_mainThread = Thread.CurrentThread;
            Time.Advance();
            Input.BeginFrame();
            StartPass();
            Time.s_inFixed = true;
            // This stub runs FixedUpdate exactly once per frame. Unity runs it as many times,
            // possibly zero, as whole fixedDeltaTime steps fit into the elapsed time.
            Pass(Msg.FixedUpdate);
            Time.s_inFixed = false;
            StartPass();
            Pass(Msg.Update);
            s_context.Pump();
            Pass(Msg.LateUpdate);
            ProcessDestroy();
            Pass(Msg.OnRenderObject);
            PlayerScreen.BeginGUI();
            // This stub sends OnGUI once per frame. Unity calls it several times per frame: for
            // layout, for repaint, and once for each input event.
            try { Pass(Msg.OnGUI); }
            finally { PlayerScreen.EndGUI(); }
            ProcessDestroy();
            Input.EndFrame();
        }

        internal static void ProcessDestroy()
        {
            List<Tuple<Object, float>> due;
            lock (s_pendingDestroy)
            {
                due = s_pendingDestroy.Where(p => p.Item2 <= Time.time).ToList();
                s_pendingDestroy.RemoveAll(due.Contains);
            }
            foreach (var p in due) if (p.Item1) p.Item1.DestroyNow();
        }

        /// <summary>OnApplicationQuit to every live behaviour, then every scene object is destroyed.</summary>
        internal static void Quit()
        {
            foreach (MonoBehaviour mb in s_live.ToArray()) if (!mb.m_destroyed) Send(mb, Msg.OnApplicationQuit);
            foreach (GameObject go in GameObject.s_scene.ToArray()) if (go && go.transform.m_parent == null) go.DestroyNow();
            s_context.Pump();
        }

        /// <summary>Forgets the whole world without sending messages.</summary>
        internal static void Reset()
        {
            foreach (GameObject go in GameObject.s_scene.ToArray()) { go.m_destroyed = true; foreach (Component c in go.m_components) c.m_destroyed = true; }
            GameObject.s_scene.Clear();
            s_live.Clear();
            lock (s_pendingDestroy) s_pendingDestroy.Clear();
            s_building = 0;
            Object.assetMode = 0;
            s_quitRequested = false;
            s_context = new MainThreadContext();
        }
    }

    /// <summary>The main thread's SynchronizationContext: work posted from anywhere runs when the frame pumps it.</summary>
    internal sealed class MainThreadContext : SynchronizationContext
    {
        readonly Queue<Tuple<SendOrPostCallback, object>> m_queue = new Queue<Tuple<SendOrPostCallback, object>>();
        public override void Post(SendOrPostCallback d, object state) { lock (m_queue) m_queue.Enqueue(Tuple.Create(d, state)); }
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == PlayerLoop.s_mainThread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }
        public override SynchronizationContext CreateCopy() { return this; }
        internal void Pump()
        {
            int n;
            lock (m_queue) n = m_queue.Count;
            for (int i = 0; i < n; i++)
            {
                Tuple<SendOrPostCallback, object> w;
                lock (m_queue) w = m_queue.Dequeue();
                try { w.Item1(w.Item2); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
