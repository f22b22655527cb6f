/*
 * Unknown is -1, the four real kinds are 0 to 3, and TypeCount equals their number.
 */
namespace FarseerPhysics.Collision.Shapes
{
    internal enum ShapeType
    {
        Unknown = -1,
        Circle = 0,
        Edge = 1,
        Polygon = 2,
        Loop = 3,
        TypeCount = 4,
    }
}
