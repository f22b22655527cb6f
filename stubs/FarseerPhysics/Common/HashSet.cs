// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
namespace FarseerPhysics.Common
{
    /// <summary>
    /// The engine's own set type (Add, Contains, Remove, Clear, Count), which the game uses for ints and keys.
    /// </summary>
    internal class HashSet<T> : System.Collections.Generic.HashSet<T>
    {
    }
}
