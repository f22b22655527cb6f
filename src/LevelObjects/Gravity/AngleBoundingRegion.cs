using System;
using Microsoft.Xna.Framework;
using TheBridge.GameElements;
using TheBridge.Levels;
using TheBridge.Mathematics;

namespace TheBridge.LevelObjects.Gravity
{
    /// <summary>
    /// Zeroes the level's rotation speed cap while the player, inside this region and within
    /// ApplicationRange, keeps turning past minAngle or maxAngle. The cap is restored once bounding
    /// stops.
    /// </summary>
    class AngleBoundingRegion : PolygonRegion
    {
        private readonly AngleRange ApplicationRange;
        public static AngleBoundingRegion LastActiveRegion;
        private readonly float initialRotationSpeedCap, maxAngle, minAngle;

        private readonly LevelBase levelBase;

        public AngleBoundingRegion(LevelBase level, FarseerPhysics.Common.Vertices verts, Vector2 center, AngleRange applicationRange, float minAngle, float maxAngle) : base(level, 0, verts, center, false)
        {
            ApplicationRange = applicationRange;
            this.minAngle = minAngle;
            this.maxAngle = maxAngle;
            levelBase = level;
            // Captured once, here; every restore writes this value back, so a cap changed
            // elsewhere later is overwritten.
            initialRotationSpeedCap = levelBase.rotationSpeedCap;
        }

        public override void Update()
        {
            base.Update();
            var position = GameWorld.player.body.Position;
            var isBounding = false;

            if (IsInsideRegion(ref position))
            {
                var angle = RotationHelper.Vector2ToAngle(GameWorld.player.AverageVector.X, GameWorld.player.AverageVector.Y);

                if (ApplicationRange.IsInRange(angle))
                {
                    LastActiveRegion = this;
                    // Left trigger counts positive and right trigger negative, so pressing both
                    // cancels out.
                    var input = GameWorld.controller.Contains(Input.Enums.ActionType.LeftTrigger) - GameWorld.controller.Contains(Input.Enums.ActionType.RightTrigger);

                    //if the player is at or below the min angle, no more than half a turn away from it, and the input is not greater than 0
                    // or the player is at or above the max angle, no more than half a turn away from it, and the input is not less than 0
                    if ((angle <= minAngle && Math.Abs(angle - minAngle) <= MathHelper.Pi && input <= 0)
                        || (angle >= maxAngle && Math.Abs(angle - maxAngle) <= MathHelper.Pi && input >= 0))
                    {
                        isBounding = true;

                        levelBase.rotationSpeedCap = 0;
                    }
                }
            }

            // Only the region that last passed the angle check restores the cap, so a non-bounding
            // neighbour cannot undo another region's zero.
            if (!isBounding && Equals(LastActiveRegion))
            {
                levelBase.rotationSpeedCap = initialRotationSpeedCap;
            }
        }
    }
}
