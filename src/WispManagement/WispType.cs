// TheBridge.WispManagement.WispType

namespace TheBridge.WispManagement {
    /// <summary>
    /// Names seven wisp kinds, numbered 0 through 6 in declaration order because no member sets a
    /// value.
    /// </summary>
    internal enum WispType {
        CourtyardSky,
        HubWorld13Left,
        MirroredHallwayChaper3,
        MirroredPrecipice,
        Konami,
        MirroredMenace,
        Intersection
    }
}
