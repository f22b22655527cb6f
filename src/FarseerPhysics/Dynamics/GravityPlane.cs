/*
 * Lists gravity plane choices; declaration order fixes each value from zero.
 */
namespace FarseerPhysics.Dynamics
{
    internal enum GravityPlane
    {
        Normal,
        PlaneA,
        PlaneB,
        PlaneC,
        PlaneD,
        OffsetVector,
        Null,
        PlaneE,
    }
}
