// Stand-in for DOTween's Tween, TweenCallback, Ease and RotateMode: one tween from its start value to its end value.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>The eases the game names; every ease runs linear here.</summary>
    public enum Ease
    {
        InOutBack,
        InOutCubic,
        OutCirc,
    }

    public enum RotateMode
    {
        /// <summary>Turns the shortest way to the end angles.</summary>
        Fast,
        /// <summary>Turns from the start angles to the end angles exactly, full turns included.</summary>
        FastBeyond360,
        /// <summary>Adds the end value to the start angles.</summary>
        WorldAxisAdd,
    }

    public class Tween
    {
        internal readonly UnityEngine.Object Target;
        internal bool Active = true;
        private readonly float Duration;
        /// <summary>Reads the start value when the tween starts (after its delay) and gives the setter for progress 0..1.</summary>
        private readonly Func<Action<float>> Begin;
        private Action<float> Apply;
        private float Delay;
        /// <summary>A double, so that a tween of n frames' time ends on its n-th frame, not one later by float drift.</summary>
        private double Elapsed;
        private TweenCallback CompleteCallback;
        private TweenCallback UpdateCallback;

        internal Tween(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            Target = target;
            Duration = duration;
            Begin = begin;
            DOTween.Add(this);
        }

        public Tween SetDelay(float delay)
        {
            Delay = delay;
            return this;
        }

        public Tween SetEase(Ease ease)
        {
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            CompleteCallback = action;
            return this;
        }

        public Tween OnUpdate(TweenCallback action)
        {
            UpdateCallback = action;
            return this;
        }

        /// <summary>Stops the tween; with complete it first jumps to the end value and runs OnComplete.</summary>
        internal void Kill(bool complete = false)
        {
            if (!Active)
            {
                return;
            }
            Active = false;
            if (complete && Target != null)
            {
                (Apply ?? Begin())(1f);
                if (CompleteCallback != null)
                {
                    CompleteCallback();
                }
            }
        }

        internal void Step(float deltaTime)
        {
            if (!Active)
            {
                return;
            }
            if (Target == null)
            {
                Active = false;
                return;
            }
            if (Delay > 0)
            {
                Delay -= deltaTime;
                if (Delay > 0)
                {
                    return;
                }
                deltaTime = -Delay;
            }
            if (Apply == null)
            {
                Apply = Begin();
            }
            Elapsed += deltaTime;
            bool done = Elapsed >= Duration;
            Apply(done ? 1f : (float)(Elapsed / Duration));
            if (UpdateCallback != null)
            {
                UpdateCallback();
            }
            if (done)
            {
                Active = false;
                if (CompleteCallback != null)
                {
                    CompleteCallback();
                }
            }
        }
    }
}
