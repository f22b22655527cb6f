/*
 * Shows control hints beside the player in the intro hub level: a trigger or tablet hint while the
 * player sleeps, then a walking hint until the player moves. Draw is the only per-frame entry
 * point. Each call refreshes the shared timestamps and the walked flag, picks a fade target for
 * each alpha, advances both fades, and then draws for the active input mode. Because the fades
 * only advance inside Draw, they pause whenever Draw returns early. Reset puts every timer and
 * alpha back to zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Clock;
using TheBridge.Input;
using TheBridge.Input.Enums;
using TheBridge.Levels.Enums;
using TheBridge.Levels.Hub;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.Mathematics;
using TheBridge.Rendering;
using TheBridge.GameElements;

namespace TheBridge.LevelObjects.Mechanics {
	static class BumperAndThumbstickDisplay {
		/// <summary>
		/// Divisor that turns GameClock.Now into animation time. It also scales the delays below: 5
		/// * 1000000 gives 5,000,000 clock units, and 50 * 1000000 gives 50,000,000.
		/// </summary>
		const float InverseBumberSpeed = 1000000;
		const float InverseTabletRotateSpeed = 3000000;
		const float InverseHandTouchingGroundSpeed = 5000000;

		const long DelayAfterWalkingShowTime = (long)(5 * (float)InverseBumberSpeed);
		const long DelayBeforeWalkingShowTime = (long)(50 * (float)InverseBumberSpeed);

		static long lastBumperPressTime;
		static long lastWalkShowingTime;
		static long lastSleepingTime;
		static bool hasWalked;

		static readonly Vector2 leftOffset = new Vector2(-260, -50);
		static readonly Vector2 rightOffset = new Vector2(100, -50);

		/// <summary>
		/// Ping-pong sequence 0,1,2,3,4,3,2,1, so the thumbstick sweeps out and back without a jump
		/// when the loop restarts.
		/// </summary>
		static readonly ImageType[] thumbstickImages = new ImageType[] { ImageType.Thumbstick0, ImageType.Thumbstick1, ImageType.Thumbstick2, ImageType.Thumbstick3, ImageType.Thumbstick4, ImageType.Thumbstick3, ImageType.Thumbstick2, ImageType.Thumbstick1 };
		static readonly tfloat bumperAlpha = new tfloat(0);
		static readonly tfloat walkButtonsAlpha = new tfloat(0);

		public static void Reset() {
			lastBumperPressTime = 0;
			lastWalkShowingTime = 0;
			lastSleepingTime = 0;
			hasWalked = false;

			bumperAlpha.Set(0);
			walkButtonsAlpha.Set(0);
		}

		public static void ClearBumbers() {
			// The guard stops the fade from restarting every frame. Once the target is 0 the call
			// does nothing, and it does nothing when the value is already 0.
			if (bumperAlpha.Target != 0 && bumperAlpha.Value != 0) {
				bumperAlpha.Set(bumperAlpha.Value);
				bumperAlpha.GoTo(0, bumperAlpha.Value, false, TransitionType.Cubic);
			}
		}

		public static void ClearWalkButtons() {
			if (walkButtonsAlpha.Target != 0 && walkButtonsAlpha.Value != 0) {
				walkButtonsAlpha.Set(walkButtonsAlpha.Value);
				walkButtonsAlpha.GoTo(0, walkButtonsAlpha.Value, false, TransitionType.Cubic);
			}
		}

		/// <summary>
		/// True only when the player has walked or won and both hints have fully faded out.
		/// </summary>
		public static bool NoLongerNeedsToBeLoaded() {
			return (hasWalked || GameWorld.HasWonGame) && bumperAlpha.Value == 0 && walkButtonsAlpha.Value == 0;
		}

		public static void Draw() {
			if (GameWorld.player == null || GameWorld.player.level == null || !(GameWorld.player.level is HubWorld)) {
				return;
			}

			if (GameWorld.player.level.levelTitle != LevelTitle.HubWorldConfigurationIntro) {
				return;
			}

			// A trigger press, or the camera being above Y 250, restarts the 50,000,000-unit wait
			// before the trigger hint may appear.
			if (GameWorld.controller.Contains(ActionType.RightTrigger) != 0 || GameWorld.controller.Contains(ActionType.LeftTrigger) != 0 || GameWorld.player.level.camera.Position.Y < 250) {
				lastBumperPressTime = GameClock.Now;
			}

			if (GameWorld.player.state == PlayerState.Sleeping || GameWorld.player.state == PlayerState.WakingUp) {
				lastSleepingTime = GameClock.Now;
			} else if (GameWorld.controller.Contains(ActionType.MoveHorizontal) != 0 || GameWorld.player.state == PlayerState.Sliding || GameWorld.player.state == PlayerState.Falling) {
				hasWalked = true;
			}

			// Until the player walks, this deadline keeps moving ahead, so the walk hint stays
			// allowed. Once the player walks, it freezes, and the hint clears 5,000,000 units
			// later.
			if (!hasWalked) {
				lastWalkShowingTime = GameClock.Now + DelayAfterWalkingShowTime;
			}

			if (GameWorld.player.state == PlayerState.Sleeping && HubContentManager.ContainsHubWorld() && !(GameWorld.HasWonGame) && GameWorld.screens.AllowPause && GameClock.Now >= lastBumperPressTime + DelayBeforeWalkingShowTime) {
				if (!bumperAlpha.IsTransitioning && bumperAlpha.Value != 1) {
					// This threshold is compared with the absolute clock time, not with a delay.
					// The hint cannot appear before 190,000,000 units, or before 250,000,000 units
					// when a gamepad is connected.
					long bumperShowTime = (long)(190 * InverseBumberSpeed);
					if (PCIntegrator.IsGamePadConnected()) {
						bumperShowTime = (long)(250 * InverseBumberSpeed);
					}
					if (GameClock.Now >= bumperShowTime) {
						bumperAlpha.GoTo(1, 1, false, TransitionType.Cubic);
					}
				}
			} else {
				ClearBumbers();
			}

			// The walk hint waits until the bumper hint has fully faded, and until 50,000,000
			// units have passed since the player last slept or woke.
			if (bumperAlpha.Value <= 0 && GameClock.Now < lastWalkShowingTime && GameClock.Now >= lastSleepingTime + DelayBeforeWalkingShowTime && HubContentManager.ContainsHubWorld() && !(GameWorld.HasWonGame) && GameWorld.screens.AllowPause) {
				if (walkButtonsAlpha.Value == 0 && !walkButtonsAlpha.IsTransitioning) {
					walkButtonsAlpha.GoTo(1, 1, false, TransitionType.Cubic);
				}
			} else {
				ClearWalkButtons();
			}

			bumperAlpha.Update();
			walkButtonsAlpha.Update();

			if (bumperAlpha.Value == 0 && walkButtonsAlpha.Value == 0) {
				return;
			}

			if (PCIntegrator.IsUsingTouch() || (Controller.EnableTilt && PCIntegrator.HasEverTilted)) {		
				// Do special super awesome for tablet players

				if (bumperAlpha.Value > 0) {
					// Draw an awesome tablet
					if (Controller.EnableTilt && PCIntegrator.HasEverTilted) {
						float rotationRadians = (float)Math.Cos(GameClock.Now / InverseTabletRotateSpeed); // -1 - 1
						// This maps cos from -1..1 onto 0..1 and clips it. At r=1 the alpha is
						// 1*1.5-0.5=1, at r=0 it is 0.25, and at r=-1/3 or below it is 0. The
						// counter-clockwise arrows use -r, so the two sets cross-fade.
						float clockwiseArrowsAlpha = MathHelper.Clamp((rotationRadians + 1) * 0.5f * 1.5f - 0.5f, 0, 1);
						float counterClockwiseArrowsAlpha = MathHelper.Clamp((-rotationRadians + 1) * 0.5f * 1.5f - 0.5f, 0, 1);
						rotationRadians *= 0.15f; // scale down slightly for appearance
						Vector2 drawPosition = GameWorld.player.body.Position + (leftOffset * 1.25f);

						//base tablet images
						Drawer.Draw(TextureStatic.Get(ImageType.Tablet, 0), drawPosition, TextureStatic.GetClipRectangle(ImageType.Tablet, 0), Color.White * bumperAlpha.Value, rotationRadians, TextureStatic.GetOrigin(ImageType.Tablet, 0), 0.5f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.89f);

						//arrows
						rotationRadians *= 2.5f;
						Drawer.Draw(TextureStatic.Get(ImageType.ClockwiseArrows, 0), drawPosition, TextureStatic.GetClipRectangle(ImageType.ClockwiseArrows, 0), Color.White * bumperAlpha.Value * clockwiseArrowsAlpha, rotationRadians, TextureStatic.GetOrigin(ImageType.ClockwiseArrows, 0), 0.5f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.89f);
						Drawer.Draw(TextureStatic.Get(ImageType.CounterClockwiseArrows, 0), drawPosition, TextureStatic.GetClipRectangle(ImageType.CounterClockwiseArrows, 0), Color.White * bumperAlpha.Value * counterClockwiseArrowsAlpha, rotationRadians, TextureStatic.GetOrigin(ImageType.CounterClockwiseArrows, 0), 0.5f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0.89f);
					} else {
						// cos of half-speed time is mapped to the range -π..3π. The hand orbits 50
						// units around the point rightOffset+(120,80) from the player, while the
						// sprite itself stays at the fixed rotation 5.5.
						float rotation = (GameClock.Now / InverseTabletRotateSpeed) * 0.5f;
						rotation = (float)Math.Cos(rotation) * MathHelper.TwoPi + MathHelper.Pi;
						Vector2 drawPosition = GameWorld.player.body.Position + rightOffset + new Vector2(120, 80) + RotationHelper.AngleToVector2(rotation) * 50;

						Drawer.Draw(TextureStatic.Get(ImageType.Hand, 0), drawPosition, TextureStatic.GetClipRectangle(ImageType.Hand, 0), Color.White * bumperAlpha.Value, 5.5f, TextureStatic.GetOrigin(ImageType.Hand, 0), 0.5f, SpriteEffects.None, 0.89f);
					}
				} else {					
					//hand hitting ground w/o controller
					float handHittingGroundTime = GameClock.Now / InverseHandTouchingGroundSpeed * 1.5f;
					// cos² lies in 0..1, so the bob lies between 0 and sin(1), about 0.84. That
					// moves the hand's Y offset between -10 and roughly 70. This hand fades with
					// the walk alpha, not the bumper alpha.
					float handHitGroundBob = (float)Math.Sin(Math.Cos(handHittingGroundTime) * Math.Cos(handHittingGroundTime));
					Vector2 hand1Offset = new Vector2(350, -10 + 95 * handHitGroundBob);
					Drawer.Draw(TextureStatic.Get(ImageType.Hand, 0), GameWorld.player.body.Position + rightOffset + hand1Offset, TextureStatic.GetClipRectangle(ImageType.Hand, 0), Color.White * walkButtonsAlpha.Value, MathHelper.Pi, TextureStatic.GetOrigin(ImageType.Hand, 0), 0.45f, SpriteEffects.None, 0.89f);
				}
			} else if (PCIntegrator.IsGamePadConnected()) {
				//wiggle the triggers to alert people to them
				if (bumperAlpha.Value > 0) {
					// Integer division steps the frame once per 1,000,000 units. Mapping 3 to 1
					// gives the sequence 0,1,2,1.
					int frame = (int)((GameClock.Now / 1000000) % 4);
					if (frame == 3) {
						frame = 1;
					}
					Drawer.Draw(TextureStatic.Get(ImageType.TriggerLeft, frame), GameWorld.player.body.Position + leftOffset, TextureStatic.GetClipRectangle(ImageType.TriggerLeft, frame), Color.White * bumperAlpha.Value, 0, TextureStatic.GetOrigin(ImageType.TriggerLeft, frame), 0.5f, SpriteEffects.None, 0.89f);

					// Shifting by two makes the right trigger play 2,1,0,1, so it runs opposite in
					// phase to the left.
					frame += 2;
					frame %= 4;
					if (frame == 3) {
						frame = 1;
					}
					Drawer.Draw(TextureStatic.Get(ImageType.TriggerRight, frame), GameWorld.player.body.Position + rightOffset, TextureStatic.GetClipRectangle(ImageType.TriggerRight, frame), Color.White * bumperAlpha.Value, 0, TextureStatic.GetOrigin(ImageType.TriggerRight, frame), 0.5f, SpriteEffects.None, 0.89f);
				} else { //do right thumbstick movement animation
					int frame = (int)((GameClock.Now / 1000000) % thumbstickImages.Length);
					Drawer.Draw(TextureStatic.Get(thumbstickImages[frame]), GameWorld.player.body.Position + rightOffset + new Vector2(30, 0), TextureStatic.GetClipRectangle(thumbstickImages[frame], 0), Color.White * walkButtonsAlpha.Value, 0, TextureStatic.GetOrigin(thumbstickImages[frame], 0), 0.35f, SpriteEffects.None, 0.89f);
				}
			}
		}
	}
}
