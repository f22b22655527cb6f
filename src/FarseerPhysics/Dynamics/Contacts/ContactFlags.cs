using System;

namespace FarseerPhysics.Dynamics.Contacts
{
    /// <summary>
    /// Single-bit values that combine; for example, a contact can be Touching and Enabled at once.
    /// </summary>
    [Flags]
    internal enum ContactFlags
    {
        None = 0,

        /// <summary>
        /// Used when crawling contact graph when forming islands.
        /// </summary>
        Island = 0x0001,

        /// <summary>
        /// Set when the shapes are touching.
        /// </summary>
        Touching = 0x0002,

        /// <summary>
        /// This contact can be disabled (by user)
        /// </summary>
        Enabled = 0x0004,

        /// <summary>
        /// This contact needs filtering because a fixture filter was changed.
        /// </summary>
        Filter = 0x0008,

        /// <summary>
        /// This bullet contact had a TOI event
        /// </summary>
        TOI = 0x0020
    }
}
