/*
 * Snapshot of the player body's force and torque plus the physics simulator's gravity entries at
 * indices 0 and 5, stamped with GameClock.BacktrackNow by Reset.
 */
namespace TheBridge.Clock {
	using TheBridge.Levels;
	using Microsoft.Xna.Framework;
	using System;
	using TheBridge.Levels.Hub;
	using TheBridge.LevelObjects.Mechanics;
	using TheBridge.LevelObjects.Mechanics.Enums;
	using TheBridge.LevelObjects.Gravity;

	internal class PlayerActiveMovementState {
		public Vector2 Force;
		public PlayerActiveMovementState Next;
		public Vector2 NormalGravity;
		public Vector2 OffsetGravity;	
		public long TimeStamp;
		public float Torque;

		public PlayerActiveMovementState() {

		}

		public void Reset(Vector2 force, float torque, Vector2 normalGravity, Vector2 offsetGravity) {
			TimeStamp = GameClock.BacktrackNow;
			Force = force;
			Torque = torque;
			NormalGravity = normalGravity;
			OffsetGravity = offsetGravity;
		}

		/// <summary>
		/// Only the two gravity vectors are compared, and exactly; a change in Force or Torque
		/// alone does not make the manager record a snapshot.
		/// </summary>
		public bool Equals(Player player) {
			return
				NormalGravity.Equals(player.level.physicsSimulator.Gravity[0]) &&
				OffsetGravity.Equals(player.level.physicsSimulator.Gravity[5]);
		}
	}
}
