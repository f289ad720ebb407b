// Stand-in for the Unity engine's events (UnityEngine.Events): UnityEvent, a list of listeners called in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>An event that keeps its listeners in the order they were added and calls them on Invoke.</summary>
    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            if (call != null)
                listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        /// <summary>Calls the listeners present when the call starts; one added during the call waits for the next.</summary>
        public void Invoke()
        {
            foreach (UnityAction l in listeners.ToArray())
                l();
        }
    }
}
