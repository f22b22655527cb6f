// Stands in for Keyboard.Update(), which the Unity port's XNA layer had and MonoGame lacks (in a class of its
// own: two parameterless static Update extensions in one class clash).
namespace Microsoft.Xna.Framework.Input
{
	internal static class KeyboardExtensions
	{
		extension(Keyboard)
		{
			/// <summary>
			/// The XNA layer polled the keyboard here; MonoGame keeps the keyboard's state from the window's events, so there is nothing to do.
			/// </summary>
			public static void Update()
			{
			}
		}
	}
}
