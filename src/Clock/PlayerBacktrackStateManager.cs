/*
 * Records the player's state over time in three separate newest-first linked lists and rewinds it.
 * One list holds body position, rotation and velocities; one holds flags such as inversion, layer
 * depth, state, facing and the containing trigger region; one holds force, torque and two gravity
 * entries. Push adds to each list independently, only when that list's head no longer matches the
 * player, so the lists grow at different rates. PopAndSet rewinds all three to
 * GameClock.BacktrackNow and applies each list's newest remaining snapshot. Spent nodes cycle
 * through per-list trash lists, pre-filled at construction, and CheckPurge thins the two counted
 * lists once they grow large.
 */
using System;
using System.IO.IsolatedStorage;
using TheBridge.Levels;
using Microsoft.Xna.Framework;
using TheBridge.Levels.Hub;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.Gravity;

namespace TheBridge.Clock {
	internal class PlayerBacktrackStateManager: IBacktrackStateManager {

		/// <summary>
		/// These counts track only the lengths of CommonStates and ActiveMovementStates; the
		/// uncommon list is neither counted nor purged.
		/// </summary>
		public int ActiveMovementStatesCount = 0;
		public int CommonStatesCount = 0;
		public PlayerActiveMovementState ActiveMovementStates;

		public PlayerActiveMovementState ActiveMovementTrash;
		
		public PlayerCommonState CommonStates;
		public PlayerCommonState CommonTrash;

		public PlayerUncommonState UncommonStates;
		public PlayerUncommonState UncommonTrash;

		/// <summary>
		/// The constructor does not set this field, so it must be assigned before Push or PopAndSet
		/// runs.
		/// </summary>
		public Player player;

		public PlayerBacktrackStateManager() {
			TotalMemoryReset();
		}

		/// <summary>
		/// Drops all lists without returning their nodes to trash, so later Push calls allocate
		/// fresh nodes.
		/// </summary>
		public void SoftMemoryReset() {
			ActiveMovementStates = null;
			ActiveMovementTrash = null;
			CommonStates = null;
			CommonTrash = null;
			UncommonStates = null;
			UncommonTrash = null;

			ActiveMovementStatesCount = 0;
			CommonStatesCount = 0;
		}

		/// <summary>
		/// Pre-allocates 1500 active-movement, 1500 common and 300 uncommon nodes onto the trash
		/// lists so that early Push calls reuse nodes instead of allocating.
		/// </summary>
		public void TotalMemoryReset() {
			SoftMemoryReset();
			for (int i = 0; i < 1500; i++) {
				PlayerActiveMovementState s = new PlayerActiveMovementState();
				s.Next = ActiveMovementTrash;
				ActiveMovementTrash = s;
			}
			for (int i = 0; i < 1500; i++) {
				PlayerCommonState s = new PlayerCommonState();
				s.Next = CommonTrash;
				CommonTrash = s;
			}
			for (int i = 0; i < 300; i++) {
				PlayerUncommonState s = new PlayerUncommonState();
				s.Next = UncommonTrash;
				UncommonTrash = s;
			}
		}

		/// <summary>
		/// Moves every recorded node back to its trash list and zeroes both counts.
		/// </summary>
		public void Clear() {
			CommonStatesCount = 0;
			ActiveMovementStatesCount = 0;
			while (CommonStates != null) {
				PlayerCommonState temp = CommonTrash;
				CommonTrash = CommonStates;
				CommonStates = CommonStates.Next;
				CommonTrash.Next = temp;
			}
			while (UncommonStates != null) {
				PlayerUncommonState temp = UncommonTrash;
				UncommonTrash = UncommonStates;
				UncommonStates = UncommonStates.Next;
				UncommonTrash.Next = temp;
			}
			while (ActiveMovementStates != null) {
				PlayerActiveMovementState temp = ActiveMovementTrash;
				ActiveMovementTrash = ActiveMovementStates;
				ActiveMovementStates = ActiveMovementStates.Next;
				ActiveMovementTrash.Next = temp;
			}
		}

		/// <summary>
		/// Runs only when a counted list passes 25000 entries and its trash is empty. It walks the
		/// newest-first list and keeps the newest 10% and the oldest 5% untouched. In between, it
		/// removes a node that is less than 600000 stamp units older than the last kept node, and
		/// also removes every 100th position. With 30000 entries, start is 3000 and end is 28500,
		/// so positions 3001 to 28499 may be removed.
		/// </summary>
		private void CheckPurge() {
			if (CommonStatesCount > 25000 && CommonTrash == null) {
				int start = (int)(.1f * CommonStatesCount);
				int end = (int)(.95f * CommonStatesCount);
				int iteration = 0;
				PlayerCommonState p = CommonStates;
				PlayerCommonState lastP = null;
				while (p != null) {
					PlayerCommonState nextP = p.Next;
					// lastP cannot be null here, because positions 0 through start are always
					// kept. lastP is the last kept node, so the gap is measured from it rather
					// than from a removed neighbour.
					if (iteration > start && iteration < end && (lastP.TimeStamp - p.TimeStamp < 600000 || iteration % 100 == 0)) {
						lastP.Next = p.Next;
						p.Next = CommonTrash;
						CommonTrash = p;
						CommonStatesCount--;
					}
					else {
						lastP = p;
					}
					p = nextP;
					iteration++;
				}
			}

			if (ActiveMovementStatesCount > 25000 && ActiveMovementTrash == null) {
				int start = (int)(.1f * ActiveMovementStatesCount);
				int end = (int)(.95f * ActiveMovementStatesCount);
				int iteration = 0;
				PlayerActiveMovementState p = ActiveMovementStates;
				PlayerActiveMovementState lastP = null;
				while (p != null) {
					PlayerActiveMovementState nextP = p.Next;
					if (iteration > start && iteration < end && (lastP.TimeStamp - p.TimeStamp < 600000 || iteration % 100 == 0)) {
						lastP.Next = p.Next;
						p.Next = ActiveMovementTrash;
						ActiveMovementTrash = p;
						ActiveMovementStatesCount--;
					}
					else {
						lastP = p;
					}
					p = nextP;
					iteration++;
				}
			}
		}

		public void Push() {
			if (TimeBacktracker.IsDisabled())
				return;
			CheckPurge();
			// Nothing is recorded while the player is Sleeping, WakingUp or BeingDrawn.
			if (player.state != PlayerState.Sleeping && player.state != PlayerState.WakingUp && player.state != PlayerState.BeingDrawn) {
				if (CommonStates == null || !CommonStates.Equals(player)) {
					PlayerCommonState newState = null;
					if (CommonTrash != null) {
						newState = CommonTrash;
						CommonTrash = CommonTrash.Next;
						newState.Next = null;
					}
					else {
						newState = new PlayerCommonState();
					}
					newState.Reset(
						player.body.Position
						, player.body.Rotation
						, player.body.LinearVelocity
						, player.body.AngularVelocity
					);
					PlayerCommonState oldHead = CommonStates;
					CommonStates = newState;
					CommonStates.Next = oldHead;
					CommonStatesCount++;
				}
				if (UncommonStates == null || !UncommonStates.Equals(player)) {
					PlayerUncommonState newState = null;
					if (UncommonTrash != null) {
						newState = UncommonTrash;
						UncommonTrash = UncommonTrash.Next;
						newState.Next = null;
					}
					else {
						newState = new PlayerUncommonState();
					}
					// A null ContainingETR is stored as index -1, which PopAndSet treats as no
					// region.
					newState.Reset(
						player.body.Inverted
						, player.LayerDepth
						, player.state
						, player.FacingRight
						, player.ContainingETR == null ? -1 : player.ContainingETR.StaticListIndex
						, player.body.Enabled
						, player.lastStateSwitch
					);
					PlayerUncommonState oldHead = UncommonStates;
					UncommonStates = newState;
					UncommonStates.Next = oldHead;
				}
				if (ActiveMovementStates == null || !ActiveMovementStates.Equals(player)) {
					PlayerActiveMovementState newState = null;
					if (ActiveMovementTrash != null) {
						newState = ActiveMovementTrash;
						ActiveMovementTrash = ActiveMovementTrash.Next;
						newState.Next = null;
					}
					else {
						newState = new PlayerActiveMovementState();
					}
					newState.Reset(
						player.body.Force
						, player.body.Torque
						, player.level.physicsSimulator.Gravity[0]
						, player.level.physicsSimulator.Gravity[5]
					);
					PlayerActiveMovementState oldHead = ActiveMovementStates;
					ActiveMovementStates = newState;
					ActiveMovementStates.Next = oldHead;
					ActiveMovementStatesCount++;
				}
			}
		}

		/// <summary>
		/// Each list is rewound separately, because a list gains a snapshot only when its own
		/// values change. A list's newest remaining snapshot may therefore be much older than
		/// BacktrackNow, and it is still applied.
		/// </summary>
		public void PopAndSet() {
			bool flag = false;
			PlayerCommonState tempState = null;
			bool tempFlag = false;
			PlayerUncommonState uncommonTempState = null;
			bool activeFlag = false;
			PlayerActiveMovementState activeTempState = null;
			while (CommonStates != null && CommonStates.TimeStamp > GameClock.BacktrackNow) {
				flag = true;
				tempState = CommonStates;
				CommonStates = CommonStates.Next;
				tempState.Next = CommonTrash;
				CommonTrash = tempState;
				CommonStatesCount--;
			}
			if (CommonStates != null && CommonStates.TimeStamp <= GameClock.BacktrackNow) {
				flag = true;
				tempState = CommonStates;
			}
			while (UncommonStates != null && UncommonStates.TimeStamp > GameClock.BacktrackNow) {
				tempFlag = true;
				uncommonTempState = UncommonStates;
				UncommonStates = UncommonStates.Next;
				uncommonTempState.Next = UncommonTrash;
				UncommonTrash = uncommonTempState;
			}
			if (UncommonStates != null && UncommonStates.TimeStamp <= GameClock.BacktrackNow) {
				tempFlag = true;
				uncommonTempState = UncommonStates;
			}
			while (ActiveMovementStates != null && ActiveMovementStates.TimeStamp > GameClock.BacktrackNow) {
				activeFlag = true;
				activeTempState = ActiveMovementStates;
				ActiveMovementStates = ActiveMovementStates.Next;
				activeTempState.Next = ActiveMovementTrash;
				ActiveMovementTrash = activeTempState;
				ActiveMovementStatesCount--;
			}
			if (ActiveMovementStates != null && ActiveMovementStates.TimeStamp <= GameClock.BacktrackNow) {
				activeFlag = true;
				activeTempState = ActiveMovementStates;
			}
			if (flag) {
				// In the hub world, when HubContentManager.HasLoadedBasement() is false and the
				// restored position has Y above 600 and X between 0 and 1200, the backtrack is
				// ended instead. The method then returns before restoring anything, including the
				// uncommon and active-movement values and the death-time reset.
				if (player.level != null && LevelTitleHelper.IsHubWorld(player.level.levelTitle) && tempState.Position.Y > 600 && tempState.Position.X > 0 && tempState.Position.X < 1200 && !HubContentManager.HasLoadedBasement()) {
					TimeBacktracker.ForceEnd();
					return;
				}
				player.body.Position = tempState.Position;
				player.body.Rotation = tempState.Rotation;
				player.body.LinearVelocity = tempState.LinearVelocity;
				player.previousVelocity = tempState.LinearVelocity;
				player.body.AngularVelocity = tempState.AngularVelocity;
			}
			if (tempFlag) {
				player.LayerDepth = uncommonTempState.LayerDepth;
				player.body.Enabled = uncommonTempState.Enabled;
				player.body.Inverted = uncommonTempState.Inverted;
				player.state = uncommonTempState.State;
				player.FacingRight = uncommonTempState.FacingRight;
				player.lastStateSwitch = uncommonTempState.LastStateSwitch;
				// The region is re-applied only when one was recorded and its index differs from
				// player.lastETRIndexApplied, so rewinding inside the same region does not apply
				// it again.
				if (uncommonTempState.ContainingETRIndex != -1 && uncommonTempState.ContainingETRIndex != player.lastETRIndexApplied) {
					EscherianTriggerRegion newETR = EscherianTriggerRegion.AllRegions[uncommonTempState.ContainingETRIndex];
					player.ContainingETR = newETR;
					if (player.ContainingETR != null) {
						// LayerDepth is saved before ApplyToDynamicBody and restored after it, so
						// the snapshot's depth, set above, is the one that remains.
						float oldLayerDepth = player.LayerDepth;
						player.ContainingETR.ApplyToDynamicBody(player);
						player.LayerDepth = oldLayerDepth;
						player.lastETRIndexApplied = uncommonTempState.ContainingETRIndex;
					}
				}
			}
			if (activeFlag) {
				player.body.Force = activeTempState.Force;
				player.body.Torque = activeTempState.Torque;
				player.level.physicsSimulator.Gravity[0] = activeTempState.NormalGravity;
				player.level.physicsSimulator.Gravity[5] = activeTempState.OffsetGravity;
			}

			// Runs on every call that does not end early at the hub check, even when no snapshot
			// was applied.
			player.ResetDeathTime();

			// Once all three lists are empty there is no older state to rewind to, so the
			// backtrack is ended.
			if (CommonStates == null && UncommonStates == null && ActiveMovementStates == null) {
				TimeBacktracker.ForceEnd();
			}
		}
	}
}
