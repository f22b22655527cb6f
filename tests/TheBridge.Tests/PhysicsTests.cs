/*
 * Tests the physics world the game builds on: each test makes its own world, adds boxes, polygons
 * or circles, steps it at a fixed 60 steps per second and checks positions, velocities, contacts,
 * joints and ray casts. NewWorld, Box, Run and Touches are shared setup and checks; no state is
 * kept between tests, because each one starts from a fresh world.
 */
using System;
using System.Runtime.CompilerServices;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using TheBridge.LevelObjects.PhysicalObjects;
using Xunit;

namespace TheBridge.Tests
{
    public class PhysicsTests
    {
        private static World NewWorld()
        {
            // The world takes an array of gravity vectors and only the first is nonzero: 500 units
            // per second squared toward positive Y, which is down, since blocks fall onto
            // platforms placed at larger Y. Tests read it back as Gravity[0].
            return new World(new[] { new Vector2(0, 500), Vector2.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero });
        }

        private static Body Box(World world, Vector2 position, float halfWidth, float halfHeight, BodyType type)
        {
            Body body = BodyFactory.CreateBody(world, position, GravityPlane.Normal);
            body.BodyType = type;
            // CreateRectangle takes half extents, so halfWidth 20 and halfHeight 20 give a 40 by
            // 40 box of density 1 centred on the body.
            body.CreateFixture(new PolygonShape(PolygonTools.CreateRectangle(halfWidth, halfHeight), 1));
            return body;
        }

        private static void Run(World world, int steps)
        {
            for (int i = 0; i < steps; i++)
            {
                // Each step is 1/60 s, so 60 steps are one second: 180 steps give three seconds of
                // fall and settling.
                world.Step(1 / 60f);
            }
        }

        private static bool Touches(Body body, Body other)
        {
            // A contact can exist as soon as two bounding boxes overlap, so IsTouching is what
            // separates real touching from nearness.
            for (ContactEdge edge = body.ContactList; edge != null; edge = edge.Next)
            {
                if (edge.Other == other && edge.Contact.IsTouching())
                {
                    return true;
                }
            }
            return false;
        }

        [Fact]
        public void BlockFallsAndComesToRestOnAStaticPlatform()
        {
            World world = NewWorld();
            Body platform = Box(world, new Vector2(0, 200), 300, 10, BodyType.Static);
            Body block = Box(world, new Vector2(0, 0), 20, 20, BodyType.Dynamic);

            Run(world, 180);

            // The platform's top is at 200 - 10 = 190 and the block's half height is 20, so it
            // rests with its centre near 170; the range allows for solver slop.
            Assert.InRange(block.Position.Y, 168f, 171f);
            Assert.InRange(block.LinearVelocity.Length(), 0f, 1f);
            Assert.True(Touches(block, platform));
        }

        [Fact]
        public void RotatingTheGravityMakesABlockSlideTheOtherWay()
        {
            World world = NewWorld();
            Body platform = Box(world, new Vector2(0, 200), 3000, 10, BodyType.Static);
            // With zero friction on the platform, the tilted gravity's sideways part is what moves
            // the block.
            platform.FixtureList[0].Friction = 0;
            // The centre starts at 160, 10 above its resting height of 170, so the first 30 steps
            // only let it land.
            Body block = Box(world, new Vector2(0, 160), 20, 20, BodyType.Dynamic);
            Run(world, 30);

            world.RotateGravity(0.3f, GravityPlane.Normal);
            Run(world, 60);
            float slide = block.LinearVelocity.X;
            Assert.True(Math.Abs(slide) > 50, "slides under tilted gravity");
            // Checking against the sign of the new gravity's X keeps the test independent of which
            // way a positive angle turns.
            Assert.Equal(Math.Sign(world.Gravity[0].X), Math.Sign(slide));

            // Turning by -0.6 after +0.3 leaves gravity 0.3 past vertical on the other side, so
            // the slide must reverse.
            world.RotateGravity(-0.6f, GravityPlane.Normal);
            Run(world, 120);
            Assert.Equal(-Math.Sign(slide), Math.Sign(block.LinearVelocity.X));
            Assert.InRange(block.Position.Y, 165f, 171f);
        }

        [Fact]
        public void ABallBeyondAPiecesSharedEdgeIsNotPushedThroughThePolygon()
        {
            // A square with its lower right corner cut off, split along its diagonal into two pieces; the ball
            // sits in the cut corner, inside the upper piece's box but beyond the diagonal they share, and only falls.
            World world = NewWorld();
            Body floor = BodyFactory.CreateBody(world, Vector2.Zero, GravityPlane.Normal);
            // Both triangles belong to one body, so a collision with either counts as touching the
            // floor.
            floor.CreateFixture(new PolygonShape(new Vertices(new Vector2(0, 0), new Vector2(200, 0), new Vector2(0, 200)), 1));
            floor.CreateFixture(new PolygonShape(new Vertices(new Vector2(200, 0), new Vector2(150, 150), new Vector2(0, 200)), 1));
            // The ball's radius is 15 and (150, 150), the nearest point of the diagonal piece, is
            // about 57 away, yet its box still overlaps the upper piece's box.
            Body ball = BodyFactory.CreateBody(world, new Vector2(190, 190), GravityPlane.Normal);
            ball.BodyType = BodyType.Dynamic;
            ball.CreateFixture(new CircleShape(15, 1));

            Run(world, 5);

            // Gravity has no X part, so any sideways movement would come from a false push by the
            // polygon.
            Assert.InRange(ball.Position.X, 189.9f, 190.1f);
            // Free fall over five steps: 500 * (1+2+3+4+5) / 3600 ≈ 2.1, so Y should be near
            // 192.1.
            Assert.InRange(ball.Position.Y, 190f, 193f);
            Assert.False(Touches(ball, floor));
        }

        [Fact]
        public void AnInvertedBodyFallsUp()
        {
            World world = NewWorld();
            Body block = Box(world, Vector2.Zero, 10, 10, BodyType.Dynamic);
            // Inverted makes this body feel gravity in the opposite direction.
            block.Inverted = true;

            Run(world, 60);

            // After one second at 500 units per second squared, the speed is 500 upward; the
            // distance covered is 500 * 1830 / 3600 ≈ 254, hence Y < -200.
            Assert.InRange(block.LinearVelocity.Y, -510f, -490f);
            Assert.True(block.Position.Y < -200);
        }

        [Fact]
        public void AnIgnoredPairPassesThroughAndARestoredPairCollidesAgain()
        {
            World world = NewWorld();
            Body platform = Box(world, new Vector2(0, 200), 300, 10, BodyType.Static);
            Body block = Box(world, new Vector2(0, 100), 20, 20, BodyType.Dynamic);
            Fixture a = block.FixtureList[0];
            Fixture b = platform.FixtureList[0];
            a.CollisionFilter.IgnoreCollisionWith(b);
            // Each fixture keeps its own ignore list, so both sides are set.
            b.CollisionFilter.IgnoreCollisionWith(a);

            Run(world, 90);
            Assert.True(a.CollisionFilter.IsFixtureIgnored(b));
            // From 100, 1.5 seconds of fall takes the block well past the platform at 200.
            Assert.True(block.Position.Y > 260, "fell through the platform");

            a.CollisionFilter.RestoreCollisionWith(b);
            b.CollisionFilter.RestoreCollisionWith(a);
            block.Position = new Vector2(0, 100);
            // The velocity is cleared as well, so the block falls from rest again, as in the first
            // test, and settles at 170.
            block.LinearVelocity = Vector2.Zero;
            Run(world, 120);
            Assert.False(a.CollisionFilter.IsFixtureIgnored(b));
            Assert.InRange(block.Position.Y, 168f, 171f);
        }

        [Fact]
        public void AChainOfRevoluteJointedLinksHangsFromAFixedPin()
        {
            World world = NewWorld();
            Vector2 pin = new Vector2(0, 0);
            Path path = new Path();
            path.Add(new Vector2(12.5f, 0));
            // The path runs from 12.5 to 187.5 along X, so eight links are spaced 25 apart, one
            // link length each.
            path.Add(new Vector2(12.5f + 25 * 7, 0));
            path.Closed = false;
            Body[] links = PathManager.EvenlyDistributeShapesAlongPath(world, path,
                new PolygonShape(PolygonTools.CreateRectangle(5, 12.5f), 5000), BodyType.Dynamic, 8, GravityPlane.Normal).ToArray();
            foreach (Body link in links)
            {
                link.FixtureList[0].CollisionFilter.CollisionGroup = -2;
                link.LinearDamping = 0.8f;
                link.AngularDamping = 8f;
            }
            // Each link is 25 long; link 0's local end at +12.5 is pinned to the world point, and
            // every later link's +12.5 end joins its predecessor's -12.5 end.
            JointFactory.CreateFixedRevoluteJoint(world, links[0], new Vector2(0, 12.5f), pin);
            for (int i = 1; i < links.Length; i++)
            {
                RevoluteJoint joint = new RevoluteJoint(links[i], links[i - 1], new Vector2(0, 12.5f), new Vector2(0, -12.5f));
                joint.CollideConnected = false;
                world.AddJoint(joint);
            }

            // 900 steps are 15 seconds, enough for the damping to settle the swing.
            Run(world, 900);

            Body last = links[links.Length - 1];
            // Eight links hanging straight put the last centre 12.5 + 25 * 7 = 187.5 below the
            // pin.
            Assert.InRange(last.Position.Y, 175f, 205f);
            Assert.InRange(last.Position.X, -10f, 10f);
            for (int i = 1; i < links.Length; i++)
            {
                Assert.InRange(Vector2.Distance(links[i].Position, links[i - 1].Position), 23f, 27f);
            }
        }

        [Fact]
        public void ARayCastReportsTheNearestHit()
        {
            World world = NewWorld();
            // The walls are added out of order, so the nearest is not simply the first one
            // created.
            foreach (float x in new[] { 300f, 100f, 200f })
            {
                Body wall = Box(world, new Vector2(x, 0), 10, 50, BodyType.Static);
                wall.UserData = RuntimeHelpers.GetUninitializedObject(typeof(PhysicalBody));
            }
            DynamicBody caster = (DynamicBody)RuntimeHelpers.GetUninitializedObject(typeof(DynamicBody));
            // The caster's box lives in another world, so the ray cannot hit the caster itself.
            caster.body = Box(NewWorld(), Vector2.Zero, 5, 5, BodyType.Dynamic);

            RaycastCallbackData data = new RaycastCallbackData();
            data.raycastCallbackType = 1;
            data.activeCallbackBestValue = float.MaxValue;
            data.activeCallbackBody = caster;
            data.activeCallbackStart = Vector2.Zero;
            world.RayCast(ref data, Vector2.Zero, new Vector2(400, 0));

            // The best value is the squared distance from activeCallbackStart: the nearest wall's
            // face is at 100 - 10 = 90, so 8100.
            Assert.Equal(90f * 90f, data.activeCallbackBestValue, 1f);
        }

        [Fact]
        public void ABodySetBackToAStoredStateContinuesFromThere()
        {
            World world = NewWorld();
            Body block = Box(world, Vector2.Zero, 10, 10, BodyType.Dynamic);
            Run(world, 20);
            block.ApplyForce(new Vector2(300, 0) * block.Mass);
            Vector2 position = block.Position;
            Vector2 velocity = block.LinearVelocity;
            // The force is read after ApplyForce and before stepping, so it includes the force
            // just applied.
            Vector2 force = block.Force;
            Run(world, 30);
            Vector2 expected = block.Position;

            block.Position = position;
            block.LinearVelocity = velocity;
            block.Force = force;
            // The backtrack values are restored after the body's own state is set back, so both
            // runs start from the same state.
            world.RestoreAllFromBacktrackTempValues();
            Run(world, 30);

            Assert.True(Vector2.Distance(expected, block.Position) < 0.01f);
            // The block's X stays at 0 until the force is applied, so X > 1 shows the stored force
            // took effect.
            Assert.True(expected.X > 1, "the stored force was used");
        }
    }
}
