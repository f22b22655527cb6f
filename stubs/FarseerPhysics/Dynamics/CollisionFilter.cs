// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using System.Collections.Generic;
using FarseerPhysics.Dynamics.Contacts;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// Which fixtures a fixture does not collide with: fixtures of the same negative group, and fixtures put on
    /// its ignore list (by <see cref="Fixture.FixtureId"/>). Copies of a fixture in other worlds share the object.
    /// The lists are read by ray casts on other threads, hence the lock.
    /// </summary>
    internal class CollisionFilter
    {
        public short CollisionGroup;

        private readonly HashSet<int> ignoredFixtureIds = new HashSet<int>();

        public void IgnoreCollisionWith(Fixture fixture)
        {
            lock (ignoredFixtureIds)
            {
                ignoredFixtureIds.Add(fixture.FixtureId);
            }

            // End at once any contact between that fixture and a fixture using this filter.
            if (fixture.Body == null || fixture.Body.World == null)
            {
                return;
            }
            ContactEdge edge = fixture.Body.ContactList;
            while (edge != null)
            {
                Contact contact = edge.Contact;
                edge = edge.Next;
                Fixture other = contact.FixtureA == fixture ? contact.FixtureB : contact.FixtureB == fixture ? contact.FixtureA : null;
                if (other != null && other.CollisionFilter == this)
                {
                    fixture.Body.World.DestroyContact(contact);
                }
            }
        }

        public void RestoreCollisionWith(Fixture fixture)
        {
            lock (ignoredFixtureIds)
            {
                ignoredFixtureIds.Remove(fixture.FixtureId);
            }
        }

        public bool IsFixtureIgnored(Fixture fixture)
        {
            lock (ignoredFixtureIds)
            {
                return ignoredFixtureIds.Contains(fixture.FixtureId);
            }
        }

        internal static bool ShouldCollide(Fixture a, Fixture b)
        {
            CollisionFilter fa = a.CollisionFilter;
            CollisionFilter fb = b.CollisionFilter;
            if (fa.CollisionGroup == fb.CollisionGroup && fa.CollisionGroup != 0)
            {
                return fa.CollisionGroup > 0;
            }
            return !fa.IsFixtureIgnored(b) && !fb.IsFixtureIgnored(a);
        }
    }
}
