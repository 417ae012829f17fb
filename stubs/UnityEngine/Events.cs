// Stand-in for Unity's UnityEngine.Events: UnityEvent and UnityEvent<T> with runtime listeners
// (AddListener, Invoke) and the UnityAction delegates.
// Listeners are not serialized, so a cloned GameObject starts with none.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> listeners;

        List<UnityAction> Listeners => listeners ??= new List<UnityAction>();

        public void AddListener(UnityAction call) => Listeners.Add(call);

        public void Invoke()
        {
            foreach (var call in Listeners.ToArray())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] List<UnityAction<T0>> listeners;

        List<UnityAction<T0>> Listeners => listeners ??= new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => Listeners.Add(call);

        public void RemoveListener(UnityAction<T0> call) => Listeners.Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in Listeners.ToArray())
                call(arg0);
        }
    }
}
