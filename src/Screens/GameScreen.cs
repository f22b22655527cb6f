using System;
using TheBridge.GameElements;
using TheBridge.Levels;

namespace TheBridge.Screens
{
    /// <summary>
    /// The base of every screen held by the <see cref="ScreenContainer"/>: the menus, the overlays and the levels.
    /// </summary>
    internal class GameScreen
    {
        #region Constructors

        protected GameScreen(bool isPauseScreen, ScreenType screenType)
        {
            IsPauseScreen = isPauseScreen;
            ScreenType = screenType;
            ThisAsLevel = this as Level;
        }

        #endregion Constructors

        #region Fields

        /// <summary>
        /// Screens that pause the game (the pause menu and what is reached from it).
        /// </summary>
        public readonly bool IsPauseScreen;

        public readonly ScreenType ScreenType;

        /// <summary>
        /// This screen as a level, or null if it is not one.
        /// </summary>
        public readonly Level ThisAsLevel;

        /// <summary>
        /// True once the screen has begun fading out.
        /// </summary>
        public bool FadingOut;

        /// <summary>
        /// True once the screen is done: the screen container removes it.
        /// </summary>
        public bool Disposed;

        public readonly Random random = new Random();

        #endregion Fields

        #region Methods

        public virtual void BeginFadeOut()
        {
            FadingOut = true;
        }

        public virtual void Update()
        {
        }

        public virtual void Draw()
        {
        }

        /// <summary>
        /// True if no other screen lies above this one.
        /// </summary>
        public bool IsOnTop()
        {
            return GameWorld.screens.Count > 0 && GameWorld.screens[GameWorld.screens.Count - 1] == this;
        }

        #endregion Methods
    }
}
