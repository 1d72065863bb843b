// Stand-in for DOTween (DG.Tweening): the shortcut tweens on engine and TextMesh Pro components.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum RotateMode
    {
        Fast,
        LocalAxisAdd
    }

    /// <summary>Shortcut tweens; each keeps its component as target (DOKill / DORestart find them by it).</summary>
    public static class Shortcuts
    {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, duration, () => target.position, v => target.position = v, endValue);
        }

        public static Tween DOMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, duration, () => target.position.x,
                x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue);
        }

        public static Tween DOMoveY(this Transform target, float endValue, float duration)
        {
            return Float(target, duration, () => target.position.y,
                y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue);
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, duration, () => target.localScale, v => target.localScale = v, endValue);
        }

        public static Tween DOScaleX(this Transform target, float endValue, float duration)
        {
            return Float(target, duration, () => target.localScale.x,
                x => { Vector3 s = target.localScale; s.x = x; target.localScale = s; }, endValue);
        }

        /// <summary>Fast turns the world angles the short way; LocalAxisAdd adds endValue to the local angles.</summary>
        public static Tween DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                return V3(target, duration, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue)
                    .SetRelative();
            }
            return Run(target, duration, () => target.eulerAngles, v => target.eulerAngles = v, endValue,
                (a, b, k) => a + new Vector3(DeltaAngle(a.x, b.x), DeltaAngle(a.y, b.y), DeltaAngle(a.z, b.z)) * k,
                (a, b) => a + b);
        }

        /// <summary>Swings the scale towards punch and back, dying out, ending at the start scale.</summary>
        public static Tween DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Wobble(target, duration, () => target.localScale, v => target.localScale = v,
                k => punch * (Swing(k, vibrato, elasticity) * (1f - k)));
        }

        /// <summary>Swings the local angles towards punch and back, dying out, ending at the start angles.</summary>
        public static Tween DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Wobble(target, duration, () => target.localEulerAngles, v => target.localEulerAngles = v,
                k => punch * (Swing(k, vibrato, elasticity) * (1f - k)));
        }

        /// <summary>Shakes the position within strength (each axis at its own rate), dying out, ending at the start.</summary>
        public static Tween DOShakePosition(this Transform target, float duration, Vector3 strength)
        {
            // Each axis follows a fixed sine wave at its own rate (1, 1.37 and 1.61 times), so the
            // shake is the same on every run. DOTween's shake instead picks random directions, and
            // it also takes vibrato and randomness arguments, which are not offered here.
            return Wobble(target, duration, () => target.position, v => target.position = v,
                k => new Vector3(strength.x * Swing(k, 10, 1f), strength.y * Swing(k * 1.37f, 10, 1f),
                    strength.z * Swing(k * 1.61f, 10, 1f)) * (1f - k));
        }

        public static void DOKill(this Transform target, bool complete = false)
        {
            DOTween.KillTarget(target, complete);
        }

        public static void DORestart(this Transform target, bool includeDelay = true)
        {
            DOTween.RestartTarget(target, includeDelay);
        }

        public static Tween DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return Run(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue,
                (a, b, k) => a + (b - a) * k, (a, b) => a + b);
        }

        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Float(target, duration, () => target.anchoredPosition.y,
                y => { Vector2 p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue);
        }

        public static Tween DOFade(this Image target, float endValue, float duration)
        {
            return Fade(target, duration, () => target.color, c => target.color = c, endValue);
        }

        public static Tween DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Fade(target, duration, () => target.color, c => target.color = c, endValue);
        }

        /// <summary>Fades a TextMeshPro or TextMeshProUGUI.</summary>
        public static Tween DOFade(this TMP_Text target, float endValue, float duration)
        {
            return Fade(target, duration, () => target.color, c => target.color = c, endValue);
        }

        public static Tween DOFontSize(this TMP_Text target, float endValue, float duration)
        {
            return Float(target, duration, () => target.fontSize, s => target.fontSize = s, endValue);
        }

        public static Tween DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return Float(target, duration, () => target.orthographicSize, s => target.orthographicSize = s, endValue);
        }

        /// <summary>
        /// A tween from the value read at its start to endValue (or start + endValue when relative).
        /// </summary>
        internal static Tween Run<T>(UnityEngine.Object target, float duration, Func<T> getter, Action<T> setter, T endValue,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            var tween = new ValueTween(target, duration);
            T from = default(T);
            T to = default(T);
            tween.setup = () =>
            {
                from = getter();
                to = tween.relative ? add(from, endValue) : endValue;
            };
            tween.apply = k => setter(lerp(from, to, k));
            return tween;
        }

        internal static Tween Float(UnityEngine.Object target, float duration, Func<float> getter, Action<float> setter, float endValue)
        {
            return Run(target, duration, getter, setter, endValue, (a, b, k) => a + (b - a) * k, (a, b) => a + b);
        }

        private static Tween V3(UnityEngine.Object target, float duration, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue)
        {
            return Run(target, duration, getter, setter, endValue, (a, b, k) => a + (b - a) * k, (a, b) => a + b);
        }

        private static Tween Fade(UnityEngine.Object target, float duration, Func<Color> getter, Action<Color> setter, float endValue)
        {
            return Float(target, duration, () => getter().a, a => { Color c = getter(); c.a = a; setter(c); }, endValue);
        }

        /// <summary>Start value plus an offset that is zero at both ends.</summary>
        private static Tween Wobble(Transform target, float duration, Func<Vector3> getter, Action<Vector3> setter, Func<float, Vector3> offset)
        {
            var tween = new ValueTween(target, duration);
            Vector3 from = default(Vector3);
            tween.setup = () => from = getter();
            tween.apply = k => setter(k >= 1f ? from : from + offset(k));
            return tween;
        }

        /// <summary>A wave with vibrato swings over k in 0..1; swings back are scaled by elasticity.</summary>
        private static float Swing(float k, int vibrato, float elasticity)
        {
            float s = Mathf.Sin(k * Mathf.PI * 2f * Math.Max(vibrato, 1));
            return s < 0f ? s * elasticity : s;
        }

        /// <summary>The shortest signed turn from angle a to angle b, in -180..180.</summary>
        private static float DeltaAngle(float a, float b)
        {
            float d = (b - a) % 360f;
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
