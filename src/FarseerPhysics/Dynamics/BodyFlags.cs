/*
 * Declares body kinds and combinable state bits, each flag a distinct power of two tested with
 * bitwise operations.
 */
using System;

namespace FarseerPhysics.Dynamics
{
    internal enum BodyType
    {
        Static,
        Kinematic,
        Dynamic,
    }

    [Flags]
    internal enum BodyFlags
    {
        None           = 0,
        Island         = (1 << 0),
        Awake          = (1 << 1),
        AutoSleep      = (1 << 2),
        Bullet         = (1 << 3),
        FixedRotation  = (1 << 4),
        Enabled        = (1 << 5),
        IgnoreGravity  = (1 << 7),
    }
}
