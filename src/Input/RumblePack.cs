/*
 * Rumble sets motor strengths and an end time on the game clock. Update, called repeatedly,
 * re-sends them and zeroes them after that time, when rumbling is off or when no gamepad is in
 * use.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TheBridge.Input {
	class RumblePack
	{
		float left;
		float right;

		long rumbleEndTime;

		public RumblePack()
		{
			rumbleEndTime = 0;
		}

		public void Rumble(float left, float right, long duration)
		{
			if (!Controller.EnableRumbling)
				return;

			this.left = left;
			this.right = right;
			GamePad.SetVibration(this.left, this.right);

			// Duration 500 at DTNow 1000 ends at 1500; Update zeroes both motors once DTNow
			// exceeds 1500.
			rumbleEndTime = duration + Clock.GameClock.DTNow;
		}

		public void ClearRumble()
		{
			left = right = 0;
			GamePad.SetVibration(left, right);
		}

		public void Update()
		{
			if (!Controller.EnableRumbling || Clock.GameClock.DTNow > rumbleEndTime || !Input.PCIntegrator.IsGamePadConnected())
				left = right = 0;
			GamePad.SetVibration(left, right);
		}
	}
}
