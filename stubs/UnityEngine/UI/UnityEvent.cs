// Stand-in for Unity's UnityEngine.Events: the UnityAction delegates and UnityEvent with runtime listeners.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>Holds listeners; Invoke calls a snapshot, so listeners may add or remove during a call.</summary>
    public abstract class UnityEventBase
    {
        internal List<System.Delegate> calls = new List<System.Delegate>();

        public void RemoveAllListeners()
        {
            calls.Clear();
        }

        internal void Add(System.Delegate call)
        {
            if (call != null)
            {
                calls.Add(call);
            }
        }

        internal void Remove(System.Delegate call)
        {
            calls.RemoveAll(c => c.Equals(call));
        }

        internal System.Delegate[] Snapshot()
        {
            return calls.ToArray();
        }
    }

    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Unlike Unity, neither this class nor UnityEvent&lt;T0&gt; has RemoveListener, so only
        /// RemoveAllListeners takes listeners off them.
        /// </summary>
        public void AddListener(UnityAction call) { Add(call); }

        public void Invoke()
        {
            foreach (System.Delegate d in Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (System.Delegate d in Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (System.Delegate d in Snapshot())
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
            }
        }
    }
}
