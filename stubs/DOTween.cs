// Stand-in for DOTween (DG.Tweening): tweens that move a value over game time, call OnComplete at the end,
// and stop with their target. Easing is linear.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, elapsed;
        internal Action<float> apply;
        internal Action onComplete;
        internal bool killed;

        public Tween OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        /// <summary>
        /// The ease is ignored here, so every tween runs linearly, unlike DOTween, which shapes the
        /// motion with the chosen ease curve.
        /// </summary>
        public Tween SetEase(Ease ease) => this;
    }
}

namespace DG.Tweening
{
    public enum Ease
    {
        InOutExpo,
        InOutBack
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        public static void KillAll()
        {
            foreach (var tween in tweens) tween.killed = true;
            tweens.Clear();
        }

        internal static Tween Add(UnityEngine.Object target, float duration, Action<float> apply)
        {
            var tween = new Tween { target = target, duration = duration, apply = apply };
            tweens.Add(tween);
            return tween;
        }

        internal static void Tick(float deltaTime)
        {
            foreach (var tween in tweens.ToList())
            {
                if (tween.killed) continue;
                if (tween.target == null)
                {
                    tweens.Remove(tween);
                    continue;
                }
                tween.elapsed += deltaTime;
                float t = tween.duration <= 0 ? 1 : Math.Min(1, tween.elapsed / tween.duration);
                tween.apply(t);
                if (t >= 1)
                {
                    tweens.Remove(tween);
                    tween.onComplete?.Invoke();
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.position;
            return DOTween.Add(target, duration, t => target.position = Vector3.Lerp(start, endValue, t));
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localScale;
            return DOTween.Add(target, duration, t => target.localScale = Vector3.Lerp(start, endValue, t));
        }

        public static Tween DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            float start = target.anchoredPosition.x;
            return DOTween.Add(target, duration, t => target.anchoredPosition = new Vector2(start + (endValue - start) * t, target.anchoredPosition.y));
        }

        public static Tween DOFade(this Image target, float endValue, float duration)
        {
            float start = target.color.a;
            return DOTween.Add(target, duration, t => target.color = new Color(target.color.r, target.color.g, target.color.b, start + (endValue - start) * t));
        }
    }
}
