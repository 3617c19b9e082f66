// Stand-in for DOTween (DG.Tweening): move and fill tweens that run on game time.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        Linear,
        OutQuad
    }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal Object target;
        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad;
        internal Action<float> apply;
    }

    public sealed class Tweener : Tween
    {
    }

    public static class DOTween
    {
        private static readonly List<Tween> Tweens = new List<Tween>();
        private static TweenRunner _runner;

        internal static Tweener To(Object target, float duration, Action<float> apply)
        {
            if (_runner == null)
            {
                var host = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(host);
                _runner = host.AddComponent<TweenRunner>();
            }

            var tween = new Tweener { target = target, duration = duration, apply = apply };
            Tweens.Add(tween);
            return tween;
        }

        internal static int Kill(Object target) => Tweens.RemoveAll(t => ReferenceEquals(t.target, target));

        internal static void Clear()
        {
            Tweens.Clear();
            _runner = null;
        }

        internal static void Step()
        {
            foreach (var tween in Tweens.ToList())
            {
                if (!Tweens.Contains(tween)) continue;
                if (tween.target == null)
                {
                    Tweens.Remove(tween);
                    continue;
                }

                tween.elapsed += Time.deltaTime;
                var progress = tween.duration <= 0 ? 1 : Math.Min(1, tween.elapsed / tween.duration);
                tween.apply(tween.ease == Ease.Linear ? progress : progress * (2 - progress));
                if (progress < 1) continue;
                Tweens.Remove(tween);
                try
                {
                    tween.onComplete?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    internal class TweenRunner : MonoBehaviour
    {
        private void Update() => DOTween.Step();
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var from = target.position;
            return DOTween.To(target, duration, t => target.position = Vector3.Lerp(from, endValue, t));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            var from = target.localPosition;
            return DOTween.To(target, duration, t => target.localPosition = Vector3.Lerp(from, endValue, t));
        }

        /// <summary>
        /// The complete flag is ignored and tweens are only removed, whereas DOTween with complete
        /// true first sets them to their end values and fires onComplete.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            var from = target.fillAmount;
            return DOTween.To(target, duration, t => target.fillAmount = from + (endValue - from) * t);
        }
    }
}
