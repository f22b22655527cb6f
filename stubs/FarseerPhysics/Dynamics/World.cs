// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;
using TheBridge.LevelObjects.Mechanics;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// The bodies, joints and contacts of one simulation, in pixel units. Gravity is one vector per
    /// <see cref="GravityPlane"/>; the array is kept as given, so worlds built on the same array share it.
    /// There is no sleeping. Ray casts keep no state in the world, so different worlds may be ray cast from
    /// different threads.
    /// </summary>
    internal class World
    {
        public Vector2[] Gravity;
        public List<Body> BodyList = new List<Body>();
        public List<Body> DynamicBodyList = new List<Body>();

        internal List<GameJoint> JointList = new List<GameJoint>();
        internal List<Contact> ContactList = new List<Contact>();

        private readonly ContactSolver contactSolver = new ContactSolver();
        private readonly List<Fixture> proxies = new List<Fixture>();
        private static readonly Comparison<Fixture> ByLowerX = (a, b) => a.FatAABB.LowerBound.X.CompareTo(b.FatAABB.LowerBound.X);
        private int stepCount;
        private float previousDt;

        public World(Vector2[] gravity)
        {
            Gravity = gravity;
        }

        /// <summary>The gravity pulling the body: its plane's entry, turned round when the body is inverted.</summary>
        internal Vector2 GravityFor(Body body)
        {
            int plane = (int)body.gravityPlane;
            if (Gravity == null || plane < 0 || plane >= Gravity.Length)
            {
                return Vector2.Zero;
            }
            return body.Inverted ? -Gravity[plane] : Gravity[plane];
        }

        /// <summary>Turns one plane's gravity by the angle (radians).</summary>
        public void RotateGravity(float angle, GravityPlane gravityPlane)
        {
            int plane = (int)gravityPlane;
            if (Gravity == null || plane < 0 || plane >= Gravity.Length)
            {
                return;
            }
            Mat22 r = new Mat22(angle);
            Gravity[plane] = MathUtils.Mul(ref r, Gravity[plane]);
            WakeAllBodies();
        }

        public void WakeAllBodies()
        {
            for (int i = 0; i < BodyList.Count; i++)
            {
                BodyList[i].Awake = true;
            }
        }

        public void AddJoint(GameJoint joint)
        {
            JointList.Add(joint);
            joint.BodyA.JointList.Add(joint);
            if (joint.BodyB != null)
            {
                joint.BodyB.JointList.Add(joint);
            }
        }

        /// <summary>The first fixture of an enabled body that contains the point, or null.</summary>
        public Fixture TestPoint(ref Vector2 point)
        {
            for (int b = 0; b < BodyList.Count; b++)
            {
                Body body = BodyList[b];
                if (!body.Enabled)
                {
                    continue;
                }
                for (int i = 0; i < body.FixtureList.Count; i++)
                {
                    Fixture fixture = body.FixtureList[i];
                    if (fixture.AABB.Contains(ref point) && fixture.Shape.TestPoint(ref body.Xf, ref point))
                    {
                        return fixture;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reports every fixture that the segment from point1 to point2 crosses to the game's ray cast callback
        /// chosen by <c>data.raycastCallbackType</c> (0: ShadowDisplay.StandardRaycastCallback,
        /// 1: ShadowDisplay.ClosestOppositeDistanceSquaredCallback). A callback returns -1 to go on, 0 to stop,
        /// or a fraction to shorten the ray.
        /// </summary>
        public void RayCast(ref RaycastCallbackData data, Vector2 point1, Vector2 point2)
        {
            RayCastInput input;
            input.Point1 = point1;
            input.Point2 = point2;
            input.MaxFraction = 1;
            for (int b = 0; b < BodyList.Count; b++)
            {
                Body body = BodyList[b];
                if (!body.Enabled)
                {
                    continue;
                }
                for (int i = 0; i < body.FixtureList.Count; i++)
                {
                    Fixture fixture = body.FixtureList[i];
                    Vector2 end = input.Point1 + input.MaxFraction * (input.Point2 - input.Point1);
                    if (!fixture.AABB.SegmentOverlaps(input.Point1, end))
                    {
                        continue;
                    }
                    RayCastOutput output;
                    if (!fixture.RayCast(out output, ref input, 0))
                    {
                        continue;
                    }
                    Vector2 point = input.Point1 + output.Fraction * (input.Point2 - input.Point1);
                    float result = data.raycastCallbackType == 1
                        ? ShadowDisplay.ClosestOppositeDistanceSquaredCallback(fixture, point, ref data)
                        : ShadowDisplay.StandardRaycastCallback(fixture, point, output.Normal, output.Fraction, ref data);
                    if (result == 0)
                    {
                        return;
                    }
                    if (result > 0 && result < input.MaxFraction)
                    {
                        input.MaxFraction = result;
                    }
                }
            }
        }

        /// <summary>
        /// After the game has set bodies back to stored states: drops every contact (with its cached impulses),
        /// refreshes the fixture bounds and wakes every body.
        /// </summary>
        public void RestoreAllFromBacktrackTempValues()
        {
            while (ContactList.Count > 0)
            {
                DestroyContact(ContactList[ContactList.Count - 1]);
            }
            for (int i = 0; i < BodyList.Count; i++)
            {
                BodyList[i].SynchronizeFixtures();
            }
            WakeAllBodies();
        }

        public void Step(float dt)
        {
            if (dt <= 0)
            {
                return;
            }
            TimeStep step;
            step.dt = dt;
            step.inv_dt = 1f / dt;
            step.dtRatio = previousDt > 0 ? dt / previousDt : 1;
            previousDt = dt;
            stepCount++;

            // Unlike Farseer, this step builds no islands and runs no time-of-impact pass after
            // the positions are solved, so a fast body is stopped only by the grown bounds and the
            // not-yet-touching manifold points that UpdateContacts keeps.
            IntegrateVelocities(dt);
            UpdateContacts(dt);

            contactSolver.Initialize(ContactList, ref step);
            for (int i = 0; i < JointList.Count; i++)
            {
                if (JointList[i].IsActive)
                {
                    JointList[i].InitVelocityConstraints(ref step);
                }
            }
            contactSolver.WarmStart();
            for (int iteration = 0; iteration < Settings.VelocityIterations; iteration++)
            {
                for (int i = 0; i < JointList.Count; i++)
                {
                    if (JointList[i].IsActive)
                    {
                        JointList[i].SolveVelocityConstraints(ref step);
                    }
                }
                contactSolver.SolveVelocityConstraints();
            }
            contactSolver.StoreImpulses();

            IntegratePositions(dt);

            for (int iteration = 0; iteration < Settings.PositionIterations; iteration++)
            {
                bool jointsDone = true;
                for (int i = 0; i < JointList.Count; i++)
                {
                    if (JointList[i].IsActive)
                    {
                        jointsDone &= JointList[i].SolvePositionConstraints();
                    }
                }
                bool contactsDone = contactSolver.SolvePositionConstraints();
                if (jointsDone && contactsDone)
                {
                    break;
                }
            }

            for (int b = 0; b < BodyList.Count; b++)
            {
                Body body = BodyList[b];
                body.Force = Vector2.Zero;
                body.Torque = 0;
                if (body.Enabled && body.BodyType != BodyType.Static)
                {
                    body.SynchronizeFixtures();
                }
            }
        }

        private void IntegrateVelocities(float dt)
        {
            for (int b = 0; b < BodyList.Count; b++)
            {
                Body body = BodyList[b];
                if (!body.Enabled)
                {
                    continue;
                }
                body.SynchronizeSweep();
                if (body.BodyType != BodyType.Dynamic)
                {
                    continue;
                }
                Vector2 v = body.LinearVelocityInternal;
                float w = body.AngularVelocityInternal;
                if (!body.IgnoreGravity)
                {
                    v += dt * GravityFor(body);
                }
                v += dt * body.InvMass * body.Force;
                w += dt * body.InvI * body.Torque;
                v *= 1f / (1f + dt * body.LinearDamping);
                w *= 1f / (1f + dt * body.AngularDamping);
                body.LinearVelocityInternal = v;
                body.AngularVelocityInternal = body.FixedRotation ? 0 : w;
            }
        }

        private void IntegratePositions(float dt)
        {
            for (int b = 0; b < BodyList.Count; b++)
            {
                Body body = BodyList[b];
                if (body.Enabled && body.BodyType != BodyType.Static)
                {
                    // No per-step limit on translation or rotation is applied here, unlike
                    // Farseer, which clamps both with its MaxTranslation and MaxRotation settings.
                    body.MoveBy(dt * body.LinearVelocityInternal, dt * body.AngularVelocityInternal);
                }
            }
        }

        /// <summary>
        /// Finds the fixture pairs whose bounds, grown by this step's motion, overlap (sweep and prune along x),
        /// keeps or creates their contacts, drops the others and builds every manifold.
        /// </summary>
        private void UpdateContacts(float dt)
        {
            proxies.Clear();
            for (int b = 0; b < BodyList.Count; b++)
            {
                Body body = BodyList[b];
                if (!body.Enabled)
                {
                    continue;
                }
                float reach = dt * Motion(body) + Contact.TouchingDistance;
                for (int i = 0; i < body.FixtureList.Count; i++)
                {
                    Fixture fixture = body.FixtureList[i];
                    if (fixture.Stamp == stepCount)
                    {
                        // Listed twice on the body.
                        continue;
                    }
                    fixture.Stamp = stepCount;
                    if (body.BodyType != BodyType.Static)
                    {
                        fixture.Synchronize();
                    }
                    fixture.FatAABB.LowerBound = fixture.AABB.LowerBound - new Vector2(reach);
                    fixture.FatAABB.UpperBound = fixture.AABB.UpperBound + new Vector2(reach);
                    proxies.Add(fixture);
                }
            }
            proxies.Sort(ByLowerX);

            for (int i = 0; i < proxies.Count; i++)
            {
                Fixture fa = proxies[i];
                for (int j = i + 1; j < proxies.Count; j++)
                {
                    Fixture fb = proxies[j];
                    if (fb.FatAABB.LowerBound.X > fa.FatAABB.UpperBound.X)
                    {
                        break;
                    }
                    if (fa.Body == fb.Body
                        || (fa.Body.BodyType != BodyType.Dynamic && fb.Body.BodyType != BodyType.Dynamic)
                        || !fa.FatAABB.Overlaps(ref fb.FatAABB)
                        || !CollisionFilter.ShouldCollide(fa, fb)
                        || fa.Body.IsJointedWithoutCollision(fb.Body))
                    {
                        continue;
                    }
                    Contact contact = FindContact(fa, fb);
                    if (contact == null)
                    {
                        contact = CreateContact(fa, fb);
                    }
                    contact.Stamp = stepCount;
                }
            }

            for (int i = ContactList.Count - 1; i >= 0; i--)
            {
                Contact contact = ContactList[i];
                if (contact.Stamp != stepCount)
                {
                    DestroyContact(contact);
                    continue;
                }
                Body a = contact.FixtureA.Body;
                Body b = contact.FixtureB.Body;
                contact.Update(dt * (Motion(a) + Motion(b)) + Contact.TouchingDistance);
            }
        }

        /// <summary>How fast any point of the body may move (pixels per second).</summary>
        private static float Motion(Body body)
        {
            if (body.BodyType == BodyType.Static)
            {
                return 0;
            }
            return body.LinearVelocityInternal.Length() + Math.Abs(body.AngularVelocityInternal) * body.SweepRadius;
        }

        private static Contact FindContact(Fixture a, Fixture b)
        {
            for (ContactEdge edge = a.Body.ContactList; edge != null; edge = edge.Next)
            {
                Contact c = edge.Contact;
                if ((c.FixtureA == a && c.FixtureB == b) || (c.FixtureA == b && c.FixtureB == a))
                {
                    return c;
                }
            }
            return null;
        }

        private Contact CreateContact(Fixture a, Fixture b)
        {
            Contact contact = new Contact(a, b);
            Link(a.Body, contact.NodeA);
            Link(b.Body, contact.NodeB);
            ContactList.Add(contact);
            return contact;
        }

        private static void Link(Body body, ContactEdge edge)
        {
            edge.Prev = null;
            edge.Next = body.ContactList;
            if (body.ContactList != null)
            {
                body.ContactList.Prev = edge;
            }
            body.ContactList = edge;
        }

        private static void Unlink(Body body, ContactEdge edge)
        {
            if (edge.Prev != null)
            {
                edge.Prev.Next = edge.Next;
            }
            if (edge.Next != null)
            {
                edge.Next.Prev = edge.Prev;
            }
            if (body.ContactList == edge)
            {
                body.ContactList = edge.Next;
            }
        }

        /// <summary>
        /// Farseer raises EndContact, and the fixtures' OnSeparation, when a touching contact is
        /// destroyed; this stub raises no contact events, either here or anywhere in Step.
        /// </summary>
        internal void DestroyContact(Contact contact)
        {
            Unlink(contact.FixtureA.Body, contact.NodeA);
            Unlink(contact.FixtureB.Body, contact.NodeB);
            ContactList.Remove(contact);
        }

        internal void DestroyContacts(Body body)
        {
            while (body.ContactList != null)
            {
                DestroyContact(body.ContactList.Contact);
            }
        }
    }
}
