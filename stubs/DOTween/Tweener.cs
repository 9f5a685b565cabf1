// Stand-in for DOTween's Tweener (the real library is not available): a tween run over simulated time by a hidden kept-alive behaviour.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { OutQuad, InQuint, OutSine }

    public enum PathType { Linear, CatmullRom }

    public enum PathMode { Full3D, TopDown2D }

    public class Tweener
    {
        static readonly List<Tweener> running = new List<Tweener>();
        static TweenRunner runner;

        readonly UnityEngine.Object target;
        readonly Func<object> getter;
        readonly Action<object, object, float> setter;
        object startValue;
        object endValue;
        float duration;
        float delay;
        int loops = 1;
        float elapsed;
        Ease ease;
        TweenCallback onComplete;

        internal Tweener(UnityEngine.Object target, object endValue, float duration, Func<object> getter, Action<object, object, float> setter)
        {
            this.target = target;
            this.endValue = endValue;
            this.duration = duration;
            this.getter = getter;
            this.setter = setter;
            if (runner == null)
            {
                GameObject go = new GameObject("DOTween");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
            running.Add(this);
        }

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        public Tweener SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        /// <summary>
        /// SetLoops(-1) means endless loops in DOTween. Here the total time becomes negative
        /// instead, so the tween ends and calls OnComplete on its first step after the delay.
        /// </summary>
        public Tweener SetLoops(int loops)
        {
            this.loops = loops;
            return this;
        }

        public Tweener SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public Tweener ChangeStartValue(object newStartValue, float newDuration = -1f)
        {
            startValue = newStartValue;
            return Rewind(newDuration);
        }

        public Tweener ChangeEndValue(object newEndValue, float newDuration = -1f, bool snapStartValue = false)
        {
            endValue = newEndValue;
            if (snapStartValue)
            {
                startValue = getter();
            }
            return Rewind(newDuration);
        }

        public Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1f)
        {
            startValue = newStartValue;
            endValue = newEndValue;
            return Rewind(newDuration);
        }

        Tweener Rewind(float newDuration)
        {
            if (newDuration > 0f)
            {
                duration = newDuration;
            }
            elapsed = 0f;
            return this;
        }

        void Step(float deltaTime)
        {
            if (target == null)
            {
                running.Remove(this);
                return;
            }
            elapsed += deltaTime;
            if (elapsed < delay)
            {
                return;
            }
            startValue ??= getter();
            float total = duration * loops;
            float time = Math.Min(elapsed - delay, total);
            float t = duration > 0f ? (time - duration * Math.Min((int)(time / duration), loops - 1)) / duration : 1f;
            setter(startValue, endValue, Eased(t));
            if (time < total)
            {
                return;
            }
            running.Remove(this);
            onComplete?.Invoke();
        }

        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.InQuint:
                    return t * t * t * t * t;
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                default:
                    return t * (2f - t);
            }
        }

        class TweenRunner : MonoBehaviour
        {
            void Update()
            {
                foreach (Tweener tween in running.ToArray())
                {
                    tween.Step(Time.deltaTime);
                }
            }
        }
    }
}
