// Stand-in for UnityEngine.Events (UnityEvent<T0>, UnityAction<T0>): listeners that the host adds in place of scene data.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);

        /// <summary>Calls every listener in the order added (a snapshot, so listeners may add or remove).</summary>
        public void Invoke(T0 arg0)
        {
            foreach (var call in _listeners.ToArray()) call(arg0);
        }
    }
}
