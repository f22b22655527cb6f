using System;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// Values are single bits and can be combined.
    /// </summary>
    [Flags]
    internal enum WorldFlags
    {
        /// <summary>
        /// A fixture is added.
        /// </summary>
        NewFixture = (1 << 0),

        /// <summary>
        /// Let the world know that the user called ClearForces
        /// </summary>
        ClearForces = (1 << 2),
    }
}
