/*
 * Byte values that fit the TypeA and TypeB fields of ContactFeature.
 */
namespace FarseerPhysics.Collision
{
    internal enum ContactFeatureType : byte
    {
        Vertex = 0,
        Face = 1,
    }
}
