/*
 * Screen shader for rewinding. Factor drives a wobbling image offset while TimeBacktracker is
 * active, and blurFactor drives blur while the player is dying or a LevelOverScreen is showing.
 * Update recomputes both flags from game state each frame and eases the two values toward 1 or 0,
 * and SetPreRenderState passes them to the shader.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.Rendering;
using TheBridge.Screens;

namespace TheBridge.Effects
{
    internal class BacktrackEffect : CustomEffect
    {
        public float blurFactor;
        private bool hasStarted;
        private bool isWaiting;

        public BacktrackEffect()
            : base(EffectType.Backtrack)
        {
            hasStarted = false;
            isWaiting = false;
            blurFactor = 0;
        }

        public void StartBlur()
        {
            isWaiting = true;
        }

        /// <summary>
        /// Factor is zeroed so the wobble ramps in from nothing, even if an earlier one was still
        /// fading out.
        /// </summary>
        public void StartBacktrack()
        {
            hasStarted = true;
            Factor = 0;
        }

        public void Stop()
        {
            hasStarted = false;
            isWaiting = false;
        }

        /// <summary>
        /// Stays active while either value is above 0, so fading out continues after both flags
        /// have dropped.
        /// </summary>
        public override bool IsActive()
        {
            return hasStarted || isWaiting || Factor > 0 || blurFactor > 0;
        }

        public override void Update()
        {
            base.Update();

            if (!IsActive())
            {
                Stop();
                return;
            }

            // Both flags are overwritten from game state here, so the flags set by StartBlur and
            // StartBacktrack last only until this point.
            if (TimeBacktracker.IsActive())
            {
                hasStarted = true;
            }
            else
            {
                hasStarted = false;
            }

            bool isDying = GameWorld.player.state == PlayerState.Dying;
            if (!isDying)
            {
                for (int i = 0; i < GameWorld.screens.Count; i++)
                {
                    if (GameWorld.screens[i] is LevelOverScreen)
                    {
                        isDying = true;
                        break;
                    }
                }
            }
            if (isDying)
            {
                isWaiting = true;
            }
            else
            {
                isWaiting = false;
            }
            
            if (hasStarted)
            {
                Factor = MathHelper.Clamp((Factor + 0.02f)*1.06f, 0, 1);
            }
            else
            {
                Factor = MathHelper.Clamp((Factor - 0.05f)*0.95f, 0, 1);
            }
            if (isWaiting)
            {
                blurFactor = MathHelper.Clamp((blurFactor + 0.02f)*1.06f, 0, 1);
            }
            else
            {
                // While rewinding, blur does not fall below 0.05, which leaves a slight blur under
                // the wobble.
                float min = hasStarted ? 0.05f : 0f;
                blurFactor = MathHelper.Clamp((blurFactor - 0.05f)*0.95f, min, 1);
            }
        }

        public override void SetPreRenderState()
        {
            base.SetPreRenderState();
            // t advances by 1 every 3,000,000 backtrack ticks, and each axis sums two waves at
            // different rates.
            float t = GameClock.BacktrackNow/3000000f;
            float intialx = (float)(System.Math.Cos(t) + System.Math.Sin(t*0.73287743f));
            float intialy = (float)(System.Math.Sin(t*0.9175413f) + System.Math.Cos(t*0.8175413f));
            // Each axis value v lies within -2..2 and becomes |v|/2*v + (1-|v|/2)*1.25v. So 1
            // becomes 1.125 and 2 stays 2: small values grow by nearly 25% and the largest not at
            // all. With the 0.003 scale, the offset never exceeds 0.006*Factor.
            float intialxperc = System.Math.Abs(intialx*0.5f);
            intialx = intialxperc*intialx + (1 - intialxperc)*(intialx*1.25f);
            float intialyperc = System.Math.Abs(intialy*0.5f);
            intialy = intialyperc*intialy + (1 - intialyperc)*(intialy*1.25f);
            ActiveEffect.Parameters["bCoeff"].SetValue(blurFactor);
            ActiveEffect.Parameters["xOffset"].SetValue(Factor*0.003f*intialx);
            ActiveEffect.Parameters["yOffset"].SetValue(Factor*0.003f*intialy);
        }
    }
}
