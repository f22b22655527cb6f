/*
 * Simulates and draws a tree whose leaves drift down from a spawn area and can be replayed when
 * the game clock is run backwards. Leaves move between three pools: activeLeafs are updated and
 * drawn, finishedleafs holds leaves that finished dropping so a backtrack can restore them, and
 * deadLeafs holds recycled instances. Update runs a one-time pre-simulation the first time it is
 * called, then restores, steps, retires and spawns leaves, and plays a rustle sound when a fast
 * body passes through the spawn area. Reset returns every leaf to the recycled pool and schedules
 * the pre-simulation to run again.
 */
using System;
using System.Collections.Generic;

using TheBridge.Audio.Enums;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Levels;
using TheBridge.Mathematics.AreaRegions;
using TheBridge.Rendering;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TheBridge.LevelObjects.SceneryObjects
{
    class Tree : SingleImageScenery
    {
        /// <summary>
        /// When false, each leaf's ticker is reset after every update step.
        /// </summary>
        private readonly bool collideLeavesWithStuff;
        protected bool onlyDropLeavesWhenClose = true;
        /// <summary>
        /// Recycled leaves; spawning pops from here before allocating a new Leaf.
        /// </summary>
        private readonly Stack<Leaf> deadLeafs;
        /// <summary>
        /// Stack ordered by finish time, so the most recently finished leaf is on top.
        /// </summary>
        private readonly Stack<Leaf> finishedleafs;
        public List<Leaf> activeLeafs;

        /// <summary>
        /// While true, finished leaves are dropped instead of being saved for backtracking.
        /// </summary>
        private bool isDoingInitialIteration;
        public bool hasDoneInitialLeafIteration;
        public bool SaveFinishedLeafStatesWhenDoingInitialIteration = false;

        private readonly long leafFallRate;
        private readonly ImageType treeBase;

        private long lastLeafSpawnTime;
        private long nextRustleTime;
        private int nextLeafDropSpot;

        protected ContainingArea spawnArea;

        public PhysicalBody PhysicalBodyToIgnoreForLeafCollision;

        public bool KillReversedLeaves = false;
        public ContainingArea NoLeafKillZone;

        public Tree(Levels.Level level, float layerDepth, ImageType treeTop, ImageType treeBase, Vector2 worldPosition, long leafFallRate,
            ContainingArea spawnRegion, bool collideLeavesWithStuff)
            : base(level, layerDepth + .5f, treeTop, worldPosition, 0.0f, .5f)
        {
            // Static value shared by every Leaf, not only this tree's.
            Leaf.FramesBetweenBoundingBoxChecks = 150;
            this.collideLeavesWithStuff = collideLeavesWithStuff;
            this.treeBase = treeBase;
            this.nextRustleTime = 0;
            this.nextLeafDropSpot = 0;
            this.leafFallRate = leafFallRate;
            spawnArea = spawnRegion;
            // Starting one interval ahead means the first spawn waits for more than two intervals.
            lastLeafSpawnTime = GameClock.Now + this.leafFallRate;
            activeLeafs = new List<Leaf>(200);
            finishedleafs = new Stack<Leaf>(1000);
            deadLeafs = new Stack<Leaf>(1000);
            isDoingInitialIteration = false;
        }

        public override void Reset()
        {
            base.Reset();
            nextRustleTime = 0;
            lastLeafSpawnTime = GameClock.Now + leafFallRate;

            // Removing from the end avoids shifting the list.
            while (activeLeafs.Count > 0)
            {
                deadLeafs.Push(activeLeafs[activeLeafs.Count-1]);
                activeLeafs.RemoveAt(activeLeafs.Count-1);
            }
            while (finishedleafs.Count > 0)
            {
                deadLeafs.Push(finishedleafs.Pop());
            }
            // Makes the next Update run DoInitialLeafIteration again.
            hasDoneInitialLeafIteration = false;
        }
        /// <summary>
        /// Pre-simulates leaves so the tree already has falling leaves when it first appears.
        /// </summary>
        public void DoInitialLeafIteration()
        {
            isDoingInitialIteration = !SaveFinishedLeafStatesWhenDoingInitialIteration;

            // The cast truncates: a leafFallRate of 500000 gives 5, and any rate under 100000
            // gives 0.
            int multiplier = (int)(leafFallRate * 0.00001f);
            // Leaves check their bounding boxes more often during the pre-simulation; this is set
            // back to 150 afterwards.
            Leaf.FramesBetweenBoundingBoxChecks = 3;
            long actualNow = GameClock.BacktrackNow;
            GameClock.BacktrackNow = -300000000;

            // Only saving mode advances BacktrackNow, stopping once it passes the real value.
            // Otherwise 300 passes run at a fixed clock.
            int framesToDo = SaveFinishedLeafStatesWhenDoingInitialIteration ? 300000 : 300;
            for (int i = 0; i < framesToDo; i ++ )
            {
                // A far-past spawn time lets the spawn-interval check pass on every pass.
                lastLeafSpawnTime = -10000000000;
                DoLeafUpdateAddAndRemoval(multiplier);
                if (SaveFinishedLeafStatesWhenDoingInitialIteration)
                {
                    GameClock.BacktrackNow += 166667 * multiplier;
                    if (GameClock.BacktrackNow > actualNow)
                    {
                        break;
                    }
                }
            }
            // Restores the real clock so the rest of the game is not affected.
            GameClock.BacktrackNow = actualNow;

            Leaf.FramesBetweenBoundingBoxChecks = 150;
            isDoingInitialIteration = false;
            hasDoneInitialLeafIteration = true;
        }
        public override void Update()
        {
            if (!hasDoneInitialLeafIteration)
            {
                DoInitialLeafIteration();
            }
            base.Update();
            // Relies on stack order: pops leaves whose recorded removal time is at or after the
            // current backtrack time, and stops at the first one removed earlier.
            while (finishedleafs.Count > 0)
            {
                if (finishedleafs.Peek().RemovedTime >= GameClock.BacktrackNow)
                {
                    Leaf leaf = finishedleafs.Pop();
                    // -1 marks the leaf as active again.
                    leaf.RemovedTime = -1;
                    activeLeafs.Add(leaf);
                }
                else
                {
                    break;
                }
            }

            DoLeafUpdateAddAndRemoval();

            for (int i = 0; i < level.DynamicBodies.Count; i++)
            {
                DynamicBody currentBody = level.DynamicBodies[i];
                float speed = (currentBody.body.LinearVelocity.Length());
                // nextRustleTime is shared by all bodies, so at most one rustle plays per
                // cooldown, whichever body triggers it first.
                if (nextRustleTime <= GameClock.DTNow && spawnArea.Contains(currentBody.body.Position) && speed > 30.0f)
                {
                    // Speed above 30 ramps the volume linearly up to full at 130: a speed of 80
                    // gives half the camera-relative volume.
                    float volume = level.camera.GetRelativeVolume(ref Position) * MathHelper.Clamp((speed - 30.0f) * 0.01f, 0.0f, 1.0f);
                    if (volume > 0.0f)
                    {
                        GameWorld.audioManager.PlaySound(false, SoundType.TreeRustle, volume, 0.0f, level.camera.GetHorizontalPan(ref Position));
                    }
                    nextRustleTime = GameClock.DTNow + 6750000L;
                }
            }
        }
        private void DoLeafUpdateAddAndRemoval()
        {
            DoLeafUpdateAddAndRemoval(1);
        }
        /// <summary>
        /// velocityMultiplier is passed to every leaf; normal frames use 1, and the pre-simulation
        /// passes its truncated multiplier.
        /// </summary>
        private void DoLeafUpdateAddAndRemoval(float velocityMultiplier)
        {
            // Swaps and negates the camera rotation components and scales them by 500 to get the
            // vector handed to each leaf.
            Vector2 rotation = level.camera.Rotation;
            float temp = rotation.X;
            rotation.X = rotation.Y * -1 * 500;
            rotation.Y = temp * -1 * 500;

            // While backtracking, the vector is reversed and scaled by the backtrack speed.
            rotation *= TimeBacktracker.IsActive() ? -TimeBacktracker.GetBacktrackSpeed() : 1;

            // The sign flip during backtracking makes the angle use the forward direction. A zero
            // X component falls back to 270 degrees, and 45 degrees is added in both cases.
            float baseLeafAngleOffset = ((rotation.X == 0 ? MathHelper.ToRadians(270) : Mathematics.RotationHelper.Vector2ToAngle((rotation.X * (TimeBacktracker.IsActive() ? -1 : 1)), (rotation.Y * (TimeBacktracker.IsActive() ? -1 : 1))))) + MathHelper.ToRadians(45);

            int i;
            // Iterates backwards so RemoveAt does not skip the next leaf.
            for (i = activeLeafs.Count - 1; i >= 0; i--)
            {
                activeLeafs[i].Update(ref level, ref rotation, baseLeafAngleOffset, PhysicalBodyToIgnoreForLeafCollision, velocityMultiplier, NoLeafKillZone);
                if (!collideLeavesWithStuff)
                {
                    activeLeafs[i].ResetTicker();
                }
                if (activeLeafs[i].HasFinishedDropping)
                {
                    if (!isDoingInitialIteration)
                    {
                        finishedleafs.Push(activeLeafs[i]);
                    }
                    activeLeafs.RemoveAt(i);
                }
                else
                {
                    // A leaf created at or before the current backtrack time is kept. A leaf whose
                    // creation lies in the future of a rewound clock is recycled.
                    if (activeLeafs[i].CreationTime <= GameClock.BacktrackNow)
                    {
                        // With KillReversedLeaves set during a backtrack, a leaf is recycled once
                        // it is within sqrt(250), about 15.8 units, of its start point.
                        if (KillReversedLeaves && TimeBacktracker.IsActive())
                        {
                            Vector2 distance = activeLeafs[i].Position - activeLeafs[i].InitialPosition;
                            if (distance.LengthSquared() >= 250)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                    deadLeafs.Push(activeLeafs[i]);
                    activeLeafs.RemoveAt(i);
                }
            }
            // No spawns while backtracking or while 200 leaves are active.
            if (!(TimeBacktracker.IsActive()) && (lastLeafSpawnTime + leafFallRate < GameClock.Now) && activeLeafs.Count < 200)
            {
                // The timestamp is updated even when the camera check below blocks the spawn.
                lastLeafSpawnTime = GameClock.Now;
                if (!GameWorld.IsRunningSmoothly())
                {
                    // With the extra 5 intervals, the next spawn waits for more than six intervals
                    // in total.
                    lastLeafSpawnTime += leafFallRate * 5;//drop only 20 percent as many leafs per second if running slow
                }

                if (!onlyDropLeavesWhenClose || (((level.camera.Position - Position).LengthSquared() < 4000000))) //don't spawn new leaves if camera is more than 2000 distance units away
                {
                    // Each leaf sits up to .002 in front of the crown's depth.
                    float layerDepth = LayerDepth - .002f * (float)level.random.NextDouble();
                    Vector2 newPos = new Vector2();
                    // The incrementing index is passed to RandomPoint, along with the level's
                    // random source.
                    spawnArea.RandomPoint(ref newPos, level.random, nextLeafDropSpot++);
                    if (deadLeafs.Count > 0)
                    {
                        Leaf leaf = deadLeafs.Pop();
                        // Scale falls in [.2, .4) and the last argument in 0..10.
                        leaf.Reset(layerDepth, newPos, .2f + .2f * (float)level.random.NextDouble(), level.random.Next(11));
                        activeLeafs.Add(leaf);
                    }
                    else
                    {
                        activeLeafs.Add(new Leaf(layerDepth, newPos, .2f + .2f * (float)level.random.NextDouble(), level.random.Next(11)));
                    }
                }
            }
        }
        public override void Draw()
        {
            // The crown is drawn first, then the trunk, then the leaves.
            base.Draw();
            Drawer.Draw(TextureStatic.Get(treeBase), Position, TextureStatic.GetClipRectangle(treeBase, 0), Color.White, Rotation, TextureStatic.GetOrigin(treeBase, 0), 1, SpriteEffects.None, LayerDepth - .501f);
            for (int i = 0; i < activeLeafs.Count; i++)
            {
                activeLeafs[i].Draw();
            }
        }
    }
}
