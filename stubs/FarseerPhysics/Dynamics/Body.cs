// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// A rigid body in pixel units. <see cref="Xf"/> (the origin and turn) is where the body is; the world moves
    /// its centre of mass (<see cref="Sweep"/>) and rebuilds Xf from it.
    /// </summary>
    internal class Body
    {
        public Transform Xf;

        /// <summary>Force gathered by ApplyForce; the next step uses it and clears it.</summary>
        public Vector2 Force;

        /// <summary>Torque gathered by ApplyForce at a point; the next step uses it and clears it.</summary>
        public float Torque;

        public List<Fixture> FixtureList = new List<Fixture>();
        public ContactEdge ContactList;

        /// <summary>Which entry of <see cref="World.Gravity"/> pulls this body.</summary>
        public GravityPlane gravityPlane;

        /// <summary>Whether the body is pulled against its plane's gravity.</summary>
        public bool Inverted;

        /// <summary>
        /// Asks that setting Position or Rotation refresh the fixture bounds at once (for worlds that are ray cast
        /// but not stepped). This engine always does so.
        /// </summary>
        public bool AlwaysCalculateValuesWhenSet;

        /// <summary>Read by the game's own contact checks; the engine does not use it.</summary>
        public bool IgnorePlayerAngleContact;

        internal World World;
        internal Sweep Sweep;
        internal Vector2 LinearVelocityInternal;
        internal float AngularVelocityInternal;
        internal float InvMass;
        internal float InvI;
        internal List<GameJoint> JointList = new List<GameJoint>();

        /// <summary>The greatest distance of any fixture from the centre of mass.</summary>
        internal float SweepRadius;

        private BodyType bodyType;
        private float mass;
        private float inertia;
        private bool enabled = true;
        private bool fixedRotation;

        public Body(World world, object userData, GravityPlane gravityPlane)
        {
            World = world;
            UserData = userData;
            this.gravityPlane = gravityPlane;
            Xf.R = new Mat22(0);
            Awake = true;
            bodyType = BodyType.Static;
            world.BodyList.Add(this);
        }

        public object UserData { get; set; }

        public bool Awake { get; set; }

        public bool IgnoreGravity { get; set; }

        public float LinearDamping { get; set; }

        public float AngularDamping { get; set; }

        public Vector2 Position
        {
            get { return Xf.Position; }
            set
            {
                Xf.Position = value;
                SynchronizeFixtures();
            }
        }

        /// <summary>The turn in radians, kept as set (not wrapped).</summary>
        public float Rotation
        {
            get { return Sweep.A; }
            set
            {
                Sweep.A = value;
                Xf.R = new Mat22(value);
                SynchronizeFixtures();
            }
        }

        /// <summary>The velocity of the centre of mass.</summary>
        public Vector2 LinearVelocity
        {
            get { return LinearVelocityInternal; }
            set
            {
                if (bodyType != BodyType.Static)
                {
                    LinearVelocityInternal = value;
                }
            }
        }

        public float AngularVelocity
        {
            get { return AngularVelocityInternal; }
            set
            {
                if (bodyType != BodyType.Static)
                {
                    AngularVelocityInternal = value;
                }
            }
        }

        public float Mass
        {
            get { return mass; }
            set
            {
                if (bodyType != BodyType.Dynamic || value <= 0)
                {
                    return;
                }
                inertia *= value / mass;
                mass = value;
                InvMass = 1f / mass;
                InvI = inertia > 0 && !fixedRotation ? 1f / inertia : 0;
            }
        }

        public bool FixedRotation
        {
            get { return fixedRotation; }
            set
            {
                fixedRotation = value;
                if (fixedRotation)
                {
                    AngularVelocityInternal = 0;
                }
                ResetMassData();
            }
        }

        /// <summary>A disabled body keeps its fixtures and joints but takes no part in contacts or motion.</summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value)
                {
                    return;
                }
                enabled = value;
                if (enabled)
                {
                    SynchronizeFixtures();
                }
                else
                {
                    World.DestroyContacts(this);
                }
            }
        }

        public BodyType BodyType
        {
            get { return bodyType; }
            set
            {
                if (bodyType == value)
                {
                    return;
                }
                bodyType = value;
                if (bodyType == BodyType.Dynamic)
                {
                    World.DynamicBodyList.Add(this);
                }
                else
                {
                    World.DynamicBodyList.Remove(this);
                }
                if (bodyType == BodyType.Static)
                {
                    ResetDynamics();
                }
                ResetMassData();
                World.DestroyContacts(this);
            }
        }

        public bool IsStatic
        {
            get { return bodyType == BodyType.Static; }
            set { BodyType = value ? BodyType.Static : BodyType.Dynamic; }
        }

        public Fixture CreateFixture(Shape shape)
        {
            Fixture fixture = new Fixture(this, shape);
            for (int i = 0; i < FixtureList.Count; i++)
            {
                fixture.FindSharedEdges(FixtureList[i]);
            }
            FixtureList.Add(fixture);
            ResetMassData();
            return fixture;
        }

        public void ApplyForce(Vector2 force)
        {
            ApplyForce(ref force);
        }

        public void ApplyForce(ref Vector2 force)
        {
            if (bodyType == BodyType.Dynamic)
            {
                Force += force;
            }
        }

        /// <summary>Applies a force at a world point, which also turns the body.</summary>
        public void ApplyForce(Vector2 force, Vector2 point)
        {
            if (bodyType == BodyType.Dynamic)
            {
                Force += force;
                Torque += MathUtils.Cross(point - WorldCenter, force);
            }
        }

        public void ResetDynamics()
        {
            LinearVelocityInternal = Vector2.Zero;
            AngularVelocityInternal = 0;
            Force = Vector2.Zero;
            Torque = 0;
        }

        /// <summary>
        /// Turns the body's gravity round and mirrors it through <paramref name="reflectionPoint"/>: position and
        /// velocity, except along the axes that are maintained.
        /// </summary>
        public void Invert(Vector2 reflectionPoint, bool maintainX, bool maintainY)
        {
            Inverted = !Inverted;
            Vector2 position = Position;
            Vector2 velocity = LinearVelocityInternal;
            if (!maintainX)
            {
                position.X = 2 * reflectionPoint.X - position.X;
                velocity.X = -velocity.X;
            }
            if (!maintainY)
            {
                position.Y = 2 * reflectionPoint.Y - position.Y;
                velocity.Y = -velocity.Y;
            }
            Position = position;
            LinearVelocity = velocity;
        }

        internal Vector2 WorldCenter
        {
            get { return MathUtils.Mul(ref Xf, Sweep.LocalCenter); }
        }

        /// <summary>Mass, centre and inertia from the fixtures (each counted once).</summary>
        internal void ResetMassData()
        {
            mass = 0;
            inertia = 0;
            Vector2 center = Vector2.Zero;
            float area = 0;
            Vector2 areaCenter = Vector2.Zero;
            for (int i = 0; i < FixtureList.Count; i++)
            {
                Fixture f = FixtureList[i];
                if (FixtureList.IndexOf(f) != i)
                {
                    continue;
                }
                MassData md = f.Shape.MassData;
                mass += md.Mass;
                center += md.Mass * md.Centroid;
                area += md.Area;
                areaCenter += md.Area * md.Centroid;
            }
            if (mass > 0)
            {
                center /= mass;
            }
            else if (area > 0)
            {
                center = areaCenter / area;
            }
            Sweep.LocalCenter = center;

            SweepRadius = 0;
            for (int i = 0; i < FixtureList.Count; i++)
            {
                Fixture f = FixtureList[i];
                MassData md = f.Shape.MassData;
                if (FixtureList.IndexOf(f) == i)
                {
                    inertia += md.Inertia + md.Mass * (md.Centroid - center).LengthSquared();
                }
                SweepRadius = Math.Max(SweepRadius, f.Shape.FurthestDistanceFrom(center));
            }

            if (bodyType != BodyType.Dynamic)
            {
                mass = 0;
                inertia = 0;
                InvMass = 0;
                InvI = 0;
                return;
            }
            if (mass <= 0)
            {
                mass = 1;
            }
            InvMass = 1f / mass;
            InvI = inertia > 0 && !fixedRotation ? 1f / inertia : 0;
        }

        /// <summary>Takes the centre of mass from the transform (which the game may have set directly).</summary>
        internal void SynchronizeSweep()
        {
            Xf.R = new Mat22(Sweep.A);
            Sweep.C = MathUtils.Mul(ref Xf, Sweep.LocalCenter);
        }

        /// <summary>Rebuilds the transform from the centre of mass and turn.</summary>
        internal void SynchronizeTransform()
        {
            Xf.R = new Mat22(Sweep.A);
            Xf.Position = Sweep.C - MathUtils.Mul(ref Xf.R, Sweep.LocalCenter);
        }

        internal void MoveBy(Vector2 translation, float turn)
        {
            if (translation == Vector2.Zero && turn == 0)
            {
                return;
            }
            Sweep.C += translation;
            Sweep.A += turn;
            SynchronizeTransform();
        }

        internal void SynchronizeFixtures()
        {
            for (int i = 0; i < FixtureList.Count; i++)
            {
                FixtureList[i].Synchronize();
            }
        }

        /// <summary>Whether a joint between the two bodies asks them not to collide.</summary>
        internal bool IsJointedWithoutCollision(Body other)
        {
            for (int i = 0; i < JointList.Count; i++)
            {
                GameJoint joint = JointList[i];
                if (!joint.CollideConnected && (joint.BodyA == other || joint.BodyB == other))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
