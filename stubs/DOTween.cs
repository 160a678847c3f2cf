// Stand-in for DOTween: a small tween library written from the scripts' calls. Tweens are driven
// by the engine stand-in's frames through a hidden runner object, so values really change over
// time. Only the members the scripts call are here.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// OutQuad is the default for tweeners; sequences default to Linear.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutSine,
        OutQuad,
        OutCubic
    }

    public static class DOTween
    {
        private static TweenRunner _runner;
        private static readonly List<Tween> _tweens = new List<Tween>();

        public static Sequence Sequence()
        {
            Sequence sequence = new Sequence();
            Add(sequence);
            return sequence;
        }

        /// <summary>
        /// A zero duration applies the end value at once and never reaches the runner.
        /// </summary>
        internal static Tweener To(Object target, float duration, System.Func<bool, System.Action<float>> setup)
        {
            Tweener tweener = new Tweener(target, duration, setup);
            if (duration <= 0f)
            {
                tweener.EnsureStarted();
                tweener.Goto(0f);
                tweener.IsComplete = true;
            }
            else
            {
                Add(tweener);
            }
            return tweener;
        }

        private static void Add(Tween tween)
        {
            // The host may wipe the whole scene between runs; the old tweens go with the old runner.
            if (!_runner)
            {
                _tweens.Clear();
                GameObject runnerObject = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(runnerObject);
                _runner = runnerObject.AddComponent<TweenRunner>();
            }
            _tweens.Add(tween);
        }

        internal static void Kill(Object target, bool complete)
        {
            foreach (Tween tween in _tweens.ToArray())
            {
                if (ReferenceEquals(tween.Target, target) && !tween.IsInSequence)
                {
                    tween.Stop(complete);
                }
            }
        }

        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            // A copy, since callbacks may create or kill tweens on the way.
            foreach (Tween tween in _tweens.ToArray())
            {
                // A tween in a sequence is driven only by the sequence.
                if (tween.IsKilled || tween.IsInSequence || tween.IsTargetGone)
                {
                    _tweens.Remove(tween);
                    continue;
                }

                if (tween.Advance(tween.IsUnscaled ? unscaledDeltaTime : deltaTime))
                {
                    _tweens.Remove(tween);
                }
            }
        }
    }

    /// <summary>
    /// Lives on the hidden "[DOTween]" object and advances every live tween each frame.
    /// </summary>
    internal class TweenRunner : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }

    public abstract class Tween
    {
        internal Object Target;
        internal Ease EaseType = Ease.OutQuad;
        // -1 loops forever; each loop restarts from the start value.
        internal int Loops = 1;
        internal float Delay;
        internal bool IsUnscaled;
        internal bool IsRelative;
        internal TweenCallback OnCompleteCallback;
        internal bool IsInSequence;
        internal bool IsComplete;
        internal bool IsKilled;

        private bool _started;
        private float _delayElapsed;
        private float _elapsed;
        private int _completedLoops;

        internal abstract float Duration { get; }

        internal virtual bool IsTargetGone
        {
            get { return !ReferenceEquals(Target, null) && !Target; }
        }

        /// <summary>
        /// Reads the start values, once, when the tween starts playing.
        /// </summary>
        protected abstract void Begin();

        /// <summary>
        /// Applies the position at the given time within one loop.
        /// </summary>
        internal abstract void Goto(float time);

        protected virtual void Restart()
        {
        }

        internal void EnsureStarted()
        {
            if (!_started)
            {
                _started = true;
                Begin();
            }
        }

        /// <summary>
        /// Returns true once the tween has completed.
        /// </summary>
        internal bool Advance(float deltaTime)
        {
            if (_delayElapsed < Delay)
            {
                _delayElapsed += deltaTime;
                if (_delayElapsed < Delay)
                {
                    return false;
                }
                deltaTime = _delayElapsed - Delay;
            }

            EnsureStarted();
            _elapsed += deltaTime;
            while (_elapsed >= Duration)
            {
                Goto(Duration);
                _completedLoops++;
                _elapsed -= Duration;
                if (Loops != -1 && _completedLoops >= Loops)
                {
                    Complete();
                    return true;
                }

                Restart();
                // An endless loop of zero length runs once a frame.
                if (Duration <= 0f)
                {
                    return false;
                }
            }
            Goto(_elapsed);
            return false;
        }

        internal void Stop(bool complete)
        {
            if (IsKilled)
            {
                return;
            }

            if (complete && !IsComplete)
            {
                EnsureStarted();
                Goto(Duration);
                Complete();
            }
            IsKilled = true;
        }

        private void Complete()
        {
            IsComplete = true;
            if (OnCompleteCallback != null)
            {
                OnCompleteCallback();
            }
        }

        internal float Evaluate(float progress)
        {
            switch (EaseType)
            {
                case Ease.Linear:
                    return progress;
                case Ease.OutSine:
                    return Mathf.Sin(progress * Mathf.PI / 2f);
                case Ease.OutCubic:
                    return 1f - (1f - progress) * (1f - progress) * (1f - progress);
                default:
                    return 1f - (1f - progress) * (1f - progress);
            }
        }
    }

    public class Tweener : Tween
    {
        private readonly float _duration;
        // Given whether the tween is relative, reads the start value and returns the setter that
        // takes the eased progress.
        private readonly System.Func<bool, System.Action<float>> _setup;
        private System.Action<float> _apply;

        internal Tweener(Object target, float duration, System.Func<bool, System.Action<float>> setup)
        {
            Target = target;
            _duration = duration;
            _setup = setup;
        }

        internal override float Duration
        {
            get { return _duration; }
        }

        protected override void Begin()
        {
            _apply = _setup(IsRelative);
        }

        internal override void Goto(float time)
        {
            _apply(_duration > 0f ? Evaluate(time / _duration) : 1f);
        }
    }

    public class Sequence : Tween
    {
        private readonly List<Tween> _tweens = new List<Tween>();
        private readonly List<float> _startTimes = new List<float>();
        private float _duration;
        // The first tween not yet finished in the current loop.
        private int _next;

        internal Sequence()
        {
            EaseType = Ease.Linear;
        }

        internal override float Duration
        {
            get { return _duration; }
        }

        internal override bool IsTargetGone
        {
            get { return _tweens.Exists(tween => tween.IsTargetGone); }
        }

        public Sequence Append(Tween tween)
        {
            tween.IsInSequence = true;
            _tweens.Add(tween);
            _startTimes.Add(_duration);
            _duration += tween.Duration;
            return this;
        }

        public Sequence PrependInterval(float interval)
        {
            for (int i = 0; i < _startTimes.Count; i++)
            {
                _startTimes[i] += interval;
            }
            _duration += interval;
            return this;
        }

        protected override void Begin()
        {
        }

        protected override void Restart()
        {
            _next = 0;
        }

        internal override void Goto(float time)
        {
            // The sequence's own ease bends its whole timeline.
            time = _duration > 0f ? _duration * Evaluate(time / _duration) : 0f;
            while (_next < _tweens.Count && time >= _startTimes[_next])
            {
                Tween tween = _tweens[_next];
                tween.EnsureStarted();
                float localTime = time - _startTimes[_next];
                if (localTime < tween.Duration)
                {
                    tween.Goto(localTime);
                    return;
                }

                tween.Goto(tween.Duration);
                if (tween.OnCompleteCallback != null)
                {
                    tween.OnCompleteCallback();
                }
                _next++;
            }
        }
    }

    public static class TweenExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.EaseType = ease;
            return tween;
        }

        public static T SetLoops<T>(this T tween, int loops) where T : Tween
        {
            tween.Loops = loops;
            return tween;
        }

        /// <summary>
        /// True runs the tween on unscaled time, so it keeps going while the game is paused.
        /// </summary>
        public static T SetUpdate<T>(this T tween, bool isIndependentUpdate) where T : Tween
        {
            tween.IsUnscaled = isIndependentUpdate;
            return tween;
        }

        public static T SetRelative<T>(this T tween, bool isRelative = true) where T : Tween
        {
            tween.IsRelative = isRelative;
            return tween;
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.Delay = delay;
            return tween;
        }

        /// <summary>
        /// A zero-duration tween has completed already at creation, so its callback fires at once.
        /// </summary>
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.OnCompleteCallback = action;
            if (tween.IsComplete && !tween.IsInSequence)
            {
                action();
            }
            return tween;
        }

        /// <summary>
        /// An extension so a null tween (a sequence never made) can be killed too.
        /// </summary>
        public static void Kill(this Tween tween, bool complete = false)
        {
            if (tween != null)
            {
                tween.Stop(complete);
            }
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Kills the tweens whose target is this component; complete jumps them to the end and
        /// fires OnComplete first.
        /// </summary>
        public static void DOKill(this Component target, bool complete = false)
        {
            DOTween.Kill(target, complete);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Fade(target, () => target.color, color => target.color = color, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Fade(target, () => target.color, color => target.color = color, endValue, duration);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return ToColor(target, () => target.color, color => target.color = color, endValue, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return ToColor(target, () => target.color, color => target.color = color, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(target, duration, relative =>
            {
                Vector3 start = target.localScale;
                Vector3 end = relative ? start + endValue : endValue;
                return progress => target.localScale = start + (end - start) * progress;
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>
        /// The scale goes out by the punch and back, ending exactly where it began. The punch is
        /// relative already, so SetRelative changes nothing.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            return DOTween.To(target, duration, relative =>
            {
                Vector3 start = target.localScale;
                return progress => target.localScale = progress >= 1f ? start : start + punch * PunchCurve(progress, vibrato, elasticity);
            });
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.To(target, duration, relative =>
            {
                Vector2 start = target.anchoredPosition;
                Vector2 end = relative ? start + endValue : endValue;
                return progress => target.anchoredPosition = start + (end - start) * progress;
            });
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(target, duration, relative =>
            {
                Vector3 start = target.position;
                Vector3 end = relative ? start + endValue : endValue;
                return progress => target.position = start + (end - start) * progress;
            });
        }

        /// <summary>
        /// Moves the camera by random offsets that shrink to nothing, ending exactly where it
        /// began. The offset changes vibrato times over the duration; each new direction swings
        /// roughly opposite to the last, turned by up to randomness degrees.
        /// </summary>
        public static Tweener DOShakePosition(this Camera target, float duration, float strength, int vibrato, float randomness)
        {
            return DOTween.To(target, duration, relative =>
            {
                Transform transform = target.transform;
                Vector3 start = transform.position;
                int shakes = System.Math.Max(vibrato, 1);
                int shake = -1;
                float angle = Random.Range(0f, 360f);
                Vector3 direction = Vector3.zero;
                return progress =>
                {
                    if (progress >= 1f)
                    {
                        transform.position = start;
                        return;
                    }

                    int currentShake = Mathf.FloorToInt(progress * shakes);
                    if (currentShake != shake)
                    {
                        shake = currentShake;
                        angle += 180f + Random.Range(-randomness, randomness);
                        float radians = angle * Mathf.PI / 180f;
                        direction = new Vector3(Mathf.Cos(radians), Mathf.Sin(radians), 0f);
                    }
                    transform.position = start + direction * (strength * (1f - progress));
                };
            });
        }

        /// <summary>
        /// Goes out to 1 and back to 0. Each of the vibrato extra swings is a half wave the other
        /// way from the last, backward ones shrunk by elasticity, all fading out over time.
        /// </summary>
        private static float PunchCurve(float progress, int vibrato, float elasticity)
        {
            float wave = Mathf.Sin(progress * (vibrato + 1) * Mathf.PI);
            if (wave < 0f)
            {
                wave *= elasticity;
            }
            return vibrato > 0 ? wave * (1f - progress) : wave;
        }

        private static Tweener Fade(Object target, System.Func<Color> get, System.Action<Color> set, float endValue, float duration)
        {
            return DOTween.To(target, duration, relative =>
            {
                float start = get().a;
                float end = relative ? start + endValue : endValue;
                return progress => set(WithAlpha(get(), start + (end - start) * progress));
            });
        }

        private static Tweener ToColor(Object target, System.Func<Color> get, System.Action<Color> set, Color endValue, float duration)
        {
            return DOTween.To(target, duration, relative =>
            {
                Color start = get();
                Color end = relative ? Add(start, endValue) : endValue;
                return progress => set(Lerp(start, end, progress));
            });
        }

        private static Color WithAlpha(Color color, float alpha)
        {
            return new Color(color.r, color.g, color.b, alpha);
        }

        private static Color Lerp(Color start, Color end, float progress)
        {
            return new Color(
                start.r + (end.r - start.r) * progress,
                start.g + (end.g - start.g) * progress,
                start.b + (end.b - start.b) * progress,
                start.a + (end.a - start.a) * progress);
        }

        private static Color Add(Color color, Color other)
        {
            return new Color(color.r + other.r, color.g + other.g, color.b + other.b, color.a + other.a);
        }
    }
}
