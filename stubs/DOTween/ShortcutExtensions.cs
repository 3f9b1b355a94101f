// Small working replacement for DOTween (DG.Tweening): the shortcuts the game calls on transforms and sprites.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener Vector(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end)
        {
            Vector3 from = Vector3.zero, to = Vector3.zero;
            return DOTween.To(target, duration, () => { from = get(); to = end(from); },
                (e, loop) => set(Vector3.LerpUnclamped(from, to, e) + (to - from) * loop));
        }

        static Tweener By(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 by)
        {
            float last = 0f;
            return DOTween.To(target, duration, null, (e, loop) =>
            {
                set(get() + by * (e - last));
                last = e;
            });
        }

        /// <summary>
        /// In this stub the snapping argument is ignored, here and in every other shortcut that
        /// takes one. DOTween rounds the tweened values to whole numbers when snapping is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, duration, () => target.position, v => target.position = v, s => endValue);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, duration, () => target.position, v => target.position = v, s => new Vector3(endValue, s.y, s.z));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, duration, () => target.localPosition, v => target.localPosition = v, s => endValue);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, duration, () => target.localPosition, v => target.localPosition = v, s => new Vector3(endValue, s.y, s.z));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, duration, () => target.localPosition, v => target.localPosition = v, s => new Vector3(s.x, endValue, s.z));
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, duration, () => target.localPosition, v => target.localPosition = v, s => new Vector3(s.x, s.y, endValue));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, duration, () => target.localScale, v => target.localScale = v, s => endValue);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Vector(target, duration, () => target.localScale, v => target.localScale = v, s => new Vector3(s.x, endValue, s.z));
        }

        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            return By(target, duration, () => target.position, v => target.position = v, byValue);
        }

        public static Tweener DOBlendableScaleBy(this Transform target, Vector3 byValue, float duration)
        {
            return By(target, duration, () => target.localScale, v => target.localScale = v, byValue);
        }

        static Tweener Rotate(Transform target, float duration, bool local, Vector3 endValue, RotateMode mode)
        {
            Func<Quaternion> get = () => local ? target.localRotation : target.rotation;
            Action<Quaternion> set = q => { if (local) target.localRotation = q; else target.rotation = q; };
            Quaternion from = Quaternion.identity, to = Quaternion.Euler(endValue);
            Vector3 fromEuler = Vector3.zero;
            return DOTween.To(target, duration, () => { from = get(); fromEuler = from.eulerAngles; }, (e, loop) =>
            {
                // Only Fast uses a quaternion slerp. Every other mode, loops included,
                // interpolates Euler angles toward endValue as an absolute end. DOTween's
                // WorldAxisAdd and LocalAxisAdd instead add endValue to the current rotation.
                if (mode == RotateMode.Fast && loop == 0) set(Quaternion.SlerpUnclamped(from, to, e));
                else set(Quaternion.Euler(fromEuler + (endValue - fromEuler) * (e + loop)));
            });
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, duration, false, endValue, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, duration, true, endValue, mode);
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            Quaternion from = Quaternion.identity;
            return DOTween.To(target, duration, () => from = target.rotation, (e, loop) => target.rotation = Quaternion.SlerpUnclamped(from, endValue, e));
        }

        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            var jump = DOTween.To(target, duration, () => from = target.position, (e, loop) =>
            {
                float hop = e * Math.Max(1, numJumps) % 1f;
                target.position = Vector3.LerpUnclamped(from, endValue, e) + Vector3.up * (jumpPower * 4f * hop * (1f - hop));
            }).SetEase(Ease.Linear);
            var s = DOTween.Sequence();
            s.target = target;
            return s.Append(jump);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Vector3 from = Vector3.zero;
            return DOTween.To(target, duration, () => from = target.position, (e, loop) =>
            {
                // vibrato and randomness are ignored in this stub. Each frame takes a fresh random
                // X and Y offset. DOTween uses those arguments to set the number and spread of the
                // shakes.
                float amount = e >= 1f ? 0f : strength * (fadeOut ? 1f - e : 1f);
                target.position = from + new Vector3(UnityEngine.Random.Range(-amount, amount), UnityEngine.Random.Range(-amount, amount), 0f);
            }).SetEase(Ease.Linear);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Vector3 from = Vector3.zero;
            // elasticity is ignored in this stub, unlike DOTween, where it sets how far the punch
            // swings back past the start.
            return DOTween.To(target, duration, () => from = target.localScale,
                (e, loop) => target.localScale = from + punch * ((1f - e) * (float)Math.Sin(e * Math.PI * vibrato))).SetEase(Ease.Linear);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.ForTarget(target, t => t.Kill(complete));
        }

        public static int DOPause(this Component target)
        {
            return DOTween.ForTarget(target, t => t.playing = false);
        }

        public static int DOPlay(this Component target)
        {
            return DOTween.ForTarget(target, t => t.playing = true);
        }
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            Color from = Color.white;
            return DOTween.To(target, duration, () => from = target.color, (e, loop) => target.color = Color.LerpUnclamped(from, endValue, e));
        }
    }
}
