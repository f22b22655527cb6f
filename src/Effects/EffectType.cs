// TheBridge.Effects.EffectType

namespace TheBridge.Effects {
    /// <summary>
    /// Names the screen effects; the negative effects use NegativeRegion, except the hub's veil,
    /// which uses NegativeRegionForDark.
    /// </summary>
    internal enum EffectType {
        Blank,
        Backtrack,
        BlackHole,
        Bulg,
        ColorFade,
        Distortion,
        NegativeRegion,
        NegativeRegionForDark
    }
}
