// Stands in for the missing part of the Farseer physics engine embedded in the game (written from its callers).
using System;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    internal static class MathUtils
    {
        public static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        /// <summary>The cross product of a scalar (an angular velocity) and a vector.</summary>
        public static Vector2 Cross(float s, Vector2 a)
        {
            return new Vector2(-s * a.Y, s * a.X);
        }

        /// <summary>Turns a vector by a rotation matrix.</summary>
        public static Vector2 Mul(ref Mat22 r, Vector2 v)
        {
            return new Vector2(r.Col1.X * v.X + r.Col2.X * v.Y, r.Col1.Y * v.X + r.Col2.Y * v.Y);
        }

        /// <summary>Turns a vector back by a rotation matrix (the transpose).</summary>
        public static Vector2 MulT(ref Mat22 r, Vector2 v)
        {
            return new Vector2(Vector2.Dot(v, r.Col1), Vector2.Dot(v, r.Col2));
        }

        /// <summary>Maps a point from a body's frame to the world.</summary>
        public static Vector2 Mul(ref Transform t, Vector2 v)
        {
            return t.Position + Mul(ref t.R, v);
        }

        /// <summary>Maps a world point into a body's frame.</summary>
        public static Vector2 MulT(ref Transform t, Vector2 v)
        {
            return MulT(ref t.R, v - t.Position);
        }

        /// <summary>The signed angle that turns p1 onto p2, in (-Pi, Pi].</summary>
        public static float VectorAngle(ref Vector2 p1, ref Vector2 p2)
        {
            return (float)Math.Atan2(Cross(p1, p2), Vector2.Dot(p1, p2));
        }

        public static bool IsValid(this Vector2 v)
        {
            return !float.IsNaN(v.X) && !float.IsNaN(v.Y) && !float.IsInfinity(v.X) && !float.IsInfinity(v.Y);
        }
    }
}
