using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    /// <summary>
    /// The translation and rotation of a body or shape.
    /// </summary>
    internal struct Transform
    {
        public Vector2 Position;

        public Mat22 R; //Rotation matrix
    }
}
