/*
 * Moves the hub's sky and clouds in parallax with the camera and draws them. Update compares the
 * camera with its previous position: ordinary motion scrolls drawPosition, while a jump across set
 * X thresholds is read as a warp and shifts yTarget instead, toward which yOffset then eases as
 * the camera travels sideways. From these it stores positionVector, which Draw reads to place two
 * sky tiles before the clouds and, off the bridge, a sky gradient. Reset puts the fields back to
 * their starting values, choosing the corrective weight by underTree.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using TheBridge.GameElements;
using TheBridge.Rendering;

namespace TheBridge.Levels.Hub
{
    static class HubBackgroundDisplay
    {
        static Vector2 parallax = new Vector2(0.1f, FasterYParallax);
        static Vector2 positionVector;

        static Vector2 previousCameraPosition = new Vector2(-2971.241f, 300f);
        static Vector2 center = new Vector2(960f, 540f);
        static Vector2 drawPosition = center + new Vector2(0f, 250f);

        static CloudCollection clouds = new CloudCollection();

        const float FasterYParallax = 2f;
        const float cloudDrawSpotY = 50f;

        /// <summary>
        /// Weight between the scrolled background height (1) and a height tied to the camera (0).
        /// </summary>
        static float yCorrectiveMultiplier = 1f;

        public static void Reset(bool underTree)
        {
            if(!underTree) {
                yCorrectiveMultiplier = 0f;
            }
            else yCorrectiveMultiplier = 1f;

            parallax = new Vector2(0.1f, FasterYParallax);
            previousCameraPosition = new Vector2(-2971.241f, 300f);
            center = new Vector2(960f, 540f);
            drawPosition = center + new Vector2(0f, 250f);

            clouds = new CloudCollection();

            positionVector = new Vector2();

            yOffset = 0f;
            yTarget = 0f;
        }

        static float yOffset;
        static float yTarget;

        public static void Update(HubWorld hub, Vector2 offset)
        {
            Vector2 cameraPosition = hub.camera.Position;

            // Scale-dependent size factor: about 0.994 at zoom 1 and 0.579 at zoom 1.9, falling
            // toward 0.1176 as zoom grows.
            float f = (0.1176f * hub.camera.Scale + 0.87647f) / hub.camera.Scale;

            // Vertical parallax is on only when the camera is at Y 0 or more, the player is awake
            // and the corrective weight has decayed; otherwise vertical camera moves barely shift
            // the background.
            if (cameraPosition.Y >= 0 && GameWorld.player.state != LevelObjects.Mechanics.Enums.PlayerState.Sleeping && yCorrectiveMultiplier <= 0.025f)
                parallax.Y = FasterYParallax;
            else
                parallax.Y = 0.0001f;

            // Each pair catches a single-frame X jump of at least 1000 units across a threshold;
            // on such frames nothing scrolls and yOffset doesn't ease.
            if (((previousCameraPosition.X < -4000f + offset.X && cameraPosition.X > -3000f + offset.X) ||
                (previousCameraPosition.X > -3000f + offset.X && cameraPosition.X < -4000f + offset.X)) ||
                (previousCameraPosition.X > 1000f + offset.X && cameraPosition.X < 0f + offset.X) ||
                (previousCameraPosition.X < 30000f + offset.X && cameraPosition.X > 31000f + offset.X) ||
                (previousCameraPosition.X > 30000f + offset.X && cameraPosition.X < 29000f + offset.X)) {
                if (
                    (previousCameraPosition.X < -4000f + offset.X && cameraPosition.X > -3000f + offset.X)
                    ||
                    (previousCameraPosition.X > -3000f + offset.X && cameraPosition.X < -4000f + offset.X)) {
                    // +1 for a jump to the right and -1 to the left, so crossing back undoes the
                    // change to yTarget.
                    int sign = (previousCameraPosition.X < -4000f + offset.X && cameraPosition.X > -3000f + offset.X) ? 1 : -1;

                    if (hub.enableFakeTree)  //From big to small.
                    {
                        yTarget -= HubWorld.Warp1Offset.Y * Drawer.ScreenRatio * sign;
                    }
                    else  //From small to big.
                    {
                        yTarget += HubWorld.Warp2Offset.Y * Drawer.ScreenRatio * sign;
                    }
                }
                else if (previousCameraPosition.X > 1000f + offset.X && cameraPosition.X < 0f + offset.X) {
                    yTarget -= HubWorld.Warp2Offset.Y * Drawer.ScreenRatio;
                }
            }
            else
            if (previousCameraPosition.X == -1e8f)
                previousCameraPosition = cameraPosition;
            else
            {
                drawPosition.X -= (cameraPosition.X - previousCameraPosition.X) * parallax.X;
                drawPosition.Y -= (cameraPosition.Y - previousCameraPosition.Y) * parallax.Y;

                // yOffset approaches yTarget only while the camera moves sideways, by 0.3 of that
                // move and at most 1 per frame; a 2 unit move with a gap of 10 steps 0.6.
                if (Math.Abs(cameraPosition.X - previousCameraPosition.X) > 0.1f)
                    yOffset -= Math.Min(1f, Math.Min(Math.Abs(yOffset - yTarget), Math.Abs(cameraPosition.X - previousCameraPosition.X) * 0.3f))
                        * Math.Sign(yOffset - yTarget);
            }

            previousCameraPosition = cameraPosition;

            float outwardShifts = f * 1998f;

            if (GameWorld.player.state == LevelObjects.Mechanics.Enums.PlayerState.Sleeping)
                yCorrectiveMultiplier = 1f - MathHelper.Clamp((cameraPosition.Y + 300f) / 600f, 0f, 1f);
            else
                yCorrectiveMultiplier *= 0.995f;

            // Update cloud position
            clouds.Update();

            // At weight 0 the background sits 50 units below the camera; at weight 1 it uses the
            // scrolled height plus offsets.
            positionVector.Y = cameraPosition.Y + cloudDrawSpotY * (1f - yCorrectiveMultiplier) +
                (drawPosition.Y + offset.Y + yOffset) * yCorrectiveMultiplier;

            // Adding a million tile widths keeps the dividend positive, so % yields 0 up to one
            // width even for a negative position; subtracting two widths starts left of the
            // camera, and Draw adds a width before each of its two tiles.
            positionVector.X = (f * (drawPosition.X + offset.X) + 1000000 * outwardShifts) % outwardShifts + cameraPosition.X - 2f * outwardShifts;
        }

        static Vector2 GetBackgroundOffset(Cameras.GameCamera camera)
        {
            // Non-zero only when camera X is exactly 675, or camera Y is at least 600 with X
            // between 489 and 675.
            if (camera.Position.X != 675f && (camera.Position.Y < 600f ||
                camera.Position.X > 675f || camera.Position.X < 489f))
                return Vector2.Zero;
            // Lifts the background as the camera sits below Y 190; at Y 600 and zoom 1.4 it is
            // -0.9 * 410 / 1.4, about -263.6.
            return new Vector2(0f, -0.9f * (camera.Position.Y - 190f) / camera.Scale);
        }

        public static void Draw(Cameras.GameCamera camera, Vector2 backgroundAndCloudOffset)
        {
            Vector2 cameraPosition = camera.Position;

            float f = (0.1176f * camera.Scale + 0.87647f) / camera.Scale;

            ImageType parallax = HubWorld.IsPlayerOnTheBridge() ? ImageType.SkyGradientBridgeParallax : ImageType.SkyParallax;

            float outwardShifts = f * 2000f;

            Vector2 backgroundOffset = GetBackgroundOffset(camera);

            // Draw the updated positions of the clouds
            clouds.Draw(cameraPosition, 0f, cloudDrawSpotY, f, backgroundAndCloudOffset + backgroundOffset);

            Vector2 parallaxVector = positionVector + backgroundAndCloudOffset + backgroundOffset;

            // Draw the extra sky horizontally
            for (int i = 1; i < 3; ++i) {
                parallaxVector.X += outwardShifts;
                // Each later tile gets a slightly smaller depth, 0.00145 and then 0.0014.
                Drawer.Draw(TextureStatic.Get(parallax), parallaxVector, TextureStatic.GetClipRectangle(parallax, 0), Color.White, 0f,
                    TextureStatic.GetOrigin(parallax, 0), f * 1.25f * 2f, SpriteEffects.None, 0.0015f - 0.00005f * i);
            }

            parallaxVector.X = cameraPosition.X;
            parallaxVector.Y = cameraPosition.Y - 302f * f;

            // The sky gradient is only drawn while the player is not on the bridge.
            if (!HubWorld.IsPlayerOnTheBridge())
                Drawer.Draw(TextureStatic.Get(ImageType.SkyGradientHalf), parallaxVector, TextureStatic.GetClipRectangle(ImageType.SkyGradientHalf, 0), Color.White,
                    0f, TextureStatic.GetOrigin(ImageType.SkyGradientHalf, 0), 3.7f / camera.Scale * 2f, SpriteEffects.None, 0.000001f);
        }
    }
}
