/*
 * Fades a full-screen overlay in while Drawer.MirrorScreen is set and out after it clears; Update
 * derives the opacity from how long the current state has lasted, and Draw uses it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Clock;
using TheBridge.Rendering;

namespace TheBridge.LevelObjects.SceneryObjects
{
	internal static class MaskFilter
	{
		private static float transp;

		/// <summary>
		/// Zero means unset; Update fills both with the current time on first use.
		/// </summary>
		public static long lastNotActiveTime = 0;
		public static long lastActiveTime = 0;

		private static readonly long createTime = GameClock.DTNow;

		public static void Update()
		{
			if (lastNotActiveTime == 0)
			{
				lastNotActiveTime = GameClock.DTNow;
			}
			if (lastActiveTime == 0)
			{
				lastActiveTime = GameClock.DTNow;
			}
			if (Drawer.MirrorScreen)
			{
				lastActiveTime = GameClock.DTNow;
				// Opacity reaches 1 after about 1.43e7 DTNow units and is squared to ease in, so
				// halfway it is 0.25.
				transp = MathHelper.Clamp((GameClock.DTNow - lastNotActiveTime)*7e-9f*10, 0, 1);
				transp *= transp;
			}
			else
			{
				lastNotActiveTime = GameClock.DTNow;
				if (transp > 0)
				{
					// The fade-out mirrors the fade-in, timed from the last active frame, and once
					// it reaches 0 it stays there.
					transp = 1 - MathHelper.Clamp((GameClock.DTNow - lastActiveTime)*7e-9f*10, 0, 1);
					transp *= transp;
				}
			}
			// Halving caps the opacity used by Draw at 0.5.
			transp *= 0.5f;
		}

		public static void Draw()
		{
			if (transp > 0)
			{
				// Drawn at depth 0.99 and scale 4.12 about the screen centre, also scaled by the
				// OverlayDisplay transparency.
				Drawer.Draw(TextureStatic.Get(ImageType.NMOverlay), Drawer.Center, null,
					Color.White*transp*OverlayDisplay.Transparency, 0,
					TextureStatic.GetOrigin(ImageType.NMOverlay, 0), 4.12f,
					SpriteEffects.None, 0.99f);
			}
		}
	}
}
