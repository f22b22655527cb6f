/*
 * Holds one raindrop's position, fall speed and timing on the backtrackable game clock. Update
 * moves the drop one gravity step until it splashes, and schedules its removal. Draw renders
 * either a falling dot or, for one frame, a drop with a splatter. The owner polls
 * ShouldRecycleDrop to return the drop to its pool.
 */
using System;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using TheBridge.Clock;
using TheBridge.Rendering;

namespace TheBridge.LevelObjects.Mechanics
{

    /// <summary>
    /// Constains data for a single raindrop
    /// </summary>
    internal class Raindrop
    {
        /// <summary>
        /// Sentinel for LastDropAngle meaning the drop has hit nothing; any other value is the
        /// splatter rotation and stops the drop moving.
        /// </summary>
        private const float NullLastDrop = float.MinValue;
        /// <summary>
        /// Used both as the fall time before removal is scheduled and as the delay from scheduling
        /// to recycling; the delay lets rewinding revive a removed drop.
        /// </summary>
        public const long AfterDeathWaitTime = 5000 * TimeSpan.TicksPerMillisecond;
        public const long MaxFallTime = 5000 * TimeSpan.TicksPerMillisecond;


        public long CreationTime;

        public float LastDropAngle;

        public float LayerDepth;

        public Vector2 Position;

        /// <summary>
        /// When the drop died, or a negative value if the drop is alive.
        /// </summary>
        public long RemovedTime;

        public float Speed;
        public bool CreatedDuringBacktracking;

        public Raindrop(Vector2 position, float speed, float LayerDepth)
        {
            Reset(position, speed, LayerDepth);
        }

        public void Reset(Vector2 position, float speed, float LayerDepth)
        {
            Position = position;
            CreationTime = GameClock.BacktrackNow;
            // -1 marks a live drop; every removal check compares against it.
            RemovedTime = -1;
            Speed = speed;
            LastDropAngle = NullLastDrop;
            this.LayerDepth = LayerDepth;
            CreatedDuringBacktracking = false;
        }

        /// <summary>
        /// True for drops whose removal time has passed and for drops
        /// created after the current backtracked time.
        /// </summary>
        public bool ShouldRecycleDrop()
        {
            // Example: removal set at now + 5 s is recycled once the clock passes it; rewinding
            // below CreationTime also recycles.
            return RemovedTime != -1 && RemovedTime < GameClock.BacktrackNow || CreationTime > GameClock.BacktrackNow;
        }

        /// <summary>
        /// Updates the physical position of the drop based on the drop's timing
        /// </summary>
        public void Update(ref Vector2 velocityDirection)
        {
            if (LastDropAngle == NullLastDrop)
                Position += velocityDirection * Speed;

            // A drop falling longer than the wait is hidden, since Draw returns early, and is
            // recycled one further wait later.
            if (RemovedTime == -1 && GameClock.BacktrackNow > CreationTime + AfterDeathWaitTime)
            {
                RemovedTime = GameClock.BacktrackNow + AfterDeathWaitTime;
            }

            // While rewinding, once the clock goes back before the moment removal was scheduled
            // (RemovedTime minus the wait), the drop is live again.
            if (RemovedTime != -1 && TimeBacktracker.IsActive() && RemovedTime > GameClock.BacktrackNow + AfterDeathWaitTime)
            {
                RemovedTime = -1;
            }
        }

        /// <summary>
        /// Draw method
        /// </summary>
        /// <param name="useBlue">If it should be blue raindrops</param>
        public void Draw(ref float rotation, ref bool useBlue)
        {
            if (RemovedTime != -1)
                return;
            // Used as the sprite scale, so a speed of 0.065 draws at scale 1 and faster drops draw
            // larger.
            float GRAVITATIONAL_ACCELERATION = Speed * 1000 / 65;

            if (LastDropAngle == NullLastDrop)
            {
                ImageType type = useBlue ? ImageType.RainBlueDot : ImageType.RainGrayDot;
                Drawer.Draw( TextureStatic.Get( type ), Position,
                    TextureStatic.GetClipRectangle( type, 0 ),
                    Color.White, rotation, TextureStatic.GetOrigin( type, 0),
                    GRAVITATIONAL_ACCELERATION, SpriteEffects.None,LayerDepth);
                return;
            }

            ImageType dropType = useBlue ? ImageType.RainBlueDrop : ImageType.RainGrayDrop;
            ImageType splatterType = useBlue ? ImageType.RainBlueSplatter : ImageType.RainGraySplatter;

            Drawer.Draw(TextureStatic.Get(dropType), Position,
                    TextureStatic.GetClipRectangle(dropType, 0),
                    Color.White, rotation, TextureStatic.GetOrigin(dropType, 0),
                    GRAVITATIONAL_ACCELERATION, SpriteEffects.None,LayerDepth);
            Drawer.Draw(TextureStatic.Get(splatterType), Position,
                    TextureStatic.GetClipRectangle(splatterType, 0),
                    Color.White, LastDropAngle, TextureStatic.GetOrigin(splatterType, 0),
                    GRAVITATIONAL_ACCELERATION, SpriteEffects.None, LayerDepth+0.00001f);

            // The splash lasts a single Draw: while rewinding the drop falls again, otherwise it
            // is hidden and queued for recycling.
            if (TimeBacktracker.IsActive())
            {
                LastDropAngle = NullLastDrop;
            }
            else
                {
                    RemovedTime = GameClock.BacktrackNow + AfterDeathWaitTime;
                }
        }
    }
}
