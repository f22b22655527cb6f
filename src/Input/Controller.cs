/*
 * Turns gamepad state into a per-update bit packet of game actions and drives controller rumble.
 * Update limits device polling to about fifteen times a second, advances its frame counters, and
 * then calls GetActions, which rebuilds packet from zero out of the pad's buttons, sticks and
 * triggers. Callers read that packet through Contains, ContainsAsBool and ContainsAnyKey, so every
 * read reflects the most recent GetActions call. Menu actions fire on the press edge, tracked by
 * per-action previous flags, and directional selection also repeats while held. Rotation strength
 * is packed as a three-bit level, and a ten-step input sequence is tracked alongside and reported
 * once through KomaniActive.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TheBridge.Input.Enums;
using TheBridge.Rendering;
using TheBridge.Clock;
using TheBridge.Screens;

namespace TheBridge.Input
{
	internal class Controller
	{
		/// <summary>
		/// Keyboard bindings, held as statics so every Controller instance shares the same values.
		/// </summary>
		public static Keys CustomWalkLeft = Keys.A;
		public static Keys CustomWalkRight = Keys.D;
		public static Keys CustomRotateCounterClockwise = Keys.Left;
		public static Keys CustomRotateClockwise = Keys.Right;
		public static Keys CustomOpenDoorAndInvert = Keys.W;
		public static Keys CustomBacktrack = Keys.Space;

		/// <summary>
		/// Shoulder-button ramps in the range 0 to 1. Each GetActions call with the shoulder held
		/// adds 0.04, and releasing both the shoulder and its trigger resets the ramp to 0.
		/// </summary>
		private float rotationLeftValue = 0;
		private float rotationRightValue = 0;
		private readonly RumblePack rumblePack;

		public bool IsUsingController;

		public static bool EnableRumbling = true;
		public static bool EnableTilt = true;
		public static bool InvertTilt = true;
		public static bool FoundController = false;

		/// <summary>
		/// This class only ever sets the flag to true, whenever packet differs from the previous
		/// GetActions result.
		/// </summary>
		public static bool HasMadeInput = true;
		/// <summary>
		/// Only element 0 is read in this class, as a gate that makes both static query methods
		/// return false while it is false.
		/// </summary>
		private static bool[] HasEverNotMadeInputOnController = new bool[4];

		public Controller()
		{
			packet = 0;
			previousPacket = 0;
			rumblePack = new RumblePack();
			CheckAndSetActive();
			IsUsingController = true;

			updateCycle = 0;
			lastSelectionMovement = 0;
			lastSelect = 0;
			previousPause = false;
			previousSelect = false;
			previousSelectDown = false;
			previousSelectLeft = false;
			previousSelectRight = false;
			previousSelectUp = false;
			previousGoBack = false;
			previousDoorOrInvert = false;
			// Starting far in the past makes the first Update's elapsed-time check pass, so
			// devices are polled on the first frame.
			lastControllerUpdateTime = -100000000;
		}

		private void CheckAndSetActive()
		{
		}

		/// <summary>
		/// Sequence matched by LogKonami. The last two steps are fed by the B button (RightTrigger)
		/// and the A button (LeftTrigger) in GetActions, not by the real triggers.
		/// </summary>
		private static readonly TheBridge.Input.Enums.ActionType[] konamiCode = new ActionType[]
		{
			ActionType.SelectionUp,
			ActionType.SelectionUp,
			ActionType.SelectionDown,
			ActionType.SelectionDown,
			ActionType.SelectionLeft,
			ActionType.SelectionRight,
			ActionType.SelectionLeft,
			ActionType.SelectionRight,
			ActionType.RightTrigger,
			ActionType.LeftTrigger
		};

		public static bool IsControllerDoingAnyAction()
		{
			if (!HasEverNotMadeInputOnController[0])
				return false;
			var gamePadState = GamePad.GetState();
			var capabilities = GamePad.GetCapabilities();

			if (!gamePadState.IsConnected || capabilities.GamePadType != GamePadType.GamePad)
				return false;

			// Looser than IsControllerPressingAnyButton: any stick axis or trigger at 0.3 or
			// beyond also counts.
			return IsControllerPressingAnyButton() ||
				   Math.Abs(gamePadState.ThumbSticks.Left.X) >= 0.3f ||
				   Math.Abs(gamePadState.ThumbSticks.Right.Y) >= 0.3f ||
				   Math.Abs(gamePadState.ThumbSticks.Left.Y) >= 0.3f ||
				   Math.Abs(gamePadState.ThumbSticks.Right.X) >= 0.3f ||
				   gamePadState.Triggers.Left >= 0.3f ||
				   gamePadState.Triggers.Right >= 0.3f;
		}

		public static bool IsControllerPressingAnyButton()
		{
			if (!HasEverNotMadeInputOnController[0])
				return false;
			var gamePadState = GamePad.GetState();
			var capabilities = GamePad.GetCapabilities();

			// Sticks need a squared length above 0.95 (length about 0.975) and triggers 0.95 or
			// more, so only near-full deflection counts as a press.
			return gamePadState.IsConnected &&
				   capabilities.GamePadType == GamePadType.GamePad &&
				   (
					   gamePadState.IsButtonDown(Buttons.LeftShoulder) ||
					   gamePadState.IsButtonDown(Buttons.RightShoulder) ||
					   gamePadState.IsButtonDown(Buttons.Start) ||
					   gamePadState.IsButtonDown(Buttons.Back) ||
					   gamePadState.IsButtonDown(Buttons.A) ||
					   gamePadState.IsButtonDown(Buttons.B) ||
					   gamePadState.IsButtonDown(Buttons.X) ||
					   gamePadState.IsButtonDown(Buttons.Y) ||
					   gamePadState.IsButtonDown(Buttons.DPadDown) ||
					   gamePadState.IsButtonDown(Buttons.DPadLeft) ||
					   gamePadState.IsButtonDown(Buttons.DPadRight) ||
					   gamePadState.IsButtonDown(Buttons.DPadUp) ||
					   gamePadState.ThumbSticks.Left.LengthSquared() > 0.95f ||
					   gamePadState.ThumbSticks.Right.LengthSquared() > 0.95f ||
					   gamePadState.Triggers.Left >= 0.95f ||
					   gamePadState.Triggers.Right >= 0.95f
				   );
		}

		public void StopRummbling()
		{
			rumblePack.ClearRumble();
		}

		/// <summary>
		/// Time of the last device poll, in the tick units of GameClock.DTNow.
		/// </summary>
		private long lastControllerUpdateTime;

		public virtual void Update()
		{
			// TicksPerSecond / 15 is about 666,666 ticks, so GamePad and Keyboard are refreshed at
			// most about fifteen times a second, while GetActions still runs on every call.
			if (GameClock.DTNow - lastControllerUpdateTime > TimeSpan.TicksPerSecond / 15)
			{
				GamePad.Update();
				Keyboard.Update();
				lastControllerUpdateTime = GameClock.DTNow;
			}

			CheckAndSetActive();

			// When not on a controller, Rumble(0, 0, 0) ends up sending a zero-strength rumble so
			// the motors stay quiet.
			if (IsUsingController)
				rumblePack.Update();
			else
				Rumble(0, 0, 0);

			// Pauses when a pad that was once used is no longer connected, but only after the game
			// has started and more than two seconds of GameClock.Now have passed.
			if (StartScreen.HasStartedGame && FoundController && !GamePad.GetState().IsConnected && GameClock.Now > 2 * TimeSpan.TicksPerSecond)
				GameElements.GameWorld.screens.Pause();

			// The counters are advanced before GetActions, so the repeat and Konami checks there
			// see this frame's values.
			updateCycle++;
			lastSelectionMovement++;
			lastSelect++;
			GetActions();
		}

		public bool ContainsAnyKey()
		{
			return packet != 0;
		}

		/// <summary>
		/// Advances at most once per update cycle, so two matches in the same frame count as one
		/// step. A wrong action resets progress to 0, and an index past the end wraps to 0 before
		/// comparing.
		/// </summary>
		private void LogKonami(TheBridge.Input.Enums.ActionType actionType)
		{
			if (lastKonamiUpdateFrame == updateCycle)
				return;
			lastKonamiUpdateFrame = updateCycle;
			if (konamiIndex > konamiCode.Length - 1)
				konamiIndex = 0;
			if (konamiCode[konamiIndex] == actionType)
				konamiIndex++;
			else
				konamiIndex = 0;
		}

		/// <summary>
		/// Reports a completed sequence only once: the index is reset to 0 as soon as true is
		/// returned.
		/// </summary>
		public bool KomaniActive()
		{
			if (konamiIndex == konamiCode.Length)
			{
				konamiIndex = 0;
				return true;
			}
			return false;
		}

		private int konamiIndex;
		private int lastKonamiUpdateFrame;

		/// <summary>
		/// Action bits rebuilt each GetActions call: 1 up, 2 down, 4 left, 8 right, 16 select, 32
		/// go back, 64 B or Y held, 128 A held, 1024 pause, 32768 door or invert, 65536 move right,
		/// 131072 move left, bits 25 to 27 right rotation level and bits 28 to 30 left rotation
		/// level.
		/// </summary>
		private uint packet;
		private uint previousPacket;
		private int lastSelect;
		/// <summary>
		/// Updates since the last directional selection fired. All four directions share it, so a
		/// repeat in one direction also delays repeats in the others.
		/// </summary>
		private int lastSelectionMovement;

		private int updateCycle;

		/// <summary>
		/// Each flag is true while its action's input is still held after firing, which stops it
		/// from firing again until the input is released.
		/// </summary>
		private bool previousDoorOrInvert;
		private bool previousGoBack;
		private bool previousPause;
		private bool previousSelect;
		private bool previousSelectDown;
		private bool previousSelectLeft;
		private bool previousSelectRight;
		private bool previousSelectUp;

		public void GetActions()
		{
			// With the window inactive, packet is emptied but the previous flags and
			// previousPacket keep their values.
			if (!GameElements.GameWorld.IsWindowActive)
			{
				packet = 0;
				return;
			}

			packet = 0;

			var gamePadState = GamePad.GetState();

			var capabilities = GamePad.GetCapabilities();

			// Pad input is read only when the pad reports the standard gamepad type or is
			// disconnected.
			if (capabilities.GamePadType == GamePadType.GamePad || !gamePadState.IsConnected)
			{
				bool containsDown = false;
				if (gamePadState.IsButtonDown(Buttons.DPadDown) || gamePadState.ThumbSticks.Left.Y < -0.7f || gamePadState.ThumbSticks.Right.Y < -0.7f)
				{
					containsDown = true;
					// A new press fires at once. A held direction fires again only once
					// lastSelectionMovement exceeds 15, which is every 16 updates because firing
					// resets it to 0 and Update adds 1 before each call.
					if (lastSelectionMovement > 15 || !previousSelectDown)
					{
						IsUsingController = true;
						FoundController = true;
						packet |= 2U;
						lastSelectionMovement = 0;
						previousSelectDown = true;
						PCIntegrator.previouslyUsingTouchTile = false;
						PCIntegrator.HasEverTilted = false;
						LogKonami(ActionType.SelectionDown);
					}
				}
				if (!containsDown)
					previousSelectDown = false;
				bool containsUp = false;
				if (gamePadState.IsButtonDown(Buttons.DPadUp) || gamePadState.ThumbSticks.Left.Y > 0.7f || gamePadState.ThumbSticks.Right.Y > 0.7f)
				{
					containsUp = true;
					if (lastSelectionMovement > 15 || !previousSelectUp)
					{
						IsUsingController = true;
						FoundController = true;
						packet |= 1U;
						lastSelectionMovement = 0;
						previousSelectUp = true;
						PCIntegrator.previouslyUsingTouchTile = false;
						PCIntegrator.HasEverTilted = false;
						LogKonami(ActionType.SelectionUp);
					}
				}
				if (!containsUp)
					previousSelectUp = false;
				bool containsRight = false;
				if (gamePadState.IsButtonDown(Buttons.DPadRight) || gamePadState.ThumbSticks.Left.X > 0.7f || gamePadState.ThumbSticks.Right.X > 0.7f)
				{
					containsRight = true;
					if (lastSelectionMovement > 15 || !previousSelectRight)
					{
						IsUsingController = true;
						FoundController = true;
						packet |= 8U;
						lastSelectionMovement = 0;
						previousSelectRight = true;
						PCIntegrator.previouslyUsingTouchTile = false;
						PCIntegrator.HasEverTilted = false;
						LogKonami(ActionType.SelectionRight);
					}
				}
				if (!containsRight)
					previousSelectRight = false;
				bool containsLeft = false;
				if (gamePadState.IsButtonDown(Buttons.DPadLeft) || gamePadState.ThumbSticks.Left.X < -0.7f || gamePadState.ThumbSticks.Right.X < -0.7f)
				{
					containsLeft = true;
					if (lastSelectionMovement > 15 || !previousSelectLeft)
					{
						IsUsingController = true;
						FoundController = true;
						packet |= 4U;
						lastSelectionMovement = 0;
						previousSelectLeft = true;
						PCIntegrator.previouslyUsingTouchTile = false;
						PCIntegrator.HasEverTilted = false;
						LogKonami(ActionType.SelectionLeft);
					}
				}
				if (!containsLeft)
					previousSelectLeft = false;
				bool containsSelect = false;
				if (gamePadState.IsButtonDown(Buttons.A))
				{
					containsSelect = true;
					if (!previousSelect)
					{
						IsUsingController = true;
						FoundController = true;
						packet |= 16U;
						lastSelect = 0;
						previousSelect = true;
						PCIntegrator.previouslyUsingTouchTile = false;
						PCIntegrator.HasEverTilted = false;
					}
				}
				if (!containsSelect)
					previousSelect = false;
				bool containsGoBack = false;
				if (gamePadState.IsButtonDown(Buttons.B) || gamePadState.IsButtonDown(Buttons.Back))
				{
					containsGoBack = true;
					if (!previousGoBack)
					{
						IsUsingController = true;
						FoundController = true;
						packet |= 32U;
						previousGoBack = true;
						PCIntegrator.previouslyUsingTouchTile = false;
						PCIntegrator.HasEverTilted = false;
					}
				}
				// Escape sets go back as well, sharing the same edge flag as B and Back, but it
				// does not mark the controller as in use.
				if (UnityEngine.Input.GetKey(UnityEngine.KeyCode.Escape))
				{
					containsGoBack = true;
					if (!previousGoBack)
					{
						packet |= 32U;
						lastSelect = 0;
						previousGoBack = true;
						PCIntegrator.previouslyUsingTouchTile = false;
						PCIntegrator.HasEverTilted = false;
					}
				}
				if (!containsGoBack)
					previousGoBack = false;
				bool containsPause = false;
				// Escape only counts as pause when nothing is paused yet and no pause screen is on
				// the stack, so pressing it on a pause screen yields only go back.
				if (UnityEngine.Input.GetKey(UnityEngine.KeyCode.Escape) && !GameElements.GameWorld.screens.IsPaused && !GameElements.GameWorld.screens.ContainsPauseScreen())
				{
					containsPause = true;
					if (!previousPause)
					{
						packet |= 1024U;
						previousPause = true;
						PCIntegrator.previouslyUsingTouchTile = false;
						PCIntegrator.HasEverTilted = false;
					}
				}
				if (gamePadState.IsButtonDown(Buttons.Start))
				{
					containsPause = true;
					if (!previousPause)
					{
						IsUsingController = true;
						FoundController = true;
						packet |= 1024U;
						previousPause = true;
						PCIntegrator.previouslyUsingTouchTile = false;
						PCIntegrator.HasEverTilted = false;
					}
				}
				if (!containsPause)
					previousPause = false;
				// Unlike select (16), bits 128 and 64 are level-triggered and are set on every
				// call while the buttons are held.
				if (gamePadState.IsButtonDown(Buttons.A))
				{
					IsUsingController = true;
					FoundController = true;
					packet |= 128U;
					PCIntegrator.previouslyUsingTouchTile = false;
					PCIntegrator.HasEverTilted = false;
				}
				if (gamePadState.IsButtonDown(Buttons.B) || gamePadState.IsButtonDown(Buttons.Y))
				{
					IsUsingController = true;
					FoundController = true;
					packet |= 64U;
					PCIntegrator.previouslyUsingTouchTile = false;
					PCIntegrator.HasEverTilted = false;
				}
				bool containsDoorOrInvert = false;
				// Fires on the press edge for X, A, D-pad up or down, or a stick pushed nearly
				// straight up or down, meaning |x| below 0.15 and |y| beyond 0.75.
				if (gamePadState.IsButtonDown(Buttons.X) || gamePadState.IsButtonDown(Buttons.A) || gamePadState.IsButtonDown(Buttons.DPadUp) || Math.Abs(gamePadState.ThumbSticks.Left.X) < 0.15f && gamePadState.ThumbSticks.Left.Y > 0.75f || Math.Abs(gamePadState.ThumbSticks.Right.X) < 0.15f && gamePadState.ThumbSticks.Right.Y > 0.75f ||
					gamePadState.IsButtonDown(Buttons.DPadDown) || Math.Abs(gamePadState.ThumbSticks.Left.X) < 0.15f && gamePadState.ThumbSticks.Left.Y < -0.75f || Math.Abs(gamePadState.ThumbSticks.Right.X) < 0.15f && gamePadState.ThumbSticks.Right.Y < -0.75f)
				{
					containsDoorOrInvert = true;
					if (!previousDoorOrInvert)
					{
						IsUsingController = true;
						FoundController = true;
						packet |= 32768U;
						previousDoorOrInvert = true;
						PCIntegrator.previouslyUsingTouchTile = false;
						PCIntegrator.HasEverTilted = false;
					}
				}
				if (!containsDoorOrInvert)
					previousDoorOrInvert = false;
				// Both sticks' X values are summed and clamped. For example, 0.2 on each stick
				// gives 0.4, which passes the 0.3 threshold and sets move right (65536).
				float combinedScale = MathHelper.Clamp(gamePadState.ThumbSticks.Left.X + gamePadState.ThumbSticks.Right.X, -1, 1);
				if (Math.Abs(combinedScale) >= 0.3f)
				{
					PCIntegrator.previouslyUsingTouchTile = false;
					PCIntegrator.HasEverTilted = false;

					if (combinedScale > 0)
					{
						IsUsingController = true;
						FoundController = true;
						packet |= 65536U;
					}
					else
					{
						IsUsingController = true;
						FoundController = true;
						packet |= 131072U;
					}
				}
				// The D-pad adds to any stick movement bit set above, so a stick pushing right
				// with the D-pad held left sets both bits, and Contains(Move) then returns 0.
				if (gamePadState.IsButtonDown(Buttons.DPadLeft) && !gamePadState.IsButtonDown(Buttons.DPadRight))
				{
					IsUsingController = true;
					FoundController = true;
					packet |= 131072U;
					PCIntegrator.previouslyUsingTouchTile = false;
					PCIntegrator.HasEverTilted = false;
				}
				else if (!gamePadState.IsButtonDown(Buttons.DPadLeft) && gamePadState.IsButtonDown(Buttons.DPadRight))
				{
					IsUsingController = true;
					FoundController = true;
					packet |= 65536U;
					PCIntegrator.previouslyUsingTouchTile = false;
					PCIntegrator.HasEverTilted = false;
				}
				if (gamePadState.IsButtonDown(Buttons.RightShoulder))
				{
					IsUsingController = true;
					FoundController = true;
					rotationRightValue += 0.04f;
					rotationRightValue = MathHelper.Clamp(rotationRightValue, 0, 1);
					// The ramp is scaled to a three-bit level. About 5 calls give 0.2, so 7 × 0.2
					// = 1.4 truncates to 1, and about 25 calls bring the level to 7, the full
					// strength.
					packet |= (uint)(7f * rotationRightValue) << 25;
					PCIntegrator.previouslyUsingTouchTile = false;
					PCIntegrator.HasEverTilted = false;
				}
				else if (gamePadState.Triggers.Right != 0)
				{
					// An analog trigger maps straight to a level, for example 0.5 × 7 = 3.5, which
					// truncates to 3 and reads back as 3/7. The ramp is set to 1 so a shoulder
					// press right after starts at full.
					packet |= (uint)(gamePadState.Triggers.Right * 7) << 25;
					rotationRightValue = 1f;
					IsUsingController = true;
					FoundController = true;
					PCIntegrator.previouslyUsingTouchTile = false;
					PCIntegrator.HasEverTilted = false;
				}
				else
					rotationRightValue = 0f;

				if (gamePadState.IsButtonDown(Buttons.LeftShoulder))
				{
					IsUsingController = true;
					FoundController = true;
					rotationLeftValue += 0.04f;
					rotationLeftValue = MathHelper.Clamp(rotationLeftValue, 0, 1);
					packet |= (uint)(7f * rotationLeftValue) << 28;
					PCIntegrator.previouslyUsingTouchTile = false;
					PCIntegrator.HasEverTilted = false;
				}
				else if (gamePadState.Triggers.Left != 0)
				{
					packet |= (uint)(gamePadState.Triggers.Left * 7) << 28;
					rotationLeftValue = 1f;
					IsUsingController = true;
					FoundController = true;
					PCIntegrator.previouslyUsingTouchTile = false;
					PCIntegrator.HasEverTilted = false;
				}
				else
					rotationLeftValue = 0f;

				// The A check comes before the B check, so B at step 8 and A at step 9 cannot both
				// be logged in one frame.
				if (konamiIndex == 9 && gamePadState.IsButtonDown(Buttons.A))
					LogKonami(ActionType.LeftTrigger);
				if (konamiIndex == 8 && gamePadState.IsButtonDown(Buttons.B))
					LogKonami(ActionType.RightTrigger);
				// Opposite directions held together cancel. The masks are the complements of 1, 2,
				// 4 and 8, which clears up and down, or left and right.
				if (containsDown && containsUp)
				{
					packet &= 4294967294U;
					packet &= 4294967293U;
				}
				if (containsLeft && containsRight)
				{
					packet &= 4294967291U;
					packet &= 4294967287U;
				}
			}
			if (previousPacket != packet)
				HasMadeInput = true;
			previousPacket = packet;
		}

		/// <summary>
		/// Durations are in ticks, so the hard and soft presets each last one second. With no
		/// controller in use, a zero-strength one-tick rumble is sent instead.
		/// </summary>
		public void Rumble(bool hard)
		{
			if (!IsUsingController)
			{
				rumblePack.Rumble(0, 0, 1);
				return;
			}
			if (hard)
				rumblePack.Rumble(0.3f, 0.7f, 1 * TimeSpan.TicksPerSecond);
			else
				rumblePack.Rumble(0.1f, 0.5f, 1 * TimeSpan.TicksPerSecond);
		}

		public void Rumble(float leftMotor, float rightMotor, long duration)
		{
			if (!IsUsingController)
			{
				rumblePack.Rumble(0, 0, 1);
				return;
			}
			rumblePack.Rumble(leftMotor, rightMotor, duration);
		}

		/// <summary>
		/// Returns NaN for any action other than Move and the two triggers. Trigger values are the
		/// stored level divided by 7, so they lie in 0 to 1.
		/// </summary>
		public float Contains(ActionType actionType)
		{
			switch (actionType)
			{
				default:
					return float.NaN;
				case ActionType.Move:
					// Gives 1 for move right, -1 for move left, 0 for both or neither, and the
					// sign flips when the screen is mirrored.
					return (TheBridge.Rendering.Drawer.MirrorScreen ? -1 : 1) * ((((packet & 65536U) == 65536L) ? 1f : 0f) - (((packet & 131072U) == 131072L) ? 1f : 0f));
				case ActionType.RightTrigger:
					// When the screen is mirrored, the left and right rotation fields swap so
					// rotation follows the on-screen direction.
					if (!TheBridge.Rendering.Drawer.MirrorScreen)
						return ((packet & 234881024U) >> 25) / 7f;

					return ((packet & 1879048192U) >> 28) / 7f;
				case ActionType.LeftTrigger:
					if (!TheBridge.Rendering.Drawer.MirrorScreen)
						return ((packet & 1879048192U) >> 28) / 7f;
					return ((packet & 234881024U) >> 25) / 7f;
			}
		}

		/// <summary>
		/// Uses the enum's numeric value directly as a mask over packet, so it is true if any of
		/// that value's bits are set.
		/// </summary>
		public bool ContainsAsBool(ActionType actionType)
		{
			return (packet & (uint)actionType) != 0;
		}
	}
}
