using System;
using TheBridge.Clock;

namespace TheBridge.Particles
{
    // How a dust particle moves: it drifts and slows by the damping factor every frame, keeps spinning, and
    // clears as it ages, its transparency the damping factor to the power of its age in frames.
    internal class DustAction
    {
        private const float FramesPerTick = 60f / 10000000f;

        private readonly float damping;

        public DustAction(float damping)
        {
            this.damping = damping;
        }

        public void Update(Particle particle)
        {
            particle.Velocity = (particle.Velocity + particle.Acceleration) * damping;
            particle.Position += particle.Velocity;
            particle.Rotation += particle.RotationSpeed;
            particle.Transparency = (float)Math.Pow(damping, Math.Max(0L, GameClock.Now - particle.CreationTime) * FramesPerTick);
        }
    }
}
