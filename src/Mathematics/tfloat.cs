using System;
using Microsoft.Xna.Framework;
using TheBridge.Clock;

namespace TheBridge.Mathematics
{
    /// <summary>
    /// A "transitioning float": a value that moves from <see cref="Previous"/> to <see cref="Target"/> over a set time.
    /// Instances are shared by reference; their owner calls <see cref="Update"/> once a frame.
    /// A transition runs either on real time (<see cref="GameClock.DTNow"/>, which goes on while the game is paused:
    /// screens and menus) or on game time (<see cref="GameClock.Now"/>, which stops while paused and is the time the
    /// backtrack state managers give back through <see cref="LaunchTime"/>: level objects).
    /// </summary>
    internal class tfloat
    {
        public float Value;
        public float Target;
        public float Previous;
        public bool IsTransitioning;

        private long launchTime;
        private long duration;
        private bool useRealTime;
        private TransitionType transitionType;

        public tfloat(float value)
        {
            Set(value);
        }

        /// <summary>
        /// The time the transition started, in ticks of its clock. Writing it (as a rewind does) runs the transition from that time.
        /// </summary>
        public long LaunchTime
        {
            get { return launchTime; }
            set
            {
                launchTime = value;
                IsTransitioning = true;
            }
        }

        /// <summary>
        /// Stops any transition and holds the given value.
        /// </summary>
        public void Set(float value)
        {
            Value = Target = Previous = value;
            IsTransitioning = false;
        }

        /// <summary>
        /// Moves from the current value to the target over the given time.
        /// </summary>
        /// <param name="useRealTime">True to run on real time (goes on while paused), false to run on game time.</param>
        public void GoTo(float target, float seconds, bool useRealTime = true, TransitionType transitionType = TransitionType.Linear)
        {
            Previous = Value;
            Target = target;
            duration = (long)(seconds * TimeSpan.TicksPerSecond);
            this.useRealTime = useRealTime;
            this.transitionType = transitionType;
            LaunchTime = useRealTime ? GameClock.DTNow : GameClock.Now;
        }

        public void GoTo(float target, float seconds, TransitionType transitionType)
        {
            GoTo(target, seconds, true, transitionType);
        }

        /// <summary>
        /// The share of the transition's time that has passed, from 0 to 1 (1 when not transitioning).
        /// </summary>
        public float GetPercentageDone()
        {
            if (!IsTransitioning || duration <= 0)
                return 1f;

            long now = useRealTime ? GameClock.DTNow : GameClock.Now;
            return MathHelper.Clamp((now - launchTime) / (float)duration, 0f, 1f);
        }

        public void Update()
        {
            if (!IsTransitioning)
                return;

            float done = GetPercentageDone();
            if (done >= 1f)
            {
                Value = Target;
                IsTransitioning = false;
                return;
            }

            if (transitionType == TransitionType.Cubic)
                done = done * done * (3f - 2f * done);

            Value = Previous + (Target - Previous) * done;
        }
    }
}
