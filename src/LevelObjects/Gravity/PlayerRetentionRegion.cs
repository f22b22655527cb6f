/*
 * Decides when the player is held by a radial retention region around RadialFocalPoint and tracks
 * trigger-driven turning there. IsInsideRegion adds enable, player-state and outside-only checks
 * to the polygon test. Each Update flags dynamic bodies inside the inner circle, picks the player
 * test point from the trigger direction, gates retention on an optional collision list, records
 * the player's entry angle, and manages the hasTouchedBumpers latch that pauses trigger rotation
 * until the triggers are released and the player is lined up with the focal point again.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.Levels;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Mathematics;

namespace TheBridge.LevelObjects.Gravity
{
    internal class PlayerRetentionRegion : PolygonRegion
    {
        public Vector2 RadialFocalPoint;
        /// <summary>
        /// Kept squared so distances from the focal point can be compared with LengthSquared.
        /// </summary>
        public float InversionRadiusSquared;
        public float InitialOffsetAngle;
        public float RotatedOffsetAngle;
        public bool HasSnapped;
        public float MaxAllowableAngle;
        private readonly List<PhysicalBody> activeList;
        private bool previouslyContainedPlayer;
        public bool DisableShadowBasedInRegionDetection;
        public bool disableOverride;
        private bool hasTouchedBumpers;
        public bool OnlyApplyOnOutside;
        public bool OnlyEnableWhenPlayerWalkingOrIdle;
        /// <summary>
        /// Not set by any constructor, so it is false and the region detects nothing until Reset
        /// sets it to true.
        /// </summary>
        public bool IsEnabled;

        public PlayerRetentionRegion(Level level, Vertices regionShape, Vector2 center, Vector2 radialFocalPoint, float inversionRadius, float maxAllowableAngle)
            : base(level, 1f, regionShape, center, true)
        {
            OnlyEnableWhenPlayerWalkingOrIdle = false;
            RadialFocalPoint = radialFocalPoint;
            InversionRadiusSquared = inversionRadius*inversionRadius;
            InitialOffsetAngle = 0f;
            RotatedOffsetAngle = 0f;
            previouslyContainedPlayer = false;
            HasSnapped = false;
            disableOverride = false;
            hasTouchedBumpers = false;
            DisableShadowBasedInRegionDetection = false;
            OnlyApplyOnOutside = false;
            MaxAllowableAngle = Math.Min(2.984513f, Math.Abs(maxAllowableAngle));
            MaxAllowableAngle = Math.Max(99f, MaxAllowableAngle);
        }

        /// <summary>
        /// With ignoreOverride, disableOverride stops trigger turning and the bumper latch in
        /// Update.
        /// </summary>
        public PlayerRetentionRegion(Level level, Vertices regionShape, Vector2 center, Vector2 radialFocalPoint,
                                     float inversionRadius, float maxAllowableAngle, bool ignoreOverride)
            : this(level, regionShape, center, radialFocalPoint, inversionRadius, maxAllowableAngle)
        {
            if (ignoreOverride)
            {
                MaxAllowableAngle = 1e7f;
            }
            else
            {
                MaxAllowableAngle = Math.Min(2.984513f, Math.Abs(maxAllowableAngle));
            }
            disableOverride = ignoreOverride;
            
            MaxAllowableAngle = Math.Max(99f, MaxAllowableAngle);
        }

        /// <summary>
        /// With an activeList, the player is retained only while collision with the list's first
        /// body is not filtered out; an empty list means never.
        /// </summary>
        public PlayerRetentionRegion(Level level, Vertices regionShape, Vector2 center, Vector2 radialFocalPoint,
                                     float inversionRadius, float maxAllowableAngle, List<PhysicalBody> activeList,
                                     bool ignoreOverride)
            : this(level, regionShape, center, radialFocalPoint, inversionRadius, maxAllowableAngle, ignoreOverride)
        {
            this.activeList = activeList;
        }

        public override void Reset()
        {
            base.Reset();
            hasTouchedBumpers = false;
            IsEnabled = true;
        }

        /// <summary>
        /// Makes the next update in which the region holds the player act as a fresh entry,
        /// recomputing InitialOffsetAngle and zeroing RotatedOffsetAngle.
        /// </summary>
        public void ResetInitialOffset()
        {
            previouslyContainedPlayer = false;
        }

        public override bool IsInsideRegion(ref Vector2 worldPoint)
        {
            if (!IsEnabled)
            {
                return false;
            }
            
            // Entry is allowed only when the player is idle, walking or trudging; once the player
            // is held, any state is accepted.
            if (OnlyEnableWhenPlayerWalkingOrIdle && 
                !previouslyContainedPlayer &&
                GameWorld.player.state != PlayerState.Idle &&
                GameWorld.player.state != PlayerState.Walking &&
                GameWorld.player.state != PlayerState.Trudging)
            {
                return false;
            }

            // With OnlyApplyOnOutside, points within the inversion radius, including on it, count
            // as outside the region.
            if (OnlyApplyOnOutside &&
                (worldPoint - RadialFocalPoint).LengthSquared() <= InversionRadiusSquared)
            {
                return false;
            }

            return base.IsInsideRegion(ref worldPoint);
        }

        public override void Update()
        {
            base.Update();
            
            // Bodies inside both the circle and the region get IsInInsidePartOfPRR set here;
            // nothing in this class sets it back to false.
            if (!DisableShadowBasedInRegionDetection)
            {
                for (int i = 0; i < level.DynamicBodies.Count; i++)
                {
                    DynamicBody d = level.DynamicBodies[i];
                    Vector2 p = d.body.Position;

                    if ((p - RadialFocalPoint).LengthSquared() < InversionRadiusSquared &&
                        IsInsideRegion(ref p))
                    {
                        d.IsInInsidePartOfPRR = true;
                    }
                }
            }

            if (!TimeBacktracker.IsActive())
            {
                if (GameWorld.player != null &&
                    GameWorld.player.body != null)
                {
                    Vector2 playerPoint = GameWorld.player.body.Position;
                    bool playerIsOutside = (GameWorld.player.body.Position - RadialFocalPoint).LengthSquared() >= InversionRadiusSquared; // 'outside' refers not to being outside the world, but to being on the circumference
                    // Right trigger minus left trigger, so pressure on the left gives a negative
                    // value.
                    float turnDir = GameWorld.controller.Contains(ActionType.RightTrigger) -
                                    GameWorld.controller.Contains(ActionType.LeftTrigger);
                    // Inside the circle and not falling, trigger pressure past 0.3 tests a side
                    // point of the player instead of the body centre.
                    if (!playerIsOutside &&
                        GameWorld.player.state != PlayerState.Falling)
                    {
                        if (turnDir < -0.3f)
                        {
                            playerPoint = GameWorld.player.GetLeftPRRTestPoint();
                        }
                        else if (turnDir > 0.3f)
                        {
                            playerPoint = GameWorld.player.GetRightPRRTestPoint();
                        }
                    }
                    
                    if (IsInsideRegion(ref playerPoint))
                    {
                        bool flag2 = true;
                        if (activeList != null)
                        {
                            flag2 = false;
							if(activeList.Count > 0 &&
							   activeList[0].body.FixtureList.Count > 0 &&
							   GameWorld.player.body.FixtureList.Count > 0 &&
							   !GameWorld.player.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(activeList[0].body.FixtureList[0]))
							{
								flag2 = true;
							}
						}
						if (!flag2)
						{
                            previouslyContainedPlayer = false;
	                    }
                        else
                        {
                            GameWorld.player.retainingRegion = this;
                            if (hasTouchedBumpers == false)
                            {
                                if (GameWorld.controller != null &&
                                    GameWorld.player.body != null &&
                                    disableOverride == false &&
                                    GameWorld.player.CanMove() &&
                                    GameWorld.player.body.gravityPlane != GravityPlane.Null)
                                {
                                    if (GameWorld.controller.Contains(ActionType.LeftTrigger) != 0f)
                                    {
                                        // Each update, the left trigger adds and the right trigger
                                        // subtracts 0.005 times its pressure; equal pressure on
                                        // both cancels.
                                        RotatedOffsetAngle += 0.005f*Math.Abs(GameWorld.controller.Contains(ActionType.LeftTrigger));
                                    }
                                    if (GameWorld.controller.Contains(ActionType.RightTrigger) != 0f)
                                    {
                                        RotatedOffsetAngle -= 0.005f*Math.Abs(GameWorld.controller.Contains(ActionType.RightTrigger));
                                    }
                                }
                                // On entry, the signed angle from the player's AverageVector to
                                // the direction of the focal point: acos of the normalized dot
                                // product, signed by the cross product; for v = (1, 0) and w = (0,
                                // 1) it is +π/2.
                                if (!previouslyContainedPlayer)
                                {
                                    previouslyContainedPlayer = true;
                                    Vector2 vector2 = RadialFocalPoint - GameWorld.player.body.Position;
                                    Vector2 averageVector = GameWorld.player.AverageVector;
                                    InitialOffsetAngle = (float) Math.Acos((vector2.X*averageVector.X + vector2.Y*averageVector.Y)/(vector2.Length()*averageVector.Length()))*Math.Sign((vector2.X*averageVector.Y) - (vector2.Y*averageVector.X));
                                    RotatedOffsetAngle = 0f;
                                    HasSnapped = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        previouslyContainedPlayer = false;
                    }
                }
            }
            else
            {
                previouslyContainedPlayer = false;
            }

            // Leaving the region always clears the latch, so a new entry starts with turning
            // allowed.
            if (!previouslyContainedPlayer)
            {
                hasTouchedBumpers = false;
            }
            else if (!disableOverride)
            {
                if (!hasTouchedBumpers)
                {
                    if ((GameWorld.player.body.Position - RadialFocalPoint).LengthSquared() <= InversionRadiusSquared)
                    {
                        if (GameWorld.controller.Contains(ActionType.LeftTrigger) != 0f ||
                            GameWorld.controller.Contains(ActionType.RightTrigger) != 0f)
                        {
                            hasTouchedBumpers = true;
                        }
                    }
                }
                else if (GameWorld.controller.Contains(ActionType.LeftTrigger) == 0f &&
                         GameWorld.controller.Contains(ActionType.RightTrigger) == 0f)
                {
                    Vector2 v = RadialFocalPoint - GameWorld.player.body.Position;
                    Vector2 w = GameWorld.player.AverageVector;
                    float angDif = (float)Math.Acos((v.X * w.X + v.Y * w.Y) / (v.Length() * w.Length())) * Math.Sign((v.X * w.Y) - (v.Y * w.X));
                    const float pad = 0.2f;
                    if (Math.Abs(angDif) <= pad || Math.Abs(angDif) >= 2.9415927f)
                    {
                        hasTouchedBumpers = false;
                    }
                }
            }
        }
    }
}
