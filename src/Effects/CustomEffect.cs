/*
 * Base for screen shader effects. It holds the Effect looked up by type through EffectStatic and a
 * Factor intensity, and counts as active whenever Factor is nonzero. Update and SetPreRenderState
 * are empty hooks that subclasses override and call through base.
 */
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Rendering;

namespace TheBridge.Effects
{
    internal class CustomEffect
    {
        public Effect ActiveEffect;
        public EffectType EffectType;
        public float Factor;

        public CustomEffect(EffectType activeEffect)
        {
            EffectType = activeEffect;
            ActiveEffect = EffectStatic.Get(activeEffect);
            Factor = 0;
        }

        public virtual void ResetFactor()
        {
            Factor = 0;
        }

        public virtual bool IsActive()
        {
            return Factor != 0;
        }

        public virtual void Update()
        {
        }

        public virtual void SetPreRenderState()
        {
        }
    }
}
