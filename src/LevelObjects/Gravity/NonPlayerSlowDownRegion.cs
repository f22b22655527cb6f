/*
 * Slows moving non-player bodies and chain links inside a polygon by applying a force against
 * their velocity, scaled by mass. Each Update scans the level's dynamic bodies and then its
 * chains; GetForceMultiplier can weaken the force depending on how far a body's heading is from an
 * expected direction.
 */
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using TheBridge.Levels;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Mathematics;

namespace TheBridge.LevelObjects.Gravity
{
    internal class NonPlayerSlowDownRegion : PolygonRegion
    {
        /// <summary>
        /// The speed threshold is stored squared so it can be compared with LengthSquared without a
        /// square root.
        /// </summary>
        private readonly float activationSpeedSquared;
        private readonly bool allowKey;
        private readonly bool dontApplyNegativeYForce;
        private readonly float magnitudeMultiplier;
        private Vector2 expectedMovementDirection;

        /// <summary>
        /// The overloads fill in defaults: a multiplier of 5, no keys, negative Y force allowed,
        /// and, for those without a direction, Vector2.Zero, which makes GetForceMultiplier always
        /// return 1.
        /// </summary>
        public NonPlayerSlowDownRegion(Level level, Vertices vertices, Vector2 center, float activationSpeed, Vector2 expectedMovementDirection)
            : this(level, vertices, center, activationSpeed, expectedMovementDirection, 5f)
        {
        }

        public NonPlayerSlowDownRegion(Level level, Vertices vertices, Vector2 center, float activationSpeed, Vector2 expectedMovementDirection, float magnitudeMultiplier)
            : this(level, vertices, center, activationSpeed, expectedMovementDirection, magnitudeMultiplier, false)
        {
        }

        public NonPlayerSlowDownRegion(Level level, Vertices vertices, Vector2 center, float activationSpeed, Vector2 expectedMovementDirection, float magnitudeMultiplier, bool allowKey)
            : this(level, vertices, center, activationSpeed, expectedMovementDirection, magnitudeMultiplier, allowKey, false)
        {
        }

        public NonPlayerSlowDownRegion(Level level, Vertices vertices, Vector2 center, float activationSpeed, Vector2 expectedMovementDirection, float magnitudeMultiplier, bool allowKey, bool dontApplyNegativeYForce)
            : base(level, 1f, vertices, center, true)
        {
            activationSpeedSquared = activationSpeed*activationSpeed;
            this.magnitudeMultiplier = magnitudeMultiplier;
            this.expectedMovementDirection = expectedMovementDirection;
            this.allowKey = allowKey;
            this.dontApplyNegativeYForce = dontApplyNegativeYForce;
        }

        public NonPlayerSlowDownRegion(Level level, Vertices vertices, Vector2 center, float activationSpeed)
            : this(level, vertices, center, activationSpeed, 5f)
        {
        }

        public NonPlayerSlowDownRegion(Level level, Vertices vertices, Vector2 center, float activationSpeed, float magnitudeMultiplier)
            : this(level, vertices, center, activationSpeed, magnitudeMultiplier, false)
        {
        }

        public NonPlayerSlowDownRegion(Level level, Vertices vertices, Vector2 center, float activationSpeed, float magnitudeMultiplier, bool allowKey)
            : this(level, vertices, center, activationSpeed, Vector2.Zero, magnitudeMultiplier, allowKey)
        {
        }

        /// <summary>
        /// Returns 1 when either vector is zero; otherwise num is 1 when the angle difference is 0
        /// and 0 when it is π, and GetFakeLogistic shapes that value.
        /// </summary>
        private float GetForceMultiplier(Vector2 velocity)
        {
            if (velocity.Equals(Vector2.Zero) || expectedMovementDirection.Equals(Vector2.Zero))
            {
                return 1f;
            }
            float num = (MathHelper.Pi - RotationHelper.AngleDifference(velocity, expectedMovementDirection))/MathHelper.Pi;
            return MathUtilities.GetFakeLogistic(num);
        }

        public override void Update()
        {
            base.Update();
            for (int i = 0; i < level.DynamicBodies.Count; i++)
            {
                DynamicBody dynamicBody = level.DynamicBodies[i];
                // The player is never affected; keys are affected only when allowKey is set;
                // bodies at or below the activation speed are left alone.
                if (!(dynamicBody is Player) && (allowKey || !(dynamicBody is Key)) && dynamicBody.body.LinearVelocity.LengthSquared() > activationSpeedSquared)
                {
                    Vector2 position = dynamicBody.body.Position;
                    // Only the body's position is tested, so a body counts as inside only when
                    // that point is inside the region.
                    if (IsInsideRegion(ref position))
                    {
                        // Opposes velocity in proportion to mass, so the deceleration does not
                        // depend on mass: with a multiplier of 5, mass 2, velocity (4, 0) and a
                        // multiplier factor of 1, the force is (-40, 0).
                        Vector2 vector = -magnitudeMultiplier*dynamicBody.body.LinearVelocity*dynamicBody.body.Mass*GetForceMultiplier(dynamicBody.body.LinearVelocity);
                        // With dontApplyNegativeYForce set, only the negative Y part is removed; X
                        // and positive Y still apply.
                        if (dontApplyNegativeYForce && vector.Y < 0f)
                        {
                            vector.Y = 0f;
                        }
                        dynamicBody.body.ApplyForce(vector);
                    }
                }
            }
            for (int j = 0; j < level.LevelObjects.Count; j++)
            {
                if (level.LevelObjects[j] is Chain)
                {
                    Chain chain = (Chain)(level.LevelObjects[j]);
                    {
                        // A chain attached to a Key is skipped whole, even when allowKey is set.
                        if (chain.connectingBody != null && chain.connectingBody is Key)
                        {
                            continue;
                        }
                        // Chain links get the same force as bodies but have no activation speed
                        // check.
                        for (int k = 0; k < chain.links.Length; k++)
                        {
                            ChainLink chainLink = chain.links[k];
                            Vector2 position2 = chainLink.Body.Position;
                            if (IsInsideRegion(ref position2))
                            {
                                Vector2 vector2 = -magnitudeMultiplier*chainLink.Body.LinearVelocity*chainLink.Body.Mass*GetForceMultiplier(chainLink.Body.LinearVelocity);
                                if (dontApplyNegativeYForce && vector2.Y < 0f)
                                {
                                    vector2.Y = 0f;
                                }
                                chainLink.Body.ApplyForce(vector2);
                            }
                        }
                    }
                }
            }
        }
    }
}
