/*
 * Selects how Manifold interprets LocalPoint and LocalNormal: circle centre, face A or face B.
 */
namespace FarseerPhysics.Collision
{
    internal enum ManifoldType
    {
        Circles,
        FaceA,
        FaceB,
    }
}
