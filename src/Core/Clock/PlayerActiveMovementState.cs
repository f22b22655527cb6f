namespace TheBridge.Clock {
	using TheBridge.Content;
	using TheBridge.Levels;
	using Microsoft.Xna.Framework;
	using TheBridge.Levels.World00;
	using TheBridge.Levels.World1;
	using TheBridge.Levels.World2;
	using TheBridge.Levels.World3;
	using TheBridge.Levels.World4;
	using TheBridge.Levels.World5;
	using TheBridge.Levels.World6;
	using TheBridge.Mechanics;
	using System;
	using TheBridge.Levels.Hub;
	using TheBridge.LevelObjects.Graphics.Background;
	using TheBridge.LevelObjects.Graphics.LevelObjectList;
	using TheBridge.LevelObjects.Graphics.ParticleEmitters;
	using TheBridge.LevelObjects.Light;
	using TheBridge.LevelObjects.Mechanics;
	using TheBridge.LevelObjects.Mechanics.Enums;
	using TheBridge.LevelObjects.Input;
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

		public bool Equals(Player player) {
			return
				NormalGravity.Equals(player.level.physicsSimulator.Gravity[0]) &&
				OffsetGravity.Equals(player.level.physicsSimulator.Gravity[5]);
		}
	}
}
