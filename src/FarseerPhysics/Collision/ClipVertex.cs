using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    //Functions used for computing contact points
    internal struct ClipVertex
    {
        public ContactID ID;
        public Vector2 V;
    }
}
