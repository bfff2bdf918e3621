// Stand-in for DOTween (DG.Tweening): the DO... shortcuts that the game calls on transforms, UI graphics and sprites.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- Transform: position

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default(Vector3);
            return new Tweener(target, duration,
                () => from = target.position,
                p => target.position = Lerp(from, endValue, p));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default(Vector3);
            return new Tweener(target, duration,
                () => from = target.localPosition,
                p => target.localPosition = Lerp(from, endValue, p));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration,
                () => from = target.localPosition.x,
                p =>
                {
                    Vector3 v = target.localPosition;
                    target.localPosition = new Vector3(Lerp(from, endValue, p), v.y, v.z);
                });
        }

        // Moves to endValue while jumping numJumps arcs of jumpPower height (world units) on the way.
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 from = default(Vector3);
            return new Tweener(target, duration,
                () => from = target.position,
                p =>
                {
                    Vector3 v = Lerp(from, endValue, p);
                    target.position = new Vector3(v.x, v.y + JumpHeight(jumpPower, numJumps, p), v.z);
                });
        }

        // ---- Transform: rotation (Euler angles)

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = default(Vector3);
            Vector3 to = endValue;
            return new Tweener(target, duration,
                () =>
                {
                    from = target.eulerAngles;
                    to = RotationEnd(from, endValue, mode);
                },
                p => target.eulerAngles = RotationAt(from, to, endValue, mode, p));
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = default(Vector3);
            Vector3 to = endValue;
            return new Tweener(target, duration,
                () =>
                {
                    from = target.localEulerAngles;
                    to = RotationEnd(from, endValue, mode);
                },
                p => target.localEulerAngles = RotationAt(from, to, endValue, mode, p));
        }

        // ---- Transform: scale

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default(Vector3);
            return new Tweener(target, duration,
                () => from = target.localScale,
                p => target.localScale = Lerp(from, endValue, p));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration,
                () => from = target.localScale.x,
                p =>
                {
                    Vector3 s = target.localScale;
                    target.localScale = new Vector3(Lerp(from, endValue, p), s.y, s.z);
                });
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration,
                () => from = target.localScale.y,
                p =>
                {
                    Vector3 s = target.localScale;
                    target.localScale = new Vector3(s.x, Lerp(from, endValue, p), s.z);
                });
        }

        // Shakes the scale by up to strength, vibrato times, fading out, and ends at the scale it started from.
        // (randomness is not used: the shake's direction is random once.)
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f)
        {
            Vector3 from = default(Vector3);
            Vector3 direction = default(Vector3);
            int shakes = Math.Max(1, vibrato);
            return new Tweener(target, duration,
                () =>
                {
                    from = target.localScale;
                    direction = new Vector3(UnityEngine.Random.Range(0.5f, 1f), UnityEngine.Random.Range(0.5f, 1f), 0f);
                },
                p =>
                {
                    if (p >= 1f)
                    {
                        target.localScale = from;
                        return;
                    }
                    float amount = strength * (1f - p) * (float)Math.Sin(2.0 * Math.PI * shakes * p);
                    target.localScale = new Vector3(from.x + direction.x * amount, from.y + direction.y * amount, from.z + direction.z * amount);
                });
        }

        // ---- RectTransform: anchored position

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 from = default(Vector2);
            return new Tweener(target, duration,
                () => from = target.anchoredPosition,
                p => target.anchoredPosition = Lerp(from, endValue, p));
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration,
                () => from = target.anchoredPosition.x,
                p => target.anchoredPosition = new Vector2(Lerp(from, endValue, p), target.anchoredPosition.y));
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration,
                () => from = target.anchoredPosition.y,
                p => target.anchoredPosition = new Vector2(target.anchoredPosition.x, Lerp(from, endValue, p)));
        }

        // Moves to endValue while jumping numJumps arcs of jumpPower height (UI units) on the way.
        public static Tweener DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector2 from = default(Vector2);
            return new Tweener(target, duration,
                () => from = target.anchoredPosition,
                p =>
                {
                    Vector2 v = Lerp(from, endValue, p);
                    target.anchoredPosition = new Vector2(v.x, v.y + JumpHeight(jumpPower, numJumps, p));
                });
        }

        // ---- Colours

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            Color from = default(Color);
            return new Tweener(target, duration,
                () => from = target.color,
                p => target.color = Lerp(from, endValue, p));
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            Color from = default(Color);
            return new Tweener(target, duration,
                () => from = target.color,
                p => target.color = Lerp(from, endValue, p));
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration,
                () => from = target.color.a,
                p => target.color = WithAlpha(target.color, Lerp(from, endValue, p)));
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration,
                () => from = target.color.a,
                p => target.color = WithAlpha(target.color, Lerp(from, endValue, p)));
        }

        // ---- Image and Text

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration,
                () => from = target.fillAmount,
                p => target.fillAmount = Lerp(from, endValue, p));
        }

        // Types endValue in progressively, a letter at a time.
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            string text = endValue ?? "";
            return new Tweener(target, duration, null,
                p =>
                {
                    int count = (int)Math.Round(text.Length * Math.Min(1f, Math.Max(0f, p)));
                    target.text = text.Substring(0, count);
                });
        }

        // ---- Killing

        // Kills the tweens whose target is this component; returns how many.
        public static int DOKill(this Component target)
        {
            return DOTween.Kill(target);
        }

        // ---- Helpers

        static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t));
        }

        static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
        }

        static Color Lerp(Color a, Color b, float t)
        {
            return new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
        }

        static Color WithAlpha(Color c, float alpha)
        {
            return new Color(c.r, c.g, c.b, alpha);
        }

        // The height of the jumps' arcs at progress p: 0 at the start, at each landing and at the end.
        static float JumpHeight(float jumpPower, int numJumps, float p)
        {
            if (p <= 0f || p >= 1f)
            {
                return 0f;
            }
            int jumps = Math.Max(1, numJumps);
            return jumpPower * Math.Abs((float)Math.Sin(Math.PI * jumps * p));
        }

        // The angles to turn to: Fast takes the shortest way to each end angle, FastBeyond360 the end angles as given.
        static Vector3 RotationEnd(Vector3 from, Vector3 to, RotateMode mode)
        {
            if (mode == RotateMode.FastBeyond360)
            {
                return to;
            }
            return new Vector3(from.x + ShortestTurn(from.x, to.x), from.y + ShortestTurn(from.y, to.y), from.z + ShortestTurn(from.z, to.z));
        }

        // Fast ends on the asked angles themselves (not on an equal angle 360 degrees away).
        static Vector3 RotationAt(Vector3 from, Vector3 to, Vector3 endValue, RotateMode mode, float p)
        {
            if (p >= 1f && mode == RotateMode.Fast)
            {
                return endValue;
            }
            return Lerp(from, to, p);
        }

        static float ShortestTurn(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f)
            {
                d -= 360f;
            }
            else if (d < -180f)
            {
                d += 360f;
            }
            return d;
        }
    }
}
