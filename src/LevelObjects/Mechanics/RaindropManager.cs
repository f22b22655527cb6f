/*
 * Spawns, moves, splashes and recycles raindrops around the camera, falling along the gravity of
 * one plane and reversing while time is rewound. Update picks a spawn time on the backtrack clock,
 * then a point on a line across the camera, a speed band and a layer depth. It moves every active
 * drop and, when collision checking is on, stops middle-layer drops at shapes copied into a
 * private physics world. Drops are recycled through a stack pool, so Raindrop objects are reused
 * rather than reallocated. Reset must run at level start, after bodies have been added, to clear
 * and pre-fill the rain.
 */
using System;
using System.Collections.Generic;

using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;

using Microsoft.Xna.Framework;

using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Levels;
using TheBridge.LevelObjects.Gravity;
using TheBridge.Mathematics;
using TheBridge.Mathematics.AreaRegions;

namespace TheBridge.LevelObjects.Mechanics
{
    /// <summary>
    ///     A raindrop machine.
    ///     Spawns raindrops around the camera, falling along the gravity of its plane.
    /// </summary>
    internal class RaindropManager : LevelObject
    {
        /// <summary>
        /// When true, no private physics world exists, and the min flag in Update keeps every
        /// collision test from running.
        /// </summary>
        private readonly bool IgnoreCollisionChecking;


        private readonly List<Raindrop> activeDrops;
        /// <summary>
        /// Only middle-layer drops (the default spawn case) are listed here and tested against
        /// collision shapes; each is also in activeDrops.
        /// </summary>
        private readonly List<Raindrop> testPointDrops;

        /// <summary>
        /// Pool of recycled drops, popped before any new Raindrop is allocated.
        /// </summary>
        private readonly Stack<Raindrop> deadDrops;

        private readonly GravityPlane gravityPlane;
        private readonly ContainingArea levelBounds;

        /// <summary>
        /// Holds only static copies of shapes added through AddBodyForRainCollision, so rain hits
        /// are tested apart from the level's own simulation.
        /// </summary>
        private readonly World personalPhysicsSimulator;
        private readonly float radiusMultiplierForSpawnWindow;

        private readonly float spawnRateMultiplier;
        /// <summary>
        /// A zero vector disables the override; otherwise middle-layer drops use a fixed layer
        /// depth while gravity points within a quarter turn of it.
        /// </summary>
        public Vector2 ForceLowLDIfInThisDirection;
        public bool UseTopAndBottomLayerDepthsButNotMiddle;

        /// <summary>
        /// Compared against GameClock.BacktrackNow and advanced by one spawn interval per spawn.
        /// </summary>
        private long nextAddTime;
        private long timeBetweenDrops;

        /// <summary>
        /// </summary>
        /// <param name="radiusMultiplierForSpawnWindow">
        ///     1 for drops no
        ///     further from camera than camera size
        /// </param>
        public RaindropManager(Level level, float layerDepth, GravityPlane gravityPlane, float radiusMultiplierForSpawnWindow, bool ignoreCollisionChecking)
            : this(level, layerDepth, gravityPlane, radiusMultiplierForSpawnWindow, ignoreCollisionChecking, null)
        {
        }

        public RaindropManager(Level level, float layerDepth, GravityPlane gravityPlane, float radiusMultiplierForSpawnWindow, bool ignoreCollisionChecking, ContainingArea levelBounds)
            : this(level, layerDepth, gravityPlane, radiusMultiplierForSpawnWindow, ignoreCollisionChecking, levelBounds, 1)
        {
        }

        public RaindropManager(Level level, float layerDepth, GravityPlane gravityPlane, float radiusMultiplierForSpawnWindow, bool ignoreCollisionChecking, ContainingArea levelBounds, float spawnRateMultiplier)
            : base(level, layerDepth)
        {
            this.spawnRateMultiplier = spawnRateMultiplier;
            this.gravityPlane = gravityPlane;
            this.radiusMultiplierForSpawnWindow = radiusMultiplierForSpawnWindow;
            testPointDrops = new List<Raindrop>(600);
            activeDrops = new List<Raindrop>(1000);
            deadDrops = new Stack<Raindrop>(1000 * 5);
            IgnoreCollisionChecking = ignoreCollisionChecking;
            this.levelBounds = levelBounds;

            ForceLowLDIfInThisDirection = Vector2.Zero;
            UseTopAndBottomLayerDepthsButNotMiddle = false;

            if (!ignoreCollisionChecking)
            {
                // The private world uses the level's gravity array; it is only needed for static
                // shapes and point tests.
                personalPhysicsSimulator = new World(this.level.physicsSimulator.Gravity);
            }
        }

        /// <summary>
        /// Needs the private world, which exists only when collision checking was enabled at
        /// construction.
        /// </summary>
        public void AddBodyForRainCollision(Body body)
        {
            Body NewBody = BodyFactory.CreateBody(personalPhysicsSimulator, body.Position, body.gravityPlane);
            for (int i = 0; i < body.FixtureList.Count; i++)
            {
                // Shares each fixture's shape and keeps the body's position and rotation, so point
                // tests match the body where it stands when copied.
                Fixture NewFixture = NewBody.CreateFixture(body.FixtureList[i].Shape);
            }
            NewBody.Rotation = body.Rotation;
            // Static, because the copy is never stepped during play.
            NewBody.IsStatic = true;
            NewBody.Enabled = true;
        }

        /// <summary>
        ///     Call only at level start.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            nextAddTime = 0;
            timeBetweenDrops = 100 * TimeSpan.TicksPerMillisecond;
            // Returns every active drop to the pool; testPointDrops is left as is, and its stale
            // entries are dropped later through ShouldRecycleDrop.
            while (activeDrops.Count > 0)
            {
                deadDrops.Push(activeDrops[activeDrops.Count - 1]);
                activeDrops.RemoveAt(activeDrops.Count - 1);
            }

            // Steps the private world once before any drop is tested against it.
            if (personalPhysicsSimulator != null)
                personalPhysicsSimulator.Step(1/60f);

            // setup
            float lastWhole = 0;
            // Pre-warms the rain: 15 s / 50 ms = 300 Update calls. Resetting nextAddTime about
            // every 1.8 iterations (i = 0, 2, 4, 6, 8, 9, ...) forces a spawn on those calls.
            for (int i = 0; i < TimeSpan.TicksPerSecond * 15 / (TimeSpan.TicksPerMillisecond * 50);
                 i++)
            {
                if (i >= lastWhole)
                {
                    lastWhole += 1.8f;
                    nextAddTime = 0;
                }

                Update();
            }
        }

        public override void Update()
        {
            base.Update();

            if (GameWorld.IsRunningSmoothly())
            {
                // Spawn interval in ticks, scaled by spawnRateMultiplier: 2.5 ms while the player
                // is in this gravity plane, 7.5 ms otherwise, and 90 ms when the game is running
                // slowly.
                timeBetweenDrops = (long) (spawnRateMultiplier*
                                           ((GravityPlaneController.ContainsPlayer)
                                                ? TimeSpan.TicksPerMillisecond*5/2
                                                : TimeSpan.TicksPerMillisecond*15/2));
            }
            else
            {
                timeBetweenDrops = (long) (spawnRateMultiplier * (90 * TimeSpan.TicksPerMillisecond));
            }

            bool min = IgnoreCollisionChecking || !GameWorld.IsRunningSmoothly();
                //If we're running slowly, we want to avoid collision checking.
            if (GameClock.BacktrackNow >= nextAddTime)
            {
                // Dividing by the backtrack speed spaces spawns in rewound time, so they keep pace
                // with the faster or slower clock.
                nextAddTime += (long) (timeBetweenDrops/TimeBacktracker.GetBacktrackSpeed());
                // At 13 frames per second or fewer the slot is used up but no drop is made.
                if (GameWorld.frameRate > 13)
                {
                    // Gravity is scaled down before it sets how far back from the camera centre
                    // the spawn line lies.
                    Vector2 gravityDirection = level.physicsSimulator.Gravity[(int) gravityPlane]*0.002f;
                    Vector2 lrAxis = RotationHelper.GetOrthogonal(ref gravityDirection);

                    float radiusOfCircleForDropSpawn = level.camera.BoundingCircleRadius + 50;
                    radiusOfCircleForDropSpawn *= radiusMultiplierForSpawnWindow;


                    //Spawn one twice as long as screen in the negative gravity direction,
                    //and randomly place one anywhere within the line perpendicular to gravity
                    Vector2 origin = level.camera.AABBCenter - gravityDirection*radiusOfCircleForDropSpawn;
                    Vector2 lPoint = origin + lrAxis*radiusOfCircleForDropSpawn;
                    Vector2 rPoint = origin - lrAxis*radiusOfCircleForDropSpawn;
                    Vector2 spawnPoint;
                    // The spawn point is a uniformly random spot on the line across the spawn
                    // circle, perpendicular to gravity.
                    Vector2.Lerp(ref lPoint, ref rPoint, (float)level.random.NextDouble(), out spawnPoint);


                    float fallSpeed, layerDepth;


                    if (TimeBacktracker.IsActive())
                    {
                        //While backtracking, spawn on the opposite side of the camera.
                        spawnPoint = 2*level.camera.AABBCenter - spawnPoint;
                    }

                    // rnd selects the speed band and layer. With rndmax 10, values 1 to 6 hit the
                    // fixed back and front layers and 0, 7, 8, 9 hit the default middle layer.
                    // With 4, only 1 to 3 or the default occur.
                    int rndmax = (min) ? 4 : 10;
                    bool forceRandomSpawn = false;
                    if (UseTopAndBottomLayerDepthsButNotMiddle || TimeBacktracker.IsActive() && !min)
                    {
                        rndmax = 6; //Skip the middle layer depth.
                    }

                    int rnd = level.random.Next(rndmax);
                    // Shifting 0..5 to 1..6 means the default middle case never runs in this mode.
                    if (UseTopAndBottomLayerDepthsButNotMiddle || TimeBacktracker.IsActive() && !min)
                    {
                        rnd ++;
                    }
                    switch (rnd) 
                    {
                        // Cases 1 to 3 share the 0.040 depth band and cases 4 to 6 the 0.985 band;
                        // speeds rise with the case, from about 0.0465 up to about 0.131. The tiny
                        // depth offsets split each band into separate groups.
                        case 1:
                            fallSpeed = (float) (level.random.NextDouble()*0.000421875 + 0.046453125);
                            layerDepth = 0.040f;
                            break;
                        case 2:
                            fallSpeed = (float) (level.random.NextDouble()*9f/1600 + 3/64f);
                            layerDepth = 0.040f + 0.0000001f;
                            break;
                        case 3:
                            fallSpeed = (float) (level.random.NextDouble()*9f/1200 + 0.0525f);
                            layerDepth = 0.040f + 0.0000001f;
                            break;
                        case 4:
                            fallSpeed = (float) (level.random.NextDouble()*4.0f/300 + 0.07f);
                            layerDepth = 0.985f;
                            break;
                        case 5:
                            fallSpeed = (float) (level.random.NextDouble()*16f/900 + 5/60f);
                            layerDepth = 0.985f + 0.0000001f;
                            break;
                        case 6:
                            fallSpeed = (float) (level.random.NextDouble()*128f/5400 + 578/5400f);
                            layerDepth = 0.985f + 0.0000001f;
                            break;
                        default:
                            // Middle layer: speed 0.06 to 0.07 at this manager's own depth. Only
                            // these drops are collision tested.
                            fallSpeed = (float) (level.random.NextDouble() * 60.0/6000.0 + 6.0/100.0);
                            layerDepth = LayerDepth;
                            forceRandomSpawn = true;
                            break;
                    }
                    if (forceRandomSpawn && !ForceLowLDIfInThisDirection.Equals(Vector2.Zero)) {
                        if (RotationHelper.AngleDifference(ForceLowLDIfInThisDirection, gravityDirection) < Math.PI * 0.5)
                        {
                            layerDepth = 0.050f + 0.0000002f;
                        }
                    }
                    Raindrop drop;
                    if (deadDrops.Count > 0)
                    {
                        drop = deadDrops.Pop();
                        drop.Reset(spawnPoint, fallSpeed, layerDepth);
                        activeDrops.Add(drop);
                    }
                    else
                    {
                        activeDrops.Add(drop = new Raindrop(spawnPoint, fallSpeed, layerDepth));
                    }
                    if (forceRandomSpawn)
                    {
                        testPointDrops.Add(drop);
                    }
                    if (TimeBacktracker.IsActive())
                    {
                        // Backdating by the wait keeps the drop out of the fall timeout while
                        // rewinding. After about 5 s more of rewinding the clock drops below
                        // CreationTime and the drop is recycled.
                        drop.CreationTime = GameClock.BacktrackNow - Raindrop.AfterDeathWaitTime;
                        drop.CreatedDuringBacktracking = true;
                    }
                }
            }

            Vector2 velocityDirection = level.physicsSimulator.Gravity[(int) gravityPlane];
            if (TimeBacktracker.IsActive())
            {
                // While rewinding, drops move against gravity, scaled by the backtrack speed, so
                // the rain runs upward.
                velocityDirection *= -TimeBacktracker.GetBacktrackSpeed();
            }
            for (int i = 0; i < activeDrops.Count; i++)
            {
                activeDrops[i].Update(ref velocityDirection);
            }

            // Whenever this holds, collision checking was on, so the private world exists.
            if (!min && !TimeBacktracker.IsActive())
            {
                for (int i = testPointDrops.Count - 1; i >= 0; i--)
                {
                    Raindrop drop = testPointDrops[i];
                    if (drop.ShouldRecycleDrop())
                    {
                        testPointDrops.RemoveAt(i);
                        continue;
                    }
                    // Drops already splashed or removed, or made while rewinding, are not tested
                    // again.
                    if (drop.RemovedTime != -1 || drop.CreatedDuringBacktracking) continue;
                    if (levelBounds != null && !levelBounds.Contains(ref drop.Position)) continue;

                    Fixture fixture = personalPhysicsSimulator.TestPoint(ref drop.Position);

                    if (fixture != null)
                    {
                        RayCastOutput output;
                        RayCastInput input;
                        // The ray runs from one full gravity step behind the drop to its current
                        // spot, within the shape it has entered.
                        input.Point1 = drop.Position - velocityDirection;
                        input.Point2 = drop.Position;
                        input.MaxFraction = 1;
                        fixture.RayCast(out output, ref input, 0);


                        // Moves the drop back to the hit point and stores the surface angle, which
                        // stops it and makes its next Draw show a splash.
                        drop.Position = input.Point1 + velocityDirection*output.Fraction;
                        drop.LastDropAngle = RotationHelper.Vector2ToAngle(output.Normal.X, output.Normal.Y) -
                                             MathHelper.PiOver2;
                    }
                }
            }

            // Iterates backwards so RemoveAt does not skip the next drop.
            for (int i = activeDrops.Count - 1; i >= 0; i--)
            {
                if (activeDrops[i].ShouldRecycleDrop())
                {
                    deadDrops.Push(activeDrops[i]);
                    testPointDrops.Remove(activeDrops[i]);
                    activeDrops.RemoveAt(i);
                    // Pulling the next spawn time back one interval lets a replacement spawn at
                    // once, keeping the drop count roughly steady.
                    if (GameWorld.IsRunningSmoothly())
                        nextAddTime -= timeBetweenDrops;
                }
            }
        }

        public override void Draw()
        {
            base.Draw();

            Vector2 gravityDirection = level.physicsSimulator.Gravity[(int) gravityPlane];
            // The sprite rotation follows the current gravity of this plane and is shared by every
            // drop drawn this frame.
            float rotation = RotationHelper.Vector2ToAngle(gravityDirection.X, gravityDirection.Y) + MathHelper.PiOver2;

            bool useBlue = GravityPlaneController.ContainsPlayer;

            for (int i = 0; i < activeDrops.Count; i++)
            {
                activeDrops[i].Draw(ref rotation, ref useBlue);
            }
        }
    }
}
