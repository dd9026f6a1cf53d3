// Stand-in for the events of Unity's UI package (UnityEngine.Events, UnityEngine.EventSystems): events that call their
// listeners, and the pointer-down handler.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        protected List<Delegate> calls = new List<Delegate>();

        public void RemoveAllListeners() => calls.Clear();

        internal UnityEventBase Copy()
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.calls = new List<Delegate>(calls);
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(Action call) => calls.Add(call);
        public void Invoke() => calls.Cast<Action>().ToList().ForEach(c => c());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(Action<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) => calls.Cast<Action<T0>>().ToList().ForEach(c => c(arg0));
    }

    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(Action<T0, T1, T2> call) => calls.Add(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => calls.Cast<Action<T0, T1, T2>>().ToList().ForEach(c => c(arg0, arg1, arg2));
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Carries no data in this stub, unlike Unity, where the event data holds the pointer's
    /// position, button and press details.
    /// </summary>
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
