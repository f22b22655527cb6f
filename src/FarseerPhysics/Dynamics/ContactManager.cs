using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// Delegate for the collision filtering.
    /// </summary>
    /// <param name="fixtureA">The first fixture.</param>
    /// <param name="fixtureB">The second fixture.</param>
    /// <returns>True if collision should be considered, otherwise false.</returns>
    internal delegate bool BeforeCollisionEventHandler(Fixture fixtureA, Fixture fixtureB);

    /// <summary>
    /// Delegate for the collision notification.
    /// </summary>
    /// <param name="fixtureA">The first fixture.</param>
    /// <param name="fixtureB">The second fixture.</param>
    /// <param name="contact">The contact.</param>
    internal delegate void AfterCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    /// <summary>
    /// Takes the same arguments as AfterCollisionEventHandler but returns a bool. The caller
    /// decides what the result means.
    /// </summary>
    internal delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    /// <summary>
    /// Delegate for the notification about separation.
    /// </summary>
    /// <param name="fixtureA">The fixture A.</param>
    /// <param name="fixtureB">The fixture B.</param>
    internal delegate void OnSeparationEventHandler(Fixture fixtureA, Fixture fixtureB);
}
