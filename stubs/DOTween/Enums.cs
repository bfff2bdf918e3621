// Stand-in for DOTween (DG.Tweening): the ease, loop and rotation kinds that the game names, and the ease curves.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InBack,
        OutBack,
        OutQuart,
        InOutQuart,
        InCubic,
        InOutSine
    }

    public enum LoopType
    {
        Restart
    }

    public enum RotateMode
    {
        // Shortest path to the end angles.
        Fast,
        // Straight from the start angles to the end angles, turning more than 360 degrees where they ask it.
        FastBeyond360
    }

    internal static class EaseCurve
    {
        const float BackOvershoot = 1.70158f;

        // Maps the linear progress p (0..1) through the ease; 0 gives 0 and 1 gives 1 exactly.
        public static float Evaluate(Ease ease, float p)
        {
            if (p <= 0f)
            {
                return 0f;
            }
            if (p >= 1f)
            {
                return 1f;
            }
            switch (ease)
            {
                case Ease.InBack:
                    return p * p * ((BackOvershoot + 1f) * p - BackOvershoot);
                case Ease.OutBack:
                    {
                        float q = p - 1f;
                        return q * q * ((BackOvershoot + 1f) * q + BackOvershoot) + 1f;
                    }
                case Ease.OutQuart:
                    {
                        float q = 1f - p;
                        return 1f - q * q * q * q;
                    }
                case Ease.InOutQuart:
                    if (p < 0.5f)
                    {
                        return 8f * p * p * p * p;
                    }
                    else
                    {
                        float q = 1f - p;
                        return 1f - 8f * q * q * q * q;
                    }
                case Ease.InCubic:
                    return p * p * p;
                case Ease.InOutSine:
                    return (float)(1.0 - Math.Cos(Math.PI * p)) * 0.5f;
                default:
                    return p;
            }
        }
    }
}
