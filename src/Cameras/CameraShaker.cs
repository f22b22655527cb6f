/*
 * Produces a decaying random camera shake. Launch records the time. For four seconds after that,
 * Update draws fresh random position and rotation offsets on each call and scales them through
 * Normallize, which eases from full strength down to zero; afterwards the offsets return to zero.
 * Initiallize must run once before Update because it creates the Random.
 */
using System;
using Microsoft.Xna.Framework;
using TheBridge.Clock;

namespace TheBridge.Cameras
{
    static class CameraShaker
    {
        private const long ShakeTime = 4000 * TimeSpan.TicksPerMillisecond;
        private const float MaxPositionDisplacement = 100f;
        /// <summary>
        /// About 5.4 degrees, in radians.
        /// </summary>
        private const float MaxRotationDisplacement = 0.09424778f;

        public static Vector2 PositionDisplacement;
        public static float RotationDisplacement;
        public static long launchTime;

        private static Random random;

        public static void Initiallize()
        {
            random = new Random();
            ResetValues();
        }
        
        public static void ResetValues()
        {
            PositionDisplacement = Vector2.Zero;
            RotationDisplacement = 0f;
            // long.MaxValue marks that no shake is pending.
            launchTime = long.MaxValue;
        }

        public static void Launch()
        {
            launchTime = GameClock.Now;
        }

        public static float Normallize(float value)
        {
            if (GameClock.Now >= launchTime)
            {
                // This is the remaining fraction of shake time, smoothed. The factor is 1 at
                // launch, 0.5 two seconds in, and 0 at four seconds.
                return value * MathHelper.SmoothStep(0, 1, MathHelper.Clamp((ShakeTime - GameClock.Now + launchTime) / (float)ShakeTime, 0, 1));
            }
            return 0;
        }

        public static void Update()
        {
            if (GameClock.Now >= launchTime)
            {
                // Because this is only checked after the outer test, launchTime + ShakeTime is
                // never computed while launchTime is long.MaxValue, where it would overflow.
                if (GameClock.Now >= launchTime + ShakeTime)
                {
                    ResetValues();
                    return;
                }
                // Before scaling, the raw offsets are uniform in [-100, 100) for position and
                // [-max, max) radians for rotation.
                PositionDisplacement.X = Normallize((float)(random.NextDouble() * 2 * MaxPositionDisplacement - MaxPositionDisplacement));
                PositionDisplacement.Y = Normallize((float)(random.NextDouble() * 2 * MaxPositionDisplacement - MaxPositionDisplacement));
                RotationDisplacement = Normallize((float)(random.NextDouble() * 2 * MaxRotationDisplacement - MaxRotationDisplacement));
            }
        }
    }
}
