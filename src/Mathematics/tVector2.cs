/*
 * Moves a position as one value by pairing two transitioning floats: Set, Update and GoTo pass the
 * same call to X and Y, and the Vector2 properties build a fresh vector from the two parts each
 * time they are read. Its owner must call Update once a frame for Value to move.
 */
using Microsoft.Xna.Framework;

namespace TheBridge.Mathematics
{
    /// <summary>
    /// A transitioning <see cref="Vector2"/>: two <see cref="tfloat"/>s that move together.
    /// </summary>
    internal class tVector2
    {
        /// <summary>
        /// The axes are exposed, so a caller can move one of them alone, and IsTransitioning then
        /// reports the longer of the two.
        /// </summary>
        public readonly tfloat X;
        public readonly tfloat Y;

        public tVector2(float x, float y)
        {
            X = new tfloat(x);
            Y = new tfloat(y);
        }

        public Vector2 Value
        {
            // A copy: changing the returned vector moves nothing.
            get { return new Vector2(X.Value, Y.Value); }
        }

        public Vector2 Target
        {
            get { return new Vector2(X.Target, Y.Target); }
            set
            {
                X.Target = value.X;
                Y.Target = value.Y;
            }
        }

        public Vector2 Previous
        {
            get { return new Vector2(X.Previous, Y.Previous); }
            set
            {
                X.Previous = value.X;
                Y.Previous = value.Y;
            }
        }

        public bool IsTransitioning
        {
            get { return X.IsTransitioning || Y.IsTransitioning; }
            // Setting false freezes both axes at their current values, because tfloat.Update does
            // nothing while not transitioning.
            set { X.IsTransitioning = Y.IsTransitioning = value; }
        }

        public void Set(float x, float y)
        {
            X.Set(x);
            Y.Set(y);
        }

        public void Update()
        {
            X.Update();
            Y.Update();
        }

        /// <summary>
        /// Both axes share the duration and curve, so the point moves along a straight line from
        /// where it is to the target, even with Cubic.
        /// </summary>
        public void GoTo(float x, float y, float seconds, bool useRealTime = true, TransitionType transitionType = TransitionType.Linear)
        {
            X.GoTo(x, seconds, useRealTime, transitionType);
            Y.GoTo(y, seconds, useRealTime, transitionType);
        }
    }
}
