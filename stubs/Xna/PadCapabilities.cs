// Stands in for MonoGame's GamePadCapabilities as GamePad.GetCapabilities() returns it: MonoGame's can't be
// made outside MonoGame, and the stand-in pad must say it is a gamepad.
namespace Microsoft.Xna.Framework.Input
{
	internal readonly struct PadCapabilities
	{
		public readonly GamePadType GamePadType;

		public PadCapabilities(GamePadType gamePadType)
		{
			GamePadType = gamePadType;
		}
	}
}
