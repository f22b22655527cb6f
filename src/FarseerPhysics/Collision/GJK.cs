using FarseerPhysics.Common;
using Microsoft.Xna.Framework;
using TheBridge.Mathematics;

namespace FarseerPhysics.Collision
{
    /// <summary>
    /// Input for DistanceGJK.
    /// </summary>
    internal struct DistanceInput
    {
        /// <summary>
        /// The proxy for shape A
        /// </summary>
        public DistanceProxy ProxyA;

        /// <summary>
        /// The proxy for shape B
        /// </summary>
        public DistanceProxy ProxyB;

        /// <summary>
        /// The world transform for shape A
        /// </summary>
        public Transform TransformA;

        /// <summary>
        /// The world transform for shape B
        /// </summary>
        public Transform TransformB;

        /// <summary>
        /// Should the proxy radius be considered?
        /// </summary>
        public bool UseRadii;
    }

    /// <summary>
    /// Output for DistanceGJK.
    /// </summary>
    internal struct DistanceOutput
    {
        /// <summary>
        /// The final distance
        /// </summary>
        public float Distance;

        /// <summary>
        /// The closest point on shape A.
        /// </summary>
        public Vector2 PointA;

        /// <summary>
        /// The closest point on shape B
        /// </summary>
        public Vector2 PointB;

        /// <summary>
        /// The number of gjk iterations that where used.
        /// </summary>
        public int Iterations;
    }

    /// <summary>
    /// Used to warm start the distance computation.
    /// </summary>
    internal struct SimplexCache
    {
        /// <summary>
        /// The length or area.
        /// </summary>
        public float Metric;

        /// <summary>
        /// The number of cached indices
        /// </summary>
        public ushort Count;

        /// <summary>
        /// The indices of the vertices on shape A
        /// </summary>
        public FixedArray3<byte> IndexA;

        /// <summary>
        /// The indices of the indices on shape B.
        /// </summary>
        public FixedArray3<byte> IndexB;
    }

    internal struct SimplexVertex
    {
        public float A; // barycentric coordinate for closest point
        public int IndexA; // wA index
        public int IndexB; // wB index
        public Vector2 W; // support point in proxyA - proxyB
        public Vector2 WA; // support point in proxyA
        public Vector2 WB; // support point in proxyB
    }
}
