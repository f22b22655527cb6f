namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// This simple timestep contains delta time in seconds and inverse delta time
    /// used for sub-stepping.
    /// </summary>
    internal struct TimeStep
    {
        /// <summary>
        /// time step
        /// </summary>
        public float dt;

        /// <summary>
        /// Inverse time step (0 if dt == 0)
        /// </summary>
        public float inv_dt;

        /// <summary>
        /// dt * inv_dt0
        /// </summary>
        public float dtRatio;
    }
}
