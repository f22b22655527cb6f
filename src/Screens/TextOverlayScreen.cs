/*
 * Shows lines of text as fog particles that fade in over 1 s, stay until an end time, then fade
 * out over 1 s and dispose themselves. Each string is added to one particle container at its
 * centre position. The static DrawWithEffect switch decides the drawing mode. When it is on,
 * positions and scales are divided by the camera scale and drawing follows the camera position.
 * When it is off, the given screen positions and scale are used as they are. With moveWithCamera,
 * a horizontal offset follows camera movement at a parallax of 0.55.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.GameElements;
using TheBridge.Mathematics;
using TheBridge.Particles;
using TheBridge.Rendering;

namespace TheBridge.Screens
{
    internal class TextOverlayScreen : GameScreen
    {
        #region Constructors

        /// <summary>
        /// Defaults: no camera following and a text scale of 0.288.
        /// </summary>
        public TextOverlayScreen(List<string> text, List<Microsoft.Xna.Framework.Vector2> centerPositions, long duration) : this(text, centerPositions, duration, false) { }

        public TextOverlayScreen(List<string> text, List<Microsoft.Xna.Framework.Vector2> centerPositions, long duration, bool moveWithCamera) : this(text, centerPositions, duration, moveWithCamera, 0.288f) { }

        public TextOverlayScreen(List<string> text, List<Microsoft.Xna.Framework.Vector2> centerPositions, long duration, bool moveWithCamera, float scale)
            : base(false, ScreenType.TextOverlayScreen)
        {
            Scale = scale;
            FadingOut = true;
            hasStartedManualFadeOut = false;
            this.moveWithCamera = moveWithCamera;

            // The camera position is captured here, so the first Update measures camera movement
            // from the moment of creation.
            previousCameraPosition = GameWorld.player.level == null ? Microsoft.Xna.Framework.Vector2.Zero : GameWorld.player.level.camera.Position;
            offset = Microsoft.Xna.Framework.Vector2.Zero;

            particles = new TextFogParticleContainer(1);
            for (int i = 0; i < text.Count; i++)
            {
                if (DrawWithEffect)
                    particles.AddText(text[i], (centerPositions[i] - Drawer.Center) / (GameWorld.player.level == null ? 1 : GameWorld.player.level.camera.Scale) + Drawer.Center, GetScale());
                else
                    particles.AddText(text[i], centerPositions[i], scale);
            }

            transparency = new tfloat(0);
            transparency.GoTo(1, 1, true);
            // The end time is in the same DTNow ticks as the duration.
            endTime = Clock.GameClock.DTNow + duration;
        }

        #endregion Constructors

        #region Fields

        private const float FogScale = 0.43636364f;
        private const float Parallax = 0.55f;

        private readonly bool moveWithCamera;
        private readonly TextFogParticleContainer particles;
        private readonly tfloat transparency;

        public static bool DrawWithEffect = false;
        public float Scale;

        private long endTime;

        public bool hasStartedManualFadeOut;
        private Microsoft.Xna.Framework.Vector2 offset;

        private Microsoft.Xna.Framework.Vector2 previousCameraPosition;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Converts each phrase through StringManager and keeps the order, so index i still matches
        /// position i.
        /// </summary>
        public static List<string> ConvertPhraseListToStringList(List<Phrase> phraseList)
        {
            List<string> stringList = new List<string>();
            
            for (int i = 0; i < phraseList.Count; i++)
            {
                stringList.Add(StringManager.GetString(phraseList[i]));
            }

            return stringList;
        }

        /// <summary>
        /// Divides by the camera scale only when DrawWithEffect is on, and uses 1 when there is no
        /// level. For example, 0.288 at a camera scale of 2 gives 0.144.
        /// </summary>
        public float GetScale()
        {
            if (DrawWithEffect)
                return Scale / (GameWorld.player.level == null ? 1 : GameWorld.player.level.camera.Scale);
            else
                return Scale;
        }

        public float GetFogScale()
        {
            if (DrawWithEffect)
                return FogScale / (GameWorld.player.level == null ? 1 : GameWorld.player.level.camera.Scale);
            else
                return FogScale;
        }

        /// <summary>
        /// Setting endTime to 0 makes the next Update treat the time as over, so the normal
        /// fade-out path runs. The flag keeps repeated calls from doing it twice.
        /// </summary>
        public override void BeginFadeOut()
        {
            if (!hasStartedManualFadeOut)
            {
                hasStartedManualFadeOut = true;
                endTime = 0;
            }
        }

        public override void Draw()
        {
            base.Draw();

            if (DrawWithEffect && GameWorld.player.level != null)
                particles.Draw(transparency.Value, offset + GameWorld.player.level.camera.Position - Drawer.Center, GetFogScale(), 1, false, SpriteEffects.None, Microsoft.Xna.Framework.Color.White);
            else
                particles.Draw(transparency.Value, offset, GetFogScale(), GetScale() / Scale, false, SpriteEffects.None, Microsoft.Xna.Framework.Color.White);
        }

        public override void Update()
        {
            base.Update();

            // Disposal needs both conditions: the time is up or another screen is on top, and the
            // text has already faded to zero.
            if (Clock.GameClock.DTNow >= endTime || !IsOnTop())
            {
                if (transparency.Value == 0)
                    Disposed = true;
            }

            // Fade-out starts only after the fade-in has fully finished. A screen that gets
            // covered while fading in first reaches 1, then fades back out.
            if (!transparency.IsTransitioning && transparency.Value == 1)
                if (Clock.GameClock.DTNow >= endTime || !IsOnTop())
                    transparency.GoTo(0, 1, true);

            transparency.Update();

            if (moveWithCamera && GameWorld.player.level != null)
            {
                // Camera moves with a squared length of 100000 or more (about 316 units) are
                // ignored. A 40-unit move right shifts the text 22 units left.
                if ((previousCameraPosition - GameWorld.player.level.camera.Position).LengthSquared() < 100000)
                    offset.X -= (GameWorld.player.level.camera.Position.X - previousCameraPosition.X) * Parallax;

                previousCameraPosition = GameWorld.player.level.camera.Position;
            }
        }

        #endregion Methods
    }
}
