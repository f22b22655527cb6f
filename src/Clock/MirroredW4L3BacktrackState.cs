/*
 * Holds one snapshot of a World4Level3's mirrored-mode configuration, its veil target, and the
 * current and target transparencies of its goal, its two mirrored goals and its mirrored key.
 * Reset stamps the snapshot with GameClock.BacktrackNow and overwrites every field except Next,
 * which the manager links. Equals tells the manager whether the level has changed since this
 * snapshot.
 */
namespace TheBridge.Clock {
	using TheBridge.Levels;
	using Microsoft.Xna.Framework;
	using TheBridge.Levels.Hub;
	using System;
	using TheBridge.LevelObjects.Mechanics;
	using TheBridge.LevelObjects.Mechanics.Enums;
	using TheBridge.LevelObjects.Gravity;

	internal class MirroredW4L3BacktrackState {
		public float GoalTransparency;
		public float GoalTransparencyTarget;
		public float MirroredGoalATransparency;
		public float MirroredGoalATransparencyTarget;
		public float MirroredGoalBTransparency;
		public float MirroredGoalBTransparencyTarget;
		public int MirroredModeConfiguration;
		public float MirroredKeyTransparency;
		public float MirroredKeyTransparencyTarget;
		public MirroredW4L3BacktrackState Next;
		public long TimeStamp;
		public float VeilTransparencyTarget;

		public MirroredW4L3BacktrackState() {

		}

		/// <summary>
		/// The parameter order must match the manager's Push call, which passes every value
		/// positionally.
		/// </summary>
		public void Reset(int MirroredModeConfiguration, float VeilTransparencyTarget, float GoalTransparency, float GoalTransparencyTarget, float MirroredGoalATransparency, float MirroredGoalATransparencyTarget, float MirroredGoalBTransparency, float MirroredGoalBTransparencyTarget, float MirroredKeyTransparency, float MirroredKeyTransparencyTarget) {
			TimeStamp = GameClock.BacktrackNow;
			this.MirroredModeConfiguration = MirroredModeConfiguration;
			this.VeilTransparencyTarget = VeilTransparencyTarget;
			this.GoalTransparency = GoalTransparency;
			this.GoalTransparencyTarget = GoalTransparencyTarget;
			this.MirroredGoalATransparency = MirroredGoalATransparency;
			this.MirroredGoalATransparencyTarget = MirroredGoalATransparencyTarget;
			this.MirroredGoalBTransparency = MirroredGoalBTransparency;
			this.MirroredGoalBTransparencyTarget = MirroredGoalBTransparencyTarget;
			this.MirroredKeyTransparency = MirroredKeyTransparency;
			this.MirroredKeyTransparencyTarget = MirroredKeyTransparencyTarget;
		}

		/// <summary>
		/// The configuration and targets must match exactly. Current transparencies, including the
		/// key's ExternalTransparencyOverride, count as unchanged while they are within 0.01 of the
		/// stored value. So a goal moving from 0.20 to 0.205 records nothing, while a move from
		/// 0.20 to 0.215 makes Equals return false.
		/// </summary>
		public bool Equals(World4Level3 level) {
			return
				this.MirroredModeConfiguration == level.MirroredModeConfiguration &&
				this.VeilTransparencyTarget == level.veilTransparencyTarget &&
				Math.Abs(this.GoalTransparency - level.goal.Transparency) < 0.01f &&
				this.GoalTransparencyTarget == level.goalTransparencyTarget &&
				Math.Abs(this.MirroredGoalATransparency - level.mirroredGoalA.Transparency) < 0.01f &&
				this.MirroredGoalATransparencyTarget == level.mirroredGoalATransparencyTarget &&
				Math.Abs(this.MirroredGoalBTransparency - level.mirroredGoalB.Transparency) < 0.01f &&
				this.MirroredGoalBTransparencyTarget == level.mirroredGoalBTransparencyTarget &&
				Math.Abs(this.MirroredKeyTransparency - level.mirroredKey.ExternalTransparencyOverride) < 0.01f &&
				this.MirroredKeyTransparencyTarget == level.mirroredKeyTransparencyTarget;
		}
	}
}
