// Stand-in for the Unity engine's coroutines and yield instructions (null, WaitForSeconds, WaitForEndOfFrame,
// CustomYieldInstruction, nested coroutines); they end with their behaviour's object, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Waiting;
        internal float m_WakeTime;
        internal int m_StepFrame;
        internal bool m_Done;
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            Step(co);
            return co;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Owner == (object)owner)
                {
                    Stop(co);
                }
            }
        }

        internal static void Stop(Coroutine co)
        {
            if (co != null)
            {
                co.m_Done = true;
                s_Running.Remove(co);
            }
        }

        internal static void Clear()
        {
            s_Running.Clear();
        }

        // Runs the coroutine until its next yield, which says when it goes on.
        static void Step(Coroutine co)
        {
            co.m_Waiting = null;
            co.m_StepFrame = Time.frameCount;
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(co);
                    return;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        Stop(co);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Waiting = current;
                if (current is WaitForSeconds wait)
                {
                    co.m_WakeTime = Time.time + wait.m_Seconds;
                }
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.m_Waiting;
            if (w is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (w == null)
            {
                return Time.frameCount > co.m_StepFrame;
            }
            if (w is WaitForSeconds)
            {
                return Time.time >= co.m_WakeTime - 1e-4f;
            }
            if (w is CustomYieldInstruction custom)
            {
                return !custom.keepWaiting;
            }
            if (w is Coroutine other)
            {
                return other.m_Done;
            }
            // Any other value, such as an AsyncOperation, resumes on the next frame here, unlike
            // Unity, which waits until the operation is done.
            return Time.frameCount > co.m_StepFrame;
        }

        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (!co.m_Done && co.m_Owner && Ready(co, endOfFrame))
                {
                    Step(co);
                }
            }
        }
    }
}
