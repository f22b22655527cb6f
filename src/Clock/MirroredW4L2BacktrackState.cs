/*
 * Holds one snapshot of a World4Level2's mirrored-mode configuration and the current and target
 * transparencies of its goal, mirrored goals and mirrored keys. For the mirrored button it keeps
 * only the current value, and for the veil, death ball and vortex only the targets. Reset
 * overwrites every value field and stamps the node with GameClock.BacktrackNow, so a recycled node
 * keeps nothing from its earlier use except Next, which the manager relinks. Equals tells the
 * manager whether the level has changed enough since this snapshot to record a new one.
 */
namespace TheBridge.Clock {
	using TheBridge.Levels;
	using Microsoft.Xna.Framework;
	using TheBridge.Levels.Hub;
	using System;
	using TheBridge.LevelObjects.Mechanics;
	using TheBridge.LevelObjects.Mechanics.Enums;
	using TheBridge.LevelObjects.Gravity;

	internal class MirroredW4L2BacktrackState {
		public float DeathBallTransparencyTarget;
		public float GoalTransparency;
		public float GoalTransparencyTarget;
		public float MirroredButtonTransparency;
		public float MirroredGoalATransparency;
		public float MirroredGoalATransparencyTarget;
		public float MirroredGoalBTransparency;
		public float MirroredGoalBTransparencyTarget;
		public float MirroredGoalCTransparency;
		public float MirroredGoalCTransparencyTarget;
		public float MirroredGoalDTransparency;
		public float MirroredGoalDTransparencyTarget;
		public int MirroredModeConfiguration;
		public float MirroredPrimaryKeyTransparency;
		public float MirroredPrimaryKeyTransparencyTarget;
		public float MirroredSecondaryKeyTransparency;
		public float MirroredSecondaryKeyTransparencyTarget;
		public float MirroredVortexTransparencyTarget;
		/// <summary>
		/// Link to the next older snapshot, either in the manager's list or in its trash list.
		/// </summary>
		public MirroredW4L2BacktrackState Next;
		/// <summary>
		/// Value of GameClock.BacktrackNow when Reset ran; PopAndSet compares it with the backtrack
		/// time to decide whether this snapshot lies in the rewound future.
		/// </summary>
		public long TimeStamp;
		public float VeilTransparencyTarget;

		public MirroredW4L2BacktrackState() {

		}

		/// <summary>
		/// All parameters are positional and most are float, so the manager's call must list them
		/// in exactly this order. This order differs from the field declaration order, so follow
		/// the parameter list and not the fields when adding a value.
		/// </summary>
		public void Reset(int MirroredModeConfiguration, float VeilTransparencyTarget, float MirroredButtonTransparency, float DeathBallTransparencyTarget, float MirroredVortexTransparencyTarget, float GoalTransparency, float GoalTransparencyTarget, float MirroredGoalATransparency, float MirroredGoalATransparencyTarget, float MirroredGoalBTransparency, float MirroredGoalBTransparencyTarget, float MirroredGoalCTransparency, float MirroredGoalCTransparencyTarget, float MirroredGoalDTransparency, float MirroredGoalDTransparencyTarget, float MirroredPrimaryKeyTransparency, float MirroredPrimaryKeyTransparencyTarget, float MirroredSecondaryKeyTransparency, float MirroredSecondaryKeyTransparencyTarget) {
			TimeStamp = GameClock.BacktrackNow;
			this.MirroredModeConfiguration = MirroredModeConfiguration;
			this.VeilTransparencyTarget = VeilTransparencyTarget;
			this.MirroredButtonTransparency = MirroredButtonTransparency;
			this.DeathBallTransparencyTarget = DeathBallTransparencyTarget;
			this.MirroredVortexTransparencyTarget = MirroredVortexTransparencyTarget;
			this.GoalTransparency = GoalTransparency;
			this.GoalTransparencyTarget = GoalTransparencyTarget;
			this.MirroredGoalATransparency = MirroredGoalATransparency;
			this.MirroredGoalATransparencyTarget = MirroredGoalATransparencyTarget;
			this.MirroredGoalBTransparency = MirroredGoalBTransparency;
			this.MirroredGoalBTransparencyTarget = MirroredGoalBTransparencyTarget;
			this.MirroredGoalCTransparency = MirroredGoalCTransparency;
			this.MirroredGoalCTransparencyTarget = MirroredGoalCTransparencyTarget;
			this.MirroredGoalDTransparency = MirroredGoalDTransparency;
			this.MirroredGoalDTransparencyTarget = MirroredGoalDTransparencyTarget;
			this.MirroredPrimaryKeyTransparency = MirroredPrimaryKeyTransparency;
			this.MirroredPrimaryKeyTransparencyTarget = MirroredPrimaryKeyTransparencyTarget;
			this.MirroredSecondaryKeyTransparency = MirroredSecondaryKeyTransparency;
			this.MirroredSecondaryKeyTransparencyTarget = MirroredSecondaryKeyTransparencyTarget;
		}

		/// <summary>
		/// The configuration and all targets must match exactly. Current transparencies, including
		/// the keys' ExternalTransparencyOverride, count as unchanged when they differ by less than
		/// 0.01: a goal moving from 0.500 to 0.505 adds no snapshot, while 0.500 to 0.511 does. The
		/// comparison is always against the stored snapshot, not the previous frame, so slow drift
		/// is recorded once it adds up to 0.01. This is an overload taking the level, not an
		/// override of object.Equals.
		/// </summary>
		public bool Equals(World4Level2 level) {
			return
				this.MirroredModeConfiguration == level.MirroredModeConfiguration &&
				this.VeilTransparencyTarget == level.veilTransparencyTarget &&
				Math.Abs(this.MirroredButtonTransparency - level.mirroredButton.Transparency) < 0.01f &&
				this.DeathBallTransparencyTarget == level.deathBallTransparencyTarget &&
				this.MirroredVortexTransparencyTarget == level.mirroredVortexTransparencyTarget &&
				Math.Abs(this.GoalTransparency - level.goal.Transparency) < 0.01f &&
				this.GoalTransparencyTarget == level.goalTransparencyTarget &&
				Math.Abs(this.MirroredGoalATransparency - level.mirroredGoalA.Transparency) < 0.01f &&
				this.MirroredGoalATransparencyTarget == level.mirroredGoalATransparencyTarget &&
				Math.Abs(this.MirroredGoalBTransparency - level.mirroredGoalB.Transparency) < 0.01f &&
				this.MirroredGoalBTransparencyTarget == level.mirroredGoalBTransparencyTarget &&
				Math.Abs(this.MirroredGoalCTransparency - level.mirroredGoalC.Transparency) < 0.01f &&
				this.MirroredGoalCTransparencyTarget == level.mirroredGoalCTransparencyTarget &&
				Math.Abs(this.MirroredGoalDTransparency - level.mirroredGoalD.Transparency) < 0.01f &&
				this.MirroredGoalDTransparencyTarget == level.mirroredGoalDTransparencyTarget &&
				Math.Abs(this.MirroredPrimaryKeyTransparency - level.mirroredPrimaryKey.ExternalTransparencyOverride) < 0.01f &&
				this.MirroredPrimaryKeyTransparencyTarget == level.mirroredPrimaryKeyTransparencyTarget &&
				Math.Abs(this.MirroredSecondaryKeyTransparency - level.mirroredSecondaryKey.ExternalTransparencyOverride) < 0.01f &&
				this.MirroredSecondaryKeyTransparencyTarget == level.mirroredSecondaryKeyTransparencyTarget;
		}
	}
}
