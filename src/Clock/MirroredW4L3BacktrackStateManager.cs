/*
 * Rewinds a World4Level3's mirrored-mode state using a newest-first linked list of snapshots. Push
 * records a snapshot only when the list is empty or the head's Equals reports a change, and it
 * takes a node from Trash when one is available. PopAndSet discards snapshots newer than
 * GameClock.BacktrackNow onto Trash and copies the newest remaining one back into the level.
 */
namespace TheBridge.Clock {
	using TheBridge.Levels;
	using Microsoft.Xna.Framework;
	using TheBridge.Levels.Hub;
	using TheBridge.LevelObjects.Mechanics;
	using TheBridge.LevelObjects.Mechanics.Enums;
	using TheBridge.LevelObjects.Gravity;

	internal class MirroredW4L3BacktrackStateManager: IBacktrackStateManager {
		public MirroredW4L3BacktrackState States;
		public MirroredW4L3BacktrackState Trash;
		public World4Level3 level;

		public MirroredW4L3BacktrackStateManager(World4Level3 level) {
			this.level = level;
		}

		/// <summary>
		/// Returns every snapshot to Trash so later Push calls reuse them; States ends null.
		/// </summary>
		public void Clear() {
			while (States != null) {
				MirroredW4L3BacktrackState temp = Trash;
				Trash = States;
				States = States.Next;
				Trash.Next = temp;
			}
		}

		public void Push() {
			if (States == null || !States.Equals(level)) {
				MirroredW4L3BacktrackState newState = null;
				if (Trash != null) {
					newState = Trash;
					Trash = Trash.Next;
					newState.Next = null;
				}
				else {
					newState = new MirroredW4L3BacktrackState();
				}
				newState.Reset(
					level.MirroredModeConfiguration,
					level.veilTransparencyTarget,
					level.goal.Transparency,
					level.goalTransparencyTarget,
					level.mirroredGoalA.Transparency,
					level.mirroredGoalATransparencyTarget,
					level.mirroredGoalB.Transparency,
					level.mirroredGoalBTransparencyTarget,
					level.mirroredKey.ExternalTransparencyOverride,
					level.mirroredKeyTransparencyTarget
				);
				MirroredW4L3BacktrackState oldHead = States;
				States = newState;
				States.Next = oldHead;
			}
		}

		public void PopAndSet() {
			bool flag = false;
			MirroredW4L3BacktrackState temp = null;
			// Stamps run newest first, so the loop stops at the first snapshot at or before
			// BacktrackNow. For stamps 90, 70, 60 and BacktrackNow 75, only the node stamped 90 is
			// popped and the one stamped 70 is applied.
			while (States != null && States.TimeStamp > GameClock.BacktrackNow) {
				flag = true;
				temp = States;
				States = States.Next;
				temp.Next = Trash;
				Trash = temp;
			}
			// The chosen snapshot stays on States. If States emptied, temp is the last popped node
			// and is still applied.
			if (States != null && States.TimeStamp <= GameClock.BacktrackNow) {
				flag = true;
				temp = States;
			}
			if (flag) {
				level.MirroredModeConfiguration = temp.MirroredModeConfiguration;
				level.veilTransparencyTarget = temp.VeilTransparencyTarget;
				level.goal.Transparency = temp.GoalTransparency;
				level.goalTransparencyTarget = temp.GoalTransparencyTarget;
				level.mirroredGoalA.Transparency = temp.MirroredGoalATransparency;
				level.mirroredGoalATransparencyTarget = temp.MirroredGoalATransparencyTarget;
				level.mirroredGoalB.Transparency = temp.MirroredGoalBTransparency;
				level.mirroredGoalBTransparencyTarget = temp.MirroredGoalBTransparencyTarget;
				level.mirroredKey.ExternalTransparencyOverride = temp.MirroredKeyTransparency;
				level.mirroredKeyTransparencyTarget = temp.MirroredKeyTransparencyTarget;
			}
		}
	}
}
