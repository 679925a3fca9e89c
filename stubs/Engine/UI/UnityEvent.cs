// Stand-in for Unity's engine: UnityEngine.Events (UnityEvent, UnityEvent<T0>) holding runtime listeners.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        // a copy with its own listener list (a cloned component must not share its original's list)
        internal abstract UnityEventBase CopyListeners();

        // the event a component hands out: copied once after Instantiate copied the component's fields
        internal static T Owned<T>(Object owner, ref T ev, ref int ownerId) where T : UnityEventBase
        {
            int id = owner.GetInstanceID();
            if (ownerId != id) { if (ev != null) ev = (T)ev.CopyListeners(); ownerId = id; }
            return ev;
        }
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        private List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { if (call != null) _listeners.Add(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }
        public void Invoke() { foreach (var l in _listeners.ToArray()) l(); }

        internal override UnityEventBase CopyListeners()
        {
            var c = (UnityEvent)MemberwiseClone();
            c._listeners = new List<UnityAction>(_listeners);
            return c;
        }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { if (call != null) _listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (var l in _listeners.ToArray()) l(arg0); }

        internal override UnityEventBase CopyListeners()
        {
            var c = (UnityEvent<T0>)MemberwiseClone();
            c._listeners = new List<UnityAction<T0>>(_listeners);
            return c;
        }
    }
}
