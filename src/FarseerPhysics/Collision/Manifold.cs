using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    //A manifold for two touching convex shapes.
    //Box2D supports multiple types of contact:
    //- clip point versus plane with radius
    //- point versus point with radius (circles)
    //The local point usage depends on the manifold type:
    //-e_circles: the local center of circleA
    //-e_faceA: the center of faceA
    //-e_faceB: the center of faceB
    //Similarly the local normal usage:
    //-e_circles: not used
    //-e_faceA: the normal on polygonA
    //-e_faceB: the normal on polygonB
    //We store contacts in this way so that position correction can
    //account for movement, which is critical for continuous physics.
    //All contact scenarios must be expressed in one of these types.
    //This structure is stored across time steps, so we keep it small.
    internal struct Manifold
    {
        public int PointCount;

        /// <summary>
        /// The points of contact.
        /// </summary>
        public FixedArray2<ManifoldPoint> Points;

        public ManifoldType Type;

        /// <summary>
        /// Usage depends on manifold type.
        /// </summary>
        public Vector2 LocalNormal;

        /// <summary>
        /// Usage depends on manifold type.
        /// </summary>
        public Vector2 LocalPoint;
    }

    internal struct ManifoldPoint
    {
        /// <summary>
        /// Usage depends on manifold type.
        /// </summary>
        public Vector2 LocalPoint;

        /// <summary>
        /// The non-penetration impulse.
        /// </summary>
        public float NormalImpulse;

        /// <summary>
        /// The friction impulse
        /// </summary>
        public float TangentImpulse;

        /// <summary>
        /// Uniquely identifies a contact point between two shapes.
        /// </summary>
        public ContactID Id;
    }
}
