using Microsoft.Xna.Framework;

namespace TheBridge.LevelObjects.Gravity
{
    // Where the veil orb is drawn: a value, so the transitioner's motion blur queue keeps copies of past states.
    struct VeilOrbTransitionState
    {
        public Vector2 Position;
        public float Rotation;
        public int Frame;
    }
}
