using Microsoft.Xna.Framework;

namespace TheBridge.Particles
{
    // One particle of a ParticleContainer; its DustAction moves it each update.
    internal class Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Acceleration;
        public Color Color;
        public float Scale;
        public float Rotation;
        public float RotationSpeed;
        public float Transparency;
        public long CreationTime;
        public DustAction Action;
    }
}
