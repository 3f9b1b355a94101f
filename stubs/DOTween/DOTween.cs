// Small working replacement for DOTween (DG.Tweening), written from the game's calls: tweens and sequences advance with the
// engine stand-in's frames, set their values, ease, loop, call OnUpdate/OnComplete; Kill/DOKill stop them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these five eases exist in this stub; DOTween itself offers many more.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        InQuart,
        OutQuad,
        OutElastic,
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental,
    }

    /// <summary>
    /// Only two rotate modes exist here; DOTween also has WorldAxisAdd and LocalAxisAdd.
    /// </summary>
    public enum RotateMode
    {
        Fast,
        FastBeyond360,
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;
        internal bool playing = true;
        internal bool killed;
        internal bool started;
        internal bool completed;
        internal float elapsed;

        internal float FullDuration { get { return delay + (loops < 0 ? float.PositiveInfinity : duration * loops); } }

        internal virtual void Startup() { }

        internal abstract void Apply(float eased, int loop);

        /// <summary>Sets the tween to the given time from its start, delay included.</summary>
        internal void Goto(float time)
        {
            if (time < delay) return;
            if (!started)
            {
                started = true;
                Startup();
            }
            float local = time - delay;
            int loop;
            float f;
            if (duration <= 0f)
            {
                loop = Math.Max(0, loops - 1);
                f = 1f;
            }
            else
            {
                loop = (int)(local / duration);
                f = (local - loop * duration) / duration;
                if (loops >= 0 && loop >= loops)
                {
                    loop = loops - 1;
                    f = 1f;
                }
            }
            bool backwards = loopType == LoopType.Yoyo && loop % 2 == 1;
            Apply(Evaluate(ease, backwards ? 1f - f : f), loopType == LoopType.Incremental ? loop : 0);
            onUpdate?.Invoke();
            if (loops >= 0 && time >= FullDuration && !completed)
            {
                completed = true;
                onComplete?.Invoke();
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * (2 * Math.PI) / 0.3) + 1);
                // Any ease not listed above, Unset included, falls back to OutQuad here, whereas
                // DOTween computes each of its eases separately.
                default: return -t * (t - 2f);
            }
        }
    }

    /// <summary>A tween of one value: start and end are taken when it starts, after its delay.</summary>
    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float, int> apply;

        internal override void Startup() { startup?.Invoke(); }
        internal override void Apply(float eased, int loop) { apply(eased, loop); }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> _items = new List<KeyValuePair<float, Tween>>();
        int _loop = -1;

        internal Sequence() { ease = Ease.Linear; }

        internal void Add(Tween t, float length)
        {
            if (t != null)
            {
                DOTween.Remove(t);
                _items.Add(new KeyValuePair<float, Tween>(duration, t));
            }
            duration += length;
        }

        internal override void Apply(float eased, int loop)
        {
            float position = eased * duration;
            int current = (int)(elapsed / Math.Max(duration, 1e-6f));
            if (current != _loop)
            {
                _loop = current;
                foreach (var item in _items) item.Value.completed = false;
            }
            foreach (var item in _items)
            {
                if (position >= item.Key) item.Value.Goto(position - item.Key);
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> _tweens = new List<Tween>();

        static DOTween()
        {
            Engine.onUpdate += Update;
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        internal static T Add<T>(T t) where T : Tween
        {
            _tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t) { _tweens.Remove(t); }

        internal static Tweener To(Component target, float duration, Action startup, Action<float, int> apply)
        {
            return Add(new Tweener { target = target, duration = duration, startup = startup, apply = apply });
        }

        static void Update()
        {
            foreach (var t in _tweens.ToArray())
            {
                if (t.killed || (t.target is UnityEngine.Object o && o == null))
                {
                    t.killed = true;
                    continue;
                }
                if (!t.playing) continue;
                t.elapsed += Time.deltaTime;
                t.Goto(t.elapsed);
                if (t.completed) t.killed = true;
            }
            _tweens.RemoveAll(t => t.killed);
        }

        internal static int ForTarget(object target, Action<Tween> action)
        {
            int count = 0;
            foreach (var t in _tweens.ToArray())
            {
                if (t.killed || !ReferenceEquals(t.target, target)) continue;
                action(t);
                count++;
            }
            return count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(t, t.loops < 0 ? t.delay + t.duration : t.FullDuration);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.Add(null, interval);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t.killed) return;
            if (complete) t.Goto(t.loops < 0 ? t.delay + t.duration : t.FullDuration);
            t.killed = true;
        }
    }
}
