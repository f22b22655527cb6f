namespace TheBridge.Effects
{
    // The whole screen turned negative, as far as Factor goes (the hypercube that opens the dark worlds).
    internal class NegativeEffect : CustomEffect
    {
        public NegativeEffect()
            : base(EffectType.NegativeRegion)
        {
        }

        public override void SetPreRenderState()
        {
            base.SetPreRenderState();
            // With the region coefficient held at zero, Factor drives only the whole-screen term.
            ActiveEffect.Parameters["fCoeff"].SetValue(0f);
            ActiveEffect.Parameters["fAllCoeff"].SetValue(Factor);
        }
    }
}
