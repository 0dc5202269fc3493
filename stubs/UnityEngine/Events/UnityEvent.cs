// Stand-in for UnityEngine.Events: UnityAction and UnityEvent with runtime listeners and the persistent
// (inspector-wired) listeners that the scene builders add; Instantiate carries only the persistent ones.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>An inspector call: a method by name on a target object, with a fixed argument or the event's own.</summary>
        internal class Persistent
        {
            public Object target;
            public string method;
            public object argument;
            public bool dynamic;
        }

        internal List<Persistent> persistent = new List<Persistent>();

        /// <summary>Wires a method as the inspector does; with no argument given, the event's value is passed (dynamic).</summary>
        public void AddPersistentListener(Object target, string method) { persistent.Add(new Persistent { target = target, method = method, dynamic = true }); }
        public void AddPersistentListener(Object target, string method, object argument) { persistent.Add(new Persistent { target = target, method = method, argument = argument }); }

        protected void InvokePersistent(object value)
        {
            foreach (Persistent p in persistent.ToArray())
            {
                if (!p.target) continue;
                var c = p.target as Component;
                object arg = p.dynamic ? value : p.argument;
                if (c != null) { Engine.CallMethod(c, p.method, arg); continue; }
                var go = p.target as GameObject;
                if (go != null && p.method == "SetActive") go.SetActive((bool)arg);
            }
        }

        internal UnityEventBase CloneWith(Func<object, object> remap)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.persistent = new List<Persistent>();
            foreach (Persistent p in persistent)
                copy.persistent.Add(new Persistent { target = (Object)remap(p.target), method = p.method, argument = p.argument, dynamic = p.dynamic });
            copy.ClearRuntime();
            return copy;
        }
        protected abstract void ClearRuntime();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke()
        {
            InvokePersistent(null);
            foreach (UnityAction a in calls.ToArray()) a();
        }
        protected override void ClearRuntime() { calls = new List<UnityAction>(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> a in calls.ToArray()) a(arg0);
        }
        protected override void ClearRuntime() { calls = new List<UnityAction<T0>>(); }
    }
}
