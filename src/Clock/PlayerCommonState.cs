/*
 * One snapshot of the player body's position, rotation, and linear and angular velocity, stamped
 * with GameClock.BacktrackNow by Reset.
 */
using TheBridge.Levels;
using Microsoft.Xna.Framework;
using System;
using TheBridge.Levels.Hub;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.Gravity;

namespace TheBridge.Clock {
	internal class PlayerCommonState {
		
		public float AngularVelocity;
		public Vector2 LinearVelocity;
		public PlayerCommonState Next;
		public Vector2 Position;
		public float Rotation;
		public long TimeStamp;

		public PlayerCommonState() {
		}

		public void Reset(Vector2 position, float rotation, Vector2 linearVelocity, float angularVelocity) {
			TimeStamp = GameClock.BacktrackNow;
			Position = position;
			Rotation = rotation;
			LinearVelocity = linearVelocity;
			AngularVelocity = angularVelocity;
		}

		/// <summary>
		/// Small changes count as unchanged: within 2 on each position axis, 0.01 in rotation, 60
		/// on each velocity axis and 0.2 in angular velocity. The last clause forces a new snapshot
		/// when the body has just stopped: a stored velocity of (30, 0) against a current (0, 0) is
		/// within tolerance but still makes Equals return false.
		/// </summary>
		public bool Equals(Player player) {
			return Math.Abs(Position.X - player.body.Position.X) < 2f &&
				Math.Abs(Position.Y - player.body.Position.Y) < 2f &&
				Math.Abs(Rotation - player.body.Rotation) < 0.01f &&
				Math.Abs(LinearVelocity.X - player.body.LinearVelocity.X) < 60.0f &&
				Math.Abs(LinearVelocity.Y - player.body.LinearVelocity.Y) < 60.0f &&
				Math.Abs(AngularVelocity - player.body.AngularVelocity) < 0.2f &&
				!(player.body.LinearVelocity.Equals(Vector2.Zero) && !LinearVelocity.Equals(Vector2.Zero));
		}
	}
}
