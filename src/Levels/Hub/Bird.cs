/*
 * Runs an occasional bird that flies past the player, active and drawn only when dark worlds are
 * enabled and the player is on the bridge. Update switches between two phases chosen by IsOn. The
 * idle phase schedules the next launch from GameClock. The flight phase moves an offset kept
 * relative to the player and plays a wing-flap sound on one animation frame. Reset puts the bird
 * in the idle state: its launch time is long.MinValue and its offset is far left, so IsOn is false
 * until the first launch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Audio.Enums;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.LevelObjects;
using TheBridge.Mathematics;
using TheBridge.Rendering;

namespace TheBridge.Levels.Hub
{
    class Bird : LevelObject
    {
        public Bird (Level level, float layerDepth, long initialSpawnTimeOffset)
            : base (level, layerDepth)
        {
            this.initialSpawnTimeOffset = initialSpawnTimeOffset;
        }

        /// <summary>
        /// Added to the 60,000,000-unit delay after the bridge wakes, shifting this bird's first
        /// launch.
        /// </summary>
        readonly long initialSpawnTimeOffset;
        long nextLaunchTime;
        /// <summary>
        /// Bird position minus player position; Draw adds the player position back, so the sprite
        /// follows the player unless Update cancels the player's motion.
        /// </summary>
        Vector2 positionOffsetRelativeToPlayer;
        long previousLaunchTime;
        /// <summary>
        /// Player displacement since the last Update, added to the offset each flight frame so the
        /// bird keeps its world path while the player walks.
        /// </summary>
        Vector2 previousOffset;
        Vector2 previousPlayerPosition;
        bool previouslyPlayedSound;
        Vector2 velocity;

        public override void Reset ()
        {
            base.Reset ();
            
            // long.MinValue keeps the 100,000,000-unit window in IsOn closed, and the far-left
            // offset fails the X test, so the bird starts idle.
            previousLaunchTime = long.MinValue;
            nextLaunchTime = 0;
            previousOffset = Vector2.Zero;
            positionOffsetRelativeToPlayer = new Vector2 (-100000.0f, -100000.0f);
        }

        public override void Update ()
        {
            if (!GameWorld.EnableDarkWorlds || !HubWorld.IsPlayerOnTheBridge ())
            {
                return;
            }

            base.Update ();

            if (!IsOn ())
            {
                // Until the bridge has woken, the launch keeps being pushed to 60,000,000 units
                // plus the stagger from now, so the first flight comes that long after waking.
                if (!level.LevelAsHubWorld.theBridge.HasWokeUp ())
                {
                    nextLaunchTime = GameClock.Now + 60 * 1000000 + initialSpawnTimeOffset;
                }

                if (GameClock.Now >= nextLaunchTime)
                {
                    previousLaunchTime = GameClock.Now;
                    // The next launch lands 120,000,000 to 269,999,999 units later.
                    nextLaunchTime = GameClock.Now + level.random.Next (150 * 1000000) + 120 * 1000000;
                    // The Y term cancels the player's height, so the bird starts at world height
                    // 3100 to 3299 whatever the player's Y, and 1600 units to the player's right.
                    positionOffsetRelativeToPlayer = new Vector2 (1600.0f, 3100.0f - GameWorld.player.body.Position.Y + level.random.Next (200));
                    // The angle is π plus up to 0.4 radians; the vector is negated and scaled by
                    // 10.
                    velocity = -RotationHelper.AngleToVector2 ((float) Math.PI + 0.4f * (float) level.random.NextDouble ()) * 10.0f;
                    previousOffset = Vector2.Zero;
                }
            }
            else
            {
                // Only Y is replaced each frame, by a cosine bob of the time since launch ranging
                // from −2.25 to 1.75; X keeps its launch value.
                velocity.Y = (float) (Math.Cos ((GameClock.Now - previousLaunchTime) / 10000000.0f) - 0.5) * 2.0f + 0.75f;

                positionOffsetRelativeToPlayer += velocity;

                // A player move under 100 units is cancelled out of the bird's path; a larger jump
                // leaves the stored displacement unchanged.
                if ((previousPlayerPosition - GameWorld.player.body.Position).LengthSquared () < 100.0f * 100.0f)
                {
                    previousOffset = previousPlayerPosition - GameWorld.player.body.Position;
                }

                positionOffsetRelativeToPlayer += previousOffset;

                if (GetFrame () == 3)
                {
                    // The flag plays the flap once per pass through frame 3, not on every Update
                    // that the frame lasts. The two random arguments fall in 0.75–0.95 and
                    // −0.5–0.5.
                    if (!previouslyPlayedSound)
                    {
                        previouslyPlayedSound = true;
                        level.camera.PlaySpatialSound (false, GameWorld.player.body.Position + positionOffsetRelativeToPlayer, SoundType.WingFlap, 0.75f + (float) level.random.NextDouble () * 0.2f, (float) level.random.NextDouble () - 0.5f);
                    }
                }
                else
                {
                    previouslyPlayedSound = false;
                }
            }

            // Recorded after both phases so that the next flight frame measures one Update of
            // player movement.
            previousPlayerPosition = GameWorld.player.body.Position;
        }

        bool IsOn ()
        {
            // Flight lasts at least 100,000,000 units after launch and continues while the bird is
            // still more than 1600 units left of the player is not yet reached.
            return GameClock.Now <= previousLaunchTime + 100000000 || positionOffsetRelativeToPlayer.X > -1600;
        }

        int GetFrame ()
        {
            // One frame per 800,000 units since launch, wrapping over the Bird image's frame
            // count.
            return (int) ((GameClock.Now - previousLaunchTime) / 800000) % TextureStatic.GetFrames (ImageType.Bird);
        }

        public override void Draw ()
        {
            if (!GameWorld.EnableDarkWorlds || !HubWorld.IsPlayerOnTheBridge () || !IsOn ())
            {
                return;
            }

            base.Draw ();

            int frame = GetFrame ();

            if (frame < 0)
            {
                return;
            }

            // Drawn at half size at the player position plus the offset.
            Drawer.Draw (TextureStatic.Get (ImageType.Bird, frame), GameWorld.player.body.Position + positionOffsetRelativeToPlayer, TextureStatic.GetClipRectangle (ImageType.Bird, frame), Color.White, 0.0f, TextureStatic.GetOrigin (ImageType.Bird, frame), 0.5f, SpriteEffects.None, LayerDepth);
        }
    }
}
