/*
 * Maps a fixed 1920x1080 drawing canvas onto whatever back buffer the window has, and keeps the
 * window size, the font set and the post-processing chain in step with that canvas. Initiallize
 * must run first: it creates the font content manager, the three 1920x1080 render targets and the
 * first ScreenRatio. Each frame, PreDraw starts a sprite batch and the Draw and DrawString helpers
 * scale canvas positions by ScreenRatio and shift them by the letterbox offset. PostDraw then runs
 * queued effects through the render targets and ends the batch. UpdateWindowResolutionOverrides
 * and OnGraphicsChange recompute the ratio and the camera matrix whenever the back buffer size
 * changes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;

using TheBridge.GameElements;
using TheBridge.Effects;
using TheBridge.Clock;
using TheBridge.Cameras;

namespace TheBridge.Rendering
{
    static class Drawer
    {
        /// <summary>
        /// Window sizes offered, all 16:9 and in ascending order; UpdateWindowResolutionOverrides
        /// relies on that order when it stops at the first size that does not fit.
        /// UpdateResolutionsArrayToCurrentScreenSize may replace one entry with the monitor size.
        /// </summary>
        public static Point[] Resolutions = new Point[]
        {
            new Point(800, 450),
            new Point(864, 486),
            new Point(960, 540),
            new Point(1024, 576),
            new Point(1280, 720),
            new Point(1376, 774),
            new Point(1600, 900),
            new Point(1920, 1080),
        };

        /// <summary>
        /// Countdown used by SetCurrentScreenBounds: after a read it is set to 5000, so the monitor
        /// size is read again only after that many further calls.
        /// </summary>
        private static int ScreenBoundsRefresh = 0;
        /// <summary>
        /// While DTNow is past this value, UpdateWindowResolutionOverrides calls OnGraphicsChange.
        /// It starts at 0, so the first update triggers a change, and OnGraphicsChange then raises
        /// it to Int64.MaxValue.
        /// </summary>
        private static long NextCheckOnGraphicsChangedTime = 0;
        public static Point CurrentScreenBounds = Point.Zero;

        /// <summary>
        /// Every text scale is multiplied by this, so a caller's scale of 0.25 at ScreenRatio 1
        /// draws the font at its natural size.
        /// </summary>
        public const float FontUpscale = 4f;
        public const float ImageUpscale = 2f;
        /// <summary>
        /// One-shot request, cleared once UpdateWindowResolutionOverrides has resized the window to
        /// 16x9 and back.
        /// </summary>
        public static bool DoOneWindowDownscaleResize = false;

        public static bool TurnOnBorders = false;
        public static bool IsScreenSmall = false;

        /// <summary>
        /// Font group whose fonts are loaded now; Initiallize sets it to -1 so the first font
        /// access always loads.
        /// </summary>
        private static int _previousFontGroup = 0;
        /// <summary>
        /// Separate content manager, so fonts can be unloaded on a language change without touching
        /// SharedContent, which holds controllerFont.
        /// </summary>
        private static ContentManager _fontCM;
        private static SpriteFont _font;
        private static SpriteFont _fontBold;
        public static SpriteFont controllerFont;

        /// <summary>
        /// Reading either font property first checks whether the language's font group changed, so
        /// callers always get fonts for the current language.
        /// </summary>
        public static SpriteFont fontBold
        {
            get
            {
                DoFontUpdate();
                return _fontBold;
            }
        }

        public static SpriteFont font
        {
            get
            {
                DoFontUpdate();
                return _font;
            }
        }

        /// <summary>
        /// Unload frees both fonts of the old group, so both are reloaded. Only group 0 has a
        /// separate regular font; every other group uses the bold font for regular text too.
        /// </summary>
        static void DoFontUpdate()
        {
            int curFontGroup = GetFontGroup();
            if (curFontGroup != _previousFontGroup)
            {
                _fontCM.Unload();
                LoadBoldFont(curFontGroup);

                if (curFontGroup == 0)
                {
                    _font = _fontCM.Load<SpriteFont>("Fonts\\defaultFont");
                }
                else
                {
                    _font = _fontBold;
                }
                _previousFontGroup = curFontGroup;
            }
        }

        /// <summary>
        /// A group outside 0 to 7 loads nothing and leaves _fontBold as it was; GetFontGroup never
        /// returns such a value.
        /// </summary>
        static void LoadBoldFont(int fontGroup)
        {
            switch (fontGroup)
            {
                case 0:
                    _fontBold = _fontCM.Load<SpriteFont>("Fonts\\defaultFontBold");
                    break;
                case 1:
                    _fontBold = _fontCM.Load<SpriteFont>("Fonts\\specialFontBoldArabic");
                    break;
                case 2:
                    _fontBold = _fontCM.Load<SpriteFont>("Fonts\\specialFontBoldJapanese");
                    break;
                case 3:
                    _fontBold = _fontCM.Load<SpriteFont>("Fonts\\specialFontBoldKorean");
                    break;
                case 4:
                    _fontBold = _fontCM.Load<SpriteFont>("Fonts\\specialFontBoldRussian");
                    break;
                case 5:
                    _fontBold = _fontCM.Load<SpriteFont>("Fonts\\specialFontBoldChinese");
                    break;
                case 6:
                    _fontBold = _fontCM.Load<SpriteFont>("Fonts\\specialFontBoldThai");
                    break;
                case 7:
                    _fontBold = _fontCM.Load<SpriteFont>("Fonts\\specialFontBold");
                    break;
            }
        }

        /// <summary>
        /// Romance languages share group 0. Russian and Ukrainian share group 4. Any language not
        /// listed falls to group 7.
        /// </summary>
        static int GetFontGroup()
        {
            if (StringManager.CurrentLanguageIsRomance())
            {
                return 0;
            }
            switch (StringManager.CurrentLanguageIndex)
            {
                case (int)Language.Arabic:
                    return 1;
                case (int)Language.Japanese:
                    return 2;
                case (int)Language.Korean:
                    return 3;
                case (int)Language.Russian:
                case (int)Language.Ukrainian:
                    return 4;
                case (int)Language.SimplifiedChinese:
                    return 5;
                case (int)Language.Thai:
                    return 6;
                default:
                    return 7;
            }
        }

        /// <summary>
        /// These rectangles are in canvas units: the full 1920x1080 canvas, a 3x3 grid of canvases
        /// centred on it, and the canvas grown by 8 units left and right and 5 top and bottom.
        /// </summary>
        public static Rectangle FullScreenRectangle;
        public static Rectangle ThreeTimesRectangle;
        public static Rectangle SlightlyBufferedRectangle;
        public static bool MirrorScreen = false;

        /// <summary>
        /// Centre of the 1920x1080 canvas.
        /// </summary>
        public static Vector2 Center;
        /// <summary>
        /// True between PreDraw and the end of PostDraw. During that time GetWideScreenOffset
        /// returns zero unless the caller overrides it.
        /// </summary>
        static bool hasBegunRenderTargetDrawing = false;

        /// <summary>
        /// Ping-pong buffers for the effect chain in PostDraw, each 1920x1080 with a 24-bit depth
        /// buffer.
        /// </summary>
        static RenderTarget2D[] renderTarget;
        /// <summary>
        /// Source texture for the current effect pass; PostDraw points it at the render target that
        /// was just filled.
        /// </summary>
        public static Texture2D screenDisplay;
        static Rectangle tempRectangle = new Rectangle();
        /// <summary>
        /// Factor from canvas units to back buffer pixels, set by CalculateRatio.
        /// </summary>
        public static float ScreenRatio = 1f;
        /// <summary>
        /// Shared by PostDraw and DrawRenderedScreenFrame to tell whether the current pass writes
        /// to the back buffer.
        /// </summary>
        static int renderTargetIndex = 0;
        static bool nullRT = false;

        /// <summary>
        /// Effect of the last pass PostDraw ran this frame, or null when no effect ran.
        /// </summary>
        public static Effect MostRecentEffect = null;
        static Effect mirrorEffect = null;

        /// <summary>
        /// Order matters: _fontCM must exist before any font access, and CalculateRatio runs after
        /// the window overrides because it reads the back buffer size they may change.
        /// </summary>
        public static void Initiallize()
        {
            MostRecentEffect = null;
            MirrorScreen = false;

            _fontCM = new ContentManager(GameWorld.SharedContent.ServiceProvider, GameWorld.SharedContent.RootDirectory);
            _previousFontGroup = -1;

            controllerFont = GameWorld.SharedContent.Load<SpriteFont>("Fonts\\xboxControllerSpriteFont");
            FullScreenRectangle = new Rectangle(0, 0, 1920, 1080);
            ThreeTimesRectangle = new Rectangle(-1920, -1080, 1920 * 3, 1080 * 3);
            SlightlyBufferedRectangle = new Rectangle(-8, -5, 1936, 1090);
            Center = new Vector2(960, 540);
            hasBegunRenderTargetDrawing = false;
            renderTarget = new RenderTarget2D[3];
            for (int i = 0; i < renderTarget.Length; i++)
            {
                // Render targets are always canvas-sized, whatever the window size.
                renderTarget[i] = new RenderTarget2D(GameWorld.graphics, 1920, 1080, false, GameWorld.graphics.DisplayMode.Format, DepthFormat.Depth24);
            }

            screenDisplay = new Texture2D(GameWorld.graphics, 1920, 1080);
            tempRectangle = new Rectangle();

            // Stops as soon as the bounds are non-zero, after at most 20 calls.
            for (int i = 0; i < 20 && CurrentScreenBounds.Equals(Point.Zero); i++)
            {
                SetCurrentScreenBounds();
            }
            UpdateWindowResolutionOverrides();

            CalculateRatio();
            mirrorEffect = GameWorld.SharedContent.Load<Effect>("Shaders\\XFlipShader");
        }

        /// <summary>
        /// Applies pending back buffer settings, then recomputes ScreenRatio, the camera matrix and
        /// the black hole effect's position from the new size.
        /// </summary>
        public static void OnGraphicsChange()
        {
            // SetWindowBoarderStyle returns true, so the check time goes to Int64.MaxValue and the
            // periodic call in UpdateWindowResolutionOverrides stops after the first one.
            if (!SetWindowBoarderStyle())
            {
                NextCheckOnGraphicsChangedTime = GameClock.DTNow + 1000000;
            }
            else
            {
                NextCheckOnGraphicsChangedTime = Int64.MaxValue;
            }

            GameWorld.graphicsManager.ApplyChanges();
            CalculateRatio();
            // The camera matrix is rebuilt only after CalculateRatio has updated ScreenRatio.
            if (GameWorld.player != null && GameWorld.player.level != null && GameWorld.player.level.camera != null)
            {
                GameWorld.player.level.camera.CalculateMatrix();
            }
            if (BlackHoleEffect.Instance != null)
            {
                BlackHoleEffect.Instance.RefreshPositionAfterWindowResize();
            }
        }

        static bool SetWindowBoarderStyle()
        {
            return true;
        }

        public static void SetCurrentScreenBounds()
        {
            // The decrement runs on every call, before the other tests. In full screen, once
            // bounds are known they are kept.
            if (ScreenBoundsRefresh-- > 0 || GameWorld.graphicsManager.IsFullScreen && !CurrentScreenBounds.Equals(Point.Zero)) { return; }

            // Uses the current monitor resolution, not the window size.
            CurrentScreenBounds.X = UnityEngine.Screen.currentResolution.width;
            CurrentScreenBounds.Y = UnityEngine.Screen.currentResolution.height;

            ScreenBoundsRefresh = 5000;
        }

        /// <summary>
        /// Sizes outside 800x450 to 1920x1080 leave the list untouched. So does a size already in
        /// the list.
        /// </summary>
        static void UpdateResolutionsArrayToCurrentScreenSize()
        {
            if (CurrentScreenBounds.X < 800 || CurrentScreenBounds.Y < 450 ||
                CurrentScreenBounds.X > 1920 || CurrentScreenBounds.Y > 1080)
            {
                return;
            }

            bool refreshArray = false;
            for (int i = 0; i < Resolutions.Length; i++)
            {
                Point point = Resolutions[i];
                if (point.X == CurrentScreenBounds.X && point.Y == CurrentScreenBounds.Y)
                {
                    refreshArray = true;
                    break;
                }
            }

            // The list is reset to its defaults, then the entry nearest the monitor size, by
            // summed width and height difference, is replaced. For 1366x768, 1376x774 differs by
            // 10+6=16, the smallest, so index 5 becomes 1366x768. On a tie the earlier index wins,
            // because the comparison is strict.
            if (!refreshArray)
            {
                Resolutions = new Point[]
                {
                    new Point(800, 450),
                    new Point(864, 486),
                    new Point(960, 540),
                    new Point(1024, 576),
                    new Point(1280, 720),
                    new Point(1376, 774),
                    new Point(1600, 900),
                    new Point(1920, 1080),
                };

                int replaceIndex = Resolutions.Length - 1; //Replace 1920x1080
                float leastPointDifference = Single.MaxValue;
                for (int i = 0; i < Resolutions.Length; i++)
                {
                    float difference = Math.Abs(Resolutions[i].X - CurrentScreenBounds.X) + Math.Abs(Resolutions[i].Y - CurrentScreenBounds.Y);
                    if (difference < leastPointDifference)
                    {
                        replaceIndex = i;
                        leastPointDifference = difference;
                    }
                }
                Resolutions[replaceIndex] = CurrentScreenBounds;
            }
        }

        public static void UpdateWindowResolutionOverrides()
        {
            SetCurrentScreenBounds();
            UpdateResolutionsArrayToCurrentScreenSize();

            // In a window, a back buffer larger than the monitor is shrunk to the largest listed
            // size that fits.
            if (!GameWorld.graphicsManager.IsFullScreen)
            {
                bool refreshOnGraphicsChange = false;
                if (GameWorld.graphicsManager.PreferredBackBufferWidth > CurrentScreenBounds.X ||
                    GameWorld.graphicsManager.PreferredBackBufferHeight > CurrentScreenBounds.Y)
                {
                    // The walk stops at the first size that does not fit. For a 1366x768 monitor
                    // it passes 800x450 through 1366x768 and stops at 1600x900. If nothing fits,
                    // the 800x450 start value stays.
                    Point best = Resolutions[0];
                    for (int i = 0; i < Resolutions.Length; i++)
                    {
                        if (Resolutions[i].X <= CurrentScreenBounds.X && Resolutions[i].Y <= CurrentScreenBounds.Y)
                        {
                            best = Resolutions[i];
                        }
                        else
                        {
                            break;
                        }
                    }

                    GameWorld.graphicsManager.PreferredBackBufferWidth = best.X;
                    GameWorld.graphicsManager.PreferredBackBufferHeight = best.Y;
                    refreshOnGraphicsChange = true;
                }

                if (refreshOnGraphicsChange)
                {
                    OnGraphicsChange();
                }
            }

            if (GameClock.DTNow > NextCheckOnGraphicsChangedTime)
            {
                OnGraphicsChange();
            }

            // Whenever Unity's screen size differs from the preferred back buffer, that size is
            // copied straight into the presentation parameters and the viewport, without
            // ApplyChanges, and the ratio and camera are recomputed.
            if (UnityEngine.Screen.width != GameWorld.graphicsManager.PreferredBackBufferWidth ||
                UnityEngine.Screen.height != GameWorld.graphicsManager.PreferredBackBufferHeight)
            {
                GameWorld.graphicsManager.PreferredBackBufferWidth = UnityEngine.Screen.width;
                GameWorld.graphicsManager.PreferredBackBufferHeight = UnityEngine.Screen.height;

                GraphicsDevice graphics = GameWorld.graphics;
                graphics.PresentationParameters.BackBufferWidth = GameWorld.graphicsManager.PreferredBackBufferWidth;
                graphics.PresentationParameters.BackBufferHeight = GameWorld.graphicsManager.PreferredBackBufferHeight;

                graphics.Viewport = new Viewport(0, 0, GameWorld.graphicsManager.PreferredBackBufferWidth, GameWorld.graphicsManager.PreferredBackBufferHeight);

                CalculateRatio();
                if (GameWorld.player != null && GameWorld.player.level != null && GameWorld.player.level.camera != null)
                {
                    GameWorld.player.level.camera.CalculateMatrix();
                }
            }

            // Resizes to 16x9 and back, applying each change through OnGraphicsChange, so the
            // final size is applied a second time.
            if (DoOneWindowDownscaleResize && !GameWorld.graphicsManager.IsFullScreen)
            {
                //Work around XNA Bug
                int oldWidth = GameWorld.graphicsManager.PreferredBackBufferWidth;
                int oldHeight = GameWorld.graphicsManager.PreferredBackBufferHeight;

                GameWorld.graphicsManager.PreferredBackBufferWidth = 16;
                GameWorld.graphicsManager.PreferredBackBufferHeight = 9;
                OnGraphicsChange();

                GameWorld.graphicsManager.PreferredBackBufferWidth = oldWidth;
                GameWorld.graphicsManager.PreferredBackBufferHeight = oldHeight;

                OnGraphicsChange();
                DoOneWindowDownscaleResize = false;
            }
        }

        /// <summary>
        /// Picks the widest display mode within 0.05 of 16:9 (about 1.778) and inside 800x450 to
        /// 1920x1080. 1920x1200 (ratio 1.6) and 2560x1440 (too large) are rejected; 1600x900 is
        /// accepted. Returns (0,0) if no mode qualifies or reading the modes throws.
        /// </summary>
        public static Point GetLargestPossibleResolutionForFullScreen()
        {
            Point best = new Point(0, 0);
            try
            {
                foreach (UnityEngine.Resolution mode in UnityEngine.Screen.resolutions)
                {
                    int width = mode.width;
                    int height = mode.height;
                    double ratio = (double)width / height;
                    if (Math.Abs(ratio - 16f / 9f) < .05f && width > best.X && width <= 1920 && height <= 1080 && width >= 800 && height >= 450)
                    {
                        best.X = width;
                        best.Y = height;
                    }
                }
            }
            catch
            {
            }
            return best;
        }

        /// <summary>
        /// Fits the 1920x1080 canvas inside the back buffer. For 1280x1024, 1280 is less than
        /// 1.778x1024, about 1820, so width limits and the ratio is 1280/1920, about 0.667. For
        /// 2560x1080, height limits and the ratio is 1080/1080 = 1.
        /// </summary>
        public static void CalculateRatio()
        {
            int sWidth = GameWorld.graphics.PresentationParameters.BackBufferWidth;
            int sHeight = GameWorld.graphics.PresentationParameters.BackBufferHeight;

            if (sWidth < (16.0f / 9.0f) * sHeight)
            {
                ScreenRatio = sWidth / 1920f;
            }
            else
            {
                ScreenRatio = sHeight / 1080f;
            }

            // Small when either side is at or below 1024x576.
            IsScreenSmall = sWidth <= 1024 || sHeight <= 576; //Smaller than 1024x576
        }

        /// <summary>
        /// Returns the margin that centres the scaled canvas. For 1280x1024 the result is (0, 512 -
        /// 0.28125x1280) = (0, 152). For 2560x1080 it is (1280 - 0.889x1080, 0) = (320, 0). An
        /// exact 16:9 buffer gives zero.
        /// </summary>
        public static Vector2 GetWideScreenOffset(bool overrideReturnZero)
        {
            if (hasBegunRenderTargetDrawing && !overrideReturnZero)
            {
                return Vector2.Zero;
            }
            int sWidth = GameWorld.graphics.PresentationParameters.BackBufferWidth;
            int sHeight = GameWorld.graphics.PresentationParameters.BackBufferHeight;

            if (sWidth * (9 / 16f) <= sHeight)
            {
                return new Vector2(0, sHeight / 2.0f - (9 / 32f) * sWidth);
            }
            return new Vector2(sWidth / 2.0f - (16 / 18f) * sHeight, 0);
        }
        /// <summary>
        /// Clears colour to black, depth to 1 and stencil to 0.
        /// </summary>
        public static void SetRenderTarget0()
        {
            GameWorld.graphics.SetRenderTarget(renderTarget[0]);
            GameWorld.graphics.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1, 0);
        }
        /// <summary>
        /// Must be paired with PostDraw, which ends the batch begun here. With effects queued, the
        /// scene goes into renderTarget[0] for PostDraw to process; otherwise it goes straight to
        /// the back buffer.
        /// </summary>
        public static void PreDraw()
        {
            hasBegunRenderTargetDrawing = true;

            // Runs before the effect count is read, so effects it queues decide where this frame
            // is drawn.
            EffectManager.ApplyEffectBank();

            if (EffectManager.Effects.Count > 0)
            {
                SetRenderTarget0();
            }
            else
            {
                GameWorld.graphics.SetRenderTarget(null);
                GameWorld.graphics.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1, 0);
            }
            // Sorting is by layer depth and positions pass through the camera's draw matrix.
            GameWorld.spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, null, null, null, null, GameCamera.DrawMatrix);
        }

        /// <summary>
        /// Layer depth for each pass of the effect chain; it rises by 0.125 after each registered
        /// effect or full-screen draw so they keep their order in the depth-sorted batch.
        /// </summary>
        static float postDepth;
        /// <summary>
        /// Each pass ends the current batch and dequeues one effect. The target just filled becomes
        /// the source, and the pass draws it through the effect into the next target. The last
        /// effect draws to the back buffer. With two effects, RT0 goes through A into RT1, then RT1
        /// through B to the back buffer. With four effects, the third pass already writes to the
        /// back buffer (index 3 equals the length) and the loop then stops, leaving one effect
        /// queued.
        /// </summary>
        public static void PostDraw()
        {
            postDepth = 0f;
            renderTargetIndex = 0;
            MostRecentEffect = null;
            while (EffectManager.Effects.Count > 0 && renderTargetIndex < renderTarget.Length)
            {
                screenDisplay = renderTarget[renderTargetIndex];
                GameWorld.spriteBatch.End();

                CustomEffect customEffect = EffectManager.Effects.Dequeue();
                customEffect.SetPreRenderState();
                MostRecentEffect = customEffect.ActiveEffect;

                nullRT = false;
                if (EffectManager.Effects.Count == 0)
                {
                    nullRT = true;
                    GameWorld.graphics.SetRenderTarget(null);
                    GameWorld.graphics.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1, 0);
                }
                else
                {
                    renderTargetIndex++;
                    if (renderTargetIndex < renderTarget.Length)
                    {
                        GameWorld.graphics.SetRenderTarget(renderTarget[renderTargetIndex]);
                        GameWorld.graphics.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1, 0);
                    }
                    else
                    {
                        GameWorld.graphics.SetRenderTarget(null);
                        GameWorld.graphics.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1, 0);
                    }
                }
                // Unlike PreDraw, this batch has no camera matrix, since the source is already a
                // finished canvas image.
                GameWorld.spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, null, null, null, customEffect.ActiveEffect);
                GameWorld.spriteBatch.AddEffect(customEffect.ActiveEffect, postDepth);
                postDepth += 0.125f;

                DrawRenderedScreenFrame();
            }

            GameWorld.spriteBatch.End();
            // Offsets from GetWideScreenOffset apply again after this.
            hasBegunRenderTargetDrawing = false;
        }

        /// <summary>
        /// Mirroring is applied only on the pass that writes to the back buffer, so a flip is never
        /// applied twice in a chain.
        /// </summary>
        public static void DrawRenderedScreenFrame()
        {
            bool mirror = MirrorScreen && (nullRT || renderTargetIndex == renderTarget.Length);
            if (mirror)
            {
                GameWorld.spriteBatch.AddEffect(mirrorEffect, postDepth);
                postDepth += 0.125f;
            }
            // When flipped, the origin moves by 1920 minus the back buffer width, so the flipped
            // image lines up with the window's left edge.
            GameWorld.spriteBatch.Draw(screenDisplay, FullScreenRectangle, null, Color.White, 0, mirror ? new Vector2(1920 - GameWorld.graphics.PresentationParameters.BackBufferWidth, 0) : Vector2.Zero, mirror ? SpriteEffects.FlipHorizontally : SpriteEffects.None, postDepth);
            postDepth += 0.125f;
        }

        /// <summary>
        /// Covers the area outside the centred 16:9 region in back buffer pixels; an exact 16:9
        /// buffer draws nothing. For 1280x1024 the top bar is ceil(152)+1 = 153 pixels high and the
        /// bottom bar starts at floor(512+360) = 872. The extra pixel and the outward rounding
        /// leave no gap at the edges.
        /// </summary>
        public static void DrawBlackBars()
        {
            int sWidth = GameWorld.graphics.PresentationParameters.BackBufferWidth;
            int sHeight = GameWorld.graphics.PresentationParameters.BackBufferHeight;

            if (sWidth * (9 / 16f) < sHeight)
            {
                //Horizontal black bars on top/bottom
                GameWorld.spriteBatch.Draw(TextureStatic.Get(ImageType.BlankWhite), new Rectangle(-1, -1, sWidth + 2, (int)Math.Ceiling(sHeight / 2.0f - (9 / 32f) * sWidth) + 1), Color.Black);
                GameWorld.spriteBatch.Draw(TextureStatic.Get(ImageType.BlankWhite), new Rectangle(-1, (int)Math.Floor(sHeight / 2.0f + (9 / 32f) * sWidth), sWidth + 2, (int)Math.Ceiling(sHeight / 2.0f - (9 / 32f) * sWidth) + 1), Color.Black);
            }
            else if (sWidth * (9 / 16f) > sHeight)
            {
                //Vertical black bars on side
                GameWorld.spriteBatch.Draw(TextureStatic.Get(ImageType.BlankWhite), new Rectangle(-1, -1, (int)Math.Ceiling(sWidth / 2.0f - (16 / 18f) * sHeight) + 1, sHeight + 2), Color.Black);
                GameWorld.spriteBatch.Draw(TextureStatic.Get(ImageType.BlankWhite), new Rectangle((int)Math.Floor(sWidth / 2.0f + (16 / 18f) * sHeight), -1, (int)Math.Ceiling(sWidth / 2.0f - (16 / 18f) * sHeight) + 1, sHeight + 2), Color.Black);
            }
        }

        /// <summary>
        /// Every helper below skips fully transparent, null, disposed or non-positive-scale draws
        /// and takes positions in canvas units. It multiplies position and scale by ScreenRatio,
        /// then adds the letterbox offset.
        /// </summary>
        public static void Draw(Texture2D texture2D, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            if (texture2D == null || texture2D.IsDisposed || scale.X <= 0 || scale.Y <= 0 || color.A == 0) { return; }
            GameWorld.spriteBatch.Draw(texture2D, position * ScreenRatio + GetWideScreenOffset(false), sourceRectangle, color, rotation, origin, scale * ScreenRatio, effects, layerDepth);
        }

        public static void Draw(Texture2D texture2D, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            if (texture2D == null || texture2D.IsDisposed || scale <= 0 || color.A == 0) { return; }
            GameWorld.spriteBatch.Draw(texture2D, position * ScreenRatio + GetWideScreenOffset(false), sourceRectangle, color, rotation, origin, scale * ScreenRatio, effects, layerDepth);
        }

        /// <summary>
        /// Always applies the letterbox offset, even during render target drawing. Each edge is
        /// rounded to whole pixels in a reused static rectangle.
        /// </summary>
        public static void Draw(Texture2D texture2D, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
            if (texture2D == null || texture2D.IsDisposed || color.A == 0) { return; }
            Vector2 offset = GetWideScreenOffset(true); //Set to override RenderTarget Check
            tempRectangle.X = (int)Math.Round(destinationRectangle.X * ScreenRatio + offset.X);
            tempRectangle.Y = (int)Math.Round(destinationRectangle.Y * ScreenRatio + offset.Y);
            tempRectangle.Width = (int)Math.Round(destinationRectangle.Width * ScreenRatio);
            tempRectangle.Height = (int)Math.Round(destinationRectangle.Height * ScreenRatio);

            GameWorld.spriteBatch.Draw(texture2D, tempRectangle, sourceRectangle, color, rotation, origin, effects, layerDepth);
        }

        /// <summary>
        /// Text scale also includes FontUpscale, and the font property may reload fonts first if
        /// the language changed.
        /// </summary>
        public static void DrawString(string text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects spriteEffects, float layerDepth)
        {
            if (scale.X <= 0 || scale.Y <= 0 || color.A == 0) { return; }

            GameWorld.spriteBatch.DrawString(font, text, position * ScreenRatio + GetWideScreenOffset(false), color, rotation, origin, scale * ScreenRatio * FontUpscale, spriteEffects, layerDepth);
        }

        public static void DrawStringBold(string text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects spriteEffects, float layerDepth)
        {
            if (scale.X <= 0 || scale.Y <= 0 || color.A == 0) { return; }

            GameWorld.spriteBatch.DrawString(fontBold, text, position * ScreenRatio + GetWideScreenOffset(false), color, rotation, origin, scale * ScreenRatio * FontUpscale, spriteEffects, layerDepth);
        }

        /// <summary>
        /// The bold pass sits a hair lower in depth, fixing its sort order against the regular
        /// pass. Only Romance languages get the second pass: black regular text with alpha taken
        /// from the colour. Elsewhere regular and bold are the same font, so only the bold text is
        /// drawn.
        /// </summary>
        public static void DrawStringBoldOutlined(string text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects spriteEffects, float layerDepth)
        {
            if (scale.X <= 0 || scale.Y <= 0 || color.A == 0) { return; }

            GameWorld.spriteBatch.DrawString(fontBold, text, position * ScreenRatio + GetWideScreenOffset(false), color, rotation, origin, scale * ScreenRatio * FontUpscale, spriteEffects, layerDepth - .000001f);

            if (StringManager.CurrentLanguageIsRomance())
            {
                GameWorld.spriteBatch.DrawString(font, text, position * ScreenRatio + GetWideScreenOffset(false), Color.Black * (color.A / 255.0f), rotation, origin, scale * ScreenRatio * FontUpscale, spriteEffects, layerDepth);
            }
        }

        /// <summary>
        /// "s", "a" and "b" pick frames 0, 1 and 2 of the button sheet; any other string gets frame
        /// 0. Its scale is not multiplied by FontUpscale.
        /// </summary>
        public static void DrawControllerSymbol(string button, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects spriteEffects, float layerDepth)
        {
            if (scale.X <= 0 || scale.Y <= 0 || color.A == 0) { return; }
            int index = 0;
            switch (button)
            {
                case "s":
                    index = 0;
                    break;
                case "a":
                    index = 1;
                    break;
                case "b":
                    index = 2;
                    break;
            }

            GameWorld.spriteBatch.Draw(TextureStatic.Get(ImageType.XboxButtons),
                                       position * ScreenRatio + GetWideScreenOffset(false),
                                       TextureStatic.GetClipRectangle(ImageType.XboxButtons, index),
                                       color, rotation,
                                       TextureStatic.GetOrigin(ImageType.XboxButtons, index),
                                       scale * ScreenRatio,
                                       spriteEffects,
                                       layerDepth);
        }
    }
}
