/*
 * Records and restores a World2Level2's mirrored-mode configuration and the current and target
 * transparencies of its death ball, button, key, goal and mirrored-configuration doors. Push puts
 * a snapshot on the front of the linked list States, so the list runs newest first. PopAndSet
 * drops every snapshot newer than GameClock.BacktrackNow and writes the newest remaining one back
 * into the level. Nodes removed by PopAndSet or Clear go onto the Trash list, and Push reuses them
 * before allocating new ones.
 */
namespace TheBridge.Clock {
	using TheBridge.Levels;
	using Microsoft.Xna.Framework;
	using TheBridge.Levels.Hub;
	using TheBridge.LevelObjects.Mechanics;
	using TheBridge.LevelObjects.Mechanics.Enums;
	using TheBridge.LevelObjects.Gravity;

	internal class MirroredW2L2BacktrackStateManager: IBacktrackStateManager {
		public MirroredW2L2BacktrackState States;
		public MirroredW2L2BacktrackState Trash;
		public World2Level2 level;

		public MirroredW2L2BacktrackStateManager(World2Level2 level) {
			this.level = level;
		}

		/// <summary>
		/// Returns every node to Trash one at a time; States ends null.
		/// </summary>
		public void Clear() {
			while (States != null) {
				MirroredW2L2BacktrackState temp = Trash;
				Trash = States;
				States = States.Next;
				Trash.Next = temp;
			}
		}

		public void Push() {
			// A snapshot is taken only when the list is empty or the head's Equals reports that
			// the level differs from it, so a level that does not change adds no nodes.
			if (States == null || !States.Equals(level)) {
				MirroredW2L2BacktrackState newState = null;
				if (Trash != null) {
					newState = Trash;
					Trash = Trash.Next;
					newState.Next = null;
				}
				else {
					newState = new MirroredW2L2BacktrackState();
				}
				// Arguments are positional and mostly float, so their order must match
				// MirroredW2L2BacktrackState.Reset's parameter list; a swap still compiles but
				// stores values in the wrong fields.
				newState.Reset(
					level.MirroredModeConfiguration,
					level.deathBall.Transparency,	
					level.DeathBallTransparencyTarget,
					level.VortexEffectTarget,
					level.button.Transparency,
					level.ButtonTransparencyTarget,
					level.key.ExternalTransparencyOverride,
					level.KeyTransparencyTarget,
					level.goal.Transparency,
					level.GoalTransparencyTarget,
					level.MirroredConfig0DoorLeft.Transparency,
					level.MirroredConfig0DoorLeftTransparencyTarget,
					level.MirroredConfig0DoorRight.Transparency,
					level.MirroredConfig0DoorRightTransparencyTarget,
					level.MirroredConfig1Door.Transparency,
					level.MirroredConfig1DoorTransparencyTarget,
					level.MirroredConfig2Door.Transparency,
					level.MirroredConfig2DoorTransparencyTarget,
					level.MirroredConfig3Door.Transparency,
					level.MirroredConfig3DoorTransparencyTarget,
					level.MirroredConfig4DoorLeft.Transparency,
					level.MirroredConfig4DoorLeftTransparencyTarget,
					level.MirroredConfig4DoorRight.Transparency,
					level.MirroredConfig4DoorRightTransparencyTarget
				);
				MirroredW2L2BacktrackState oldHead = States;
				States = newState;
				States.Next = oldHead;
			}
		}

		public void PopAndSet() {
			bool flag = false;
			MirroredW2L2BacktrackState temp = null;
			// Snapshots stamped after BacktrackNow are popped onto Trash. With stamps 50, 40, 30
			// and BacktrackNow 35, the nodes stamped 50 and 40 go to Trash and the one stamped 30
			// is applied.
			while (States != null && States.TimeStamp > GameClock.BacktrackNow) {
				flag = true;
				temp = States;
				States = States.Next;
				temp.Next = Trash;
				Trash = temp;
			}
			// The applied snapshot stays on the list for later calls. If the loop emptied States,
			// temp is the last node popped and its values are still applied.
			if (States != null && States.TimeStamp <= GameClock.BacktrackNow) {
				flag = true;
				temp = States;
			}
			if (flag) {
				level.MirroredModeConfiguration = temp.MirroredModeConfiguration;
				
				// The chain link and chain get the death ball's stored transparency, because no
				// separate values are recorded for them.
				level.deathBall.Transparency = temp.DeathBallTransparency;
				level.chainLink.Transparency = temp.DeathBallTransparency;
				level.chain.Transparency = temp.DeathBallTransparency;
				level.DeathBallTransparencyTarget = temp.DeathBallTransparencyTarget;
				level.VortexEffectTarget = temp.VortexEffectTarget;
				level.button.Transparency = temp.ButtonTransparency;
				level.ButtonTransparencyTarget = temp.ButtonTransparencyTarget;
				level.key.ExternalTransparencyOverride = temp.KeyTransparency;
				level.KeyTransparencyTarget = temp.KeyTransparencyTarget;
				level.goal.Transparency = temp.GoalTransparency;
				level.GoalTransparencyTarget = temp.GoalTransparencyTarget;

				level.MirroredConfig0DoorLeft.Transparency = temp.MirroredConfig0DoorLeftTransparency;
				level.MirroredConfig0DoorLeftTransparencyTarget = temp.MirroredConfig0DoorLeftTransparencyTarget;
				level.MirroredConfig0DoorRight.Transparency = temp.MirroredConfig0DoorRightTransparency;
				level.MirroredConfig0DoorRightTransparencyTarget = temp.MirroredConfig0DoorRightTransparencyTarget;
				level.MirroredConfig1Door.Transparency = temp.MirroredConfig1DoorTransparency;
				level.MirroredConfig1DoorTransparencyTarget = temp.MirroredConfig1DoorTransparencyTarget;
				level.MirroredConfig2Door.Transparency = temp.MirroredConfig2DoorTransparency;
				level.MirroredConfig2DoorTransparencyTarget = temp.MirroredConfig2DoorTransparencyTarget;
				level.MirroredConfig3Door.Transparency = temp.MirroredConfig3DoorTransparency;
				level.MirroredConfig3DoorTransparencyTarget = temp.MirroredConfig3DoorTransparencyTarget;
				level.MirroredConfig4DoorLeft.Transparency = temp.MirroredConfig4DoorLeftTransparency;
				level.MirroredConfig4DoorLeftTransparencyTarget = temp.MirroredConfig4DoorLeftTransparencyTarget;
				level.MirroredConfig4DoorRight.Transparency = temp.MirroredConfig4DoorRightTransparency;
				level.MirroredConfig4DoorRightTransparencyTarget = temp.MirroredConfig4DoorRightTransparencyTarget;
			}
		}
	}
}
