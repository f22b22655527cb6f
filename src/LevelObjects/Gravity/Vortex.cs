/*
 * Models a circular gravity field. Each update it transforms every vertex of each non-ignored
 * body's polygon fixtures into world space and records the vertex on the body as inside or outside
 * the circle. GetForce turns the field strength into a pull toward the centre, damped by the
 * body's speed. AppliedForce ramps toward IsOn while time runs forward. During backtracking it
 * follows the distortion effect's Factor, which the state manager restores. The same pass drives a
 * black hole screen effect, a repeating field sound scaled by the nearest body's distance, and a
 * controller rumble when the player becomes wholly inside the field. The most recently constructed
 * Vortex is exposed through Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Audio;
using TheBridge.Audio.Enums;
using TheBridge.Clock;
using TheBridge.Effects;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.Levels;
using TheBridge.Levels.Hub;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Mathematics;
using TheBridge.Rendering;
using FarseerPhysics.Collision;

namespace TheBridge.LevelObjects.Gravity
{
    /// <summary>
    /// Per-body record of vertices found inside a field (WorldPoints) and outside it
    /// (UnusedPoints). TotalPoints counts the entries across both lists.
    /// </summary>
    class VortexPointContainer
    {
        public VortexPointContainer()
        {
            TotalPoints = 0;
            UnusedPoints = new List<Vector2>(128);
            WorldPoints = new List<Vector2>(128);
        }
        public void Clear()
        {
            TotalPoints = 0;
            UnusedPoints.Clear();
            WorldPoints.Clear();
        }
        /// <summary>
        /// WorldPoints is deduplicated by exact equality, but a matching unused point is found
        /// within .001 on each axis. Once found, it is removed so that inside wins. For example, a
        /// point first recorded as unused and then added as inside counts +1, then +1 and -1, for a
        /// net total of 1.
        /// </summary>
        public void Add(Vector2 worldPoint)
        {
            if (!WorldPoints.Contains(worldPoint))
            {
                WorldPoints.Add(worldPoint);
                ++TotalPoints;
            }
            if (ContainsUnusedPoint(worldPoint))
            {
                for (int a = 0; a < UnusedPoints.Count; ++a)
                {
                    if (Math.Abs(UnusedPoints[a].X - worldPoint.X) < .001)
                    {
                        if (Math.Abs(UnusedPoints[a].Y - worldPoint.Y) < .001)
                        {
                            UnusedPoints.RemoveAt(a);
                            --TotalPoints;
                            break;
                        }
                    }
                }
            }
        }
        public void AddUnusedPoint(Vector2 worldPoint)
        {
            // A point already recorded inside is never also stored as unused, whichever of the two
            // calls comes first.
            if (!ContainsUnusedPoint(worldPoint) && !Contains(worldPoint))
            {
                UnusedPoints.Add(worldPoint);
                ++TotalPoints;
            }
        }
        public bool ContainsUnusedPoint(Vector2 worldPoint)
        {
            for (int a = 0; a < UnusedPoints.Count; ++a)
            {
                Vector2 itemAt = UnusedPoints[a];
                // Points within .001 on both axes count as the same point.
                if (Math.Abs(itemAt.X - worldPoint.X) < .001 && Math.Abs(itemAt.Y - worldPoint.Y) < .001)
                {
                    return true;
                }
            }
            return false;
        }
        public bool Contains(Vector2 worldPoint)
        {
            for (int a = 0; a < WorldPoints.Count; ++a)
            {
                Vector2 itemAt = WorldPoints[a];
                if (Math.Abs(worldPoint.X - itemAt.X) < .001f && Math.Abs(worldPoint.Y - itemAt.Y) < .001f)
                {
                    return true;
                }
            }
            return false;
        }
        public int TotalPoints;
        public List<Vector2> WorldPoints;
        public List<Vector2> UnusedPoints;
    }
    class Vortex : LevelObject
    {
        /// <summary>
        /// Static scratch values shared by all instances and rewritten on every pass of
        /// SetDynamicBodyIntersectionRegions.
        /// </summary>
        static Vertices tempVertsThis;
        static Vector2 dbPosition;
        static Vector2 centroid;
        static Vector2 tempVec;

        /// <summary>
        /// The full pull strength at the centre, reached when AppliedForce is 1.
        /// </summary>
        const float Magnitude = 500.0f;

        readonly bool isInitiallyOn;
        readonly bool saveVortexStates;

        /// <summary>
        /// Field strength between 0 and 1. It ramps while time runs forward and is read from
        /// effect.Factor otherwise.
        /// </summary>
        public float AppliedForce;

        public Vector2 Center;
        /// <summary>
        /// Indexed by DynamicBodyIndex, with 16 slots, so only bodies with an index below 16 can be
        /// looked up.
        /// </summary>
        public bool[] DynamicBodyIndexesThatAreIgnored;
        public bool IsOn;

        /// <summary>
        /// When true, other code controls effect.Factor, and AppliedForce is neither written to it
        /// nor read back from it.
        /// </summary>
        public bool OverrideDistortionEffectCode = false;

        public BlackHoleEffect effect;
        SoundEffectInstance fieldSound;
        long nextSoundPlayTime;

        /// <summary>
        /// Edge detector, so the rumble fires once when the player becomes wholly inside the field
        /// rather than on every frame.
        /// </summary>
        bool playerWasPreviouslyCompletelyInField;
        public VortexBacktrackStateManager previousStates;
        public float radius;
        public float radiusSquared;
        /// <summary>
        /// The sound fades in by .01 per full update, reaching full volume after 100 updates.
        /// </summary>
        float smoothSoundVolumeMultiplier;

        public Vortex(Level level, Vector2 center, float radius)
            : this(level, center, radius, true)
        {
        }

        public Vortex(Level level, Vector2 center, float radius, bool isOn)
            : this(level, center, radius, isOn, true)
        {
        }

        public Vortex(Level level, Vector2 center, float radius, bool isOn, bool saveVortexStates)
            : base(level, 0.0f)
        {
            // Instance is overwritten by each new vortex.
            Instance = this;

            this.saveVortexStates = saveVortexStates;
            isInitiallyOn = isOn;
            Center = center;
            if (saveVortexStates)
            {
                previousStates = new VortexBacktrackStateManager(this);
            }
            // The effect must exist before Reset runs, because Reset positions it.
            effect = new BlackHoleEffect(Center, 0.0f);
            this.radius = radius;
            radiusSquared = radius * radius;
            Reset();
            effect.fieldRadius = radius;
            // In the hub, or when constructed switched off, the distortion starts invisible.
            effect.Factor = (level is HubWorld) || !isOn ? 0f : 1;
            EffectManager.EffectBank.Add(effect);

            DynamicBodyIndexesThatAreIgnored = new bool[16];
            for (int a = 0; a < DynamicBodyIndexesThatAreIgnored.Length; ++a)
            {
                DynamicBodyIndexesThatAreIgnored[a] = false;
            }
        }

        #region public static Vortex Instance = null
        public static Vortex Instance = null;
        #endregion


        public void EnableDynamicBody(DynamicBody dynamicBody)
        {
            DynamicBodyIndexesThatAreIgnored[dynamicBody.DynamicBodyIndex] = false;
        }

        public void DisableDynamicBody(DynamicBody dynamicBody)
        {
            DynamicBodyIndexesThatAreIgnored[dynamicBody.DynamicBodyIndex] = true;
        }

        public override void Reset()
        {
            base.Reset();
            if (saveVortexStates)
            {
                previousStates.Clear();
            }
            nextSoundPlayTime = 0;
            smoothSoundVolumeMultiplier = 0.0f;
            IsOn = isInitiallyOn;
            Vector2 transformedCenter = level.camera.GetTransformedPosition(ref Center);
            // The centre and 90% of the radius are converted to screen space for the effect.
            effect.SetValues(transformedCenter.X, transformedCenter.Y, level.camera.GetTransformedScale(radius * 0.9f));
        }

        public void SetDynamicBodyIntersectionRegions()
        {
            if (IsOn && level.DynamicBodies != null)
            {
                for (int a = 0; a < level.DynamicBodies.Count; ++a)
                {
                    DynamicBody dynamicBody = level.DynamicBodies[a];
                    if (DynamicBodyIndexesThatAreIgnored[dynamicBody.DynamicBodyIndex])
                    {
                        continue;
                    }
                    if (dynamicBody.body != null && dynamicBody.body.FixtureList != null)
                    {
                        // Holds the negated body position. It is flipped back before use and
                        // flipped again during the undo.
                        dbPosition = -dynamicBody.body.Position;
                        bool death = dynamicBody is DeathBall;
                        for (int f = 0; f < dynamicBody.body.FixtureList.Count; ++f)
                        {
                            Fixture fixture = dynamicBody.body.FixtureList[f];
                            if (fixture == null)
                            {
                                continue;
                            }
                            if (death)
                            {
                                // Death balls are tested using the overlay image's outline instead
                                // of their fixture shapes.
                                tempVertsThis = ObjectStatic.GetVertices(ImageType.DeathBallOverlay);
                            }
                            else
                            {
                                PolygonShape shape = fixture.Shape as PolygonShape;
                                if (shape == null)
                                {
                                    continue;
                                }
                                tempVertsThis = shape.Vertices;
                            }
                            // Moves the centroid to the origin, rotates by the body's rotation,
                            // moves the centroid back, then adds the body position, giving
                            // world-space vertices rotated about the centroid.
                            centroid = -tempVertsThis.GetCentroid();
                            tempVertsThis.Translate(ref centroid);
                            tempVertsThis.Rotate(dynamicBody.body.Rotation);
                            centroid *= -1;
                            tempVertsThis.Translate(ref centroid);
                            dbPosition *= -1;
                            tempVertsThis.Translate(ref dbPosition);
                            for (int g = 0; g < tempVertsThis.Count; ++g)
                            {
                                tempVec = tempVertsThis[g];
                                // Each vertex is recorded on the body through its Add or
                                // AddUnusedPoint, which feed the body's intersecting regions.
                                if (IsInsideRegion(ref tempVec))
                                {
                                    dynamicBody.Add(tempVec);
                                }
                                else
                                {
                                    dynamicBody.AddUnusedPoint(tempVec);
                                }
                            }
                            // The vertex list is edited in place, so the transforms are undone in
                            // reverse order. This leaves it as it was before this pass, ready for
                            // the next body, fixture or frame.
                            dbPosition *= -1;
                            tempVertsThis.Translate(ref dbPosition);
                            centroid *= -1;
                            tempVertsThis.Translate(ref centroid);
                            tempVertsThis.Rotate(-dynamicBody.body.Rotation);
                            centroid *= -1;
                            tempVertsThis.Translate(ref centroid);
                        }
                    }
                }
            }
        }
        public override void Update()
        {
            Update(true);
        }
        /// <summary>
        /// A partial update still scans bodies and ramps AppliedForce. It skips the state push and
        /// pop, the sound and the rumble.
        /// </summary>
        public void Update(bool fullUpdate)
        {
            base.Update();
            SetDynamicBodyIntersectionRegions();
            if (fullUpdate)
            {
                #region (Smooth) Sound
                // Records state while time runs forward and restores it during backtracking, but
                // only for vortices built to save states.
                if (saveVortexStates && TimeBacktracker.HasInitiallized)
                {
                    if (!TimeBacktracker.IsActive())
                    {
                        previousStates.Push();
                    }
                    else
                    {
                        previousStates.PopAndSet();
                    }
                }
                Vector2 transformedCenter = level.camera.GetTransformedPosition(ref Center);
                effect.SetValues(transformedCenter.X, transformedCenter.Y, level.camera.GetTransformedScale(radius * 0.9f));
                if (smoothSoundVolumeMultiplier < 1.0f)
                {
                    smoothSoundVolumeMultiplier += .01f;
                    smoothSoundVolumeMultiplier = Math.Min(smoothSoundVolumeMultiplier, 1.0f);
                }
                float fieldVolume = level.camera.GetRelativeVolume(ref Center) * effect.Factor * .45f * smoothSoundVolumeMultiplier;
                // Far from every body, the field still plays at a quarter of its volume, rising to
                // full when a body is inside.
                fieldVolume *= MathHelper.Lerp(.25f, 1, GetSoundVolumeBasedOnNearestThing());
                if (GameClock.Now >= nextSoundPlayTime && fieldVolume > 0)
                {
                    AudioManager.SoundInformation? sound = GameElements.GameWorld.audioManager.PlaySound(true, SoundType.CircularGravityField, .5f, 0, 0);
                    if (sound != null)
                    {
                        // The next play is scheduled at 95% of the clip's length, so repeats
                        // overlap slightly. If no sound instance is returned, it retries after
                        // 10,000,000 ticks.
                        nextSoundPlayTime = GameClock.Now + (long)(.95f * sound.Value.SoundEffect.Duration.Ticks);
                        fieldSound = sound.Value.SoundEffectInstance;
                    }
                    else
                    {
                        nextSoundPlayTime = GameClock.Now + 10000000;
                    }
                }
                if (fieldSound != null && !fieldSound.IsDisposed && Center.IsValid())
                {
                    fieldSound.Volume = fieldVolume;
                    fieldSound.Pan = level.camera.GetHorizontalPan(ref Center);
                }
                #endregion
            }

            if (!TimeBacktracker.IsActive() && saveVortexStates)
            {
                if (IsOn)
                {
                    // Ramps up quickly. Starting from 0 it gives .011, then .0231, and so on,
                    // clamped at 1. The off branch multiplies by about 1/1.1 and subtracts .01,
                    // clamped at 0.
                    AppliedForce = (float)Math.Min((AppliedForce + .01f) * 1.1f, 1.0f);
                }
                else
                {
                    AppliedForce = (float)Math.Max(AppliedForce * .90909094f - .01f, 0);
                }
                if (!OverrideDistortionEffectCode)
                {
                    effect.Factor = AppliedForce;
                }
            }
            else if (!OverrideDistortionEffectCode)
            {
                // During backtracking, or when states are not saved, the force follows the
                // effect's Factor.
                AppliedForce = effect.Factor;
            }

            // Rumble tracking pauses while backtracking and on the frame it finishes.
            if (fullUpdate && !TimeBacktracker.IsActive() && !TimeBacktracker.JustGotDone())
            {
                if (GameElements.GameWorld.player.intersectingRegions.WorldPoints.Count > 0)
                {
                    // No outside points means every recorded vertex of the player is inside the
                    // field.
                    if (GameElements.GameWorld.player.intersectingRegions.UnusedPoints.Count == 0)
                    {
                        if (!playerWasPreviouslyCompletelyInField && (GameElements.GameWorld.player.state != PlayerState.EnteringDoorway))
                        {
                            GameElements.GameWorld.controller.Rumble(.25f, .25f, 3600000);
                        }
                        playerWasPreviouslyCompletelyInField = true;
                    }
                    else
                    {
                        playerWasPreviouslyCompletelyInField = false;
                    }
                }
                else
                {
                    playerWasPreviouslyCompletelyInField = false;
                }
            }
        }

        /// <summary>
        /// Returns 1 if any enabled body's centre lies within the radius. Otherwise it fades
        /// linearly over 100 units beyond the edge. For example, radius 50 with the nearest body at
        /// 120 gives d = 70 and a result of .3. With no enabled bodies the distance is huge and the
        /// result is 0.
        /// </summary>
        float GetSoundVolumeBasedOnNearestThing()
        {
            float smallestDistanceSquared = float.MaxValue;
            for (int a = 0; a < level.DynamicBodies.Count; ++a)
            {
                DynamicBody dynamicBody = level.DynamicBodies[a];
                if (!dynamicBody.body.Enabled)
                {
                    continue;
                }
                float dSquared = (dynamicBody.body.Position - Center).LengthSquared();
                if (dSquared <= radiusSquared)
                {
                    return 1.0f;
                }
                if (dSquared < smallestDistanceSquared)
                {
                    smallestDistanceSquared = dSquared;
                }
            }
            float d = (float)Math.Sqrt(smallestDistanceSquared) - radius;
            return MathHelper.Clamp((100.0f - d) / 100.0f, 0.0f, 1.0f);
        }

        /// <summary>
        /// Returns a unit pull toward the centre times Magnitude × AppliedForce, minus damping
        /// along the unit velocity. The damping p is 0 at speeds up to 50 and rises to 250 at speed
        /// 250 or more; for example, speed 150 gives p = 125. A body at rest gets p = 1 against a
        /// zero velocity, so it receives no damping.
        /// </summary>
        public Vector2 GetForce(Vector2 point, Vector2 velocity)
        {
            Vector2 direction = point - Center;
            float p = 1;
            if (velocity.X != 0 || velocity.Y != 0)
            {
                float velL = velocity.Length();
                p = 250 * MathHelper.Clamp((velL - 50.0f) * .005f, 0, 1);
                velocity /= velL;
            }
            // Within sqrt(20), about 4.47 units of the centre, the pull is replaced by 25 times
            // the unit velocity, which is zero for a body at rest.
            if (direction.LengthSquared() < 20)
            {
                return 25 * velocity;
            }
            else
            {
                return RotationHelper.AngleToVector2(RotationHelper.Vector2ToAngle(-direction.X, -direction.Y)) * (Magnitude * AppliedForce) - p * velocity;
            }
        }

        public bool IsInsideRegion(ref Vector2 worldPoint)
        {
            // The boundary is inclusive: a point exactly at the radius counts as inside.
            return (worldPoint - Center).LengthSquared() <= radiusSquared;
        }
    }
}
