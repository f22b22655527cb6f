namespace TheBridge.Effects
{
    // The veil: turns the picture negative where the veil's region is (Factor) and, for a moment after
    // the player enters the veil, over the whole screen (AllFactor, which fades out on its own).
    internal class NegativeRegionEffect : CustomEffect
    {
        public float AllFactor;

        /// <summary>
        /// A hub veil takes the NegativeRegionForDark effect, and any other veil takes
        /// NegativeRegion.
        /// </summary>
        public NegativeRegionEffect(bool isHub)
            : base(isHub ? EffectType.NegativeRegionForDark : EffectType.NegativeRegion)
        {
            AllFactor = 0;
        }

        public override void ResetFactor()
        {
            base.ResetFactor();
            // Clears the whole-screen term along with Factor, so a reset veil stops drawing.
            AllFactor = 0;
        }

        public override bool IsActive()
        {
            // The effect stays active while either term is nonzero, so the whole-screen fade still
            // draws after Factor reaches zero.
            return Factor != 0 || AllFactor != 0;
        }

        public override void SetPreRenderState()
        {
            base.SetPreRenderState();
            ActiveEffect.Parameters["fCoeff"].SetValue(Factor);
            ActiveEffect.Parameters["fAllCoeff"].SetValue(AllFactor);
        }
    }
}
