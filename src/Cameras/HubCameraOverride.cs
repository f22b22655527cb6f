/*
 * Steers the hub camera from the player's position and keeps the player's grass flag current.
 * Update first runs MaintainCamera, which sorts the player into a numbered region and passes that
 * region's focus point and zoom to SetTarget. It then advances the shared target and tscale tweens
 * and writes the blended result into the camera, and MaintainFloorType runs after it. All state is
 * static, so Reset must run against the camera before the first Update, and Shift translates the
 * tween in place.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;

using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Levels.Hub;
using TheBridge.Mathematics;

namespace TheBridge.Cameras
{
    static class HubCameraOverride
    {
        public static tVector2 target;
        public static tfloat tscale;

        static byte lastRegionID;

        /// <summary>
        /// Weight of the tween against the camera's current value, from 0 to 1; below 1 the camera
        /// lags, and each MaintainCamera call raises it back toward 1.
        /// </summary>
        public static float PositionSmoothnessMultiplier;
        public static float ScaleSmoothnessMultiplier;

        public static void Reset(GameCamera camera)
        {
            target = new tVector2(camera.Position.X, camera.Position.Y);
            tscale = new tfloat(camera.Scale);
            // 255 is not a region number used here, so the first SetTarget after a reset always
            // counts as a region change and eases in.
            lastRegionID = byte.MaxValue;
            PositionSmoothnessMultiplier = 1f;
            ScaleSmoothnessMultiplier = 1f;
        }

        public static void Update(GameCamera camera, Vector2 offset)
        {
            MaintainCamera(camera, ref offset);
            MaintainFloorType(ref offset);
        }

        static void MaintainFloorType(ref Vector2 offset)
        {
            if (HubWorld.IsPlayerOnTheBridge()) {
                if (GameWorld.player.body.Position.Y < 0f) {
                    GameWorld.player.IsOnGrass = false;
                    return;
                }
            }

            float fudgeFactor = offset.X == 0f ? 0 : 75;

            // The player is off the grass in any of three areas: an X band, a strip above Y 520
            // between X 185 and 1125, or anywhere below Y 600 right of X 185.
            if ((GameWorld.player.body.Position.X > 275f + offset.X + fudgeFactor && GameWorld.player.body.Position.X < 1000f + offset.X + fudgeFactor) ||
                (GameWorld.player.body.Position.Y < 520f + offset.Y && (GameWorld.player.body.Position.X > 185f + offset.X && GameWorld.player.body.Position.X < 1125f + offset.X)) ||
                (GameWorld.player.body.Position.Y > 600f + offset.Y & GameWorld.player.body.Position.X > 185f + offset.X))
                GameWorld.player.IsOnGrass = false;
            else
                GameWorld.player.IsOnGrass = true;
        }

        /// <summary>
        /// Every bound is shifted by offset. Above Y 620 or left of X 300 the X band picks the
        /// region; below that come region 6 down to Y 840, region 7 left of X 628, and region 8,
        /// which follows the player on both axes.
        /// </summary>
        static void MaintainCamera(GameCamera camera, ref Vector2 offset)
        {
            camera.HubCamera = true;

            // tee, off top-left corner, tree between
            if (GameWorld.player.body.Position.Y < 620f + offset.Y || GameWorld.player.body.Position.X < 300f + offset.X) {
                //On the bridge
                if (GameWorld.player.body.Position.X < -3500f + offset.X)
                    SetTarget(GameWorld.player.body.Position.X, 398f + offset.Y, 1.9f, 3);
                else
                    if (GameWorld.player.body.Position.X >= -3500f + offset.X && GameWorld.player.body.Position.X < -2500f + offset.X)
                        SetTarget(GameWorld.player.body.Position.X, 300f + offset.Y, 1.4f, 2);
                    else
                        if (GameWorld.player.body.Position.X >= -2500f + offset.X && GameWorld.player.body.Position.X < 100f + offset.X)
                            SetTarget(GameWorld.player.body.Position.X, 500f + offset.Y, 1.9f, 3);
                        else
                            if (GameWorld.player.body.Position.X >= 100f + offset.X && GameWorld.player.body.Position.X < 1200f + offset.X)
                                SetTarget(675f + offset.X, 190f + offset.Y, 1.05f, 5);
                            else
                                if (GameWorld.player.body.Position.X >= 1200f + offset.X)
                                    SetTarget(GameWorld.player.body.Position.X, 554f + offset.Y, 1.9f, 3);
            }
            //Under the bridge
            else if (GameWorld.player.body.Position.Y < 840f + offset.Y)
                SetTarget(675f + offset.X, 600f + offset.Y, 1.4f, 6);
            //Under half the bridge
            else if (GameWorld.player.body.Position.X < 628f + offset.X)
                SetTarget(489f + offset.X, 1101.5f + offset.Y, 1.4f, 7);
            //Under the tree (first) or under warp tree2 (second)
            else
                SetTarget(GameWorld.player.body.Position.X, GameWorld.player.body.Position.Y + 22.2828f, 1.7f, 8);

            target.Update();
            tscale.Update();
            camera.ForcePosition(PositionSmoothnessMultiplier * target.X.Value + (1f - PositionSmoothnessMultiplier) * camera.Position.X,
                PositionSmoothnessMultiplier * target.Y.Value + (1f - PositionSmoothnessMultiplier) * camera.Position.Y);
            camera.Scale = ScaleSmoothnessMultiplier * tscale.Value * GetFinaleHypercubeZoomInMultiplier() + (1f - ScaleSmoothnessMultiplier) * camera.Scale;

            // At 1% and 0.5% growth per call, a weight of 0.5 gets back to 1 after about 70 and
            // 139 calls; the clamps below stop it overshooting.
            PositionSmoothnessMultiplier *= 1.01f;
            ScaleSmoothnessMultiplier *= 1.005f;

            PositionSmoothnessMultiplier = Math.Min(1f, PositionSmoothnessMultiplier);
            ScaleSmoothnessMultiplier = Math.Min(1f, ScaleSmoothnessMultiplier);
        }

        static float GetFinaleHypercubeZoomInMultiplier()
        {
            float f2 = (GameWorld.player.body.Position - new Vector2(65125f, 3190f)).LengthSquared();

            if (f2 >= 90000f)
                return 1f;

            // Rises from 1 at 300 units (f2 of 90000) to 3 at the point; at 150 units it is 2 *
            // 0.5 + 1 = 2.
            return 2f * (1f - (float)Math.Sqrt(f2) / 300f) + 1f;
        }

        /// <summary>
        /// Moving value, target and previous together translates a running transition without
        /// changing its progress, so the camera doesn't jump.
        /// </summary>
        public static void Shift(Vector2 value)
        {
            target.X.Value += value.X;
            target.X.Target += value.X;
            target.X.Previous += value.X;
            target.Y.Value += value.Y;
            target.Y.Target += value.Y;
            target.Y.Previous += value.Y;
        }

        static void SetTarget(float x, float y, float scale, byte lastRegion)
        {
            if (tscale.Target != scale)
                tscale.GoTo(scale, 1f / TimeBacktracker.GetBacktrackSpeed(), false, TransitionType.Cubic);
            if (lastRegion == lastRegionID) {
                // Within one region an idle tween is set straight to the point, so the camera
                // follows the player; a running one only gets its end point moved, so the ease
                // keeps going toward the player.
                if (!target.IsTransitioning)
                    target.Set(x, y);
                else {
                    target.X.Target = x;
                    target.Y.Target = y;
                }
            }
            else {
                lastRegionID = lastRegion;
                // While the player sleeps the ease has a fixed length, 12 once world 1 is complete
                // and 24 before; otherwise it is the inverse of the backtrack speed, as for scale.
                target.GoTo(x, y, GameWorld.player.state == LevelObjects.Mechanics.Enums.PlayerState.Sleeping ?
                    (Storage.LevelTimesManager.HasCompletedWorld(1) ? 12f : 24f) :
                    1f / TimeBacktracker.GetBacktrackSpeed(), false, TransitionType.Cubic);
            }
        }
    }
}
