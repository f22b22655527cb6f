// Stands in for UnityEngine.Input (Unity engine, not available here): key state from MonoGame's keyboard
// (and the keys a test holds on the stand-in pad).
using Microsoft.Xna.Framework.Input;

namespace UnityEngine
{
	internal static class Input
	{
		public static bool GetKey(KeyCode key)
		{
			return StandInPad.IsKeyDown((Keys)key);
		}
	}
}
