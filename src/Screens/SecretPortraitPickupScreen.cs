/*
 * Shows the secret portrait frame with one piece for each picked-up wisp, with the newest piece
 * fading in, while the game clock is paused. Times are measured in DTNow ticks from creation. The
 * frame and pieces fade in over 1 s. At 1.5 s the newest piece fades in over 1.5 s with a pickup
 * sound. At 5 s everything fades out over 1.5 s. At 6.5 s the clock is unpaused and the screen is
 * disposed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Audio.Enums; using TheBridge.Clock; using TheBridge.GameElements; using TheBridge.Mathematics; using TheBridge.Rendering; using TheBridge.WispManagement;

namespace TheBridge.Screens
{
    internal class SecretPortraitPickupScreen : GameScreen
    {
        #region Fields

        private readonly int wispIndexToFadeIn;
        private readonly long creationTime;

        private readonly tfloat fadingInTransparency;
        private readonly tfloat globalTransparency;

        #endregion Fields

        #region Constructors

        public SecretPortraitPickupScreen()
            : base(true, ScreenType.SecretPortraitPickupScreen)
        {
            // Pieces 0 to count minus 1 are drawn, and the last of them is the newly picked-up one
            // that fades in.
            wispIndexToFadeIn = WispManager.GetNumberOfPickedUpWisps();

            fadingInTransparency = new tfloat(0);
            globalTransparency = new tfloat(0);
            globalTransparency.GoTo(1, 1, true);

            creationTime = GameClock.DTNow;

            GameClock.Pause();
        }

        #endregion Constructors

        #region Methods

        public override void Draw()
        {
            Drawer.Draw(TextureStatic.Get(ImageType.SecretPortraitFrame, 0), Drawer.Center,
                        TextureStatic.GetClipRectangle(ImageType.SecretPortraitFrame, 0), Color.White * globalTransparency.Value,
                        0, TextureStatic.GetOrigin(ImageType.SecretPortraitFrame, 0), 2, SpriteEffects.None, 0.999949f);

            for (int i = 0; i < wispIndexToFadeIn; i++)
            {
                float transparency = globalTransparency.Value;
                // Only the newest piece is also scaled by its own fade, so older pieces appear at
                // once with the frame.
                if (i == wispIndexToFadeIn - 1)
                    transparency *= fadingInTransparency.Value;

                Drawer.Draw(TextureStatic.Get(ImageType.SecretPortraitPiece, i), Drawer.Center,
                            TextureStatic.GetClipRectangle(ImageType.SecretPortraitPiece, i), Color.White * transparency,
                            0, TextureStatic.GetOrigin(ImageType.SecretPortraitPiece, i), 1, SpriteEffects.None, 0.999950f + 0.0000001f * i);
            }

            base.Draw();
        }

        public override void Update()
        {
            base.Update();

            // Requiring zero and no running transition makes the sound and fade-in start only
            // once. After GoTo the fade is transitioning, and later its value is no longer zero.
            if(fadingInTransparency.Value == 0 && !fadingInTransparency.IsTransitioning && GameClock.DTNow - creationTime >= 15000000)
            {
                GameWorld.audioManager.PlaySound(false, SoundType.WispPickUp);
                fadingInTransparency.GoTo(1, 1.5f, true);
            }

            // Same one-shot guard for the fade-out, which starts at 5 s, when the 1 s fade-in has
            // long finished.
            if (globalTransparency.Value == 1 && !globalTransparency.IsTransitioning && GameClock.DTNow - creationTime >= 50000000)
                globalTransparency.GoTo(0, 1.5f, true);

            // Unpauses the clock that the constructor paused, so it must stay paired with the
            // disposal.
            if (globalTransparency.Value == 0 && GameClock.DTNow - creationTime >= 65000000)
            {
                GameClock.Unpause();
                Disposed = true;
            }

            globalTransparency.Update();
            fadingInTransparency.Update();
        }

        #endregion Methods
    }
}
