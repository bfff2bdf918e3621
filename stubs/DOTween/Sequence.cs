// Stand-in for DOTween (DG.Tweening): a Sequence plays its parts one after another on its own clock.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    // Its ease and loops are not used (the game eases and loops no sequence).
    public sealed class Sequence : Tween
    {
        sealed class Part
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        readonly List<Part> m_Parts = new List<Part>();

        internal Sequence()
            : base(null, 0f)
        {
        }

        // Adds the tween after everything already in the sequence; from then on the sequence drives it.
        public Sequence Append(Tween t)
        {
            if (t == null || t == this)
            {
                return this;
            }
            t.owner = this;
            m_Parts.Add(new Part { start = duration, tween = t });
            duration += t.delay + t.Duration();
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += Math.Max(0f, interval);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            m_Parts.Add(new Part { start = duration, callback = callback });
            return this;
        }

        protected override void Startup()
        {
        }

        protected override void Evaluate(float localTime)
        {
            foreach (Part part in m_Parts.ToArray())
            {
                if (isKilled)
                {
                    return;
                }
                if (part.done)
                {
                    continue;
                }
                if (localTime + Epsilon < part.start)
                {
                    return;
                }
                if (part.tween == null)
                {
                    part.done = true;
                    Call(part.callback);
                    continue;
                }
                Tween t = part.tween;
                if (t.isKilled || t.IsTargetGone)
                {
                    // A part whose target was destroyed is dropped silently.
                    t.isKilled = true;
                    part.done = true;
                    continue;
                }
                float time = localTime - part.start - t.delay;
                if (time + Epsilon < 0f)
                {
                    return;
                }
                if (!t.GoTo(Math.Max(0f, time)))
                {
                    return;
                }
                part.done = true;
                t.Finish();
            }
        }

        protected override void OnKilled()
        {
            foreach (Part part in m_Parts)
            {
                if (part.tween != null)
                {
                    part.tween.Kill();
                }
            }
        }
    }
}
