using TheBridge.Content;
using TheBridge.Levels;
using TheBridge.Levels.Hub.BasementLevels;
using Microsoft.Xna.Framework;
using TheBridge.Mechanics;
using TheBridge.Levels.World00;
using TheBridge.Levels.World1;
using TheBridge.Levels.World2;
using TheBridge.Levels.World3;
using TheBridge.Levels.World4;
using TheBridge.Levels.World5;
using TheBridge.Levels.World6;
using System;
using TheBridge.LevelObjects.Graphics.ParticleEmitters;
using TheBridge.Levels.Hub;
using TheBridge.LevelObjects.Graphics.Background;
using TheBridge.LevelObjects.Graphics.LevelObjectList;
using TheBridge.LevelObjects.Light;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.Input;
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
