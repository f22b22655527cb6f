/*
 * An edge from V1 to V2 with its Normal; HasVertex0 and HasVertex3 flag whether V0 and V3 are set.
 */
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    internal struct FatEdge
    {
        public bool HasVertex0;
        public bool HasVertex3;
        public Vector2 Normal;
        public Vector2 V0;
        public Vector2 V1;
        public Vector2 V2;
        public Vector2 V3;
    }
}
