// Stand-in for DOTween (DG.Tweening): the static entry points, and the manager that steps the tweens each engine frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        // Kills the tweens of this target (not the parts of a sequence); returns how many.
        public static int Kill(object target)
        {
            return TweenManager.Kill(target);
        }

        public static int KillAll()
        {
            return TweenManager.KillAll();
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();

        static TweenManager()
        {
            EngineHost.Ticked += Update;
            EngineHost.Resetting += () => KillAll();
        }

        public static void Add(Tween t)
        {
            s_Tweens.Add(t);
        }

        // One frame: each running tween that no sequence drives moves by Time.deltaTime.
        static void Update()
        {
            float deltaTime = Time.deltaTime;
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.IsAlive && t.owner == null)
                {
                    try
                    {
                        t.Tick(deltaTime);
                    }
                    catch (Exception e)
                    {
                        // A tween that fails to set its value is logged and killed, and the others go on.
                        Debug.LogException(e);
                        t.Kill();
                    }
                }
            }
            s_Tweens.RemoveAll(t => !t.IsAlive || t.owner != null);
        }

        public static int Kill(object target)
        {
            int count = 0;
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.IsAlive && t.owner == null && t.target != null && ReferenceEquals(t.target, target))
                {
                    t.Kill();
                    count++;
                }
            }
            s_Tweens.RemoveAll(t => !t.IsAlive || t.owner != null);
            return count;
        }

        public static int KillAll()
        {
            int count = 0;
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.IsAlive && t.owner == null)
                {
                    t.Kill();
                    count++;
                }
            }
            s_Tweens.Clear();
            return count;
        }
    }
}
