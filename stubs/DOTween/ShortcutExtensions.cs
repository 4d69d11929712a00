// Stand-in for DOTween: the shortcut tweens on transforms and renderers that the game calls.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return F(target, () => target.position.x, x => target.position = With(target.position, 0, x), endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return F(target, () => target.position.y, y => target.position = With(target.position, 1, y), endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return F(target, () => target.localPosition.x, x => target.localPosition = With(target.localPosition, 0, x), endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return F(target, () => target.localPosition.y, y => target.localPosition = With(target.localPosition, 1, y), endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, Vector3.one * endValue, duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // Only endValue.z is tweened, and x and y keep their current values. DOTween's
            // DORotate and DOLocalRotate turn all three axes.
            return Angle(target, false, endValue.z, mode, duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Angle(target, true, endValue.z, mode, duration);
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            // Only the z of the quaternion's euler angles is tweened, as a plain angle, while
            // DOTween turns the whole rotation.
            return Angle(target, false, endValue.eulerAngles.z, RotateMode.Fast, duration);
        }

        // numJumps arcs of height jumpPower on y while moving from the start to the end
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            var s = new Sequence();
            int jumps = Math.Max(numJumps, 1);
            Vector3 from = Vector3.zero, to = Vector3.zero;
            s.begin = () =>
            {
                from = target.position;
                to = s.relative ? from + endValue : endValue;
            };
            s.apply = e =>
            {
                float f = Mathf.Repeat(e * jumps, 1f);
                target.position = Vector3.LerpUnclamped(from, to, e) + Vector3.up * (4f * jumpPower * f * (1f - f));
            };
            return DOTween.Add(s, target, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return F(target, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return F(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration);
        }

        // Kills the tweens whose target is this component (complete: jumps them to their end first)
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTweenComponent.Kill(target, complete);
        }

        private static Tweener V3(Component target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            return DOTween.Make(target, duration, get, set, (a, rel) => rel ? a + end : end, Vector3.LerpUnclamped);
        }

        private static Tweener F(Component target, Func<float> get, Action<float> set, float end, float duration)
        {
            return DOTween.Make(target, duration, get, set, (a, rel) => rel ? a + end : end, Mathf.LerpUnclamped);
        }

        // The z angle: relative by exactly the amount, Fast the shortest way, FastBeyond360 to the value as given
        private static Tweener Angle(Transform t, bool local, float end, RotateMode mode, float duration)
        {
            return DOTween.Make(t, duration, () => (local ? t.localEulerAngles : t.eulerAngles).z,
                z =>
                {
                    if (local)
                    {
                        t.localEulerAngles = With(t.localEulerAngles, 2, z);
                    }
                    else
                    {
                        t.eulerAngles = With(t.eulerAngles, 2, z);
                    }
                },
                (a, rel) => rel ? a + end : mode == RotateMode.Fast ? a + Mathf.DeltaAngle(a, end) : end,
                Mathf.LerpUnclamped);
        }

        private static Vector3 With(Vector3 v, int axis, float value)
        {
            return new Vector3(axis == 0 ? value : v.x, axis == 1 ? value : v.y, axis == 2 ? value : v.z);
        }
    }
}
