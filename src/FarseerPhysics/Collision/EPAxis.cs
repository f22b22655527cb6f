/*
 * Pairs an index and separation with an axis kind; a default EPAxis has type Unknown.
 */
namespace FarseerPhysics.Collision
{
    internal enum EPAxisType
    {
        Unknown,
        EdgeA,
        EdgeB,
    }

    internal struct EPAxis
    {
        public int Index;
        public float Separation;
        public EPAxisType Type;
    }
}
