/*
 * Shows the controls for whichever input is active: touch gestures, a gamepad diagram with labels,
 * or a keyboard list that recommends a controller. The constructor remembers the input mode and
 * loads two backgrounds through a private ContentManager. Update rebuilds the labels through
 * AddWords whenever touch or gamepad state changes, handles exit and, once the fade out reaches
 * zero, disposes both textures and unloads that content manager. Closing with GoBack or Select
 * queues a PauseOptionsScreen, Pause alone just closes, and while customKeySettingIndex is above
 * zero neither input nor BeginFadeOut can start the exit.
 */
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using TheBridge.Audio.Enums;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Input;
using TheBridge.Mathematics;
using TheBridge.Particles;
using TheBridge.Rendering;

namespace TheBridge.Screens
{
    internal class ControllerInfoScreen : GameScreen
    {
        public ControllerInfoScreen()
            : base(true, ScreenType.ControllerInfoScreen)
        {
            // Cached so Update can detect a switch of input mode and rebuild the labels.
            previouslyUsingTouch = PCIntegrator.IsUsingTouch();
            previouslyPluggedIn = PCIntegrator.IsGamePadConnected();
            particles = new TextFogParticleContainer(0f, 0.99995f);
            AddWords();
            customControlsParticles = new TextFogParticleContainer(0f, 0.99995f);
            customControlsTransparency = 1;
            transparency = new tfloat(0f);
            // A separate ContentManager with the shared content's services and root lets these two
            // textures be unloaded on exit on their own.
            controllerCM = new ContentManager(GameWorld.SharedContent.ServiceProvider, GameWorld.SharedContent.RootDirectory);
            TextureStatic.AddImage(ImageType.ControllerInfoBackground, controllerCM);
            TextureStatic.AddImage(ImageType.ControllerScreenBackground, controllerCM);
            ControllerInfoBackground = TextureStatic.Get(ImageType.ControllerInfoBackground);
            ControllerScreenBackground = TextureStatic.Get(ImageType.ControllerScreenBackground);
            TextureStatic.SingleImages[74] = null;
            TextureStatic.SingleImages[75] = null;
            lastErrorNoiseTime = 0;

            customKeySettingIndex = 0;
            previousFrameContainedNoKey = false;
            // Records the keys already held when the screen opens; the set holds each key at most
            // once.
            startingKeys = new HashSet<Keys>();
            foreach (Keys k in Keyboard.GetState().GetPressedKeys())
            {
                if (!startingKeys.Contains(k))
                {
                    startingKeys.Add(k);
                }
            }

            GC.Collect();
            // Resets the game clock to the current UTC ticks, so tick comparisons such as the one
            // in TryPlayErrorNoise measure from now.
            GameClock.DTNow = DateTime.UtcNow.Ticks;
            transparency.GoTo(1f, 1f, true, TransitionType.Cubic);
        }

        /// <summary>
        /// Rebuilds all text for the current input mode after clearing it. Touch is checked before
        /// gamepad, so a connected gamepad is ignored while touch is in use, the same precedence
        /// Draw uses for the diagram.
        /// </summary>
        private void AddWords()
        {
            Vector2 vector = Vector2.Zero;
            particles.ClearText();
            if (PCIntegrator.IsUsingTouch())
            {
                particles.AddText(StringManager.GetString(Phrase.Controls), new Vector2(960f, 140f), 0.5f);
                particles.AddText(StringManager.GetString(Phrase.TouchToWalk), new Vector2(100f, 350f), 0.3f, false);
                // The tilt wording replaces the touch rotate hint only when a tilt has happened
                // and tilt is enabled.
                if (PCIntegrator.HasEverTilted && Input.Controller.EnableTilt)
                {
                    particles.AddText(StringManager.GetString(Phrase.LaptopRotate), new Vector2(100f, 460f), 0.3f, false);
                }
                else
                {
                    particles.AddText(StringManager.GetString(Phrase.TouchRotate), new Vector2(100f, 460f), 0.3f, false);
                }
                particles.AddText(StringManager.GetString(Phrase.TapToOpenDoor), new Vector2(100f, 570f), 0.3f, false);
                particles.AddText(StringManager.GetString(Phrase.SwipeToBacktrackAlt), new Vector2(100f, 680f), 0.3f, false);
                particles.AddText(StringManager.GetString(Phrase.SwipeToGoBack), new Vector2(100f, 880f), 0.3f, false);
                return;
            }
            if (PCIntegrator.IsGamePadConnected())
            {
                particles.AddText(StringManager.GetString(Phrase.Controls), new Vector2(960f, 140f), 0.5f);
                // Shared shift for every gamepad label; for example Backtrack lands at (1522 -
                // 185, 425 + 145) = (1337, 570).
                vector = new Vector2(-185f, 145f);
                string[] array;
                particles.AddText(StringManager.GetString(Phrase.Backtrack), new Vector2(1522f, 425f) + vector, 0.23f, false);
                // The phrase holds two actions joined by '/' or, failing that, by '・'. array[1] is
                // read below, so a phrase with neither separator would leave one element and that
                // read would be out of range.
                if (StringManager.GetString(Phrase.OpenDoorInvert).Contains("/"))
                {
                    array = StringManager.GetString(Phrase.OpenDoorInvert).Split(new char[]
                    {
                        '/'
                    });
                }
                else
                {
                    array = StringManager.GetString(Phrase.OpenDoorInvert).Split(new char[]
                    {
                        '・'
                    });
                }
                particles.AddText(array[0].Trim(), new Vector2(1522f, 554f) + vector, 0.23f, false);
                particles.AddText(array[1].Trim(), new Vector2(1522f, 614f) + vector, 0.23f, false);
                particles.AddText(StringManager.GetString(Phrase.Pause), new Vector2(1522f, 250f) + vector, 0.23f, false);
                particles.AddText(StringManager.GetString(Phrase.RotateGravity), new Vector2(1005f, 132f) + vector, 0.23f);
                // Walk is moved left by its measured width times 0.23 and 4, so a longer
                // translation starts further left.
                particles.AddText(StringManager.GetString(Phrase.Walk), new Vector2(510f - (0.23f * Drawer.fontBold.MeasureString(StringManager.GetString(Phrase.Walk)).X * 4f), 485f) + vector, 0.23f, false);
                return;
            }
            // Keyboard fallback: a plain vertical list with rows 110 units apart.
            particles.AddText(StringManager.GetString(Phrase.Controls), new Vector2(960f, 140f), 0.5f);
            particles.AddText(StringManager.GetString(Phrase.ControllerRecommended), new Vector2(960f, 300f), 0.3f);
            particles.AddText(StringManager.GetString(Phrase.Walk), new Vector2(835f, 565f), 0.3f, false);
            particles.AddText(StringManager.GetString(Phrase.RotateGravity), new Vector2(835f, 675f), 0.3f, false);
            particles.AddText(StringManager.GetString(Phrase.OpenDoorInvert), new Vector2(835f, 785f), 0.3f, false);
            particles.AddText(StringManager.GetString(Phrase.Backtrack), new Vector2(835f, 895f), 0.3f, false);
        }

        /// <summary>
        /// Plays the door error sound at most once per 8000000 ticks, 0.8 seconds, however often it
        /// is called.
        /// </summary>
        private void TryPlayErrorNoise()
        {
            if (GameClock.DTNow - lastErrorNoiseTime > 8000000L)
            {
                GameWorld.audioManager.PlaySound(false, SoundType.DoorError, 0.25f);
                lastErrorNoiseTime = GameClock.DTNow;
            }
        }

        public override void Update()
        {
            base.Update();
            GameClock.Pause();
            // Either change rebuilds the labels; plugging in a gamepad mid-screen, for example,
            // swaps the keyboard list for the diagram labels.
            if (previouslyUsingTouch != PCIntegrator.IsUsingTouch() || previouslyPluggedIn != PCIntegrator.IsGamePadConnected())
            {
                previouslyUsingTouch = PCIntegrator.IsUsingTouch();
                previouslyPluggedIn = PCIntegrator.IsGamePadConnected();
                AddWords();
            }

            if (customKeySettingIndex == 0 && !FadingOut)
            {
                if (GameWorld.controller.ContainsAsBool(Input.Enums.ActionType.GoBack) || GameWorld.controller.ContainsAsBool(Input.Enums.ActionType.Pause) || GameWorld.controller.ContainsAsBool(Input.Enums.ActionType.Select))
                {
                    // Nothing closes while Enter is held, whichever of the three actions fired.
                    if (!Keyboard.GetState().IsKeyDown(Keys.Enter))
                    {
                            BeginFadeOut();
                            // GoBack or Select go back to the pause options screen; Pause closes
                            // without a follow-up screen.
                            if (GameWorld.controller.ContainsAsBool(Input.Enums.ActionType.GoBack) || GameWorld.controller.ContainsAsBool(Input.Enums.ActionType.Select))
                            {
                                GameWorld.screens.Play(new PauseOptionsScreen());
                            }
                    }
                }
            }
            // Textures and content are released only once fully faded, since Draw uses them until
            // then; Draw returns early after Disposed, so the nulled fields are not read.
            if (FadingOut && transparency.Value == 0f)
            {
                ControllerInfoBackground.Dispose();
                ControllerInfoBackground = null;
                ControllerScreenBackground.Dispose();
                ControllerScreenBackground = null;
                controllerCM.Unload();
                controllerCM = null;
                GC.Collect();
                Disposed = true;
            }
            transparency.Update();

            // Eases customControlsTransparency 10% per frame toward 1 when no custom key is being
            // set and toward 0 otherwise; from 1 it falls to 0.9, then 0.81.
            if (customKeySettingIndex == 0)
            {
                customControlsTransparency = MathHelper.Lerp(customControlsTransparency, 1, 0.1f);
            }
            else
            {
                customControlsTransparency = MathHelper.Lerp(customControlsTransparency, 0, 0.1f);
            }
        }

        public override void BeginFadeOut()
        {
            // Exit is refused while a custom key is being set, whoever calls this.
            if (customKeySettingIndex > 0)
            {
                return;
            }
            FadingOut = true;
            transparency.GoTo(0f, 0.7f, true, TransitionType.Cubic);
            GameWorld.audioManager.PlaySound(false, SoundType.MenuExit, 0.5f);
        }
        
        public override void Draw()
        {
            if (Disposed)
            {
                return;
            }
            base.Draw();
            particles.Draw(transparency.Value);
            // The gamepad diagram appears only in the case AddWords writes diagram labels for: a
            // connected gamepad without touch.
            if (!PCIntegrator.IsUsingTouch() && PCIntegrator.IsGamePadConnected())
            {
                Drawer.Draw(ControllerInfoBackground, Drawer.Center, TextureStatic.GetClipRectangle(ImageType.ControllerInfoBackground), Color.White * transparency.Value, 0f, TextureStatic.GetOrigin(ImageType.ControllerInfoBackground), 1f, SpriteEffects.None, 0.99995f);
            }
            // The background is tinted gray and stretched over Drawer.SlightlyBufferedRectangle
            // instead of drawn at its own size.
            Drawer.Draw(ControllerScreenBackground, Drawer.SlightlyBufferedRectangle, null, Color.Gray * transparency.Value, 0f, Vector2.Zero, SpriteEffects.None, 0.99994f);
        }

        private ContentManager controllerCM;
        private Texture2D ControllerInfoBackground;
        private Texture2D ControllerScreenBackground;
        private readonly TextFogParticleContainer particles;
        private bool previouslyPluggedIn;
        private bool previouslyUsingTouch;
        private readonly tfloat transparency;


        readonly TextFogParticleContainer customControlsParticles;
        float customControlsTransparency;

        /// <summary>
        /// Zero means no custom key is being set; any positive value blocks exit and fades
        /// customControlsTransparency toward 0.
        /// </summary>
        int customKeySettingIndex;
        bool previousFrameContainedNoKey;
        long lastCustomKeypressTime;
        HashSet<Keys> startingKeys;
        /// <summary>
        /// Tick time of the last error sound, compared in TryPlayErrorNoise.
        /// </summary>
        long lastErrorNoiseTime;
    }
}
