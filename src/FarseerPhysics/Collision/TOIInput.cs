using FarseerPhysics.Common;

namespace FarseerPhysics.Collision
{
    /// <summary>
    /// Input parameters for CalculateTimeOfImpact
    /// </summary>
    internal struct TOIInput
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
        /// The movement of shape A
        /// </summary>
        public Sweep SweepA;

        /// <summary>
        /// The movement of shape B
        /// </summary>
        public Sweep SweepB;

        /// <summary>
        /// Defines the sweep interval [0, tMax]
        /// </summary>
        public float TMax; // defines sweep interval [0, tMax]
    }
}
