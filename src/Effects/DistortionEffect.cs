/*
 * Distortion whose strength is set from outside through SetFactor and passed to the shader every
 * frame.
 */
using Microsoft.Xna.Framework;

namespace TheBridge.Effects
{
    internal class DistortionEffect : CustomEffect
    {
        public DistortionEffect()
            : base(EffectType.Distortion)
        {
        }

        public void SetFactor(float factor)
        {
            Factor = factor;
        }

        public override bool IsActive()
        {
            return Factor != 0;
        }

        public override void SetPreRenderState()
        {
            base.SetPreRenderState();
            // Squaring softens low settings: a factor of 0.5 becomes an angle of 0.25.
            ActiveEffect.Parameters["fAngle"].SetValue(Factor*Factor);
            ActiveEffect.Parameters["position"].SetValue(Vector2.One*0.5f*Rendering.Drawer.ScreenRatio);
        }
    }
}
