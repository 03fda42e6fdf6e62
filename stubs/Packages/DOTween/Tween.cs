// Stand-in for DOTween (DG.Tweening): Tween, Tweener, TweenerCore and Sequence, advanced on the player loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Host;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    /// <summary>
    /// DOTween also has Incremental loops; this stub has only Restart and Yoyo.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    /// <summary>A tween or sequence: a delay, then loops of one duration, rendered through its ease.</summary>
    public abstract class Tween
    {
        internal float duration, delay, delayElapsed, loopPosition;
        internal int loops = 1, completedLoops;
        readonly int createdFrame = Time.frameCount;
        internal LoopType loopType;
        internal Ease easeType;
        internal bool isRelative, independentUpdate;
        internal bool active = true, playing = true, started, completed;
        internal Sequence sequenceParent;
        internal object target;
        internal TweenCallback onStart, onUpdate, onComplete;

        internal Tween(Ease ease)
        {
            easeType = ease;
            TweenManager.Add(this);
        }

        /// <summary>Captures the start values; called once, when the tween first starts.</summary>
        internal abstract void Startup();
        /// <summary>Renders the state at a position within one loop (0..duration).</summary>
        internal abstract void Render(float position);
        /// <summary>A Restart loop begins again: put what the loop changed back to its start.</summary>
        internal virtual void Rewind() { }

        internal bool TargetGone => target is UnityEngine.Object o && o == null;
        internal float Eased(float position) => Easing.Evaluate(easeType, duration > 0 ? position / duration : 1f);

        internal void Start()
        {
            if (started) return;
            started = true;
            Startup();
            Call(onStart);
        }

        /// <summary>One frame of a top-level tween (from the frame after it was made): the delay first, then the loops.</summary>
        internal void Step(float dt)
        {
            if (!active || !playing || createdFrame == Time.frameCount) return;
            if (TargetGone) { KillNow(); return; }
            if (!started)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                Start();
                if (!active) return;
            }
            Advance(dt);
        }

        internal void Advance(float dt)
        {
            while (active && !completed)
            {
                var left = duration - loopPosition;
                if (dt < left)
                {
                    loopPosition += dt;
                    RenderLoop();
                    Call(onUpdate);
                    return;
                }
                dt -= left;
                loopPosition = duration;
                RenderLoop();
                completedLoops++;
                if (loops >= 0 && completedLoops >= loops)
                {
                    Call(onUpdate);
                    completed = true;
                    Call(onComplete);
                    if (active) KillNow();
                    return;
                }
                loopPosition = 0;
                if (loopType == LoopType.Restart) Rewind();
                if (duration <= 0) { RenderLoop(); Call(onUpdate); return; }
            }
        }

        void RenderLoop() => Render(loopType == LoopType.Yoyo && completedLoops % 2 == 1 ? duration - loopPosition : loopPosition);

        /// <summary>A tween nested in a sequence is placed at a local time by its parent.</summary>
        internal void Seek(float local)
        {
            if (local >= duration * loops)
            {
                if (completed) return;
                completedLoops = loops - 1;
                loopPosition = duration;
                RenderLoop();
                completedLoops++;
                Call(onUpdate);
                completed = true;
                Call(onComplete);
                return;
            }
            completed = false;
            completedLoops = duration > 0 ? (int)(local / duration) : 0;
            loopPosition = local - completedLoops * duration;
            RenderLoop();
            Call(onUpdate);
        }

        internal void CompleteNow()
        {
            if (!active || completed || loops < 0) return;
            if (!started) Start();
            Advance(duration * loops - (completedLoops * duration + loopPosition));
        }

        internal virtual void KillNow()
        {
            active = false;
            TweenManager.Remove(this);
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public abstract class Tweener : Tween
    {
        /// <summary>
        /// Every tweener starts at OutQuad, a fixed value in this stub; DOTween takes
        /// DOTween.defaultEaseType, which is OutQuad unless the settings change it.
        /// </summary>
        internal Tweener() : base(Ease.OutQuad) { }
    }

    /// <summary>A timeline of tweens: each runs at its place in the sequence's time.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();

        internal Sequence() : base(Ease.Linear) { }

        internal Sequence Insert(float at, Tween t)
        {
            if (t == null || !t.active) return this;
            TweenManager.Remove(t);
            t.sequenceParent = this;
            if (t.loops < 0) t.loops = 1; // a nested tween cannot loop forever
            items.Add((at, t));
            duration = Math.Max(duration, at + t.duration * t.loops);
            return this;
        }

        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        internal override void Startup() { }

        internal override void Render(float position)
        {
            var time = Eased(position) * duration;
            foreach (var (at, child) in items)
            {
                if (!child.active || child.TargetGone) continue;
                var local = time - at;
                if (local < 0) continue;
                if (!child.started) child.Start();
                child.Seek(local);
            }
        }

        internal override void Rewind()
        {
            for (var i = items.Count - 1; i >= 0; i--)
            {
                var child = items[i].tween;
                if (!child.started || !child.active || child.TargetGone) continue;
                child.completed = false;
                child.completedLoops = 0;
                child.loopPosition = 0;
                child.Render(0);
            }
        }

        internal override void KillNow()
        {
            base.KillNow();
            foreach (var (_, child) in items) if (child.active) child.KillNow();
        }
    }

    /// <summary>Runs the top-level tweens once a frame, after Update, by scaled or unscaled time.</summary>
    static class TweenManager
    {
        static readonly List<Tween> running = new List<Tween>();

        static TweenManager()
        {
            Engine.AfterUpdate += Update;
            Engine.Resetting += running.Clear;
        }

        internal static void Add(Tween t) => running.Add(t);
        internal static void Remove(Tween t) => running.Remove(t);

        static void Update()
        {
            if (running.Count == 0) return;
            foreach (var t in running.ToArray())
            {
                if (!t.active || t.sequenceParent != null) continue;
                try { t.Step(t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.KillNow();
                }
            }
        }
    }

    static class Easing
    {
        const float Back = 1.70158f;

        public static float Evaluate(Ease ease, float t)
        {
            t = Mathf.Clamp01(t);
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (2 - 2 * t) * (2 - 2 * t) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(2 - 2 * t, 3) / 2;
                case Ease.InBack: return (Back + 1) * t * t * t - Back * t * t;
                case Ease.OutBack: return 1 + (Back + 1) * Mathf.Pow(t - 1, 3) + Back * (t - 1) * (t - 1);
                case Ease.InBounce: return 1 - OutBounce(1 - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1 - OutBounce(1 - 2 * t)) / 2 : (1 + OutBounce(2 * t - 1)) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween of a value read by a getter and written by a setter; the plugin turns eased progress into values.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal readonly DOGetter<T1> getter;
        internal readonly DOSetter<T1> setter;
        internal readonly T2 endValue;
        internal TPlugOptions plugOptions;
        readonly Func<TweenerCore<T1, T2, TPlugOptions>, Action<float>> plugin;
        Action<float> apply;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<TweenerCore<T1, T2, TPlugOptions>, Action<float>> plugin)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = Math.Max(0, duration);
            this.plugin = plugin;
        }

        internal override void Startup() => apply = plugin(this);
        internal override void Render(float position) => apply?.Invoke(Eased(position));
    }
}
