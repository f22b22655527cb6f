/*
 * Covers the game with a gray backdrop, resets the level behind it, and fades out once the frame
 * rate has settled. The backdrop fades in over 0.5 s. After it is fully opaque and has been drawn
 * once, Update resets the first screen that has a level and disposes the pause, level-over,
 * loading and explosion screens. It then sets FadingOut, which starts the counting of draws and
 * updates. Once the last 15 update intervals are short, or 4 s have passed, the backdrop fades out
 * and the screen disposes itself.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.Levels;
using TheBridge.Mathematics;
using TheBridge.Rendering;

namespace TheBridge.Screens
{
    internal class RestartingScreen : GameScreen
    {
        #region Constructors

        public RestartingScreen()
            : base(false, ScreenType.RestartingScreen)
        {
            Transparency = new tfloat(0);
            Transparency.GoTo(1, 0.5f, true);

            drawCountAfterReset = 0;
            updateCountAfterReset = 0;
            hasStartedFadingOut = false;
            // Holds the tick gaps between the last 15 sampled updates, so the fade-out can wait
            // until the frame rate is steady.
            updateTimes = new FixedQueue<long>(15);
            StartLevel = false;
            screenCreationTime = DateTime.UtcNow.Ticks; 
            lastUpdateTime = screenCreationTime;
            hasDrawnAfterFullTransparency = false;
        }

        #endregion Constructors

        #region Fields

        public readonly tfloat Transparency;

        private int drawCountAfterReset;
        private bool hasStartedFadingOut;
        private int updateCountAfterReset;

        private readonly FixedQueue<long> updateTimes;
        private bool StartLevel;
        private readonly long screenCreationTime;
        private long lastUpdateTime;

        private bool hasDrawnAfterFullTransparency;

        #endregion Fields

        #region Methods

        public override void Draw()
        {
            base.Draw();

            if (FadingOut)
                drawCountAfterReset++;

            // The level is reset only after this flag is set, so the reset happens after the fully
            // opaque backdrop has been drawn at least once.
            if (Transparency.Value >= 1)
                hasDrawnAfterFullTransparency = true;

            Drawer.Draw(TextureStatic.Get(ImageType.Backdrop), Drawer.SlightlyBufferedRectangle, null,
                        GaussianSmoothing.DeepGray * Transparency.Value, 0, Vector2.Zero, SpriteEffects.None, 0.999990f);
        }

        public override void Update()
        {
            base.Update();

            // Sampling starts only after the reset, after more than one update and draw, and while
            // the backdrop is still fully opaque and not yet fading.
            if (updateCountAfterReset > 1 && drawCountAfterReset > 1 &&
                !hasStartedFadingOut && Transparency.Value == 1)
            {
                long now = DateTime.UtcNow.Ticks;
                updateTimes.Push(now - lastUpdateTime);
                lastUpdateTime = now;

                // Ticks are 100 ns, so 250000 is 25 ms and 40000000 is 4 s. If all 15 gaps are
                // under 25 ms, the level starts. Otherwise it starts 4 s after creation, even with
                // one 30 ms gap.
                if ((updateTimes.Count == updateTimes.MaxSize && updateTimes.Max() < 250000) || screenCreationTime + 40000000 < now)
                    StartLevel = true;
                    
                if (StartLevel)
                {
                    hasStartedFadingOut = true;
                    Transparency.GoTo(0, 0.5f, true);
                }
            }

            if (FadingOut)
                updateCountAfterReset++;

            // This branch runs once, because it sets FadingOut and then requires FadingOut to be
            // false.
            if (!FadingOut && Transparency.Value == 1 && hasDrawnAfterFullTransparency)
            {
                // begin level
                if (GameWorld.screens == null)
                    return;

                FadingOut = true;
                TimeBacktracker.ForceEnd();
                for (int i = 0; i < GameWorld.screens.Count; i++)
                {
                    // Only the first screen that has a level is reset, and the loop stops there.
                    Level level = GameWorld.screens[i].ThisAsLevel;
                    if (level != null)
                    {
                        level.camera.cinematics.ForceDone();
                        level.Reset();
                        break;
                    }
                }
                GC.Collect();
                GameClock.DTNow = DateTime.UtcNow.Ticks;


                for (int i = 0; i < GameWorld.screens.Count; i++)
                {
                    GameScreen screen = GameWorld.screens[i];
                    // These screens are removed so that the reset level is left without pause,
                    // level-over, loading or explosion screens stacked over it.
                    if (screen.IsPauseScreen || screen is LevelOverScreen || screen is LoadingScreen || screen is W3L2ExplosionScreen)
                        screen.Disposed = true;
                }
            }
            // Disposal waits until the second fade has reached zero. Transparency advances after
            // this check, so a value reaching zero is acted on in the next update.
            if (FadingOut && Transparency.Value == 0)
                Disposed = true;

            Transparency.Update();
        }

        #endregion Methods
    }
}
