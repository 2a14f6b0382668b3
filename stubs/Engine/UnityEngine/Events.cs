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
    }
}
