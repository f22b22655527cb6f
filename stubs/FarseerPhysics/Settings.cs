// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
namespace FarseerPhysics
{
    /// <summary>
    /// Solver settings shared by every world. The game switches between the cheaper and the stabler solver.
    /// </summary>
    internal static class Settings
    {
        /// <summary>Contacts closer than this (in pixels) count as touching; also the allowed penetration.</summary>
        public const float LinearSlop = 0.5f;

        /// <summary>The largest position correction made in one step (pixels).</summary>
        public const float MaxLinearCorrection = 8f;

        /// <summary>Fraction of the overlap that a position iteration removes.</summary>
        public const float Baumgarte = 0.2f;

        public static int VelocityIterations = 8;
        public static int PositionIterations = 3;

        public static void MakeBasicPhysics()
        {
            VelocityIterations = 6;
            PositionIterations = 2;
        }

        public static void MakeStablePhysics()
        {
            VelocityIterations = 10;
            PositionIterations = 4;
        }
    }
}
