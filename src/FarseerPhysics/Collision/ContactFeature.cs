/*
 * Four bytes that ContactID overlays with its uint Key for fast comparison.
 */
namespace FarseerPhysics.Collision
{
    internal struct ContactFeature
    {
        public byte IndexA;
        public byte IndexB;
        public byte TypeA;
        public byte TypeB;
    }
}
