/*
 * Moves non-player bodies that enter the region toward a target point when their velocity
 * direction and their gravity direction both fall in configured angle ranges. containingBodies
 * holds the bodies already handled, so each entry triggers at most once until the body leaves;
 * nothing is checked while time is rewinding.
 */
using System.Collections.Generic;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Levels;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Mathematics;

namespace TheBridge.LevelObjects.Gravity
{
    internal class QuickTeleportRegion : PolygonRegion
    {
        private readonly List<DynamicBody> containingBodies;
        private readonly AngleRange gravityAngleRange;
        private readonly float minimumSpeed;
        private readonly AngleRange velocityAngleRange;
        private Vector2 target;

        public QuickTeleportRegion(Level level, Vertices vertices, Vector2 center, Vector2 target, float minimumSpeed,
                                   AngleRange velocityAngleRange, AngleRange gravityAngleRange)
            : base(level, 0.5f, vertices, center, true)
        {
            this.target = target;
            this.minimumSpeed = minimumSpeed;
            // Capacity is only sized from the body count at construction; the list still grows
            // when needed.
            containingBodies = new List<DynamicBody>(level.DynamicBodies.Count);
            this.velocityAngleRange = velocityAngleRange;
            this.gravityAngleRange = gravityAngleRange;
        }

        public override void Update()
        {
            base.Update();
            if (!TimeBacktracker.IsActive())
            {
                for (int i = 0; i < level.DynamicBodies.Count; i++)
                {
                    DynamicBody dynamicBody = level.DynamicBodies[i];
                    if (!(dynamicBody is Player))
                    {
                        Vector2 position = dynamicBody.body.Position;
                        if (IsInsideRegion(ref position))
                        {
                            // Bodies already moving, or already handled since they entered, are
                            // skipped.
                            if (!(dynamicBody.positionalTransitioner.IsTransitioning || containingBodies.Contains(dynamicBody)))
                            {
                                float angle = RotationHelper.Vector2ToAngle(dynamicBody.body.LinearVelocity.X, dynamicBody.body.LinearVelocity.Y);
                                if (velocityAngleRange.IsInRange(angle))
                                {
                                    // Gravity is read from the physics slot chosen by the body's
                                    // own gravity plane.
                                    float angle2 =
                                        RotationHelper.Vector2ToAngle(
                                            level.physicsSimulator.Gravity[(int) dynamicBody.body.gravityPlane].X,
                                            level.physicsSimulator.Gravity[(int) dynamicBody.body.gravityPlane].Y);
                                    if (gravityAngleRange.IsInRange(angle2))
                                    {
                                        // The duration is the distance from the body to the
                                        // region's Center over its observed speed, with
                                        // minimumSpeed as a floor: distance 10, speed 2, minimum 5
                                        // gives 10 / 5 = 2.
                                        dynamicBody.positionalTransitioner.Set(position.X, position.Y);
                                        dynamicBody.positionalTransitioner.GoTo(target.X, target.Y,
                                                                                (Center - position).Length()/
                                                                                System.Math.Max(minimumSpeed,
                                                                                         dynamicBody.GetObservedSpeed()));
                                    }
                                    // A body whose velocity matched is recorded even when the
                                    // gravity check failed, so it is not tried again until it
                                    // leaves.
                                    if (!containingBodies.Contains(dynamicBody))
                                    {
                                        containingBodies.Add(dynamicBody);
                                    }
                                }
                            }
                        }
                        else if (containingBodies.Contains(dynamicBody))
                        {
                            containingBodies.Remove(dynamicBody);
                        }
                    }
                }
            }
        }
    }
}
