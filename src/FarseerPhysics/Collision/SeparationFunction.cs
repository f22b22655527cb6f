/*
 * Names three kinds of separation: between points, against face A, or against face B.
 */
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    internal enum SeparationFunctionType
    {
        Points,
        FaceA,
        FaceB,
    }
}
