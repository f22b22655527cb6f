// Stands in for player one's gamepad where none is connected (MonoGame has no such thing): a plain pad made
// from the keyboard. Each key that Controller's Custom* fields name presses exactly the pad control that
// Controller.GetActions reads for that action; Up/Down are the D-pad and Enter is A, for the menus.
using System.Collections.Generic;
using TheBridge.Input;

namespace Microsoft.Xna.Framework.Input
{
	internal static class StandInPad
	{
		/// <summary>
		/// Keys held down by a test, pressed as if on the keyboard: MonoGame's keyboard state can't be set from a test.
		/// </summary>
		public static readonly HashSet<Keys> HeldKeys = new HashSet<Keys>();

		public static bool IsKeyDown(Keys key)
		{
			return HeldKeys.Contains(key) || Keyboard.GetState().IsKeyDown(key);
		}

		public static GamePadState GetState()
		{
			// Walking: the left stick's X. Rotating: the triggers. Door/invert: X. Rewind: Y (B would also go back).
			float walk = (IsKeyDown(Controller.CustomWalkRight) ? 1f : 0f) - (IsKeyDown(Controller.CustomWalkLeft) ? 1f : 0f);
			GamePadThumbSticks sticks = new GamePadThumbSticks(new Vector2(walk, 0), Vector2.Zero);
			GamePadTriggers triggers = new GamePadTriggers(IsKeyDown(Controller.CustomRotateCounterClockwise) ? 1f : 0f, IsKeyDown(Controller.CustomRotateClockwise) ? 1f : 0f);

			Buttons buttons = 0;
			if (IsKeyDown(Controller.CustomOpenDoorAndInvert))
				buttons |= Buttons.X;
			if (IsKeyDown(Controller.CustomBacktrack))
				buttons |= Buttons.Y;
			if (IsKeyDown(Keys.Enter))
				buttons |= Buttons.A;

			GamePadDPad dPad = new GamePadDPad(
				IsKeyDown(Keys.Up) ? ButtonState.Pressed : ButtonState.Released,
				IsKeyDown(Keys.Down) ? ButtonState.Pressed : ButtonState.Released,
				ButtonState.Released,
				ButtonState.Released);

			return new GamePadState(sticks, triggers, new GamePadButtons(buttons), dPad);
		}
	}
}
