/*
 * Keeps a list of dust particles that are moved and drawn as one group. Add stamps each particle
 * with GameClock.Now as its creation time. Update hands each particle to its own DustAction, which
 * moves it and fades it by its age since that stamp. Draw tints each particle's colour by its
 * transparency, all on one fixed layer.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Clock;
using TheBridge.Rendering;

namespace TheBridge.Particles
{
    // The finale's explosion dust: particles drawn with the explosion particle image, each moved by its DustAction.
    internal class ParticleContainer
    {
        private const float LayerDepth = 0.9f;

        public List<Particle> Particles;

        public ParticleContainer(int capacity)
        {
            // The capacity only reserves room; Add can go past it and the list simply grows.
            Particles = new List<Particle>(capacity);
        }

        public void Add(float x, float y, float velocityX, float velocityY, Color color, float scale, float rotation, float rotationSpeed, float accelerationX, float accelerationY, DustAction action)
        {
            Particles.Add(new Particle
            {
                Position = new Vector2(x, y),
                Velocity = new Vector2(velocityX, velocityY),
                Acceleration = new Vector2(accelerationX, accelerationY),
                Color = color,
                Scale = scale,
                Rotation = rotation,
                RotationSpeed = rotationSpeed,
                Transparency = 1f,
                CreationTime = GameClock.Now,
                Action = action
            });
        }

        public void Reset()
        {
            Particles.Clear();
        }

        /// <summary>
        /// Restarts every fade: at the next Update each age is zero, so each transparency is
        /// damping^0 = 1. Positions and velocities stay as they are, because DustAction damps
        /// velocity per frame rather than by age.
        /// </summary>
        public void SetAllCreationTimesToNow()
        {
            for (int i = 0; i < Particles.Count; i++)
            {
                Particles[i].CreationTime = GameClock.Now;
            }
        }

        public void Update()
        {
            for (int i = 0; i < Particles.Count; i++)
            {
                // Each particle must have been added with a non-null DustAction, or this call
                // throws.
                Particles[i].Action.Update(Particles[i]);
            }
        }

        public void Draw()
        {
            for (int i = 0; i < Particles.Count; i++)
            {
                Particle particle = Particles[i];
                Drawer.Draw(TextureStatic.Get(ImageType.ExplosionParticle), particle.Position, TextureStatic.GetClipRectangle(ImageType.ExplosionParticle, 0), particle.Color * particle.Transparency, particle.Rotation, TextureStatic.GetOrigin(ImageType.ExplosionParticle, 0), particle.Scale, SpriteEffects.None, LayerDepth);
            }
        }
    }
}
