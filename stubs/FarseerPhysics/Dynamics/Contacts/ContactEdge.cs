// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
namespace FarseerPhysics.Dynamics.Contacts
{
    /// <summary>
    /// One entry of a body's contact list: the contact and the body on its other side.
    /// </summary>
    internal class ContactEdge
    {
        public Body Other;
        public Contact Contact;
        public ContactEdge Prev;
        public ContactEdge Next;
    }
}
