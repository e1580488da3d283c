// Stand-in for the Unity engine (plain .NET, nothing is drawn): behaviours, messages by name, Invoke and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_BehEnabled = true;

        public bool enabled
        {
            get { return m_BehEnabled; }
            set
            {
                if (m_BehEnabled == value)
                    return;
                m_BehEnabled = value;
                StandInScene.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_BehStarted;

        public void Invoke(string methodName, float time) { StandInScheduler.AddInvoke(this, methodName, time); }
        public void CancelInvoke() { StandInScheduler.CancelInvokes(this, null); }
        public void CancelInvoke(string methodName) { StandInScheduler.CancelInvokes(this, methodName); }
        public bool IsInvoking(string methodName) { return StandInScheduler.IsInvoking(this, methodName); }

        public Coroutine StartCoroutine(IEnumerator routine) { return StandInScheduler.Start(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = StandInMessages.Find(GetType(), methodName, value == null ? 0 : 1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started on " + GetType().Name);
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            return StandInScheduler.Start(this, routine, methodName);
        }
        /// <summary>
        /// Only the by-name form exists here. Unity can also stop a coroutine given its Coroutine
        /// or IEnumerator, and it has StopAllCoroutines.
        /// </summary>
        public void StopCoroutine(string methodName) { StandInScheduler.Stop(this, c => c.m_Name == methodName); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_Name;
        internal bool m_Done;
        internal Coroutine m_WaitFor;
        internal float m_WaitUntil = float.NegativeInfinity;
        internal int m_LastFrame = -1;
        internal Coroutine() { }
    }

    // Unity messages are found by name on the most-derived type first, public or not, and walking up to MonoBehaviour.
    internal static class StandInMessages
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            MethodInfo found;
            var key = (type, name, argCount);
            if (!s_Cache.TryGetValue(key, out found))
            {
                for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(Declared))
                        if (m.Name == name && m.GetParameters().Length == argCount && !m.ContainsGenericParameters)
                        {
                            found = m;
                            break;
                        }
                s_Cache[key] = found;
            }
            return found;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = Find(mb.GetType(), name, 0);
            if (m != null)
                Invoke(m, mb, null);
        }

        // As in Unity, an exception in a message is logged and the frame goes on (Host.Errors keeps it).
        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }

    internal static class StandInScheduler
    {
        private sealed class PendingInvoke
        {
            public MonoBehaviour Target;
            public string Name;
            public float Due;
        }

        private const float Eps = 1e-4f;
        private static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();

        internal static void Clear()
        {
            s_Invokes.Clear();
            s_Coroutines.Clear();
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float delay)
        {
            s_Invokes.Add(new PendingInvoke { Target = mb, Name = name, Due = Time.time + Math.Max(delay, 0f) });
        }

        // mb's Invokes of that method, or of any method when name is null.
        private static Predicate<PendingInvoke> Of(MonoBehaviour mb, string name)
        {
            return i => ReferenceEquals(i.Target, mb) && (name == null || i.Name == name);
        }

        internal static void CancelInvokes(MonoBehaviour mb, string name) { s_Invokes.RemoveAll(Of(mb, name)); }

        internal static bool IsInvoking(MonoBehaviour mb, string name) { return s_Invokes.Exists(Of(mb, name)); }

        internal static void RunInvokes()
        {
            foreach (PendingInvoke i in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(i) || i.Due > Time.time + Eps)
                    continue;
                s_Invokes.Remove(i);
                if (i.Target.m_ObjDestroyed)
                    continue;
                MethodInfo m = StandInMessages.Find(i.Target.GetType(), i.Name, 0);
                if (m == null)
                    Debug.LogError("Trying to Invoke method: " + i.Target.GetType().Name + "." + i.Name + " couldn't be called.");
                else
                    StandInMessages.Invoke(m, i.Target, null);
            }
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (!Running(owner))
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_Name = name };
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (ReferenceEquals(c.m_Owner, owner) && match(c))
                    Finish(c);
        }

        internal static void Run()
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done || c.m_LastFrame == Time.frameCount)
                    continue;
                if (!Running(c.m_Owner))
                {
                    Finish(c);
                    continue;
                }
                if (c.m_WaitFor != null && !c.m_WaitFor.m_Done)
                    continue;
                if (Time.time + Eps < c.m_WaitUntil)
                    continue;
                Step(c);
            }
        }

        // Coroutines run on a disabled behaviour too, but not on an inactive or destroyed object.
        private static bool Running(MonoBehaviour mb) { return Object.IsAlive(mb) && mb.gameObject.activeInHierarchy; }

        private static void Step(Coroutine co)
        {
            if (co.m_Done)
                return;
            co.m_LastFrame = Time.frameCount;
            co.m_WaitFor = null;
            co.m_WaitUntil = float.NegativeInfinity;
            bool more;
            try
            {
                more = co.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                Finish(co);
                return;
            }
            object yielded = co.m_Routine.Current;
            if (yielded is WaitForSeconds w)
                co.m_WaitUntil = Time.time + w.m_Seconds;
            else if (yielded is Coroutine other && !other.m_Done)
                co.m_WaitFor = other;
            else if (yielded is IEnumerator nested)
            {
                Coroutine child = Start(co.m_Owner, nested, null);
                if (child != null && !child.m_Done)
                    co.m_WaitFor = child;
            }
        }

        private static void Finish(Coroutine co)
        {
            if (co.m_Done)
                return;
            co.m_Done = true;
            s_Coroutines.Remove(co);
            foreach (Coroutine waiter in s_Coroutines.ToArray())
                if (ReferenceEquals(waiter.m_WaitFor, co) && Running(waiter.m_Owner))
                    Step(waiter);
        }
    }
}
