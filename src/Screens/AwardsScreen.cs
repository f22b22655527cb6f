/*
 * Shows a scrollable list of every award, dimming the ones not yet won, under a fog-particle
 * header that counts won awards, followed by a portrait built from picked-up wisps. The
 * constructor builds one notification per award and the header text. Update recounts wins at most
 * every 1.5 seconds, turns scroll input into yTarget, eases yOffset toward it and runs the fade
 * out. Draw renders the header normally and the list inside a clipped viewport shifted by yOffset.
 * Leaving with GoBack or Select opens a PauseScreen once the fade reaches zero, while Pause alone
 * just closes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics.Common;
using TheBridge.Audio.Enums;
using TheBridge.Awards;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Input;
using TheBridge.Mathematics;
using TheBridge.Particles;
using TheBridge.Rendering;
using TheBridge.WispManagement;

namespace TheBridge.Screens
{
    internal class AwardsScreen : GameScreen
    {
        public AwardsScreen()
            : base(true, ScreenType.AwardsScreen)
        {
            // Zero makes the first Update recount at once, since the tick clock is already past
            // it.
            nextSaveCheckTime = 0L;
            int totalAwards = 0;
            int totalValue = 0;
            notifications = new List<AwardNotification>();
            // Award types start at 1 while the Awards array is zero-based, so awardIndex maps to
            // Awards[awardIndex - 1]; Draw relies on the same mapping through
            // notification.awardType.
            for (int awardIndex = 1; awardIndex <= AwardManager.Awards.Length; awardIndex++)
            {
                AwardNotification item = new AwardNotification();
                item.Reset();
                item.Start((AwardType)awardIndex);
                item.offset.Set(0.9f);
                notifications.Add(item);
                totalAwards++;
                if (AwardManager.Awards[awardIndex - 1].hasWonAward)
                {
                    totalValue++;
                }
            }
            // Seeding the cached count means Update rebuilds the header only when the number of
            // won awards actually changes.
            previousTotalValue = totalValue;
            string text = StringManager.GetString(Phrase.Achievements) + ": " + totalValue + " " + StringManager.GetString(Phrase.Of) + " " + totalAwards;
            particles = new TextFogParticleContainer(FogScale, 0.99995f, 0.99994f);
            particles.AddText(text, new Vector2(960f, 150f), Scale);
            isExiting = false;
            addPauseScreen = false;
            transparency = new tfloat(0f);
            // Fades the screen in; every draw call multiplies its colour by transparency.Value.
            transparency.GoTo(1f, 1f, true, TransitionType.Cubic);
            yOffset = 0f;
            yTarget = 0f;
            // Lowest allowed scroll offset: the first 12 rows fit in the base span, and each
            // further award adds one 135-unit row. With 20 awards it is -920 - 8 * 135 - 700 =
            // -2700, and Update keeps yOffset and yTarget within [yClamp, 0].
            yClamp = (-920f - ((AwardManager.Awards.Length - 12) * 135f)) - 700f;
            previousContainedPage = false;
            clipWindow = default(Viewport);
            // The clip window spans the backbuffer width less one pixel on each side and starts
            // 300 scaled units down plus the widescreen offset, so rows scrolled above that line
            // are cut off beneath the header.
            clipWindow.X = 1;
            clipWindow.Width = GameWorld.graphics.Viewport.Width - 2;
            clipWindow.Y = (int)((300f * Drawer.ScreenRatio) + Drawer.GetWideScreenOffset(true).Y);
            clipWindow.Height = GameWorld.graphics.Viewport.Height - clipWindow.Y;
            GC.Collect();
        }

        public override void BeginFadeOut()
        {
            // Setting isExiting stops input handling in Update; the screen is disposed once the
            // 0.35 fade reaches zero.
            isExiting = true;
            transparency.GoTo(0f, 0.35f, true, TransitionType.Cubic);
            GameWorld.audioManager.PlaySound(false, SoundType.MenuExit, 0.5f);
        }

        public override void Update()
        {
            base.Update();
            GameClock.Pause();
            if (nextSaveCheckTime < GameClock.DTNow)
            {
                // DTNow holds ticks, so 15000000 puts 1.5 seconds between recounts of won awards.
                nextSaveCheckTime = GameClock.DTNow + 15000000L;               
                int totalAwards = 0;
                int totalValue = 0;
                for (int i = 0; i < AwardManager.Awards.Length; i++)
                {
                    totalAwards++;
                    if (AwardManager.Awards[i].hasWonAward)
                    {
                            totalValue++;
                    }
                }
                if (previousTotalValue != totalValue)
                {
                    previousTotalValue = totalValue;
                    string text = StringManager.GetString(Phrase.Achievements) + ":  " + totalValue + " / " + totalAwards;
                    // The old header is cleared before the new text is added, so the two counts do
                    // not overlap.
                    particles.ClearText();
                    particles.AddText(text, new Vector2(960f, 150f), Scale);
                }
            }
            if (!isExiting)
            {
                if (GameWorld.controller.ContainsAsBool(Input.Enums.ActionType.GoBack) || GameWorld.controller.ContainsAsBool(Input.Enums.ActionType.Pause) || GameWorld.controller.ContainsAsBool(Input.Enums.ActionType.Select))
                {
                    BeginFadeOut();
                    // Pause closes without a follow-up screen; GoBack or Select go back to the
                    // pause menu.
                    if (GameWorld.controller.ContainsAsBool(Input.Enums.ActionType.GoBack) || GameWorld.controller.ContainsAsBool(Input.Enums.ActionType.Select))
                    {
                        addPauseScreen = true;
                    }
                }
            }
            // Checked every frame once exiting; the pause screen is queued in the same frame
            // Disposed is set.
            if (isExiting && transparency.Value == 0f)
            {
                if (addPauseScreen)
                {
                    GameWorld.screens.Play(new PauseScreen());
                }
                Disposed = true;
            }
            // Eases the drawn offset 5% of the way toward the target each frame: with yTarget -780
            // and yOffset 0 it goes to -39, then -76.05, and so on. It keeps running while exiting
            // so the list settles.
            yOffset = (0.05f * yTarget) + (0.95f * yOffset);
            if (!isExiting)
            {
                float scroll = 0f;
                if (Keyboard.GetState().IsKeyDown(Keys.W) || Keyboard.GetState().IsKeyDown(Keys.Up))
                {
                    scroll -= 1f;
                }
                if (Keyboard.GetState().IsKeyDown(Keys.S) || Keyboard.GetState().IsKeyDown(Keys.Down))
                {
                    scroll += 1f;
                }
                if (PCIntegrator.IsGamePadConnected())
                {
                    scroll -= GamePad.GetState().ThumbSticks.Left.Y;
                    scroll -= GamePad.GetState().ThumbSticks.Right.Y;
                    if (GamePad.GetState().IsButtonDown(Buttons.DPadUp))
                    {
                        scroll -= 1f;
                    }
                    if (GamePad.GetState().IsButtonDown(Buttons.DPadDown))
                    {
                        scroll += 1f;
                    }
                }
                // Dead zone: a combined input below 0.15 in magnitude, such as slight stick drift,
                // is ignored.
                if (Math.Abs(scroll) < 0.15f)
                {
                    scroll = 0f;
                }
                // The summed sources are clamped to [-1, 1], so keyboard plus stick cannot exceed
                // 6 units per frame. Up input gives a negative scroll and so raises yTarget toward
                // 0, the top of the list.
                yTarget += -6f * MathHelper.Clamp(scroll, -1f, 1f);
                float triggerScroll = 0f;
                if ((!PCIntegrator.IsUsingTouch()))
                {
                    if (GameWorld.controller.Contains(Input.Enums.ActionType.RightTrigger) > 0.3f)
                    {
                        // previousContainedPage makes a trigger jump 780 units once per press
                        // rather than every frame it is held; MirrorScreen reverses the direction.
                        if (!previousContainedPage)
                        {
                            yTarget -= 780 * (Drawer.MirrorScreen ? -1 : 1);
                        }
                        triggerScroll = 1;
                    }
                    if (GameWorld.controller.Contains(Input.Enums.ActionType.LeftTrigger) > 0.3f)
                    {
                        if (!previousContainedPage)
                        {
                            yTarget += 780 * (Drawer.MirrorScreen ? -1 : 1);
                        }
                        triggerScroll = 1;
                    }
                }
                // Either trigger above 0.3 counts as held; releasing both rearms the page jump.
                previousContainedPage = triggerScroll > 0;
            }
            // Clamping both the eased value and the target keeps the list in range, so holding
            // past an end builds up no overshoot to unwind.
            yOffset = MathHelper.Clamp(yOffset, yClamp, 0f);
            yTarget = MathHelper.Clamp(yTarget, yClamp, 0f);
            transparency.Update();
        }

        public override void Draw()
        {
            base.Draw();
            particles.Draw(transparency.Value);
            // The current batch is ended so the viewport can be switched to clipWindow; the list
            // is drawn in a fresh batch inside it.
            GameWorld.spriteBatch.End();
            Viewport viewport = GameWorld.graphics.Viewport;
            GameWorld.graphics.Viewport = clipWindow;
            GameWorld.spriteBatch.Begin();
            // First row position: -836 plus the scroll offset, minus the widescreen offset divided
            // by ScreenRatio, the same offset that moves the clip window's top.
            Vector2 zero = new Vector2(0f, -836f + yOffset - Drawer.GetWideScreenOffset(true).Y / Drawer.ScreenRatio);
            for (int i = 0; i < notifications.Count; i++)
            {
                AwardNotification notification = notifications[i];
                bool hasWonAward = AwardManager.Awards[(int)notification.awardType - 1].hasWonAward;
                // Awards not yet won are drawn at half white; the won flag is also passed on to
                // the notification.
                notification.Draw(zero, hasWonAward ? Color.White : (Color.White * 0.5f), transparency.Value, hasWonAward);
                zero.Y += 135f;
            }
            // Leaves a 670-unit gap between the last row and the portrait frame.
            zero.Y += 670f;
            Drawer.Draw(TextureStatic.Get(ImageType.SecretPortraitFrame), Drawer.Center + zero, TextureStatic.GetClipRectangle(ImageType.SecretPortraitFrame), Color.White * transparency.Value, 0f, TextureStatic.GetOrigin(ImageType.SecretPortraitFrame), 1.73f, SpriteEffects.None, 0.999949f);
            // One portrait piece per picked-up wisp, each with a layer depth 1e-7 above the one
            // before, so the pieces keep a fixed order near the frame's depth.
            for (int z = 0; z < WispManager.GetNumberOfPickedUpWisps(); z++)
            {
                Drawer.Draw(TextureStatic.Get(ImageType.SecretPortraitPiece, z), Drawer.Center + zero, TextureStatic.GetClipRectangle(ImageType.SecretPortraitPiece, z), Color.White * transparency.Value, 0f, TextureStatic.GetOrigin(ImageType.SecretPortraitPiece, z), 0.865f, SpriteEffects.None, 0.99995f + (1E-07f * z));
            }
            GameWorld.spriteBatch.End();
            // The saved viewport is restored and the batch reopened, leaving it begun as it was on
            // entry for later drawing.
            GameWorld.graphics.Viewport = viewport;
            GameWorld.spriteBatch.Begin();
        }

        private const float Scale = 0.36f;
        private const float FogScale = 0.54545456f;
        private const float Spacing = 135f;
        private readonly Viewport clipWindow;
        private readonly List<AwardNotification> notifications;
        private readonly TextFogParticleContainer particles;
        private readonly tfloat transparency;
        private readonly float yClamp;
        private bool addPauseScreen;
        private bool isExiting;
        /// <summary>
        /// Tick value after which Update next recounts won awards.
        /// </summary>
        private long nextSaveCheckTime;
        private int previousTotalValue;
        /// <summary>
        /// True while a trigger was held last frame; it detects the press edge for page jumps.
        /// </summary>
        private bool previousContainedPage;
        /// <summary>
        /// yOffset is the eased value used for drawing and yTarget the input-driven goal; both stay
        /// within [yClamp, 0].
        /// </summary>
        private float yOffset;
        private float yTarget;
    }
}
