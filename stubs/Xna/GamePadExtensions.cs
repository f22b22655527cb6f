// Stands in for the GamePad members that the Unity port's XNA layer had and MonoGame lacks: player one's pad
// without a PlayerIndex. A connected pad is used as it is; where none is, the keyboard's StandInPad.
namespace Microsoft.Xna.Framework.Input
{
	internal static class GamePadExtensions
	{
		extension(GamePad)
		{
			public static GamePadState GetState()
			{
				GamePadState state = GamePad.GetState(PlayerIndex.One);
				return state.IsConnected ? state : StandInPad.GetState();
			}

			public static PadCapabilities GetCapabilities()
			{
				GamePadCapabilities capabilities = GamePad.GetCapabilities(PlayerIndex.One);
				return new PadCapabilities(capabilities.IsConnected ? capabilities.GamePadType : GamePadType.GamePad);
			}

			public static bool SetVibration(float leftMotor, float rightMotor)
			{
				return GamePad.SetVibration(PlayerIndex.One, leftMotor, rightMotor);
			}

			/// <summary>
			/// The XNA layer polled its pads here; MonoGame reads a pad's state when it is asked, so there is nothing to do.
			/// </summary>
			public static void Update()
			{
			}
		}
	}
}
