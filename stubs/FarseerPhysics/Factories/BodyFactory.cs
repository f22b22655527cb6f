// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Factories
{
    internal static class BodyFactory
    {
        /// <summary>A static body at the origin, in the world.</summary>
        public static Body CreateBody(World world, GravityPlane gravityPlane)
        {
            return new Body(world, null, gravityPlane);
        }

        public static Body CreateBody(World world, Vector2 position, GravityPlane gravityPlane)
        {
            Body body = new Body(world, null, gravityPlane);
            body.Position = position;
            return body;
        }
    }
}
