using System;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;
using TheBridge.GameElements;

namespace TheBridge.Mathematics
{
    /// <summary>
    /// Angles of directions, and forcing the direction of the player's gravity.
    /// Angle convention (the one the callers' constants use): an angle is in [0, 2π); 0 points left (-X),
    /// π/2 up (-Y), π right (+X) and 3π/2 down (+Y, the resting gravity); it grows the way XNA and Farseer
    /// rotations turn, so AngleToVector2(Vector2ToAngle(v) + r) is v turned by the rotation r.
    /// </summary>
    internal static class RotationHelper
    {
        /// <summary>The angle of the resting gravity (straight down).</summary>
        private const float DownAngle = MathHelper.Pi * 1.5f;

        public static float Vector2ToAngle(float x, float y)
        {
            float angle = (float)Math.Atan2(y, x) + MathHelper.Pi;
            return angle >= MathHelper.TwoPi ? angle - MathHelper.TwoPi : angle;
        }

        /// <summary>
        /// The unit vector pointing at the given angle.
        /// </summary>
        public static Vector2 AngleToVector2(float angle)
        {
            return new Vector2(-(float)Math.Cos(angle), -(float)Math.Sin(angle));
        }

        /// <summary>
        /// The unsigned difference between two angles, from 0 to π.
        /// </summary>
        public static float AngleDifference(float angle1, float angle2)
        {
            float difference = Math.Abs(angle1 - angle2) % MathHelper.TwoPi;
            return difference > MathHelper.Pi ? MathHelper.TwoPi - difference : difference;
        }

        /// <summary>
        /// The unsigned angle between two directions, from 0 to π.
        /// </summary>
        public static float AngleDifference(Vector2 direction1, Vector2 direction2)
        {
            return AngleDifference(Vector2ToAngle(direction1.X, direction1.Y), Vector2ToAngle(direction2.X, direction2.Y));
        }

        /// <summary>
        /// The vector turned a quarter turn (down becomes left), of the same length.
        /// </summary>
        public static Vector2 GetOrthogonal(ref Vector2 vector)
        {
            return new Vector2(-vector.Y, vector.X);
        }

        /// <summary>
        /// Whether the point lies on the right of the origin, seen standing with the given direction as down.
        /// </summary>
        public static bool IsOnRight(Vector2 point, Vector2 origin, Vector2 down)
        {
            Vector2 offset = point - origin;
            return offset.X * down.Y - offset.Y * down.X > 0;
        }

        /// <summary>
        /// Points the player's gravity in the given direction (a unit vector), keeping its strength.
        /// </summary>
        public static void ForceGravity(Vector2 direction)
        {
            Vector2[] gravity = GameWorld.player.level.physicsSimulator.Gravity;
            int plane = (int)GameWorld.player.body.gravityPlane;
            gravity[plane] = direction * gravity[plane].Length();
        }

        /// <summary>
        /// Turns the player's gravity towards straight down by the given share of the angle left (1: at once).
        /// </summary>
        public static void ForceGravityDown(float amount = 1f)
        {
            Vector2 gravity = GameWorld.player.level.physicsSimulator.Gravity[(int)GameWorld.player.body.gravityPlane];
            float angle = Vector2ToAngle(gravity.X, gravity.Y);
            ForceGravity(AngleToVector2(angle + MathHelper.WrapAngle(DownAngle - angle) * amount));
        }

        /// <summary>
        /// A regular polygon of the given number of corners around the origin.
        /// </summary>
        public static Vertices GetCircle(float radius, int segments)
        {
            Vertices vertices = new Vertices();
            for (int i = 0; i < segments; i++)
            {
                float angle = MathHelper.TwoPi * i / segments;
                vertices.Add(new Vector2(radius * (float)Math.Cos(angle), radius * (float)Math.Sin(angle)));
            }
            return vertices;
        }
    }
}
