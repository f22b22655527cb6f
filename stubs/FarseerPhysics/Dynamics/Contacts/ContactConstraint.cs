// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Contacts
{
    /// <summary>
    /// The solver's working data for one contact during a step.
    /// </summary>
    internal class ContactConstraint
    {
        public Contact Contact;
        public Body BodyA;
        public Body BodyB;
        public Vector2 Normal;
        public float Friction;
        public int PointCount;
        public ContactConstraintPoint[] Points = new ContactConstraintPoint[2];
    }
}
