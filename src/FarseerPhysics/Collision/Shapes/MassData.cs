/*
 * Plain container for a shape's area, centroid, rotational inertia and mass.
 */
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision.Shapes
{
    internal struct MassData
    {
        public float Area;
        public Vector2 Centroid;
        public float Inertia;
        public float Mass;
    }
}
