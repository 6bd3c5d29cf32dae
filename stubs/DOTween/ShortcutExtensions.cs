// Stand-in for DOTween's shortcut extensions on Transform, Camera and the UI Image (DO... and DOKill).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// The snapping argument is ignored here; in DOTween, true snaps every value to whole
        /// numbers as it tweens.
        /// </summary>
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(target, duration, endValue, () => target.position, v => target.position = v);
        }

        public static Tween DOMoveY(this Transform target, float endValue, float duration)
        {
            return To(target, duration, endValue, () => target.position.y,
                y => target.position = new Vector3(target.position.x, y, target.position.z));
        }

        public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(target, duration, endValue, () => target.localPosition, v => target.localPosition = v);
        }

        public static Tween DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return To(target, duration, endValue, () => target.localPosition.x,
                x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z));
        }

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return To(target, duration, endValue, () => target.localPosition.y,
                y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z));
        }

        public static Tween DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, duration, endValue, mode, () => target.eulerAngles, v => target.eulerAngles = v);
        }

        public static Tween DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, duration, endValue, mode, () => target.localEulerAngles, v => target.localEulerAngles = v);
        }

        public static Tween DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            // This stub converts the target to Euler angles and tweens them in Fast mode, whereas
            // DOTween tweens the rotation as a quaternion.
            return DORotate(target, endValue.eulerAngles, duration);
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, duration, endValue, () => target.localScale, v => target.localScale = v);
        }

        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tween DOFillAmount(this Image target, float endValue, float duration)
        {
            return To(target, duration, endValue, () => target.fillAmount, v => target.fillAmount = v);
        }

        public static Tween DOFade(this Image target, float endValue, float duration)
        {
            return To(target, duration, endValue, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            });
        }

        public static Tween DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return To(target, duration, endValue, () => target.orthographicSize, v => target.orthographicSize = v);
        }

        /// <summary>Kills the tweens of this component; complete jumps them to their end and runs OnComplete.</summary>
        public static void DOKill(this Component target, bool complete = false)
        {
            DOTween.Kill(target, complete);
        }

        private static Tween To(Component target, float duration, float endValue, Func<float> getter, Action<float> setter)
        {
            return new Tween(target, duration, () =>
            {
                float from = getter();
                return p => setter(from + (endValue - from) * p);
            });
        }

        private static Tween To(Component target, float duration, Vector3 endValue, Func<Vector3> getter, Action<Vector3> setter)
        {
            return new Tween(target, duration, () =>
            {
                Vector3 from = getter();
                return p => setter(from + (endValue - from) * p);
            });
        }

        /// <summary>Euler angles from the start angles to the end the mode gives.</summary>
        private static Tween Rotate(Transform target, float duration, Vector3 endValue, RotateMode mode, Func<Vector3> getter, Action<Vector3> setter)
        {
            return new Tween(target, duration, () =>
            {
                Vector3 from = getter();
                Vector3 to = endValue;
                if (mode == RotateMode.WorldAxisAdd)
                {
                    // In this stub, WorldAxisAdd just adds the end value to the start Euler
                    // angles, whereas DOTween applies it as a rotation about the world axes, as
                    // Transform.Rotate with Space.World does.
                    to = from + endValue;
                }
                else if (mode == RotateMode.Fast)
                {
                    to = new Vector3(Nearest(from.x, to.x), Nearest(from.y, to.y), Nearest(from.z, to.z));
                }
                return p => setter(from + (to - from) * p);
            });
        }

        /// <summary>The angle equal to to (mod 360) that is nearest to from.</summary>
        private static float Nearest(float from, float to)
        {
            return from + ((to - from) % 360f + 540f) % 360f - 180f;
        }
    }
}
