// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
namespace FarseerPhysics.Collision
{
    /// <summary>
    /// Named only by the in-repo distance and time-of-impact inputs (GJK.cs, TOIInput.cs); this engine resolves
    /// contacts without them, so it holds nothing.
    /// </summary>
    internal struct DistanceProxy
    {
    }
}
