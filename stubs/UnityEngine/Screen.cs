// Stands in for UnityEngine.Screen (Unity engine, not available here), on MonoGame: the window's back buffer
// and the display modes of the default graphics adapter.
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace UnityEngine
{
	internal static class Screen
	{
		/// <summary>
		/// The game's graphics device, whose back buffer is the window's picture. MonoGame offers no static way
		/// to reach it, so the game sets it once the device exists (before Drawer.Initiallize).
		/// </summary>
		public static GraphicsDevice Device;

		public static int width
		{
			get { return Device.PresentationParameters.BackBufferWidth; }
		}

		public static int height
		{
			get { return Device.PresentationParameters.BackBufferHeight; }
		}

		/// <summary>
		/// The desktop's display mode.
		/// </summary>
		public static Resolution currentResolution
		{
			get
			{
				DisplayMode mode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
				return new Resolution(mode.Width, mode.Height);
			}
		}

		/// <summary>
		/// The full-screen modes the display supports.
		/// </summary>
		public static Resolution[] resolutions
		{
			get { return GraphicsAdapter.DefaultAdapter.SupportedDisplayModes.Select(mode => new Resolution(mode.Width, mode.Height)).ToArray(); }
		}
	}
}
