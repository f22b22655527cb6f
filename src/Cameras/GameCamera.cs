/*
 * Follows a target body with a smoothed camera, turns the view toward a requested direction at a
 * capped rate, and keeps the view inside a bounding circle around AABBCenter. Update picks a goal
 * position, either from the target (blended toward AABBCenter by zoom) or from the cinematic
 * camera, eases Position toward it, then rebuilds the culling radius and the static DrawMatrix. A
 * four-point view shape is rebuilt into shared buffers by SetViewRectanglePoints and read by the
 * bounding checks, the on-screen test and the spatial-audio volume and pan; each of these rebuilds
 * it first with its own fraction. VeilCameraOverride is a static controller that, once per Reset,
 * takes over a level's camera, zooms and follows a transitioner, then eases back to the saved
 * zoom.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TheBridge.Audio;
using TheBridge.Audio.Enums;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.Levels;
using TheBridge.Mathematics;
using TheBridge.Rendering;
using TheBridge.Storage;

namespace TheBridge.Cameras
{
    internal class GameCamera
    {
        public const float DefaultMultiplicativeBuffer = 3;
        /// <summary>
        /// One flag per edge i, running from point i to point (i+1)%4. IsCurrentViewValid sets a
        /// flag when both ends lie outside the bounding circle and the edge does not pass within
        /// the radius of AABBCenter.
        /// </summary>
        private readonly bool[] badEdgeIndices;
        /// <summary>
        /// Edge flags from IsPlayerPositionValid; MaintainPlayerBounding shifts setPosition for
        /// each flagged edge, so the flags must be computed from the current points before it runs.
        /// </summary>
        private readonly bool[] badTargetEdgeIndices;
        private readonly Queue<float> previousDistSqs;
        /// <summary>
        /// Backing store for Scale; Update advances it each frame, and Reset starts a cubic
        /// transition back to initialScale.
        /// </summary>
        private readonly tfloat tScale;
        private TheBridge.LevelObjects.PhysicalObjects.DynamicBody target;
        /// <summary>
        /// Shared, reused corner buffer; its contents depend on whichever SetViewRectanglePoints
        /// call (and fraction) ran last.
        /// </summary>
        private readonly Vector2[] viewRectanglePoints;

        // bools
        private readonly bool[] tempBoolBuffer;

        // floats
        private readonly float[] tempFloatBuffer;

        /// <summary>
        /// Set by both constructors, so it refers to the most recently constructed camera.
        /// </summary>
        public static GameCamera Instance = null;
        /// <summary>
        /// Rebuilt by CalculateMatrix at the end of every Update.
        /// </summary>
        public static Matrix DrawMatrix = Matrix.Identity;
        /// <summary>
        /// Added in screen space by the static GetTransformedPosition before the ScreenRatio
        /// multiply, so the camera position maps to this point.
        /// </summary>
        public static Vector2 PlayerOffset = new Vector2(960, 540);
        public Vector2 AABBCenter;

        /// <summary>
        /// Until GameClock.Now reaches this, ShouldIgnoreBoundingBox is true and Update skips
        /// MaintainBoundingBox; Reset sets it ahead of Now.
        /// </summary>
        private long BoundingBoxApplyTime;
        public float BoundingCircleRadius;
        public float CustomViewportMultiplier;
        public bool FlipCameraRotation;
        public bool HubCamera;
        public Vector2 Position;
        /// <summary>
        /// Weight kept from the old Position on each non-hub Update: with 0.97, Position 0 and
        /// setPosition 100 the camera moves to 3, then 5.91, closing 3% of the remaining gap per
        /// frame.
        /// </summary>
        public float PositionSnapMultiplier;
        /// <summary>
        /// Direction vector for the view; angle is derived from it by ComputeAngle, so every write
        /// to Rotation here is followed by ComputeAngle.
        /// </summary>
        public Vector2 Rotation;
        public const float MaxRotationalSpeed = 0.05f;
        /// <summary>
        /// Added to the player's LastInVeilTime in Rotate; until that sum passes BacktrackNow (and
        /// no backtrack is active) rotation runs at the reduced 0.75 factor.
        /// </summary>
        public const long MoveLag = 30000000;
        /// <summary>
        /// Squared culling radius from CalculateViewRadius, read by IsInRange; it stays 0 until the
        /// first Update.
        /// </summary>
        private float ViewRadiusSquared;
        /// <summary>
        /// Normally kept in [0, 2π) by ComputeAngle; Update's cinematic branch writes
        /// cinematics.Rotation into it directly.
        /// </summary>
        public float angle;
        public CinematicCamera cinematics;
        private float circleRadiusSquared;
        /// <summary>
        /// Angle that Reset turns back into Rotation.
        /// </summary>
        public float initialRotation;
        /// <summary>
        /// Zoom that Reset transitions back to; the cinematic branch of Update overwrites it with
        /// the cinematic scale.
        /// </summary>
        private float initialScale;
        private Vector2 previousTargetPosition;
        /// <summary>
        /// Goal that Position eases toward. Update overwrites it from the target on every non-hub,
        /// non-cinematic frame, so ForcePosition and ForceSetTargetPosition only persist in hub
        /// mode.
        /// </summary>
        public Vector2 setPosition;

        /// <summary>
        /// ComputeAngle runs after Rotation is assigned so angle matches it, and tScale is created
        /// before Scale is set because the Scale setter forwards to tScale.
        /// </summary>
        private GameCamera()
        {
            Instance = this;
            CustomViewportMultiplier = 1.0f;
            previousDistSqs = new Queue<float>();
            HubCamera = false;
            previousTargetPosition = Vector2.Zero;
            cinematics = new CinematicCamera(this);
            BoundingBoxApplyTime = 0;
            Rotation = new Vector2(-1, 0);
            ComputeAngle();
            tScale = new tfloat(2.5f);
            Scale = 2.5f;
            initialScale = Scale;
            PositionSnapMultiplier = 0.97f;
            badEdgeIndices = new bool[4];
            badTargetEdgeIndices = new bool[4];
            viewRectanglePoints = new Vector2[4];
            // Per-point scratch arrays sized to the four view points, since the validity checks
            // index them by point index.
            tempBoolBuffer = new bool[viewRectanglePoints.Length];
            tempFloatBuffer = new float[viewRectanglePoints.Length];
            FlipCameraRotation = false;
            for (int i = 0; i < viewRectanglePoints.Length; i++)
            {
                viewRectanglePoints[i] = new Vector2();
            }
        }

        /// <summary>
        /// Goes through SetBoundingRadius so the cached squared radius matches
        /// BoundingCircleRadius.
        /// </summary>
        public GameCamera(Vector2 boundingCircleCenter, float boundingCircleRadius) : this()
        {
            Instance = this;
            AABBCenter = boundingCircleCenter;
            SetBoundingRadius(boundingCircleRadius);
        }

        public float Scale
        {
            get { return tScale.Value; }
            set { tScale.Set(value); }
        }

        /// <summary>
        /// For example, a CustomViewportMultiplier of 1.2 gives 0.9, which SetViewRectanglePoints
        /// uses as the radius fraction.
        /// </summary>
        public float ViewportFraction => 0.75f * CustomViewportMultiplier;

        /// <summary>
        /// Retargets the camera and restores its start state. The bounding sequence in
        /// GetCameraMovePosition runs at once to adjust Scale and setPosition, and
        /// BoundingBoxApplyTime then holds off the per-frame bounding box in Update.
        /// </summary>
        public void Reset(TheBridge.LevelObjects.PhysicalObjects.DynamicBody dynamicBody)
        {
            previousDistSqs.Clear();
            PositionSnapMultiplier = 0.97f;
            target = dynamicBody;
            Rotation = RotationHelper.AngleToVector2(initialRotation);
            ComputeAngle();
            tScale.GoTo(initialScale, 1, TransitionType.Cubic);
            Vector2 temp = new Vector2();
            // Called for its effect on Scale and setPosition; the passed vector is only a
            // placeholder argument.
            GetCameraMovePosition(ref temp);
            BoundingBoxApplyTime = GameClock.Now + (long)(10000000);
            FlipCameraRotation = false;
        }

        /// <summary>
        /// Caches the square so IsCurrentViewValid and MaintainPlayerBounding compare squared
        /// distances without square roots.
        /// </summary>
        public void SetBoundingRadius(float value)
        {
            BoundingCircleRadius = value;
            circleRadiusSquared = value * value;
        }

        public Vector2 GetTransformedPosition(ref Vector2 position)
        {
            return GetTransformedPosition(ref position, Position, angle, Scale);
        }

        /// <summary>
        /// Shake displacement is added first. Each position is rebuilt from its own angle plus
        /// cameraAngle and its length times cameraScale, so both are rotated about the origin by
        /// the same angle and scaled before the camera term is subtracted. For example, with angle
        /// 0 and scale 2, object (10,0) and camera (4,0) give (20,0)-(8,0)+(960,540) = (972,540)
        /// before ScreenRatio.
        /// </summary>
        public static Vector2 GetTransformedPosition(ref Vector2 objectPosition, Vector2 cameraPosition, float cameraAngle, float cameraScale)
        {
            cameraAngle = cameraAngle + CameraShaker.RotationDisplacement;
            cameraPosition += CameraShaker.PositionDisplacement;
            return (((RotationHelper.AngleToVector2(RotationHelper.Vector2ToAngle(objectPosition.X, objectPosition.Y) + cameraAngle) * (objectPosition.Length() * cameraScale)) -
                     (RotationHelper.AngleToVector2(RotationHelper.Vector2ToAngle(cameraPosition.X, cameraPosition.Y) + cameraAngle) * (cameraPosition.Length() * cameraScale)) + PlayerOffset)* Drawer.ScreenRatio);
        }

        /// <summary>
        /// Adds the shake rotation and the camera's angle to an object's own angle.
        /// </summary>
        public float GetTransformedRotation(float angle)
        {
            angle += CameraShaker.RotationDisplacement;
            return this.angle + angle;
        }

        /// <summary>
        /// For example, scale 1 with Scale 2.5 and ScreenRatio 1 gives 2.5.
        /// </summary>
        public float GetTransformedScale(float scale)
        {
            return scale*Scale * Drawer.ScreenRatio;
        }

        /// <summary>
        /// The bounding box is skipped while a cinematic is running and during the grace period set
        /// by Reset.
        /// </summary>
        private bool ShouldIgnoreBoundingBox()
        {
            return !cinematics.IsDone() || GameClock.Now < BoundingBoxApplyTime;
        }

        public void ComputeAngle()
        {
            // Adding 2π before the modulo keeps negative angles in range, since C# % keeps the
            // sign of the dividend: -π/2 becomes 3π/2.
            angle = (RotationHelper.Vector2ToAngle(Rotation.X, Rotation.Y) + MathHelper.TwoPi) % MathHelper.TwoPi;
        }

        /// <summary>
        /// When FlipCameraRotation is set, the requested direction is reversed before turning; the
        /// caller's vector is a copy and is not changed.
        /// </summary>
        public void Rotate(Vector2 target)
        {
            if (FlipCameraRotation)
                target *= -1;
            Rotate(ref target);
        }

        /// <summary>
        /// Moves angle one capped step toward the target angle, taking the shorter way around the
        /// 0/2π seam, and rebuilds Rotation from the result.
        /// </summary>
        public void Rotate(ref Vector2 target)
        {
            // Target angle is 3π/2 minus the direction's angle, wrapped into [0, 2π).
            float targetAngle = (3 * MathHelper.PiOver2 - RotationHelper.Vector2ToAngle(target.X, target.Y) + MathHelper.TwoPi) % MathHelper.TwoPi;
            var toTurn = 0f;

            float factor;
            // Full speed once the player has been out of the veil for longer than MoveLag, or
            // while backtracking; otherwise 0.75. Both factors are scaled by the backtrack speed.
            if ((GameWorld.player.LastInVeilTime + MoveLag < GameClock.BacktrackNow) || TimeBacktracker.IsActive())
            {
                factor = 1.0f * TimeBacktracker.GetBacktrackSpeed();
            }
            else
            {
                factor = 0.75f * TimeBacktracker.GetBacktrackSpeed();
            }

            // While backtracking, the factor is raised to the power 0.2, which flattens speed
            // changes: a factor of 0.5 becomes about 0.87, a step of about 0.0435 rad.
            float temp = MaxRotationalSpeed * (TimeBacktracker.IsActive() ? (float)(Math.Pow(factor, 0.2f)) : factor);
            // Angle below π and target above π with a gap of at least π: turning backward through
            // 0 is shorter. For angle 0.2 and target 6.0 the turn is -0.483, clamped to -0.05.
            if (angle < MathHelper.Pi && targetAngle > MathHelper.Pi && targetAngle - angle >= MathHelper.Pi)
            {
                toTurn = MathHelper.Clamp(-(angle + MathHelper.TwoPi - targetAngle), -temp, temp);
            }
            else if (angle > MathHelper.Pi && targetAngle < MathHelper.Pi && angle - targetAngle >= MathHelper.Pi)
            {
                // Mirror case: angle above π and target below π, so turning forward through 2π is
                // shorter.
                toTurn = MathHelper.Clamp(targetAngle + MathHelper.TwoPi - angle, -temp, temp);
            }
            else
            {
                // No seam crossing; the direct difference is clamped to the per-call limit.
                toTurn = MathHelper.Clamp(targetAngle - angle, -temp, temp);
            }

            // ComputeAngle re-wraps angle+toTurn, which can step just outside [0, 2π).
            Rotation = RotationHelper.AngleToVector2(angle + toTurn);
            ComputeAngle();
        }

        /// <summary>
        /// Zooms in if the distance between view points 1 and 2 exceeds twice the bounding radius,
        /// then pushes setPosition toward the player when the view is still invalid outside
        /// cinematics. Because point distance scales with 1/Scale, a 1200 span with radius 500
        /// multiplies Scale by 1.2, aiming for a span of 1000.
        /// </summary>
        private void MaintainBoundingBox()
        {
            SetViewRectanglePoints();

            float x = viewRectanglePoints[1].X - viewRectanglePoints[2].X;
            float y = viewRectanglePoints[1].Y - viewRectanglePoints[2].Y;
            float viewRadiusSquared = (x*x) + (y*y);
            // Squared values are compared, so the square root is taken only when a rescale is
            // needed.
            if (viewRadiusSquared > ((BoundingCircleRadius * BoundingCircleRadius) * 4))
            {
                Scale *= (float)Math.Sqrt(viewRadiusSquared) / (2 * BoundingCircleRadius);
            }

            // Points are rebuilt after the possible rescale so the validity check sees the new
            // zoom.
            SetViewRectanglePoints();
            if (!IsCurrentViewValid() && AllowPlayerBounding())
            {
                MaintainPlayerBounding();
            }
        }

        /// <summary>
        /// Only acts when the target is inside the bounding circle. For each flagged edge it shifts
        /// setPosition so that edge would pass through the target: by the offset from the
        /// perpendicular foot to the target when the foot lies on the segment, otherwise by the
        /// offset from the nearer corner.
        /// </summary>
        public void MaintainPlayerBounding()
        {
            if (target != null)
            {
                if ((target.body.Position - AABBCenter).LengthSquared() <= circleRadiusSquared)
                {
                    Vector2 average = GetTargetAverage();

                    // Deal with the edges that are off.
                    for (int i = 0; i < badTargetEdgeIndices.Length; i++)
                    {
                        if (badTargetEdgeIndices[i])
                        {
                            // Wraps edge 3 back to point 0.
                            int nexti = (i + 1) % viewRectanglePoints.Length;

                            float vX = viewRectanglePoints[nexti].X - viewRectanglePoints[i].X;
                            float vY = viewRectanglePoints[nexti].Y - viewRectanglePoints[i].Y;

                            // lambda gets min distance from point to span of line segment of circle center
                            float lambda = ((average.X - viewRectanglePoints[i].X) * vX + (average.Y - viewRectanglePoints[i].Y) * vY) / (vX * vX + vY * vY);
                            vX = viewRectanglePoints[i].X + lambda * vX - average.X;
                            vY = viewRectanglePoints[i].Y + lambda * vY - average.Y;

                            // Default is to move the player to the nearest edge and dump the remainder distance in perpendicularly.
                            Vector2 diff = Vector2.Zero;
                            // Foot on the segment: for edge (0,0)-(10,0) and target (4,3), lambda
                            // is 0.4, the foot is (4,0) and diff is (0,3).
                            if (0 <= lambda && lambda <= 1)
                            {
                                diff.X = -vX;
                                diff.Y = -vY;
                            }
                            else
                            {
                                // But if we're really close to a point then we use that instead.
                                vX = viewRectanglePoints[i].X - average.X;
                                vY = viewRectanglePoints[i].Y - average.Y;
                                diff.X = -vX;
                                diff.Y = -vY;
                                // lambda is reused as the distance to corner i and mu as the
                                // distance to the next corner; the nearer one wins, with ties
                                // going to corner i.
                                lambda = (float)Math.Sqrt(vX * vX + vY * vY);
                                vX = viewRectanglePoints[nexti].X - average.X;
                                vY = viewRectanglePoints[nexti].Y - average.Y;
                                float mu = (float)Math.Sqrt(vX * vX + vY * vY);
                                if (mu < lambda)
                                {
                                    diff.X = -vX;
                                    diff.Y = -vY;
                                }
                            }

                            // The shift accumulates into setPosition, which Update then eases
                            // Position toward.
                            setPosition += diff;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses ViewportFraction, which is 0.75 unless CustomViewportMultiplier changes it.
        /// </summary>
        public void SetViewRectanglePoints()
        {
            SetViewRectanglePoints(ViewportFraction);
        }

        /// <summary>
        /// Places all four points on a circle of radius dist around Position, starting from an
        /// angle tied to -angle so the shape turns against the camera rotation. The steps alternate
        /// between two sizes. For fraction 0.75 at Scale 2.5, dist is about 330.4; zooming in
        /// shrinks it.
        /// </summary>
        public void SetViewRectanglePoints(float fraction)
        {
            float centerX = Position.X;
            float centerY = Position.Y;

            // Our goal here is to build a boundary on the edge of the screen, plus an extra margin.
            float angleToCheck = -angle + 0.5123895f;
            for (int i = 0; i < 4; ++i)
            {
                // This is in local radius, not world.
                float dist = (fraction * 1101.4536f) / Scale;

                viewRectanglePoints[i].X = centerX + (float)Math.Cos(angleToCheck) * dist;
                viewRectanglePoints[i].Y = centerY + (float)Math.Sin(angleToCheck) * dist;

                // Even indices take the smaller step and odd indices the larger, so the point
                // spacing alternates around the circle.
                if (i % 2 == 0)
                {
                    angleToCheck -= 1.024779f;
                }
                else
                {
                    angleToCheck -= 2.1168137f;
                }
            }
        }

        /// <summary>
        /// Flags each point outside the bounding circle, then flags an edge only when both ends are
        /// outside and the nearest point on it to AABBCenter is off the segment or farther than the
        /// radius. An edge with one end inside is never flagged. Outside cinematics it also runs
        /// the target check. Returns true only when no edge or target flag is set.
        /// </summary>
        public bool IsCurrentViewValid()
        {
            badEdgeIndices[0] = badEdgeIndices[1] = badEdgeIndices[2] = badEdgeIndices[3] = false;
            float circleSqRad = circleRadiusSquared;

            //tempBools[i] will determine if point i is invalid.
            for (int i = 0; i < viewRectanglePoints.Length; i++)
            {
                tempBoolBuffer[i] = false;
                if ((viewRectanglePoints[i] - AABBCenter).LengthSquared() > circleSqRad)
                {
                    tempBoolBuffer[i] = true;
                }
            }

            //Computing invalid edges.
            for (int i = 0; i < viewRectanglePoints.Length; i++)
            {
                int nextIndex = (i + 1)%viewRectanglePoints.Length;

                if (tempBoolBuffer[i] && tempBoolBuffer[nextIndex])
                {
                    float vX = viewRectanglePoints[nextIndex].X - viewRectanglePoints[i].X;
                    float vY = viewRectanglePoints[nextIndex].Y - viewRectanglePoints[i].Y;

                    // lambda gets min distance from point to span of line segment of circle center
                    float lambda = ((AABBCenter.X - viewRectanglePoints[i].X) * vX + (AABBCenter.Y - viewRectanglePoints[i].Y) * vY) / (vX * vX + vY * vY);

                    // The assignments inside the condition replace vX and vY with the offset from
                    // AABBCenter to the foot. Short-circuiting means this happens only when lambda
                    // is within [0, 1].
                    if (lambda >= 0 && lambda <= 1 &&
                        ((vX = viewRectanglePoints[i].X + lambda * vX - AABBCenter.X) * vX + (vY = viewRectanglePoints[i].Y + lambda * vY - AABBCenter.Y) * vY <= circleSqRad))
                    {
                        continue;
                    }
                    badEdgeIndices[i] = true;
                }
            }

            // Target flags are cleared here, so they only reflect the target check from this call.
            badTargetEdgeIndices[0] = badTargetEdgeIndices[1] = badTargetEdgeIndices[2] = badTargetEdgeIndices[3] = false;

            if (AllowPlayerBounding())
            {
                IsPlayerPositionValid();
            }

            return !(badEdgeIndices[0] || badEdgeIndices[1] || badEdgeIndices[2] || badEdgeIndices[3]
                     || badTargetEdgeIndices[0] || badTargetEdgeIndices[1] || badTargetEdgeIndices[2] || badTargetEdgeIndices[3]);
        }

        /// <summary>
        /// Dereferences target without a null check, so a target must be set. For each edge whose
        /// projection of the target falls off the segment, it marks point (i+1) in tempBoolBuffer
        /// and stores the target's squared distance to edge i's line in tempFloatBuffer[i]. It then
        /// takes the marked index k with the largest stored distance and flags edge (k+2)%4. For
        /// example, if only edge 0 is off, index 1 is marked and edge 3 is flagged.
        /// </summary>
        public void IsPlayerPositionValid()
        {
            bool someBadOne = false;

            // Clears the buffer that IsCurrentViewValid filled with per-point outside flags, since
            // it is reused here.
            for (int i = 0; i < tempBoolBuffer.Length; i++)
            {
                tempBoolBuffer[i] = false;
            }

            for (int i = 0; i < viewRectanglePoints.Length; i++)
            {
                int nextIndex = (i + 1) % viewRectanglePoints.Length;

                float vX = viewRectanglePoints[nextIndex].X - viewRectanglePoints[i].X;
                float vY = viewRectanglePoints[nextIndex].Y - viewRectanglePoints[i].Y;

                // lambda gets min distance from point to span of line segment of circle center
                float lambda = ((target.body.Position.X - viewRectanglePoints[i].X) * vX + (target.body.Position.Y - viewRectanglePoints[i].Y) * vY) / (vX * vX + vY * vY);
                vX = viewRectanglePoints[i].X + lambda * vX - target.body.Position.X;
                vY = viewRectanglePoints[i].Y + lambda * vY - target.body.Position.Y;
                tempFloatBuffer[i] = (vX * vX + vY * vY);

                if (!(0 <= lambda && lambda <= 1))
                {
                    tempBoolBuffer[nextIndex] = true;
                    someBadOne = true;
                }
            }   

            if (someBadOne)
            {
                // MinValue lets any marked index win the first comparison.
                float max = float.MinValue;
                int maxIndex = -1;
                for (int i = 0; i < tempBoolBuffer.Length; i++)
                {
                    if (tempBoolBuffer[i] && tempFloatBuffer[i] > max)
                    {
                        max = tempFloatBuffer[i];
                        maxIndex = i;
                    }
                }

                if (maxIndex != -1)
                {
                    badTargetEdgeIndices[(maxIndex + 2) % (badTargetEdgeIndices.Length)] = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds the shared points at fraction 1.1, which overwrites them, and returns true only
        /// if the point projects within the span of every edge.
        /// </summary>
        public bool ContainsPointInBufferedViewRectangle(Vector2 worldPoint)
        {
            SetViewRectanglePoints(1.1f);

            for (int i = 0; i < viewRectanglePoints.Length; i++)
            {
                int nextIndex = (i + 1) % viewRectanglePoints.Length;

                float vX = viewRectanglePoints[nextIndex].X - viewRectanglePoints[i].X;
                float vY = viewRectanglePoints[nextIndex].Y - viewRectanglePoints[i].Y;

                // lambda gets min distance from point to span of line segment of circle center
                float lambda = ((worldPoint.X - viewRectanglePoints[i].X) * vX + (worldPoint.Y - viewRectanglePoints[i].Y) * vY) / (vX * vX + vY * vY);
                vX = viewRectanglePoints[i].X + lambda * vX - worldPoint.X;
                vY = viewRectanglePoints[i].Y + lambda * vY - worldPoint.Y;

                if (!(0 <= lambda && lambda <= 1))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns 1 when the point projects within every edge of the view. Otherwise it uses the
        /// squared distance to the nearest edge whose span the point falls within, or to the
        /// nearest corner if there is none. Volume drops linearly with screen-scaled distance,
        /// reaching 0 at 1600: 400 units outside at Scale 2 gives 1 - 800/1600 = 0.5.
        /// </summary>
        public float GetRelativeVolume(ref Vector2 worldPoint)
        {
            SetViewRectanglePoints();
            bool isOutOfBounds = false;

            float minDist = float.MaxValue;

            for (int i = 0; i < viewRectanglePoints.Length; i++)
            {
                int nextIndex = (i + 1) % viewRectanglePoints.Length;

                float vX = viewRectanglePoints[nextIndex].X - viewRectanglePoints[i].X;
                float vY = viewRectanglePoints[nextIndex].Y - viewRectanglePoints[i].Y;

                // lambda gets min distance from point to span of line segment of circle center
                float lambda = ((worldPoint.X - viewRectanglePoints[i].X) * vX + (worldPoint.Y - viewRectanglePoints[i].Y) * vY) / (vX * vX + vY * vY);
                vX = viewRectanglePoints[i].X + lambda * vX - worldPoint.X;
                vY = viewRectanglePoints[i].Y + lambda * vY - worldPoint.Y;
                float temp = (vX * vX + vY * vY);

                if (0 <= lambda && lambda <= 1)
                {
                    if (temp < minDist)
                    {
                        minDist = temp;
                    }
                }
                else
                {
                    isOutOfBounds = true;
                }
            }

            // Inside the view, sounds play at full volume.
            if (!isOutOfBounds)
                return 1;

            // No edge had the point within its span, so the point lies off a corner and the
            // nearest corner distance is used.
            if (minDist == float.MaxValue)
            {
                for (int i = 0; i < viewRectanglePoints.Length; i++)
                {
                    float sqDist = (viewRectanglePoints[i] - worldPoint).LengthSquared();
                    if (sqDist < minDist)
                    {
                        minDist = sqDist;
                    }
                }
            }

            return 1.0f - MathHelper.Clamp((float)((Math.Sqrt(minDist) * Scale / 1600f)), 0, 1);
        }

        /// <summary>
        /// Pans by the point's distances to the lines of edge 2 (dist1) and edge 0 (dist3), from
        /// -0.5 on edge 2 to +0.5 on edge 0, with the sign flipped when the screen is mirrored.
        /// Only edges 1 and 3 decide whether the point counts as outside.
        /// </summary>
        public float GetHorizontalPan(ref Vector2 worldPoint)
        {
            float volumeMulitpler = 0.5f * (Drawer.MirrorScreen ? -1 : 1);
            SetViewRectanglePoints();
            bool isOutOfBounds = false;
            float dist1 = 0;
            float dist3 = 0;

            for (int i = 0; i < viewRectanglePoints.Length; i++)
            {
                int nextIndex = (i + 1) % viewRectanglePoints.Length;

                float vX = viewRectanglePoints[nextIndex].X - viewRectanglePoints[i].X;
                float vY = viewRectanglePoints[nextIndex].Y - viewRectanglePoints[i].Y;

                // lambda gets min distance from point to span of line segment of circle center
                float lambda = ((worldPoint.X - viewRectanglePoints[i].X) * vX + (worldPoint.Y - viewRectanglePoints[i].Y) * vY) / (vX * vX + vY * vY);

                // Edges 1 and 3 bound the other direction; a point off either span is panned fully
                // to one side instead of proportionally.
                if (i == 1 || i == 3)
                {
                    if (!(0 <= lambda && lambda <= 1))
                    {
                        isOutOfBounds = true;
                    }
                }

                if (i == 2)
                {
                    vX = viewRectanglePoints[i].X + lambda * vX - worldPoint.X;
                    vY = viewRectanglePoints[i].Y + lambda * vY - worldPoint.Y;
                    dist1 = (float)Math.Sqrt((vX * vX + vY * vY));
                }
                else if (i == 0)
                {
                    vX = viewRectanglePoints[i].X + lambda * vX - worldPoint.X;
                    vY = viewRectanglePoints[i].Y + lambda * vY - worldPoint.Y;
                    dist3 = (float)Math.Sqrt((vX * vX + vY * vY));
                }
            }

            if (!isOutOfBounds)
            {
                // For example, dist1 30 and dist3 90 give 0.5 × (-1 + 2 × 0.25) = -0.25.
                return volumeMulitpler * (-1 + 2f * (dist1 / (dist1 + dist3)));
            }

            // Outside, the sound is panned fully toward the side whose edge line is nearer.
            return dist1 > dist3 ? volumeMulitpler : -volumeMulitpler;
        }

        /// <summary>
        /// Volume and pan both rebuild the shared view points at ViewportFraction before measuring;
        /// the world point is a copy passed by reference to them.
        /// </summary>
        public AudioManager.SoundInformation? PlaySpatialSound(bool returnObject, Vector2 worldPoint, SoundType soundName, float baseVolume, float pitch)
        {
            return GameWorld.audioManager.PlaySound(returnObject, soundName, baseVolume * GetRelativeVolume(ref worldPoint), pitch, GetHorizontalPan(ref worldPoint));
        }

        public bool IsCinematicCameraRunning()
        {
            return !cinematics.IsDone();
        }

        /// <summary>
        /// False only while the player is Eaten, BeingDrawn or WakingUp; in those states Update
        /// also copies the cinematic rotation.
        /// </summary>
        private bool IsCinematicCameraDoneWithPlayerZoom()
        {
            return GameWorld.player.state != PlayerState.Eaten &&
                   GameWorld.player.state != PlayerState.BeingDrawn &&
                   GameWorld.player.state != PlayerState.WakingUp;
        }

        /// <summary>
        /// Sets only the goal; outside hub mode Position still eases toward it on the next Update.
        /// </summary>
        public void ForceSetTargetPosition()
        {
            if (target != null)
            {
                setPosition = target.body.Position;
            }
        }

        public void ForcePosition(float x, float y)
        {
            setPosition.X = x;
            setPosition.Y = y;
        }

        /// <summary>
        /// Divides the squared distance between points 0 and 2 by (2·fraction)², so the result does
        /// not depend on the viewport fraction, then multiplies by 9, which triples the radius.
        /// </summary>
        private void CalculateViewRadius()
        {
            SetViewRectanglePoints();
            // Our goal here is to build a circle that assures we won't count brushes that aren't on screen
            ViewRadiusSquared = (viewRectanglePoints[0] - viewRectanglePoints[2]).LengthSquared() / (4 * ViewportFraction * ViewportFraction);
            // Let's take a little bigger circle to make sure the player will always be in the circle
            ViewRadiusSquared *= 9;
        }

        /// <summary>
        /// Uses the radius from the last Update; before that it is 0, so only Position itself
        /// counts as in range.
        /// </summary>
        public bool IsInRange(ref Vector2 position)
        {
            var xDist = position.X - Position.X;
            var yDist = position.Y - Position.Y;
            bool ret = ((xDist * xDist) + (yDist * yDist)) <= ViewRadiusSquared;

            return ret;
        }

        public bool IsInRange(Vector2 position)
        {
            return IsInRange(ref position);
        }

        /// <summary>
        /// Outside hub mode, or whenever a cinematic runs, the goal is refreshed: it follows the
        /// target, advances the zoom, blends toward AABBCenter and enforces bounds, or it copies
        /// position and zoom from the cinematic. Position then eases to the goal, or snaps to it in
        /// hub mode. Radius and matrix come last so both use the new Position.
        /// </summary>
        public void Update()
        {
            if (!HubCamera || IsCinematicCameraRunning())
            {
                if (!IsCinematicCameraRunning())
                {
                    // This local shadows the target field; it is Vector2.Zero when no target is
                    // set.
                    var target = GetTargetAverage();

                    setPosition = target;

                    tScale.Update();
                    ComputedForcedPosition();
                    if (!ShouldIgnoreBoundingBox())
                    {
                        MaintainBoundingBox();
                    }
                }
                else
                {
                    setPosition = cinematics.Position;
                    if (!IsCinematicCameraDoneWithPlayerZoom())
                    {
                        Rotation = RotationHelper.AngleToVector2(cinematics.Rotation);
                        angle = cinematics.Rotation;
                    }
                    Scale = cinematics.Scale;
                    // Keeps initialScale in step with the cinematic zoom, so a later Reset
                    // transitions back to it.
                    initialScale = Scale;
                }

                previousTargetPosition.X = Position.X;
                previousTargetPosition.Y = Position.Y;
                cinematics.Update();
            }

            if (!HubCamera)
            {
                Position = (PositionSnapMultiplier * Position) + (1 - PositionSnapMultiplier) * setPosition;
            }
            else
            {
                // Hub mode snaps to the goal, so positions set through ForcePosition take effect
                // in full.
                Position = setPosition;
            }

            CalculateViewRadius();
            CalculateMatrix();
        }

        /// <summary>
        /// Blends the goal toward AABBCenter as the camera zooms out. t is (Scale-1)/1.5 clamped to
        /// [0,1]: Scale 1 centres on AABBCenter, Scale 2.5 or more follows the target, and 1.75
        /// lands halfway. With no target or in hub mode, t stays 1 and the goal is unchanged.
        /// </summary>
        private void ComputedForcedPosition()
        {
            if (!IsCinematicCameraRunning())
            {
                float t = 1;
                if (target != null && !HubCamera)
                {
                    t = MathHelper.Clamp((Scale - 1) / 1.5f, 0, 1);
                }
                setPosition = (setPosition * t) + (AABBCenter * (1 - t));
            }
        }

        public void CalculateMatrix()
        {
            Vector2 cameraPosition = Position + CameraShaker.PositionDisplacement;
            float cameraAngle = angle + CameraShaker.RotationDisplacement;
            // Translates by the shaken camera position in screen units, rotates, scales, then
            // moves the origin to the viewport centre.
            DrawMatrix = Matrix.CreateTranslation(-cameraPosition.X * Drawer.ScreenRatio, -cameraPosition.Y * Drawer.ScreenRatio, 0) *
                         Matrix.CreateRotationZ(cameraAngle) *
                         Matrix.CreateScale(Scale, Scale, 1) *
                         Matrix.CreateTranslation(GameWorld.graphics.Viewport.Width / 2, GameWorld.graphics.Viewport.Height / 2f, 0);
        }

        /// <summary>
        /// Target bounding runs only while no cinematic is active.
        /// </summary>
        private bool AllowPlayerBounding()
        {
            return !IsCinematicCameraRunning();
        }

        /// <summary>
        /// Returns the target body's position, or Vector2.Zero when there is no target.
        /// </summary>
        private Vector2 GetTargetAverage()
        {
            if (target != null)
            {
                return target.body.Position;
            }
            int count = 0;
            Vector2 totalPosition = Vector2.Zero;

            // player target
            if (target != null && target.body != null)
            {
                count++;
                totalPosition += target.body.Position;
            }

            if (count > 0)
                return totalPosition/count;
            else
            {
                return Vector2.Zero;
            }
        }

        /// <summary>
        /// Runs the whole bounding pass at once: build points, validate, rescale and nudge,
        /// rebuild, clear and recompute the target edge, then shift setPosition. The result lands
        /// in Scale and setPosition.
        /// </summary>
        private void GetCameraMovePosition(ref Vector2 position)
        {
            SetViewRectanglePoints();
            IsCurrentViewValid();
            MaintainBoundingBox();
            SetViewRectanglePoints();
            badTargetEdgeIndices[0] = badTargetEdgeIndices[1] = badTargetEdgeIndices[2] = badTargetEdgeIndices[3] = false;
            IsPlayerPositionValid();
            MaintainPlayerBounding();
        }
    }

    /// <summary>
    /// Static controller that takes over a level camera once per Reset. Start makes it a hub camera
    /// (so Update stops following the target) and saves its zoom. Update eases it toward scale 3
    /// and the transitioner's position, stops after the transitioner has been inactive for a while,
    /// and then eases the zoom back before releasing the level.
    /// </summary>
    static class VeilCameraOverride
    {
        /// <summary>
        /// Set by Start and cleared only by Reset; Stop and DisposeOfLevelStuff leave it set, so
        /// Start returns early after the first activation.
        /// </summary>
        public static bool HasBeenActivated;
        public static bool IsActive { get { return isActive; } }
        /// <summary>
        /// Set to 0 by Start, grows by 0.001 on each active Update (0.5 after 500 updates), and
        /// goes back to 1 on Stop or Reset.
        /// </summary>
        public static float ActiveSpeed = 1;

        const float SpeedIncreaseValue = 0.001f;
        const float TargetScale = 3;
        const float ScaleIncreaseValue = 0.0333f;

        static bool isActive;
        /// <summary>
        /// False from Start until the zoom has been eased back and DisposeOfLevelStuff runs.
        /// </summary>
        static bool isFinishedWithCameraStuff = true;
        static Level level;
        static VeilOrbTransitioner transitioner;
        /// <summary>
        /// MaxValue at Start, so the override cannot stop before the transitioner has been seen
        /// active.
        /// </summary>
        static long doneTime;
        static float initialCameraZoom;

        /// <summary>
        /// Always true while inactive; while active, rotation is allowed only when the transitioner
        /// is not running.
        /// </summary>
        public static bool CanRotateCamera
        {
            get
            {
                if (!isActive)
                {
                    return true;
                }
                return !transitioner.isActive;
            }
        }

        /// <summary>
        /// Clears all state, including HasBeenActivated, but does not restore the camera's hub flag
        /// or the effect radius as Stop does.
        /// </summary>
        public static void Reset()
        {
            HasBeenActivated = false;
            isActive = false;
            ActiveSpeed = 1;
            isFinishedWithCameraStuff = true;
            level = null;
            transitioner = null;
        }

        public static void Start(Level levelToUse, VeilOrbTransitioner transitionerToUse)
        {
            // Only one activation is allowed until Reset.
            if (HasBeenActivated || isActive)
            {
                return;
            }

            // Skips when dark worlds are enabled, when the level title is not a world-4 level,
            // when the level refuses, or when world 4 is already completed.
            if (GameWorld.EnableDarkWorlds ||
                !(LevelTitleHelper.IsWorld4Level(levelToUse.levelTitle)) ||
                !levelToUse.CanStartVeilCameraOverride() ||
                LevelTimesManager.HasCompletedWorld(4, false))
            {
                return;
            }
            HasBeenActivated = true;
            isActive = true;
            ActiveSpeed = 0;
            level = levelToUse;
            transitioner = transitionerToUse;
            // Stop later sets this back to 0.05.
            transitioner.effect.radiusFactor = 0.125f;
            level.camera.HubCamera = true;
            doneTime = long.MaxValue;
            initialCameraZoom = level.camera.Scale;

            isFinishedWithCameraStuff = false;
        }

        /// <summary>
        /// Keeps level and transitioner so Update can still ease the zoom back; the null checks
        /// allow calling it after they are cleared.
        /// </summary>
        static void Stop()
        {
            isActive = false;
            ActiveSpeed = 1;
            if (level != null && level.camera != null)
            {
                level.camera.HubCamera = false;
            }
            if (transitioner != null && transitioner.effect != null)
            {
                transitioner.effect.radiusFactor = 0.05f;
            }
        }

        /// <summary>
        /// Stops, then drops both references so Update returns early from then on.
        /// </summary>
        public static void DisposeOfLevelStuff()
        {
            Stop();
            isFinishedWithCameraStuff = true;
            level = null;
            transitioner = null;
        }

        /// <summary>
        /// Does nothing while paused or when no level is held. While active, scale and position
        /// each close 3.33% of the gap per frame, so scale 2.5 becomes about 2.5167.
        /// </summary>
        public static void Update()
        {
            if (GameClock.IsPaused() || level == null)
            {
                return;
            }
            if (isActive)
            {
                ActiveSpeed += SpeedIncreaseValue;
                level.camera.Scale = ScaleIncreaseValue * TargetScale + (1 - ScaleIncreaseValue) * level.camera.Scale;
                Vector2 newPos = (ScaleIncreaseValue) * transitioner.state.Position + (1 - ScaleIncreaseValue) * level.camera.Position;
                level.camera.ForcePosition(newPos.X, newPos.Y);
                if (transitioner.isActive)
                {
                    // Each frame that the transitioner is active pushes the stop time ahead of
                    // DTNow, so Stop fires a fixed delay after the transitioner finishes.
                    doneTime = GameClock.DTNow + (long)(5000000) + (long)(1500000);
                }
                if (doneTime <= GameClock.DTNow)
                {
                    Stop();
                }
            }
            else
            {
                // After Stop, the zoom eases back at the same rate and snaps once within 0.001
                // (SpeedIncreaseValue is reused as the tolerance), then the level is released.
                if (!isFinishedWithCameraStuff)
                {
                    level.camera.Scale = ScaleIncreaseValue * initialCameraZoom + (1 - ScaleIncreaseValue) * level.camera.Scale;
                    if (Math.Abs(initialCameraZoom - level.camera.Scale) < SpeedIncreaseValue)
                    {
                        level.camera.Scale = initialCameraZoom;
                        DisposeOfLevelStuff();
                    }
                }
            }
        }
    }
}
