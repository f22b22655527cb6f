// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Factories
{
    internal static class FixtureFactory
    {
        /// <summary>Attaches a width-by-height box, centred at <paramref name="offset"/> in the body's frame.</summary>
        public static Fixture CreateRectangle(float width, float height, float density, Vector2 offset, Body body, object userData)
        {
            Vertices vertices = PolygonTools.CreateRectangle(width / 2, height / 2);
            vertices.Translate(ref offset);
            return body.CreateFixture(new PolygonShape(vertices, density));
        }
    }
}
