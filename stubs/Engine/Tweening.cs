// Part of the engine stand-in: DG.Tweening (DOTween). Tweens run on the stand-in's frame loop from the frame after
// they are created; every Ease is played as linear. A tween reads its start value when it starts (for a sequence
// part: when the sequence reaches it). Completed or killed tweens are dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Linear, InSine, OutSine, OutQuad, InExpo, InBack, InOutBack, OutBounce }

    public enum RotateMode { Fast, WorldAxisAdd }

    public abstract class Tween
    {
        internal float delay, duration, time;
        internal bool started, completed, killed, nested;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal object target;

        internal virtual float FullDuration { get { return delay + duration; } }
        internal abstract void Startup();
        internal abstract void Apply(float localTime);

        /// <summary>Moves the tween to t seconds after its start (delay included); fires callbacks on the way.</summary>
        internal void Goto(float t)
        {
            if (killed || completed || t < delay) return;
            try
            {
                if (!started) { started = true; Startup(); }
                float local = Math.Min(t - delay, duration);
                Apply(local);
                if (local >= duration) { completed = true; onComplete?.Invoke(); }
            }
            catch (Exception e) { completed = true; Rt.Report(e); }
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> setup;
        Action<float> apply;
        internal Tweener(float duration, Func<Action<float>> setup) { this.duration = Math.Max(0f, duration); this.setup = setup; }
        internal override void Startup() { apply = setup(); }
        internal override void Apply(float localTime) { apply(duration <= 0 ? 1f : localTime / duration); }
    }

    public sealed class Sequence : Tween
    {
        sealed class Part { public float at; public Tween tween; public TweenCallback callback; public bool fired; }
        readonly List<Part> parts = new List<Part>();
        internal float appendAt, lastAt;

        internal void Add(float at, Tween t, TweenCallback cb)
        {
            if (t != null) { t.nested = true; DOTween.active.Remove(t); }
            var p = new Part { at = at, tween = t, callback = cb };
            int i = parts.Count;
            while (i > 0 && parts[i - 1].at > at) i--;
            parts.Insert(i, p);
            duration = Math.Max(duration, at + (t == null ? 0f : t.FullDuration));
        }

        internal override void Startup() { }
        internal override void Apply(float localTime)
        {
            foreach (var p in parts.ToArray())
            {
                if (localTime < p.at) break;
                if (p.tween != null) p.tween.Goto(localTime - p.at);
                else if (!p.fired) { p.fired = true; p.callback?.Invoke(); }
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        internal static T Play<T>(T t, object target = null) where T : Tween { t.target = target; active.Add(t); return t; }
        internal static void Tick(float dt)
        {
            foreach (var t in active.ToArray())
            {
                if (t.nested || t.killed || t.completed) { active.Remove(t); continue; }
                t.time += dt;
                t.Goto(t.time);
                if (t.killed || t.completed) active.Remove(t);
            }
        }
        internal static void Clear() { active.Clear(); }

        public static Sequence Sequence() { return Play(new Sequence()); }
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Play(new Tweener(duration, () =>
            {
                float s = getter();
                return p => setter(s + (endValue - s) * p);
            }));
        }
        /// <summary>Kills the running (not nested) tweens of target (all of them when target is null).</summary>
        public static int Kill(object target, bool complete = false)
        {
            var list = active.FindAll(t => target == null || t.target == target);
            foreach (var t in list) t.Kill(complete);
            return list.Count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.lastAt = s.appendAt;
            s.Add(s.appendAt, t, null);
            s.appendAt += t.FullDuration;
            return s;
        }
        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Add(s.lastAt, t, null);
            s.appendAt = Math.Max(s.appendAt, s.lastAt + t.FullDuration);
            return s;
        }
        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.appendAt += interval;
            s.lastAt = s.appendAt;
            s.duration = Math.Max(s.duration, s.appendAt);
            return s;
        }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Add(s.appendAt, null, callback);
            return s;
        }
        public static Sequence PrependCallback(this Sequence s, TweenCallback callback)
        {
            s.Add(-1f, null, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static bool IsPlaying(this Tween t) { return !t.killed && !t.completed; }
        public static void Kill(this Tween t, bool complete = false)
        {
            if (complete && !t.killed) t.Goto(float.MaxValue);
            t.killed = true;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener V3(object target, float duration, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end)
        {
            return DOTween.Play(new Tweener(duration, () =>
            {
                var s = get();
                var e = end(s);
                return p => set(Vector3.LerpUnclamped(s, e, p));
            }), target);
        }
        static Vector3 With(Vector3 v, int axis, float value) { if (axis == 0) v.x = value; else if (axis == 1) v.y = value; else v.z = value; return v; }

        /// <summary>
        /// The snapping argument here and in the other move shortcuts is ignored, whereas DOTween
        /// rounds the tweened values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        { return V3(t, duration, () => t.position, v => t.position = v, s => endValue); }
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        { return V3(t, duration, () => t.position, v => t.position = v, s => With(s, 1, endValue)); }
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        { return V3(t, duration, () => t.localPosition, v => t.localPosition = v, s => endValue); }
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
        { return V3(t, duration, () => t.localPosition, v => t.localPosition = v, s => With(s, 0, endValue)); }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        { return V3(t, duration, () => t.localPosition, v => t.localPosition = v, s => With(s, 1, endValue)); }
        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration, bool snapping = false)
        { return V3(t, duration, () => t.localPosition, v => t.localPosition = v, s => With(s, 2, endValue)); }
        public static Tweener DOScale(this Transform t, float endValue, float duration)
        { return V3(t, duration, () => t.localScale, v => t.localScale = v, s => new Vector3(endValue, endValue, endValue)); }
        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        { return V3(t, duration, () => t.localScale, v => t.localScale = v, s => With(s, 1, endValue)); }

        /// <summary>Scale oscillates around its start by punch, damping to the start value at the end.</summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            // elasticity is ignored, and vibrato only sets the number of half-waves of a sine
            // whose size shrinks linearly to zero; DOTween's punch uses elasticity to set how far
            // the scale swings back past its start.
            return DOTween.Play(new Tweener(duration, () =>
            {
                var s = t.localScale;
                return p => t.localScale = s + punch * ((float)Math.Sin(p * Math.PI * Math.Max(1, vibrato)) * (1f - p));
            }), t);
        }

        static Tweener Rot(object target, float duration, Func<Quaternion> get, Action<Quaternion> set, Vector3 endValue, RotateMode mode)
        {
            return DOTween.Play(new Tweener(duration, () =>
            {
                var s = get();
                var e = Quaternion.Euler(endValue);
                switch (mode)
                {
                    case RotateMode.WorldAxisAdd: return p => set(Quaternion.Euler(endValue * p) * s);
                    default: return p => set(Quaternion.Slerp(s, e, p));
                }
            }), target);
        }
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        { return Rot(t, duration, () => t.rotation, q => t.rotation = q, endValue, mode); }
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        { return Rot(t, duration, () => t.localRotation, q => t.localRotation = q, endValue, mode); }

        static Tweener F(object target, float duration, Func<float> get, Action<float> set, float end)
        {
            return DOTween.Play(new Tweener(duration, () => { var s = get(); return p => set(s + (end - s) * p); }), target);
        }
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        { return F(target, duration, () => target.alpha, a => target.alpha = a, endValue); }
        public static Tweener DOFade(this UnityEngine.UI.Graphic target, float endValue, float duration)
        { return F(target, duration, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue); }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }
}
