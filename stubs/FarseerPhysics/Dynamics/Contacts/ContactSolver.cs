// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Contacts
{
    /// <summary>
    /// Sequential impulses for the contacts of one step: non-penetration with friction on velocities, then
    /// removal of what overlap is left on positions.
    /// </summary>
    internal class ContactSolver
    {
        private readonly List<ContactConstraint> constraints = new List<ContactConstraint>();
        private int count;

        public void Initialize(List<Contact> contacts, ref TimeStep step)
        {
            count = 0;
            for (int c = 0; c < contacts.Count; c++)
            {
                Contact contact = contacts[c];
                // Every contact that has manifold points gets a constraint here, whether it
                // touches or not; Farseer solves only contacts that are enabled and touching.
                if (contact.Manifold.PointCount == 0)
                {
                    continue;
                }
                if (count == constraints.Count)
                {
                    constraints.Add(new ContactConstraint());
                }
                ContactConstraint cc = constraints[count++];
                cc.Contact = contact;
                cc.BodyA = contact.FixtureA.Body;
                cc.BodyB = contact.FixtureB.Body;
                cc.Friction = contact.Friction;
                cc.PointCount = contact.Manifold.PointCount;

                Body a = cc.BodyA;
                Body b = cc.BodyB;
                for (int i = 0; i < cc.PointCount; i++)
                {
                    Vector2 normal, point;
                    float separation;
                    contact.Evaluate(i, out normal, out point, out separation);
                    cc.Normal = normal;

                    ContactConstraintPoint p = new ContactConstraintPoint();
                    p.rA = point - a.Sweep.C;
                    p.rB = point - b.Sweep.C;
                    float rnA = MathUtils.Cross(p.rA, normal);
                    float rnB = MathUtils.Cross(p.rB, normal);
                    float k = a.InvMass + b.InvMass + a.InvI * rnA * rnA + b.InvI * rnB * rnB;
                    p.NormalMass = k > 0 ? 1f / k : 0;

                    Vector2 tangent = new Vector2(normal.Y, -normal.X);
                    float rtA = MathUtils.Cross(p.rA, tangent);
                    float rtB = MathUtils.Cross(p.rB, tangent);
                    k = a.InvMass + b.InvMass + a.InvI * rtA * rtA + b.InvI * rtB * rtB;
                    p.TangentMass = k > 0 ? 1f / k : 0;

                    // A point that is still apart gets a bias that lets it close only the
                    // remaining gap in this step; unlike Farseer, this stub works out no
                    // restitution bias from the approach speed, so nothing bounces.
                    p.VelocityBias = separation > 0 ? separation * step.inv_dt : 0;
                    p.NormalImpulse = step.dtRatio * contact.Manifold.Points[i].NormalImpulse;
                    p.TangentImpulse = step.dtRatio * contact.Manifold.Points[i].TangentImpulse;
                    cc.Points[i] = p;
                }
            }
        }

        public void WarmStart()
        {
            for (int c = 0; c < count; c++)
            {
                ContactConstraint cc = constraints[c];
                Vector2 tangent = new Vector2(cc.Normal.Y, -cc.Normal.X);
                for (int i = 0; i < cc.PointCount; i++)
                {
                    ContactConstraintPoint p = cc.Points[i];
                    ApplyImpulse(cc.BodyA, cc.BodyB, ref p, p.NormalImpulse * cc.Normal + p.TangentImpulse * tangent);
                }
            }
        }

        private static void ApplyImpulse(Body a, Body b, ref ContactConstraintPoint p, Vector2 impulse)
        {
            a.LinearVelocityInternal -= a.InvMass * impulse;
            a.AngularVelocityInternal -= a.InvI * MathUtils.Cross(p.rA, impulse);
            b.LinearVelocityInternal += b.InvMass * impulse;
            b.AngularVelocityInternal += b.InvI * MathUtils.Cross(p.rB, impulse);
        }

        private static Vector2 RelativeVelocity(Body a, Body b, ref ContactConstraintPoint p)
        {
            return b.LinearVelocityInternal + MathUtils.Cross(b.AngularVelocityInternal, p.rB)
                - a.LinearVelocityInternal - MathUtils.Cross(a.AngularVelocityInternal, p.rA);
        }

        public void SolveVelocityConstraints()
        {
            for (int c = 0; c < count; c++)
            {
                ContactConstraint cc = constraints[c];
                Body a = cc.BodyA;
                Body b = cc.BodyB;
                Vector2 normal = cc.Normal;
                Vector2 tangent = new Vector2(normal.Y, -normal.X);

                // Friction first, bounded by the current normal impulse.
                for (int i = 0; i < cc.PointCount; i++)
                {
                    ContactConstraintPoint p = cc.Points[i];
                    float vt = Vector2.Dot(RelativeVelocity(a, b, ref p), tangent);
                    float maxFriction = cc.Friction * p.NormalImpulse;
                    float newImpulse = MathHelper.Clamp(p.TangentImpulse - p.TangentMass * vt, -maxFriction, maxFriction);
                    float lambda = newImpulse - p.TangentImpulse;
                    p.TangentImpulse = newImpulse;
                    ApplyImpulse(a, b, ref p, lambda * tangent);
                    cc.Points[i] = p;
                }

                // Each point's normal impulse is solved on its own; Farseer solves a two-point
                // manifold with a block solver, which this stub does not do.
                for (int i = 0; i < cc.PointCount; i++)
                {
                    ContactConstraintPoint p = cc.Points[i];
                    float vn = Vector2.Dot(RelativeVelocity(a, b, ref p), normal);
                    float newImpulse = Math.Max(p.NormalImpulse - p.NormalMass * (vn + p.VelocityBias), 0);
                    float lambda = newImpulse - p.NormalImpulse;
                    p.NormalImpulse = newImpulse;
                    ApplyImpulse(a, b, ref p, lambda * normal);
                    cc.Points[i] = p;
                }
            }
        }

        /// <summary>Keeps the impulses in the manifolds to warm-start the next step.</summary>
        public void StoreImpulses()
        {
            for (int c = 0; c < count; c++)
            {
                ContactConstraint cc = constraints[c];
                for (int i = 0; i < cc.PointCount; i++)
                {
                    ManifoldPoint mp = cc.Contact.Manifold.Points[i];
                    mp.NormalImpulse = cc.Points[i].NormalImpulse;
                    mp.TangentImpulse = cc.Points[i].TangentImpulse;
                    cc.Contact.Manifold.Points[i] = mp;
                }
            }
        }

        /// <summary>Pushes overlapping bodies apart; returns true when no overlap worth fixing is left.</summary>
        public bool SolvePositionConstraints()
        {
            float deepest = 0;
            for (int c = 0; c < count; c++)
            {
                ContactConstraint cc = constraints[c];
                Body a = cc.BodyA;
                Body b = cc.BodyB;
                for (int i = 0; i < cc.PointCount; i++)
                {
                    Vector2 normal, point;
                    float separation;
                    cc.Contact.Evaluate(i, out normal, out point, out separation);
                    deepest = Math.Min(deepest, separation);

                    float correction = MathHelper.Clamp(Settings.Baumgarte * (separation + Settings.LinearSlop), -Settings.MaxLinearCorrection, 0);
                    if (correction == 0)
                    {
                        continue;
                    }
                    Vector2 rA = point - a.Sweep.C;
                    Vector2 rB = point - b.Sweep.C;
                    float rnA = MathUtils.Cross(rA, normal);
                    float rnB = MathUtils.Cross(rB, normal);
                    float k = a.InvMass + b.InvMass + a.InvI * rnA * rnA + b.InvI * rnB * rnB;
                    if (k <= 0)
                    {
                        continue;
                    }
                    Vector2 impulse = (-correction / k) * normal;
                    a.MoveBy(-a.InvMass * impulse, -a.InvI * MathUtils.Cross(rA, impulse));
                    b.MoveBy(b.InvMass * impulse, b.InvI * MathUtils.Cross(rB, impulse));
                }
            }
            return deepest >= -3 * Settings.LinearSlop;
        }
    }
}
