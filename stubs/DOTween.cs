// Stand-in for DOTween (DG.Tweening): tweens move their value over their duration in the frame
// loop and then call onComplete. Every ease runs linearly.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { InQuart, OutBack, OutBounce }

    public enum RotateMode { LocalAxisAdd }

    public delegate void TweenCallback();

    public class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal Action<float> apply;
        public TweenCallback onComplete;

        internal void Complete()
        {
            apply(1);
            onComplete?.Invoke();
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static Tween Add(object target, float duration, Action<float> apply)
        {
            var t = new Tween { target = target, duration = duration, apply = apply };
            tweens.Add(t);
            return t;
        }

        /// <summary>Stops the target's tweens; with complete they jump to their end first.</summary>
        public static void Kill(object targetOrId, bool complete = false)
        {
            // DOTween's Kill returns how many tweens it stopped; this stub returns nothing.
            var hit = tweens.FindAll(t => t.target == targetOrId);
            tweens.RemoveAll(hit.Contains);
            if (complete) hit.ForEach(t => t.Complete());
        }

        public static void KillAll() => tweens.Clear();

        internal static void Update(float deltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!tweens.Contains(t)) continue;
                t.elapsed += deltaTime;
                if (t.elapsed < t.duration) t.apply(t.elapsed / t.duration);
                else { tweens.Remove(t); t.Complete(); }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            var from = target.localPosition;
            return DOTween.Add(target, duration, p => target.localPosition = from + (endValue - from) * p);
        }

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float from = target.localPosition.y;
            return DOTween.Add(target, duration, p => target.localPosition.y = from + (endValue - from) * p);
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var from = target.localScale;
            return DOTween.Add(target, duration, p => target.localScale = from + (endValue - from) * p);
        }

        public static Tween DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            var from = target.localEulerAngles;
            return DOTween.Add(target, duration, p => target.localEulerAngles = from + endValue * p);
        }

        public static Tween DOFade(this Image target, float endValue, float duration)
        {
            float from = target.color.a;
            return DOTween.Add(target, duration, p => target.color.a = from + (endValue - from) * p);
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
    }
}
