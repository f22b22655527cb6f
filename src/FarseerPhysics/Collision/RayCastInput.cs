using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    /// <summary>
    /// A ray cast input data.
    /// </summary>
    internal struct RayCastInput
    {
        /// <summary>
        /// The starting point of the ray cast.
        /// </summary>
        public Vector2 Point1;

        /// <summary>
        /// The end point of the ray cast.
        /// </summary>
        public Vector2 Point2;

        /// <summary>
        /// Truncate the ray to reach up to this fraction along the ray.
        /// </summary>
        public float MaxFraction;
    }

    /// <summary>
    /// The ray cast callback allows the user to control the ray cast as it crosses any shape.
    /// The user must calculate the intersection point if he wishes to record it.
    /// </summary>
    /// <param name="input">The input for the raycast</param>
    /// <param name="userData">The proxy the raycast reached</param>
    /// <param name="callbackData">The state shared with the caller</param>
    /// <returns></returns>
    internal delegate float RayCastCallbackInternal(ref RayCastInput input, int userData, ref RaycastCallbackData callbackData);

    /// <summary>
    /// A ray cast output data.
    /// </summary>
    internal struct RayCastOutput
    {
        /// <summary>
        /// The normal vector at the point of intersection
        /// </summary>
        public Vector2 Normal;

        /// <summary>
        /// The fractional distance intersected along the ray
        /// </summary>
        public float Fraction;
    }
}
