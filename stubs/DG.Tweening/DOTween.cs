// Small working replacement for the DOTween library, with the members the game calls. Tweens move
// their values frame by frame with the engine's clock, from a hidden object kept across scenes as
// the library's own: after the delay a tween reads its start value and fires OnStart, then eases to
// the end value, loops (Yoyo plays every second loop backwards) and fires OnComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        OutQuad, InBack
    }

    public enum LoopType
    {
        Restart, Yoyo
    }

    public delegate void TweenCallback();

    public class Tweener
    {
        internal object target;
        private readonly float duration;
        private readonly Func<Action<float>> startup;
        private Action<float> apply;
        private float delay, elapsed;
        private int loops = 1;
        private LoopType loopType;
        private Ease ease = Ease.OutQuad;
        private TweenCallback onStart, onComplete;

        /// <summary>startup reads the start value and gives back what sets the value for an eased position.</summary>
        internal Tweener(object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            DOTween.Add(this);
        }

        public Tweener SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        /// <summary>The target that DOKill finds this tween by, in place of the object it moves.</summary>
        public Tweener SetTarget(object target)
        {
            this.target = target;
            return this;
        }

        public Tweener SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        /// <summary>
        /// In DOTween a loops value of -1 means the tween loops forever, but here -1 or 0 makes the
        /// total length zero or less, so on its first update after the delay the tween sets its end
        /// value, fires OnComplete and ends.
        /// </summary>
        public Tweener SetLoops(int loops, LoopType loopType)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        public Tweener OnStart(TweenCallback action)
        {
            onStart = action;
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        /// <summary>Moves the tween on by deltaTime; true once it has completed.</summary>
        internal bool Update(float deltaTime)
        {
            elapsed += deltaTime;
            if (elapsed < delay) return false;
            if (apply == null)
            {
                apply = startup();
                if (onStart != null) onStart();
            }
            float played = elapsed - delay;
            bool done = played >= duration * loops;
            int loop = done ? loops - 1 : (int)(played / duration);
            float position = done ? 1 : (played - loop * duration) / duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) position = 1 - position;
            apply(Eased(position));
            if (done && onComplete != null) onComplete();
            return done;
        }

        internal void Complete()
        {
            elapsed = Math.Max(elapsed, delay + duration * loops);
            Update(0);
        }

        private float Eased(float t)
        {
            const float back = 1.70158f;
            return ease == Ease.InBack ? (back + 1) * t * t * t - back * t * t : 1 - (1 - t) * (1 - t);
        }
    }

    public static class DOTween
    {
        private static List<Tweener> tweens = new List<Tweener>();
        private static GameObject runner;

        public static int TotalPlayingTweens()
        {
            return tweens.Count;
        }

        internal static void Add(Tweener tween)
        {
            if (runner == null)
            {
                runner = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(runner);
                runner.AddComponent<DOTweenComponent>();
            }
            tweens.Add(tween);
        }

        internal static void Update()
        {
            foreach (var tween in tweens.ToList())
            {
                if (tweens.Contains(tween) && tween.Update(Time.deltaTime)) tweens.Remove(tween);
            }
        }

        internal static int Kill(object target, bool complete)
        {
            var killed = tweens.Where(t => t.target == target).ToList();
            foreach (var tween in killed)
            {
                tweens.Remove(tween);
                if (complete) tween.Complete();
            }
            return killed.Count;
        }
    }

    public class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update();
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return t => target.localScale = Vector3.Lerp(from, endValue, t);
            });
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, duration, () =>
            {
                float from = target.localPosition.x;
                return t => target.localPosition.x = Snapped(from + (endValue - from) * t, snapping);
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, duration, () =>
            {
                float from = target.localPosition.y;
                return t => target.localPosition.y = Snapped(from + (endValue - from) * t, snapping);
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float from = target.alpha;
                return t => target.alpha = from + (endValue - from) * t;
            });
        }

        /// <summary>Kills the tweens of this target, completing them first when complete is set.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        private static float Snapped(float value, bool snapping)
        {
            return snapping ? (float)Math.Round(value) : value;
        }
    }
}
