/*
 * Snapshot node of a veil orb's motion and targeting, stamped with the backtrack clock and linked
 * through Next. Reset copies the values in, and Equals decides whether the orb has moved far
 * enough from this snapshot to need a new one.
 */
using System;
using Microsoft.Xna.Framework;
using TheBridge.Levels;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.PhysicalObjects;

namespace TheBridge.Clock
{
    internal class VeilOrbBacktrackState
    {
        public float Acceloration;
        public DynamicBody CurrentTarget;
        public float DistanceToTargetWhenActivated;
        public int Frame;
        public bool IsActive;
        public bool IsDead;
        public VeilOrbBacktrackState Next;
        public Vector2 Position;
        public DynamicBody PreviousTarget;
        public float Rotation;
        public long TimeStamp;
        public float Velocity;

        public void Reset(Vector2 position, float velocity, float acceloration, float rotation, int frame, DynamicBody currentTarget,
            DynamicBody previousTarget, bool isActive, float
            distanceToTargetWhenActivated, bool isDead)
        {
            TimeStamp = GameClock.BacktrackNow;
            Position = position;
            Velocity = velocity;
            Acceloration = acceloration;
            Rotation = rotation;
            Frame = frame;
            CurrentTarget = currentTarget;
            PreviousTarget = previousTarget;
            IsActive = isActive;
            DistanceToTargetWhenActivated = distanceToTargetWhenActivated;
            IsDead = isDead;

        }

        public bool Equals(VeilOrbTransitioner other)
        {
            // Position counts as unchanged within 2 units per axis, velocity within 10,
            // acceloration within 100 and rotation within 0.1. Frame, targets, flags and
            // activation distance must match exactly. So a drift of 1.5 in X alone records
            // nothing, and a restored orb can sit almost 2 units from where it really was.
            return Math.Abs(Position.X - other.state.Position.X) < 2
                   && Math.Abs(Position.Y - other.state.Position.Y) < 2
                   && Math.Abs(Velocity - other.velocity) < 10
                   && Math.Abs(Acceloration - other.acceloration) < 100
                   && Math.Abs(Rotation - other.state.Rotation) < 0.1f
                   && Frame == other.state.Frame
                   && CurrentTarget.Equals(other.CurrentTarget)
                   && PreviousTarget.Equals(other.previousTarget)
                   && IsActive == other.isActive
                   && DistanceToTargetWhenActivated == other.DistanceToTargetWhenActivated
                   && IsDead == other.isDead;
        }
    }
}
