/*
 * Keeps a newest-first linked list of World4Level2 snapshots and restores them when time is
 * rewound. Push prepends a snapshot only when the list is empty or the newest one's Equals finds
 * that the level changed. PopAndSet moves snapshots stamped after GameClock.BacktrackNow onto the
 * Trash list and writes the newest remaining one back into the level, leaving it listed. Clear and
 * PopAndSet feed Trash, and Push reuses its nodes before allocating.
 */
namespace TheBridge.Clock {
	using TheBridge.Levels;
	using Microsoft.Xna.Framework;
	using TheBridge.Levels.Hub;
	using TheBridge.LevelObjects.Mechanics;
	using TheBridge.LevelObjects.Mechanics.Enums;
	using TheBridge.LevelObjects.Gravity;

	internal class MirroredW4L2BacktrackStateManager: IBacktrackStateManager {
		public MirroredW4L2BacktrackState States;
		public MirroredW4L2BacktrackState Trash;
		public World4Level2 level;

		public MirroredW4L2BacktrackStateManager(World4Level2 level) {
			this.level = level;
		}

		public void Clear() {
			while (States != null) {
				MirroredW4L2BacktrackState temp = Trash;
				Trash = States;
				States = States.Next;
				Trash.Next = temp;
			}
		}

		public void Push() {
			if (States == null || !States.Equals(level)) {
				MirroredW4L2BacktrackState newState = null;
				if (Trash != null) {
					newState = Trash;
					Trash = Trash.Next;
					newState.Next = null;
				}
				else {
					newState = new MirroredW4L2BacktrackState();
				}
				// The order must match MirroredW4L2BacktrackState.Reset's parameters; the keys'
				// ExternalTransparencyOverride fills the key transparency slots.
				newState.Reset(
					level.MirroredModeConfiguration,
					level.veilTransparencyTarget,
					level.mirroredButton.Transparency,
					level.deathBallTransparencyTarget,
					level.mirroredVortexTransparencyTarget,
					level.goal.Transparency,
					level.goalTransparencyTarget,
					level.mirroredGoalA.Transparency,
					level.mirroredGoalATransparencyTarget,
					level.mirroredGoalB.Transparency,
					level.mirroredGoalBTransparencyTarget,
					level.mirroredGoalC.Transparency,
					level.mirroredGoalCTransparencyTarget,
					level.mirroredGoalD.Transparency,
					level.mirroredGoalDTransparencyTarget,
					level.mirroredPrimaryKey.ExternalTransparencyOverride,
					level.mirroredPrimaryKeyTransparencyTarget,
					level.mirroredSecondaryKey.ExternalTransparencyOverride,
					level.mirroredSecondaryKeyTransparencyTarget
				);
				MirroredW4L2BacktrackState oldHead = States;
				States = newState;
				States.Next = oldHead;
			}
		}

		public void PopAndSet() {
			bool flag = false;
			MirroredW4L2BacktrackState temp = null;
			// If every snapshot is newer than BacktrackNow, the list empties and temp is left on
			// the oldest one popped, whose values are still applied.
			while (States != null && States.TimeStamp > GameClock.BacktrackNow) {
				flag = true;
				temp = States;
				States = States.Next;
				temp.Next = Trash;
				Trash = temp;
			}
			if (States != null && States.TimeStamp <= GameClock.BacktrackNow) {
				flag = true;
				temp = States;
			}
			if (flag) {
				level.MirroredModeConfiguration = temp.MirroredModeConfiguration;

				// The ball's transparency is not stored but derived from the button's. The button
				// range 0.30 to 1 maps linearly onto 0.3333 to 1, so 0.65 gives (0.65 − 0.30) /
				// 0.70 = 0.5, and 0.3333 + 0.5 × 0.6667 ≈ 0.6667. MathHelper.Lerp does not clamp,
				// so a button value below 0.30 gives a ball value below 0.3333.
				level.ball.Transparency = MathHelper.Lerp(.3333f, 1f, (temp.MirroredButtonTransparency - .30f) / .70f);
				level.mirroredButton.Transparency = temp.MirroredButtonTransparency;
				level.deathBallTransparencyTarget = temp.DeathBallTransparencyTarget;
				level.veilTransparencyTarget = temp.VeilTransparencyTarget;
				level.mirroredVortexTransparencyTarget = temp.MirroredVortexTransparencyTarget;
				level.goal.Transparency = temp.GoalTransparency;
				level.goalTransparencyTarget = temp.GoalTransparencyTarget;
				level.mirroredGoalA.Transparency = temp.MirroredGoalATransparency;
				level.mirroredGoalATransparencyTarget = temp.MirroredGoalATransparencyTarget;
				level.mirroredGoalB.Transparency = temp.MirroredGoalBTransparency;
				level.mirroredGoalBTransparencyTarget = temp.MirroredGoalBTransparencyTarget;
				level.mirroredGoalC.Transparency = temp.MirroredGoalCTransparency;
				level.mirroredGoalCTransparencyTarget = temp.MirroredGoalCTransparencyTarget;
				level.mirroredGoalD.Transparency = temp.MirroredGoalDTransparency;
				level.mirroredGoalDTransparencyTarget = temp.MirroredGoalDTransparencyTarget;
				level.mirroredPrimaryKey.ExternalTransparencyOverride = temp.MirroredPrimaryKeyTransparency;
				level.mirroredPrimaryKeyTransparencyTarget = temp.MirroredPrimaryKeyTransparencyTarget;
				level.mirroredSecondaryKey.ExternalTransparencyOverride = temp.MirroredSecondaryKeyTransparency;
				level.mirroredSecondaryKeyTransparencyTarget = temp.MirroredSecondaryKeyTransparencyTarget;
			}
		}
	}
}
