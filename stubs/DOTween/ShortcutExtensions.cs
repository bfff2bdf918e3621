// Stand-in for DOTween (DG.Tweening): the DO... shortcuts that the game calls on transforms, UI graphics and sprites.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// DOTween's own shortcuts take optional arguments, such as snapping on DOMove, DOLocalMove,
    /// DOAnchorPos and DOJump, that these stubs leave out.
    /// </summary>
    public static class ShortcutExtensions
    {
        // ---- Transform: position

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, duration, () => target.position, v => target.position = v, endValue, Lerp);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, duration, () => target.localPosition, v => target.localPosition = v, endValue, Lerp);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return To(target, duration, () => target.localPosition.x,
                x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, Lerp);
        }

        // Moves to endValue while jumping numJumps arcs of jumpPower height (world units) on the way.
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            // DOTween's DOJump returns a Sequence whose height rises and falls on quadratic eases;
            // this stub returns one Tweener whose arcs follow an absolute sine.
            return To(target, duration, () => target.position, v => target.position = v, endValue,
                (a, b, p) => Lerp(a, b, p) + new Vector3(0f, JumpHeight(jumpPower, numJumps, p), 0f));
        }

        // ---- Transform: rotation (Euler angles)

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return To(target, duration, () => target.eulerAngles, v => target.eulerAngles = v, endValue, (a, b, p) => RotationAt(a, b, mode, p));
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return To(target, duration, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, (a, b, p) => RotationAt(a, b, mode, p));
        }

        // ---- Transform: scale

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, duration, () => target.localScale, v => target.localScale = v, endValue, Lerp);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return To(target, duration, () => target.localScale.x,
                x => target.localScale = new Vector3(x, target.localScale.y, target.localScale.z), endValue, Lerp);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return To(target, duration, () => target.localScale.y,
                y => target.localScale = new Vector3(target.localScale.x, y, target.localScale.z), endValue, Lerp);
        }

        // Shakes the scale by up to strength, vibrato times, fading out, and ends at the scale it started from.
        // (randomness is not used: the shake's direction is random once.)
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f)
        {
            Vector3 direction = new Vector3(UnityEngine.Random.Range(0.5f, 1f), UnityEngine.Random.Range(0.5f, 1f), 0f);
            int shakes = Math.Max(1, vibrato);
            return To(target, duration, () => target.localScale, v => target.localScale = v, Vector3.zero,
                (from, unused, p) => p >= 1f ? from : from + direction * (strength * (1f - p) * (float)Math.Sin(2.0 * Math.PI * shakes * p)));
        }

        // ---- RectTransform: anchored position

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return To(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, Vector2.LerpUnclamped);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return To(target, duration, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, Lerp);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return To(target, duration, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, Lerp);
        }

        // Moves to endValue while jumping numJumps arcs of jumpPower height (UI units) on the way.
        public static Tweener DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration)
        {
            // As with DOJump, DOTween's DOJumpAnchorPos returns a Sequence rather than this single
            // Tweener.
            return To(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue,
                (a, b, p) => Vector2.LerpUnclamped(a, b, p) + new Vector2(0f, JumpHeight(jumpPower, numJumps, p)));
        }

        // ---- Colours

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return To(target, duration, () => target.color, c => target.color = c, endValue, Lerp);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return To(target, duration, () => target.color, c => target.color = c, endValue, Lerp);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return To(target, duration, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, Lerp);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return To(target, duration, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, Lerp);
        }

        // ---- Image and Text

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return To(target, duration, () => target.fillAmount, f => target.fillAmount = f, endValue, Lerp);
        }

        // Types endValue in progressively, a letter at a time.
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            string text = endValue ?? "";
            // Rich-text tags are cut like any other letters here, while DOTween's DOText, with
            // rich text on by default, keeps tags whole.
            return new Tweener(target, duration, null,
                p =>
                {
                    int count = (int)Math.Round(text.Length * Math.Min(1f, Math.Max(0f, p)));
                    target.text = text.Substring(0, count);
                });
        }

        // A tween of one value, from what it is when the tween starts to endValue.
        static Tweener To<T>(object target, float duration, Func<T> get, Action<T> set, T endValue, Func<T, T, float, T> lerp)
        {
            T from = default(T);
            return new Tweener(target, duration, () => from = get(), p => set(lerp(from, endValue, p)));
        }

        // ---- Killing

        // Kills the tweens whose target is this component; returns how many.
        public static int DOKill(this Component target)
        {
            // DOTween's DOKill also takes an optional complete flag that finishes the tweens
            // first; this stub always kills without completing them.
            return DOTween.Kill(target);
        }

        // ---- Helpers

        static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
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

        // Fast turns the shortest way to the end angles and ends on them; FastBeyond360 turns through the angles as given.
        static Vector3 RotationAt(Vector3 from, Vector3 to, RotateMode mode, float p)
        {
            if (mode == RotateMode.FastBeyond360)
            {
                return Lerp(from, to, p);
            }
            if (p >= 1f)
            {
                return to;
            }
            return Lerp(from, new Vector3(from.x + ShortestTurn(from.x, to.x), from.y + ShortestTurn(from.y, to.y), from.z + ShortestTurn(from.z, to.z)), p);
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
