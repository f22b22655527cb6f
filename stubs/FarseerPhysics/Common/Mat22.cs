// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using System;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    /// <summary>
    /// A 2-by-2 rotation matrix, stored by columns.
    /// </summary>
    internal struct Mat22
    {
        public Vector2 Col1;
        public Vector2 Col2;

        public Mat22(float angle)
        {
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            Col1 = new Vector2(c, s);
            Col2 = new Vector2(-s, c);
        }
    }
}
