// Stand-in for DOTween (DG.Tweening): a tween's timing (delay, loops, ease, completion) and the tween of one value.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        // Float steps of 1/60 s do not add up exactly: a time this close to a mark counts as reaching it.
        internal const float Epsilon = 1e-4f;

        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal Ease ease = Ease.Linear;
        internal TweenCallback onComplete;
        // The sequence that drives this tween, or null when it runs on its own.
        internal Sequence owner;
        internal bool isKilled;
        internal bool isComplete;

        float m_Time;
        bool m_Started;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            TweenManager.Add(this);
        }

        internal bool IsAlive
        {
            get { return !isKilled && !isComplete; }
        }

        internal bool IsTargetGone
        {
            get { return target is UnityEngine.Object o && !o; }
        }

        // The tween's length: its loops, without its delay (for a Sequence: its parts, their delays included);
        // infinite loops give infinity.
        public float Duration()
        {
            return loops < 0 ? float.PositiveInfinity : duration * loops;
        }

        public void Kill()
        {
            if (isKilled)
            {
                return;
            }
            isKilled = true;
            OnKilled();
        }

        // Keeps a coroutine waiting while the tween is alive and not complete.
        public CustomYieldInstruction WaitForCompletion()
        {
            return new TweenWait(this);
        }

        // Captures the start values: called once, when the tween really starts (after its delay, or on its turn in a sequence).
        protected abstract void Startup();

        // Shows the tween at localTime seconds into one loop.
        protected abstract void Evaluate(float localTime);

        protected virtual void OnKilled()
        {
        }

        // A step of the tween's own clock (a tween that no sequence drives).
        internal void Tick(float deltaTime)
        {
            if (IsTargetGone)
            {
                Kill();
                return;
            }
            m_Time += deltaTime;
            if (m_Time + Epsilon < delay)
            {
                return;
            }
            if (GoTo(Math.Max(0f, m_Time - delay)) && !isKilled)
            {
                Finish();
            }
        }

        // Moves the tween to time seconds after its start (its delay excluded); true once it has reached its end.
        internal bool GoTo(float time)
        {
            if (!m_Started)
            {
                m_Started = true;
                Startup();
            }
            if (duration <= 0f || time + Epsilon >= Duration())
            {
                Evaluate(duration);
                return true;
            }
            Evaluate(time % duration);
            return false;
        }

        // Marks the tween complete, then calls its OnComplete.
        internal void Finish()
        {
            isComplete = true;
            Call(onComplete);
        }

        // Calls a callback of the game's; what it throws is logged, as the engine logs what a script throws.
        internal static void Call(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    // A tween of one value: startup captures the start, setter shows the eased progress (0 at the start, 1 at the end).
    public sealed class Tweener : Tween
    {
        readonly Action m_Startup;
        readonly Action<float> m_Setter;

        internal Tweener(object target, float duration, Action startup, Action<float> setter)
            : base(target, duration)
        {
            m_Startup = startup;
            m_Setter = setter;
        }

        protected override void Startup()
        {
            if (m_Startup != null)
            {
                m_Startup();
            }
        }

        protected override void Evaluate(float localTime)
        {
            float p = duration > 0f ? localTime / duration : 1f;
            m_Setter(EaseCurve.Evaluate(ease, p));
        }
    }

    internal sealed class TweenWait : CustomYieldInstruction
    {
        readonly Tween m_Tween;

        public TweenWait(Tween tween)
        {
            m_Tween = tween;
        }

        public override bool keepWaiting
        {
            get { return m_Tween.IsAlive; }
        }
    }
}
