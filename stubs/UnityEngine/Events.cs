/* Stand-in for the host engine: callbacks and events with runtime listeners. */
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        private List<Delegate> _listeners = new List<Delegate>();

        protected void Add(Delegate call) => _listeners.Add(call);

        /// <summary>The listeners as they are when the call starts, so changes made while invoking apply next time.</summary>
        protected Delegate[] Snapshot() => _listeners.ToArray();

        /// <summary>A copy with its own listener list, used when an object holding the event is cloned.</summary>
        internal UnityEventBase Copy()
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy._listeners = new List<Delegate>(_listeners);
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void Invoke()
        {
            foreach (Delegate call in Snapshot()) ((UnityAction)call)();
        }
    }
}
