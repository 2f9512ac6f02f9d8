// Stands in for UnityEngine.Events: UnityAction and UnityEvent with runtime listeners.
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners are kept in an immutable delegate, so a copied event (Instantiate) never shares later changes.
    [Serializable]
    public class UnityEvent
    {
        UnityAction calls;

        public void AddListener(UnityAction call) { calls += call; }
        public void RemoveAllListeners() { calls = null; }
        public void Invoke() { calls?.Invoke(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call) { calls += call; }
        public void RemoveAllListeners() { calls = null; }
        public void Invoke(T0 arg0) { calls?.Invoke(arg0); }
    }
}
