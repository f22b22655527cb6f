/*
 * Holds one menu line whose text is drawn through a fog particle container. It animates between a
 * small resting scale and a larger highlighted scale. Update receives whether the owning menu has
 * this entry selected. When it does, Update gives each attached action a chance to run, then
 * starts a cubic scale tween only when the highlighted state changes, and advances the scale and
 * fade-in tweens every frame. Draw renders the particles twice: a base pass, then a second pass
 * whose opacity follows how far the scale has grown toward the highlighted size. Derived entries
 * change Text and rebuild the particle text themselves.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.Mathematics;
using TheBridge.Particles;
using TheBridge.Rendering;

namespace TheBridge.Menus
{
    internal class MenuEntry
    {
        #region Constants

        /// <summary>
        /// The text is laid into the particles at this scale. Drawing divides the animated scale by
        /// it, so the highlighted size draws at factor 1 and the resting size at 0.27 / 0.33, about
        /// 0.82.
        /// </summary>
        public const float HighlightedScale = 0.33f;

        public const float NonHighlightedScale = 0.27f;

        public const float FogScale = 0.5f;

        public const float TransitionTime = 0.4f;

        #endregion Constants

        #region Fields

        /// <summary>
        /// Text size at the highlighted scale, widened four times and doubled in height.
        /// </summary>
        private readonly Vector2 textMeasurement;

        private readonly tfloat scale;

        public MenuEntry LeftMenu;

        /// <summary>
        /// Draws as highlighted without being selected. Actions are not run while this is set.
        /// </summary>
        public bool ForceHighlighted;

        public MenuEntry LowerMenu;

        public MenuEntry RightMenu;

        public string Text;

        public MenuEntry UpperMenu;

        public MenuAction[] actions;

        protected TextFogParticleContainer particles;

        public Vector2 position;

        private Vector2 latesetDrawPosition;

        private bool previouslyHighlighted;

        public tfloat transparency;

        #endregion Fields

        #region Constructors and Destructors

        public MenuEntry(string text, MenuAction[] actions, Vector2 position)
        {
            this.Text = text;
            this.actions = actions;
            this.ForceHighlighted = false;
            this.position = position;
            this.scale = new tfloat(NonHighlightedScale);
            // Each new entry fades in from fully transparent to opaque over 0.75 with a cubic
            // curve.
            this.transparency = new tfloat(0f);
            this.transparency.GoTo(1f, 0.75f, true, TransitionType.Cubic);
            this.previouslyHighlighted = false;
            this.particles = new TextFogParticleContainer(FogScale, 0.99995f, 0.99994f);
            this.particles.AddText(text, Vector2.Zero, HighlightedScale, true, false);
            this.latesetDrawPosition = Vector2.Zero;
            this.textMeasurement = HighlightedScale * Drawer.fontBold.MeasureString(text);
            this.textMeasurement.X *= 4;
            this.textMeasurement.Y *= 2;
        }

        #endregion Constructors and Destructors

        #region Public Methods and Operators

        /// <summary>
        /// Jumps straight to the final scale with no tween. It also records the state so the next
        /// Update does not start a tween toward the same value.
        /// </summary>
        public void SetInstantlyHighlightedValues(bool highlighted)
        {
            if(highlighted)
            {
                this.scale.Set(HighlightedScale);
                this.previouslyHighlighted = true;
            }
            else
            {
                this.scale.Set(NonHighlightedScale);
                previouslyHighlighted = false;
            }
        }

        /// <summary>
        /// Always false, so actions are always asked to run with a not-touched argument.
        /// </summary>
        public bool IsBeingTouched()
        {
            return false;
        }

        public virtual void Update(bool highlighted)
        {
            if(highlighted || ForceHighlighted)
            {
                // Actions are polled every frame while the entry is highlighted. Each action
                // decides whether its input fired. Null slots in the array are skipped.
                if(this.actions != null && !ForceHighlighted)
                {
                    for(var i = 0; i < this.actions.Length; i++)
                    {
                        var action = this.actions[i];
                        if(action != null)
                        {
                            action.TryRunDelegate(this.IsBeingTouched());
                        }
                    }
                }
                // The tween is started only on the frame the state flips. Calling GoTo every frame
                // would restart it and the scale would never settle.
                if(!this.previouslyHighlighted)
                {
                    this.scale.GoTo(HighlightedScale, TransitionTime, true, TransitionType.Cubic);
                    this.previouslyHighlighted = true;
                }
            }
            else if(previouslyHighlighted)
            {
                scale.GoTo(NonHighlightedScale, TransitionTime, true, TransitionType.Cubic);
                previouslyHighlighted = false;
            }
            // Both tweens advance every frame, highlighted or not, so the fade-in and the shrink
            // back both complete.
            this.scale.Update();
            this.transparency.Update();
        }

        public virtual void Draw(Vector2 position)
        {
            this.Draw(position, 1f);
        }

        /// <summary>
        /// The given transparency multiplies the entry's own fade-in value. The position argument
        /// is the menu origin, and the entry's own offset is added to it.
        /// </summary>
        public virtual void Draw(Vector2 position, float transparency)
        {
            latesetDrawPosition = position;
            var scaleCoefficient = this.scale.Value / HighlightedScale;
            var transparencyValue = transparency * this.transparency.Value;
            // With dark worlds enabled, text containing a colon is drawn flipped vertically.
            var seff = (GameWorld.EnableDarkWorlds && this.Text.Contains(":")) ? SpriteEffects.FlipVertically : SpriteEffects.None;
            this.particles.Draw(transparencyValue, position + this.position, scaleCoefficient, scaleCoefficient, false, seff, Color.White);

            // Maps the scale onto 0..1 for the highlight pass. Scale 0.33 gives 1, scale 0.27
            // gives 0, and midway at 0.30 gives 1 - 0.03 / 0.06 = 0.5.
            var highlightTransparency = 1 - (HighlightedScale - scale.Value) / (HighlightedScale - NonHighlightedScale);
            this.particles.Draw(transparencyValue * highlightTransparency, position + this.position, scaleCoefficient, scaleCoefficient, true,seff, Color.White);

        }

        #endregion Public Methods and Operators
    }
}
