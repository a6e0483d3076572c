// Stand-in for DOTween (DG.Tweening): a small working replacement. A tween moves its value from
// where it starts to the end value over its duration, in scaled time, as the engine's frames
// (EngineHost.Frame) step it: OnUpdate after each step, OnComplete at the end.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        internal float duration;
        internal Action<float> apply;
        internal object target;
        float elapsed;
        Action onComplete;
        Action onUpdate;

        public Tween OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        public Tween SetTarget(object target)
        {
            this.target = target;
            return this;
        }

        public Tween OnUpdate(Action action)
        {
            onUpdate = action;
            return this;
        }

        /// <summary>Moves the tween on; true once it has reached its end.</summary>
        internal bool Step(float deltaTime)
        {
            elapsed += deltaTime;
            float progress = duration > 0 ? Math.Min(1, elapsed / duration) : 1;
            apply(progress);
            onUpdate?.Invoke();
            if (progress < 1)
                return false;
            onComplete?.Invoke();
            return true;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float start = getter();
            return Play(duration, progress => setter(start + (endValue - start) * progress));
        }

        public static Tween To(Func<double> getter, Action<double> setter, double endValue, float duration)
        {
            double start = getter();
            return Play(duration, progress => setter(start + (endValue - start) * progress));
        }

        public static Tween ToAlpha(Func<Color> getter, Action<Color> setter, float endValue, float duration)
        {
            float start = getter().a;
            return Play(duration, progress =>
            {
                Color color = getter();
                color.a = start + (endValue - start) * progress;
                setter(color);
            });
        }

        /// <summary>Stops every tween where it stands.</summary>
        public static void KillAll(bool complete)
        {
            tweens.Clear();
        }

        /// <summary>Stops the tweens set on the given target where they stand.</summary>
        public static void Kill(object target)
        {
            tweens.RemoveAll(tween => tween.target == target);
        }

        internal static Tween Play(float duration, Action<float> apply)
        {
            Tween tween = new Tween { duration = duration, apply = apply };
            tweens.Add(tween);
            return tween;
        }

        internal static void Step(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tweens.Contains(tween) && tween.Step(deltaTime))
                    tweens.Remove(tween);
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localScale;
            return DOTween.Play(duration, progress => target.localScale = new Vector3(
                start.x + (endValue.x - start.x) * progress,
                start.y + (endValue.y - start.y) * progress,
                start.z + (endValue.z - start.z) * progress));
        }
    }
}
