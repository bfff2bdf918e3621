// Stand-in for Unity's events (UnityEngine.Events): the listeners a scene or script points at handlers.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase CloneMapped(Func<object, object> map);

        protected static List<TDelegate> Map<TDelegate>(List<TDelegate> listeners, Func<object, object> map) where TDelegate : Delegate
        {
            return listeners.ConvertAll(d => d.Target == null ? d : (TDelegate)Delegate.CreateDelegate(typeof(TDelegate), map(d.Target), d.Method));
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in m_Listeners.ToArray())
            {
                call();
            }
        }

        /// <summary>
        /// Copies listeners added with AddListener too, each rebound to the mapped target; Unity
        /// does not serialize such runtime listeners, so its copies lose them.
        /// </summary>
        internal override UnityEventBase CloneMapped(Func<object, object> map)
        {
            UnityEvent copy = (UnityEvent)Activator.CreateInstance(GetType());
            copy.m_Listeners = Map(m_Listeners, map);
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_Listeners.ToArray())
            {
                call(arg0);
            }
        }

        internal override UnityEventBase CloneMapped(Func<object, object> map)
        {
            UnityEvent<T0> copy = (UnityEvent<T0>)Activator.CreateInstance(GetType());
            copy.m_Listeners = Map(m_Listeners, map);
            return copy;
        }
    }
}
