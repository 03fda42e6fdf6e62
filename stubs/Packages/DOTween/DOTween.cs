// Stand-in for DOTween (DG.Tweening): DOTween.To and Sequence, DOVirtual, the settings and shortcut extensions the game calls.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Holds only some of DOTween's eases and begins at Linear with no Unset member, so these
    /// numeric values differ from DOTween's Ease enum, where Unset is 0 and eases such as OutQuart,
    /// the Elastic family and Flash also exist.
    /// </summary>
    public enum Ease
    {
        Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InBack, OutBack, InBounce, OutBounce, InOutBounce
    }

    /// <summary>
    /// DOTween also has WorldAxisAdd and LocalAxisAdd; this stub has only these two modes.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    /// <summary>
    /// DOTween also has W = 16; the four values here match DOTween's.
    /// </summary>
    public enum AxisConstraint { None = 0, X = 2, Y = 4, Z = 8 }

    public static class DOTween
    {
        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, t =>
            {
                var from = t.getter();
                var to = t.isRelative ? from + t.endValue : t.endValue;
                return p => t.setter(from + (to - from) * p);
            });

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, t =>
            {
                var from = t.getter();
                var to = t.isRelative ? from + t.endValue : t.endValue;
                var axis = t.plugOptions.axisConstraint;
                return p =>
                {
                    var v = Vector3.LerpUnclamped(from, to, p);
                    if (axis != AxisConstraint.None)
                    {
                        var current = t.getter();
                        if (axis == AxisConstraint.X) current.x = v.x;
                        else if (axis == AxisConstraint.Y) current.y = v.y;
                        else current.z = v.z;
                        v = current;
                    }
                    t.setter(v);
                };
            });

        /// <summary>Rotation by Euler angles: Fast turns each axis the shortest way, FastBeyond360 goes the whole way given.</summary>
        internal static TweenerCore<Quaternion, Vector3, QuaternionOptions> ToRotation(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode)
        {
            var tween = new TweenerCore<Quaternion, Vector3, QuaternionOptions>(getter, setter, endValue, duration, t =>
            {
                var from = t.getter().eulerAngles;
                var to = t.isRelative ? from + t.endValue : t.endValue;
                if (!t.isRelative && t.plugOptions.rotateMode == RotateMode.Fast)
                    to = from + new Vector3(Mathf.DeltaAngle(from.x, to.x), Mathf.DeltaAngle(from.y, to.y), Mathf.DeltaAngle(from.z, to.z));
                return p => t.setter(Quaternion.Euler(Vector3.LerpUnclamped(from, to, p)));
            });
            tween.plugOptions.rotateMode = mode;
            return tween;
        }

        public static Sequence Sequence() => new Sequence();
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            var value = from;
            return DOTween.To(() => value, x => { value = x; onVirtualUpdate?.Invoke(x); }, to, duration);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.easeType = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null && !t.started) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t == null || t.started) return t;
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (t != null && !t.started) t.isRelative = isRelative; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.independentUpdate = isIndependentUpdate; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { if (t != null && t.active) t.playing = true; return t; }
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete) t.CompleteNow();
            if (t.active) t.KillNow();
        }
    }

    public static class ShortcutExtensions
    {
        static T On<T>(this T tween, object target) where T : Tween { tween.target = target; return tween; }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration).On(target);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.position, x => target.position = x, endValue, duration).On(target);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration).On(target);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            var tween = DOTween.To(() => target.localPosition, x => target.localPosition = x, new Vector3(0, endValue, 0), duration).On(target);
            tween.plugOptions.axisConstraint = AxisConstraint.Y;
            return tween;
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.ToRotation(() => target.localRotation, x => target.localRotation = x, endValue, duration, mode).On(target);
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { public AxisConstraint axisConstraint; }
    public struct QuaternionOptions { public RotateMode rotateMode; }
}
