/*
 * Holds two proxy ids, ProxyIdA and ProxyIdB, as a single value.
 */
namespace FarseerPhysics.Collision
{
    internal struct Pair
    {
        public int ProxyIdA;
        public int ProxyIdB;
    }
}
