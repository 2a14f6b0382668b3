// Stand-in for UnityEngine.Events: UnityEvent holds its listeners and calls them in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase : ICloneable
    {
        public abstract object Clone();

        /// <summary>
        /// For a copy that Instantiate makes: a listener that a list wired to an object of the
        /// original (a Retargetable target) calls that object's copy instead.
        /// </summary>
        internal abstract void Retarget(Func<object, object> copyOf);

        internal static T Retargeted<T>(T listener, Func<object, object> copyOf) where T : Delegate =>
            listener.Target is Retargetable r ? (T)Delegate.CreateDelegate(typeof(T), r.To(copyOf), listener.Method) : listener;
    }

    /// <summary>The target of a listener that a scene list wired: it can be moved to an object's copy.</summary>
    internal abstract class Retargetable
    {
        public abstract object To(Func<object, object> copyOf);
    }

    public class UnityEvent : UnityEventBase
    {
        private List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();
        public int ListenerCount => _listeners.Count;
        public void Invoke()
        {
            foreach (var l in _listeners.ToArray()) l();
        }
        public override object Clone() { var c = (UnityEvent)MemberwiseClone(); c._listeners = new List<UnityAction>(_listeners); return c; }
        internal override void Retarget(Func<object, object> copyOf) => _listeners = _listeners.ConvertAll(l => Retargeted(l, copyOf));
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();
        public void Invoke(T0 arg0)
        {
            foreach (var l in _listeners.ToArray()) l(arg0);
        }
        public override object Clone() { var c = (UnityEvent<T0>)MemberwiseClone(); c._listeners = new List<UnityAction<T0>>(_listeners); return c; }
        internal override void Retarget(Func<object, object> copyOf) => _listeners = _listeners.ConvertAll(l => Retargeted(l, copyOf));
    }
}
