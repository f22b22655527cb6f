/*
 * Models a tree holding fourteen apples that fall one by one when the player rocks gravity back
 * and forth near it. Each Update that gets past the early returns records the gravity angle in a
 * 55-sample queue. When that window shows swings to both sides of its reference sample, a rock
 * counter rises. Once the counter reaches TreeRocksRequired, a trigger input drops the next apple
 * in DropOrder. A separate path plays the waking-apple sequence while the player sleeps, tracked
 * by static flags that every AppleTree shares until ResetStatics. ResetDrawOffsets sets the draw
 * offsets and layer depths that the apples receive.
 */
using System;
using System.Linq;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.Levels;
using TheBridge.Levels.Hub;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Mathematics;
using TheBridge.Mathematics.AreaRegions;
using TheBridge.Rendering;
using TheBridge.Audio;
using TheBridge.Audio.Enums;

namespace TheBridge.LevelObjects.SceneryObjects
{
    class AppleTree : Tree
    {
        /// <summary>
        /// GravityQueueLength is how many gravity samples the rocking check looks back over.
        /// NumberOfApples sizes every per-apple array and is also compared against a
        /// sleeping-animation frame number in Update.
        /// </summary>
        public const int GravityQueueLength = 55, NumberOfApples = 14;
        /// <summary>
        /// Delay after a drop or a wake-up before rocking counts again, in GameClock.Now units.
        /// </summary>
        private const long MinTimeBetweenDrops = 15000000;

        /// <summary>
        /// Holds each index from 0 to 13 exactly once, so the n-th drop releases
        /// apples[DropOrder[n]] and no apple drops twice before a Reset.
        /// </summary>
        private static readonly int[] DropOrder = new int[]
        {1, 11, 13, 3, 0, 7,
        2, 10, 12, 4, 9, 6,
        8, 5};

        /// <summary>
        /// These are static, so every AppleTree shares them and Reset leaves them alone. The first
        /// marks that the waking apple was triggered; the second marks that its fall sound has
        /// played.
        /// </summary>
        private static bool droppedWakingApple,
            droppedWakingApple2;

        private readonly bool introTree;
        /// <summary>
        /// Sliding window of gravity angles, one pushed per Update that gets past the early
        /// returns. It is cleared after a backtrack and after the player wakes.
        /// </summary>
        private readonly FixedQueue<float> previousGravity;
        private Vector2[] appleDrawOffsets;
        /// <summary>
        /// Number of apples dropped so far; it indexes DropOrder and sets the cost in
        /// TreeRocksRequired.
        /// </summary>
        private int appleDropIndex;
        private float[] appleLayerDepthOffsets;
        public Apple[] apples;
        private long nextDropTime;
        private long lastRustleSoundPlayTime;
        /// <summary>
        /// Counts rocking updates while a drop is allowed. It goes back to zero when rocking is
        /// seen with no drop allowed, and after each drop.
        /// </summary>
        private int treeRocks;

        public AppleTree(Level level, float layerDepth, ImageType treeTop, ImageType treeBase,
            Vector2 worldPosition, long leafFallRate, ContainingArea leafSpawnArea, bool introTree)
            : base(level, layerDepth, treeTop, treeBase, worldPosition, leafFallRate, leafSpawnArea, true)
        {
            // Must be set before CreateApples, which picks images and offsets from it;
            // previousGravity is only built afterwards.
            this.introTree = introTree;
            CreateApples();
            previousGravity = new FixedQueue<float>(GravityQueueLength);
            Reset();
        }

        /// <summary>
        ///     Reinitialize all the draw offsets for the apples so that they look randomly fallen.
        /// </summary>
        public void ResetDrawOffsets()
        {
            for (var i = 0; i < appleDrawOffsets.Length; i++)
            {
                // Intro and dark-world trees spread the apples. The factor 0.2245*(i+6) runs from
                // about 1.35 at i=0 to about 4.27 at i=13. Apples from index 2 on also get a
                // random x shift in [-40, 40), while the first two get none. Other trees stack
                // every apple on one shared offset.
                if (introTree || GameWorld.EnableDarkWorlds)
                {
                    appleDrawOffsets[i] = PerspectiveFinder.GetOffsetVector()*(0.2245f*(i + 6)) +
                                          new Vector2(i < 2 ? 0 : (float) level.random.NextDouble()*80.0f - 40.0f, 10.0f);
                }
                else
                {
                    appleDrawOffsets[i] = PerspectiveFinder.GetOffsetVector()*1.5f +
                                          new Vector2(0, -60.0f);
                }
                // Earlier indices get larger depth offsets: i=0 gives 0.00014 and i=13 gives
                // 0.00001. The offset is later subtracted from each apple's layer depth.
                appleLayerDepthOffsets[i] = 0.00001f*(appleDrawOffsets.Length - i);
            }
            // Shuffles entries 2 to 13 by swapping each with a random slot in that range. Offset
            // and depth move together so they stay paired; indices 0 and 1 never move.
            for (var i = 2; i < appleDrawOffsets.Length; i++)
            {
                //swap appleDrawOffsets[i] with a random appleDrawOffsets[index]
                var swapIndex = level.random.Next(appleDrawOffsets.Length - 2) + 2;
                var tempVec = appleDrawOffsets[swapIndex];
                appleDrawOffsets[swapIndex] = appleDrawOffsets[i];
                appleDrawOffsets[i] = tempVec;

                var tempFloat = appleLayerDepthOffsets[swapIndex];
                appleLayerDepthOffsets[swapIndex] = appleLayerDepthOffsets[i];
                appleLayerDepthOffsets[i] = tempFloat;
            }

            // apples is null on the call from CreateApples, which builds them afterwards. On later
            // calls, existing apples are moved to match the new offsets.
            if (apples != null)
            {
                var imageToUse = introTree ? ImageType.TreeApples : ImageType.TreeApplesDarkBridge;
                for (var i = 0; i < apples.Length; i++)
                {
                    Vector2 forcedOrigin, spawnPoint;
                    GetAppleProperties(imageToUse, i, out forcedOrigin, out spawnPoint);
                    apples[i].LayerDepth = LayerDepth + 0.001f - appleLayerDepthOffsets[i];
                    apples[i].drawOffsetOverride = appleDrawOffsets[i];
                    apples[i].body.Position = spawnPoint;
                }
            }
        }

        private void CreateApples()
        {
            appleDrawOffsets = new Vector2[NumberOfApples];
            appleLayerDepthOffsets = new float[NumberOfApples];
            ResetDrawOffsets();
            apples = new Apple[NumberOfApples];
            var imageToUse = introTree ? ImageType.TreeApples : ImageType.TreeApplesDarkBridge;
            for (var i = 0; i < apples.Length; i++)
            {
                Vector2 forcedOrigin, spawnPoint;
                GetAppleProperties(imageToUse, i, out forcedOrigin, out spawnPoint);
                apples[i] = new Apple(level, LayerDepth + 0.001f, appleLayerDepthOffsets[i],
                    i, spawnPoint, GravityPlane.Normal,
                    appleDrawOffsets[i], forcedOrigin, false);
            }
            ResetApples();
        }

        private void GetAppleProperties(ImageType imageToUse, int index,
            out Vector2 forcedOrigin, out Vector2 spawnPoint)
        {
            // forcedOrigin is the centre of this apple's frame in the sheet.
            var appleClipRect = TextureStatic.GetClipRectangle(imageToUse, index).Value;
            forcedOrigin = new Vector2(appleClipRect.Width*0.5f, appleClipRect.Height*0.5f);

            var originalOrigin = TextureStatic.GetOrigin(imageToUse, index);

            //These offsets are the difference (top left corner of the template -> apple base)
            var appleBottomOffset = new Vector2(
                500 - originalOrigin.X*0.5f + appleClipRect.Width*0.5f,
                500 - originalOrigin.Y*0.5f + appleClipRect.Height*0.5f);
            // This simplifies to Position - originalOrigin/2 + clipSize/4 - drawOffset. For
            // example, a 40x40 frame with origin (500,500) gives 500-250+20 = 270, then
            // -500+270-10 = -240 on each axis, so spawnPoint = Position - (240,240) - drawOffset.
            spawnPoint = Position - new Vector2(500, 500) + appleBottomOffset -
                         appleDrawOffsets[index] - forcedOrigin*0.5f;
        }

        /// <summary>
        /// Needed to rearm the waking-apple sequence, since Reset leaves these static flags
        /// untouched.
        /// </summary>
        public static void ResetStatics()
        {
            droppedWakingApple = false;
            droppedWakingApple2 = false;
        }

        public override void Reset()
        {
            base.Reset();

            // Lets rocking count straight away after a reset.
            nextDropTime = GameClock.Now;
            lastRustleSoundPlayTime = 0;
            treeRocks = 0;
            appleDropIndex = 0;
            ResetApples();
        }

        private void ResetApples()
        {
            if (apples != null)
            {
                for (var i = 0; i < apples.Length; i++)
                    apples[i].Reset();
            }
        }

        public override void Update()
        {
            if (!introTree)
            {
                // Non-intro trees limit leaf drops by distance only while the player is off the
                // bridge.
                onlyDropLeavesWhenClose = !HubWorld.IsPlayerOnTheBridge();
            }
            base.Update();

            // Without dark worlds, the non-intro tree acts only while the player is on the bridge
            // and the bridge's appleDropTime is still long.MaxValue. The intro tree does the
            // reverse: it stops while the player is on the bridge. Returning here also skips the
            // gravity sample and the apple updates.
            if (!introTree)
            {
                if ((!HubWorld.IsPlayerOnTheBridge() || level.LevelAsHubWorld.theBridge.appleDropTime != long.MaxValue) &&
                    !GameWorld.EnableDarkWorlds)
                    return;
            }
            else
            {
                if (HubWorld.IsPlayerOnTheBridge() && !GameWorld.EnableDarkWorlds)
                    return;
            }

            // After a backtrack, rebuilds appleDropIndex by counting enabled apples other than the
            // one that falls on the head. It counts first among the level's objects, then in this
            // tree's own array, and drops rocking history from before the jump.
            if (TimeBacktracker.JustGotDone())
            {
                appleDropIndex = 0;
                treeRocks = 0;
                previousGravity.Clear();
                for (var i = 0; i < level.LevelObjects.Count; i++)
                {
                    var apple = level.LevelObjects[i] as Apple;
                    if (apple != null)
                        if (!apple.isAppleThatFallsOnHead)
                            if (apple.body.Enabled)
                                appleDropIndex++;
                }
                if (apples != null)
                {
                    for (var i = 0; i < apples.Length; i++)
                    {
                        var apple = apples[i];
                        if (!apple.isAppleThatFallsOnHead)
                            if (apple.body.Enabled)
                                appleDropIndex++;
                    }
                }
            }

            // Rocking needs a full window. If any sample lies below the one at position 54 and any
            // lies above it, the angle has swung both ways within the last 55 samples.
            if (previousGravity.Count == GravityQueueLength)
            {
                var lastGravity = previousGravity.ElementAt(GravityQueueLength - 1);
                var goneLeft = false;
                var goneRight = false;
                for (var i = 0; i < previousGravity.Count; i++)
                {
                    var g = previousGravity.ElementAt(i);
                    if (g < lastGravity)
                        goneRight = true;
                    else if (g > lastGravity)
                        goneLeft = true;
                }
                if (goneLeft && goneRight)
                {
                    // Counts only while apples remain and the drop delay has passed; otherwise
                    // rocking resets the count to zero.
                    if (appleDropIndex < NumberOfApples && GameClock.Now >= nextDropTime)
                        treeRocks++;
                    else
                        treeRocks = 0;

                    // The rustle plays at most once per 1500000 clock units, with its last
                    // argument randomised in (-0.3, -0.15].
                    if (GameClock.Now - lastRustleSoundPlayTime > 1500000)
                    {
                        lastRustleSoundPlayTime = GameClock.Now;
                        level.camera.PlaySpatialSound(false, Position, SoundType.TreeRustle, 0.2f,
                            -0.15f - 0.15f*(float) level.random.NextDouble());
                    }
                }
            }

            // Once enough rocking has built up there are two cases. A sleeping player with exactly
            // two apples dropped gets the waking-apple sequence; otherwise a trigger press drops
            // the next apple.
            if (treeRocks >= TreeRocksRequired())
            {
                if (appleDropIndex == 2 && GameWorld.player.state == PlayerState.Sleeping)
                {
                    // Fires once, only on frame 9 of the sleeping animation (the colour variant on
                    // the bridge) and only while the two triggers differ by more than 0.1.
                    if (!droppedWakingApple)
                        if (GameWorld.player.GetFrameIndex()%TextureStatic.GetFrames(
                            HubWorld.IsPlayerOnTheBridge() ? ImageType.PlayerSleepingColor : ImageType.PlayerSleeping) == 9)
                            if (Math.Abs(GameWorld.controller.Contains(ActionType.RightTrigger) -
                                         GameWorld.controller.Contains(ActionType.LeftTrigger)) > 0.1f)
                            {
                                if (introTree)
                                {
                                    if (HubWorld.AppleFall != null)
                                    {
                                        HubWorld.AppleFall.Start();
                                        level.camera.PlaySpatialSound(false, Position, SoundType.AppleSnap, 1.0f,
                                            -0.15f - 0.15f*(float) level.random.NextDouble());
                                        droppedWakingApple = true;
                                    }
                                }
                                else
                                {
                                    // Moving appleDropTime off long.MaxValue makes the check near
                                    // the top of Update return on later calls, unless dark worlds
                                    // are on.
                                    level.LevelAsHubWorld.theBridge.appleDropTime = GameClock.DTNow;
                                    droppedWakingApple = true;
                                    if (!GameWorld.EnableDarkWorlds)
                                    {
                                        return;
                                    }
                                }
                            }
                    // The intro and dark-world paths then play the fall sound on frame 14
                    // (NumberOfApples) and wake the player on frame 15. Waking clears rocking and
                    // restarts the drop delay; appleDropIndex is not advanced here.
                    if (introTree || GameWorld.EnableDarkWorlds)
                    {
                        if (droppedWakingApple && !droppedWakingApple2)
                            if (GameWorld.player.GetFrameIndex()%
                                TextureStatic.GetFrames(ImageType.PlayerSleeping) == NumberOfApples)
                            {
                                GameWorld.audioManager.StopAllSounds();
                                level.camera.PlaySpatialSound(false, Position, SoundType.AppleFall, 1.0f,
                                    -0.15f - 0.15f*(float) level.random.NextDouble());
                                droppedWakingApple2 = true;
                            }

                        if (droppedWakingApple)
                            if (GameWorld.player.GetFrameIndex()%TextureStatic.GetFrames(ImageType.PlayerSleeping) == 15)
                            {
                                GameWorld.player.WakeUp();
                                treeRocks = 0;
                                previousGravity.Clear();
                                nextDropTime = GameClock.Now + MinTimeBetweenDrops;
                            }
                    }
                }
                else
                    if (Math.Abs(GameWorld.controller.Contains(ActionType.RightTrigger) -
                                 GameWorld.controller.Contains(ActionType.LeftTrigger)) > 0.1f)
                    {
                        nextDropTime = GameClock.Now + MinTimeBetweenDrops;
                        // Drops only when the camera is within 2300 units, since 2300 squared is
                        // 5290000; the delay and rock reset apply either way. treeRocks only
                        // reaches the threshold while appleDropIndex is below NumberOfApples, so
                        // DropOrder[appleDropIndex] stays in range.
                        if ((level.camera.Position - Position).LengthSquared() < 5290000.0f && apples != null)
                        {
                            apples[DropOrder[appleDropIndex]].Drop();
                            appleDropIndex++;
                        }
                        treeRocks = 0;
                    }
            }
            // Samples the angle of gravity for the player's current gravity plane, so the window
            // follows whichever plane the player is in.
            previousGravity.Push(
                RotationHelper.Vector2ToAngle(level.physicsSimulator.Gravity[(int) GameWorld.player.body.gravityPlane].X,
                    level.physicsSimulator.Gravity[(int) GameWorld.player.body.gravityPlane].Y));

            if (apples != null)
            {
                for (var i = 0; i < apples.Length; i++)
                    apples[i].Update();
            }
        }

        private int TreeRocksRequired()
        {
            // Before the tree content has loaded, the intro tree needs a count of 100000.
            if (introTree && !HubContentManager.HasLoadedTree())
            {
                return 100000;
            }
            // The first four drops (indices 0 to 3) need 5 rocks, then the cost grows
            // quadratically: index 4 needs 6, index 7 needs 21 and index 13 needs 105.
            var index = Math.Max(0, appleDropIndex - 3);
            return 5 + index*index;
        }

        public override void Draw()
        {
            base.Draw();
            if (apples != null)
            {
                for (var i = 0; i < apples.Length; i++)
                    apples[i].Draw();
            }
        }
    }
}
