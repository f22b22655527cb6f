/*
 * Emits a stream of smoke puffs from one or two spawn points and keeps them consistent with the
 * game's time rewinding. Puffs move between three pools: activeSmoke is updated and drawn,
 * deadSmoke holds puffs free for reuse, and finishedSmoke holds expired puffs in expiry order so a
 * rewind can bring them back. Update spawns only while time runs forward, the player's level
 * exists, the game runs smoothly and gravity lies in the downward angle range (or always in veil
 * mode). It then revives rewound puffs, updates all active ones and sorts them back into the
 * pools. Reset returns every puff to the free pool.
 */
using System.Collections.Generic;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.LevelObjects;
using TheBridge.Mathematics;
using TheBridge.Screens;

namespace TheBridge.Levels.Hub
{
    using FarseerPhysics.Dynamics;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Rendering;

    class SmokeContainer : LevelObject
    {
        /// <summary>
        /// Base gap between spawns. Each actual gap is this value times a random factor in [1,
        /// 2.5).
        /// </summary>
        private const long IntermediateTime = 500000;

        private readonly List<Smoke> activeSmoke;
        private readonly Stack<Smoke> deadSmoke;
        private readonly AngleRange downAngles;


        /// <summary>
        /// Expired puffs are pushed as they expire, so the top of the stack holds the latest
        /// expiry. Update relies on this order when it pops puffs back during a rewind.
        /// </summary>
        private readonly Stack<Smoke> finishedSmoke;
        private readonly int gravityPlaneIndex;
        private readonly Vector2 spawnPoint1;

        private readonly bool veilMode;
        private bool hasDoneInitialSmokeIteration;
        private long nextSpawnTime;
        private bool spawnFrom1;
        private Vector2 spawnPoint2;

        public SmokeContainer(Level level, Vector2 position1, Vector2 position2, float layerDepth,
                               GravityPlane gravityPlane) : base(level, layerDepth)
        {
            // A second spawn point equal to Vector2.Zero switches the container into veil mode.
            veilMode = position2.Equals(Vector2.Zero);
            gravityPlaneIndex = (int)gravityPlane;

            spawnPoint1 = position1;
            spawnPoint2 = position2;
            spawnFrom1 = false;

            activeSmoke = new List<Smoke>(100);
            deadSmoke = new Stack<Smoke>(5000);
            finishedSmoke = new Stack<Smoke>(5000);
            // Preallocates 800 puffs so that spawning normally reuses pooled objects. Update only
            // allocates a new puff when this pool is empty.
            for (int i = 0; i < 800; i++)
                deadSmoke.Push(new Smoke(Vector2.Zero, 0, 0, LayerDepth, gravityPlaneIndex, 0, 0));

            downAngles = new AngleRange();
            // Outside veil mode, spawning and the emitter sprites only happen while the gravity
            // angle, as measured by RotationHelper.Vector2ToAngle, falls in this range.
            downAngles.Add(3.2986722f, 6.126106f);

            Reset();
        }

        public override void Reset()
        {
            // Setting the due time to now lets spawning restart on the next forward Update.
            nextSpawnTime = GameClock.Now;
            // Every live and expired puff goes back to the free pool, so a reset starts with no
            // smoke on screen.
            while (activeSmoke.Count > 0)
            {
                deadSmoke.Push(activeSmoke[activeSmoke.Count - 1]);
                activeSmoke.RemoveAt(activeSmoke.Count - 1);
            }
            while (finishedSmoke.Count > 0)
            {
                deadSmoke.Push(finishedSmoke.Pop());
            }
            hasDoneInitialSmokeIteration = false;
        }

        /// <summary>
        /// Pre-simulates smoke by running Update with the backtrack clock stepped from -40000000
        /// toward 0 in steps of 166667, then restores the real clock. The loop breaks after 240
        /// updates, when the clock reaches 80, well before the cap of 1000. nextTime tracks in
        /// update steps when the next spawn is due; for example, a random factor of 1.75 gives
        /// 500000 × 1.75 / 166667 ≈ 5.25 steps. Zeroing nextSpawnTime resets Update's due time for
        /// that step.
        /// </summary>
        private void DoInitialSmokeIteration()
        {
            long oldNow = GameClock.BacktrackNow;
            GameClock.BacktrackNow = -40000000;
            float nextTime = 0;
            for (int i = 0; i < 1000; i++)
            {
                if (i >= nextTime)
                {
                    nextSpawnTime = 0;
                    nextTime += (long)(IntermediateTime * ((float)level.random.NextDouble() * 1.5f + 1)) / 166667f;
                }
                Update();
                GameClock.BacktrackNow += 166667;
                if (GameClock.BacktrackNow > 0) break;
            }
            GameClock.BacktrackNow = oldNow;
        }

        public override void Update()

        {
            if (!hasDoneInitialSmokeIteration)
            {
                bool difficultyScreenActive = false;
                for (int i = 0; i < GameWorld.screens.Count; i++)
                {
                    if (GameWorld.screens[i] is StartScreen)
                    {
                        difficultyScreenActive = false;
                        break;
                    }
                }
                hasDoneInitialSmokeIteration = true;
                if (difficultyScreenActive)
                {
                    DoInitialSmokeIteration();
                }
            }

            // The next due time is drawn before the other checks, so a skipped spawn (no level, an
            // unsmooth frame, or the wrong gravity) still waits a full gap. For example,
            // NextDouble 0.5 gives 500000 × 1.75 = 875000.
            if (!TimeBacktracker.IsActive() && nextSpawnTime <= GameClock.Now)
            {
                nextSpawnTime = GameClock.Now + (int)(IntermediateTime * ((float)level.random.NextDouble() * 1.5f + 1));
                if (GameWorld.player.level != null && GameWorld.IsRunningSmoothly())
                {
                    if (veilMode || 
                        downAngles.IsInRange(
                            RotationHelper.Vector2ToAngle(
                                GameWorld.player.level.physicsSimulator.Gravity[gravityPlaneIndex].X,
                                GameWorld.player.level.physicsSimulator.Gravity[gravityPlaneIndex].Y)))
                    {
                        // The toggle alternates between the two spawn points. In veil mode only
                        // the turns with spawnFrom1 set emit, so puffs come from point 1 on every
                        // second due time.
                        spawnFrom1 = !spawnFrom1;
                        if (spawnFrom1 || !veilMode)
                        {
                            // Allocates only when the free pool is empty. The random arguments are
                            // a rotation in [0, 2π), an angular velocity of 0.01 × [-π, π), a
                            // scale in [0.175, 0.525), and an offset angle shaped by
                            // GetFakeGuassian.
                            if (deadSmoke.Count == 0)
                                activeSmoke.Add(new Smoke(spawnFrom1 ? spawnPoint1 : spawnPoint2,
                                                           (float)(level.random.NextDouble() * MathHelper.TwoPi),
                                                           .01f * (
                                                               (float)
                                                               (level.random.NextDouble() * MathHelper.TwoPi -
                                                                 MathHelper.Pi)), LayerDepth,
                                                           gravityPlaneIndex, 0.175f + (float)level.random.NextDouble() * .35f,
                                                           (1 - (MathUtilities.GetFakeGuassian((float)level.random.NextDouble()))) * .5f - 0.25f));
                            else
                            {
                                Smoke smoke = deadSmoke.Pop();
                                smoke.Reset(spawnFrom1 ? spawnPoint1 : spawnPoint2,
                                             (float)(level.random.NextDouble() * MathHelper.TwoPi),
                                             .01f *
                                             ((float)(level.random.NextDouble() * MathHelper.TwoPi - MathHelper.Pi)),
                                             0.175f + (float)level.random.NextDouble() * .35f,
                                             (1 - (MathUtilities.GetFakeGuassian((float)level.random.NextDouble()))) * .5f - 0.25f);
                                activeSmoke.Add(smoke);
                            }
                        }

                    }
                }
            }
            // During a rewind, any expired puff whose expiry lies at or after the current
            // backtrack time becomes live again. Because the latest expiry is on top, the loop can
            // stop at the first puff that is still expired.
            while (finishedSmoke.Count > 0)
            {
                if (finishedSmoke.Peek().RemovedTime >= GameClock.BacktrackNow)
                {
                    Smoke removed = finishedSmoke.Pop();
                    removed.RemovedTime = -1;
                    activeSmoke.Add(removed);
                }
                else
                    break;
            }
            for (int i = 0; i < activeSmoke.Count; i++)
                activeSmoke[i].Update();
            // The loop iterates backwards so RemoveAt does not skip entries. Expired puffs go to
            // finishedSmoke for possible revival. Puffs whose creation time now lies after the
            // backtrack clock were rewound to before they existed, so they go straight back to the
            // free pool.
            for (int i = activeSmoke.Count - 1; i >= 0; i--)
            {
                if (activeSmoke[i].RemovedTime != -1)
                {
                    finishedSmoke.Push(activeSmoke[i]);
                    activeSmoke.RemoveAt(i);
                }
                else if (activeSmoke[i].CreationTime > GameClock.BacktrackNow)
                {
                    deadSmoke.Push(activeSmoke[i]);
                    activeSmoke.RemoveAt(i);
                }

            }
        }

        public override void Draw()
        {
            if (GameWorld.player.level != null)
            {
                if (veilMode || downAngles.IsInRange(RotationHelper.Vector2ToAngle(GameWorld.player.level.physicsSimulator.Gravity[gravityPlaneIndex].X,
                    GameWorld.player.level.physicsSimulator.Gravity[gravityPlaneIndex].Y)))
                {
                    // Draws an emitter sprite at each spawn point, turned in step with the
                    // backtrack clock so it spins backwards during a rewind. It is shown only
                    // under the same gravity condition that allows spawning.
                    Drawer.Draw(TextureStatic.Get(ImageType.Smoke),
                                 spawnPoint1,
                                 TextureStatic.GetClipRectangle(ImageType.Smoke, 0), Color.White,
                                 GameClock.BacktrackNow * .000000100f,
                                 TextureStatic.GetOrigin(ImageType.Smoke, 0), 0.25f,
                                 SpriteEffects.None, LayerDepth);
                    // Skipped when the second point is Vector2.Zero, which is the veil-mode case.
                    if (!spawnPoint2.Equals(Vector2.Zero))
                        Drawer.Draw(TextureStatic.Get(ImageType.Smoke),
                                     spawnPoint2,
                                     TextureStatic.GetClipRectangle(ImageType.Smoke, 0), Color.White,
                                     GameClock.BacktrackNow * .000000100f,
                                     TextureStatic.GetOrigin(ImageType.Smoke, 0), 0.25f,
                                     SpriteEffects.None, LayerDepth);
                }
            }
            for (int i = 0; i < activeSmoke.Count; i++)
                activeSmoke[i].Draw();
        }
    }
}
