namespace FarseerPhysics.Collision
{
    internal enum TOIOutputState
    {
        Unknown,
        Failed,
        Overlapped,
        Touching,
        Seperated,
    }

    /// <summary>
    /// Output parameters for CalculateTimeOfImpact
    /// </summary>
    internal struct TOIOutput
    {
        /// <summary>
        /// The type of result
        /// </summary>
        public TOIOutputState State;

        /// <summary>
        /// The time of impact.
        /// </summary>
        public float T;
    }
}
