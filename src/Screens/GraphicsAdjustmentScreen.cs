/*
 * Shows the graphics settings menu over a paused game, under a fog-particle title that fades in.
 * Each frame Update keeps the game clock paused and feeds input to the menu until the GoBack or
 * Pause action starts a fade-out. BeginFadeOut saves the settings, fades the title and every menu
 * item, and opens PauseOptionsScreen only for GoBack. While fading, menu items only advance their
 * transparency. The screen marks itself disposed once the first item is fully transparent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Audio.Enums;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.Mathematics;
using TheBridge.Menus;
using TheBridge.Particles;
using TheBridge.Rendering;
using TheBridge.Storage;

namespace TheBridge.Screens
{
    class GraphicsAdjustmentScreen : GameScreen
    {
        private const float Scale = 0.36F;
        private const float FogScale = 0.54545456F;

        private readonly TextFogParticleContainer particles;
        private readonly tfloat transparency;

        public GraphicsControlMenu frameMenu;

        public GraphicsAdjustmentScreen()
            : base(true, ScreenType.GraphicsAdjustmentScreen)
        {
            MenuAction[] actions = new MenuAction[]{};
            // The action array is empty, so the items come from GraphicsControlMenu itself.
            frameMenu = new GraphicsControlMenu(Drawer.Center * 0.5F - new Vector2(0, 120), actions, new Menus.MenuDelegates.PauseToOptionsMenuDelegate());

            particles = new TextFogParticleContainer(FogScale, .99995F, .99994F);
            particles.AddText(StringManager.GetString(Phrase.DisplaySettings), new Vector2(960, 150), Scale);
            transparency = new tfloat(0);
            // The title fades in from 0 to 1 over 1 time unit with a cubic curve.
            transparency.GoTo(1, 1, true, TransitionType.Cubic);
        }

        public override void Update()
        {
            base.Update();
            // The pause is repeated every frame so game time stays frozen while this screen is up.
            GameClock.Pause();

            if (!FadingOut)
            {
                if (GameWorld.controller.ContainsAsBool(ActionType.GoBack) || GameWorld.controller.ContainsAsBool(ActionType.Pause))
                    BeginFadeOut();
            }

            if (!FadingOut)
                frameMenu.Update();
            else
            {
                // The menu is not updated here, so it ignores input during the fade, but each
                // item's transparency still has to advance.
                for (int a = 0; a < frameMenu.Count; a++)
                {
                    frameMenu[a].transparency.Update();
                }
            }

            // BeginFadeOut starts the same fade on every item at once, so item 0 reaching 0 stands
            // for all of them. This check needs the menu to hold at least one item.
            if (FadingOut && frameMenu[0].transparency.Value == 0)
                Disposed = true;            

            transparency.Update();
        }

        public override void BeginFadeOut()
        {
            FadingOut = true;

            transparency.GoTo(0, .7f, true, TransitionType.Cubic);

            GameWorld.audioManager.PlaySound(false, SoundType.MenuExit, .5F);

            // Settings are written once, when the screen begins to close.
            SettingsManager.WriteFile();

            for (int a = 0; a < frameMenu.Count; a++)
                frameMenu[a].transparency.GoTo(0, .7F, true, TransitionType.Cubic);

            // Pause only closes this screen, while GoBack also returns to PauseOptionsScreen.
            if (GameWorld.controller.ContainsAsBool(ActionType.GoBack))
                GameWorld.screens.Play(new PauseOptionsScreen());
        }

        public override void Draw()
        {
            base.Draw();
            frameMenu.Draw();

            particles.Draw(transparency.Value);
        }
    }
}
