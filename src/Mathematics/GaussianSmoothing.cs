using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Clock;
using TheBridge.Rendering;

namespace TheBridge.Mathematics
{
    /// <summary>
    /// The fade to dark and back between screens. <see cref="SetFadeOut"/> starts it: the screen darkens along a bell
    /// curve to <see cref="DeepGray"/> (the colour loading screens draw behind) over the given time, which is the
    /// halfway point where callers switch levels, and clears again over the same time. It runs on real time.
    /// GameWorld calls <see cref="Update"/> and <see cref="Draw"/> once a frame.
    /// </summary>
    internal static class GaussianSmoothing
    {
        public static readonly Color DeepGray = new Color(24, 24, 24);

        /// <summary>
        /// Set by a screen that covers the rest of the current fade itself: the fade is not drawn until it is done.
        /// </summary>
        public static bool IgnoreUntilDone;

        private static long startTime;
        private static long duration;
        private static float progress = 1f;

        public static void SetFadeOut(float seconds)
        {
            startTime = GameClock.DTNow;
            duration = (long)(2 * seconds * TimeSpan.TicksPerSecond);
            progress = 0f;
        }

        public static bool IsHalfway()
        {
            return progress >= 0.5f;
        }

        public static bool IsDone()
        {
            return progress >= 1f;
        }

        /// <summary>
        /// The colour value (0 to 255) the screen keeps under the fade: 255 when no fade shows, 0 at its darkest.
        /// </summary>
        public static int GetDarkness()
        {
            if (IgnoreUntilDone)
                return 255;
            return 255 - (int)Math.Round(255 * MathUtilities.GetFakeGuassian(progress));
        }

        public static void Update()
        {
            if (progress < 1f)
                progress = duration > 0 ? MathHelper.Clamp((GameClock.DTNow - startTime) / (float)duration, 0f, 1f) : 1f;
            if (progress >= 1f)
                IgnoreUntilDone = false;
        }

        /// <summary>
        /// Draws the fade over everything; called inside the sprite batch of the screens' menus.
        /// </summary>
        public static void Draw()
        {
            if (IgnoreUntilDone || progress >= 1f)
                return;
            Drawer.Draw(TextureStatic.Get(ImageType.Backdrop), Drawer.SlightlyBufferedRectangle, null, DeepGray * MathUtilities.GetFakeGuassian(progress), 0f, Vector2.Zero, SpriteEffects.None, 1f);
        }
    }
}
