/*
 * Full-screen color fade that eases Factor from 0 to 1 through a tfloat transition. It fades the
 * overlay out in step, because OverlayDisplay.Transparency is set to 1 minus the same value on
 * each Update.
 */
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Mathematics;
using TheBridge.Rendering;

namespace TheBridge.Effects
{
    internal class ColorFadeEffect : CustomEffect
    {
        public bool HasBeenActivated;
        private bool hasStarted;
        private tfloat tfactor;

        public ColorFadeEffect() : base(EffectType.ColorFade)
        {
            ResetFactor();
        }

        public override void ResetFactor()
        {
            base.ResetFactor();
            hasStarted = false;
            tfactor = new tfloat(0);
            HasBeenActivated = false;
        }

        public void Start()
        {
            // Only the first Start after a reset begins the transition; later calls do nothing
            // until ResetFactor runs.
            if (!hasStarted)
            {
                hasStarted = true;
                tfactor.GoTo(1, 4, true, TransitionType.Cubic);
            }
        }

        /// <summary>
        /// Depends on HasBeenActivated alone, not on Factor; this class only ever clears that flag.
        /// </summary>
        public override bool IsActive()
        {
            return HasBeenActivated;
        }

        public override void Update()
        {
            tfactor.Update();
            Factor = tfactor.Value;
            OverlayDisplay.Transparency = 1 - tfactor.Value;
        }

        public override void SetPreRenderState()
        {
            base.SetPreRenderState();
            ActiveEffect.Parameters["fCoeff"].SetValue(Factor);
        }
    }
}
