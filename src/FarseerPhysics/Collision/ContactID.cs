using System.Runtime.InteropServices;

namespace FarseerPhysics.Collision
{
    [StructLayout(LayoutKind.Explicit)]
    internal struct ContactID
    {
        [FieldOffset(0)]
        public ContactFeature Features;

        [FieldOffset(0)]
        public uint Key; // Used to quickly compare contact ids.
    }
}
