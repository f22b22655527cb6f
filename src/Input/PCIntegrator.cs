/*
 * Draws on-screen input prompts and reports which input mode is active. The per-action draw
 * methods read the key currently bound to a Controller action and pass it to DrawKey, which picks
 * an image by key. GetBaseImageType gives the same key-to-image choice without drawing.
 * IsForbiddenCustomKey names the keys that may not be bound to an action.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TheBridge.Rendering;

namespace TheBridge.Input
{
    static class PCIntegrator
    {
		public static bool previouslyUsingTouchTile = false;
		public static bool HasEverTilted = false;

		/// <summary>
		/// Half the measured size of "a" in the controller font, used as the origin so the symbol
		/// is centred on the draw position and rotates about its middle. This runs in the static
		/// initializer, so Drawer.controllerFont must already be loaded when PCIntegrator is first
		/// used.
		/// </summary>
		private static readonly Vector2 buttonOrigin = 0.5f * Drawer.controllerFont.MeasureString("a");

		public static void DrawKey(Vector2 drawPosition, float transparency, float rotation, float scale, SpriteEffects spriteEffects, float baseLayerDepth, Keys keyToRender)
		{
			// Only Escape has an image here. It is drawn as the back-button icon at 0.8 of the
			// requested scale, faded by multiplying white by transparency. Any other key draws
			// nothing.
			switch (keyToRender)
			{
				case Keys.Escape:
					Drawer.Draw(TextureStatic.Get(ImageType.AndroidTVBackButton), drawPosition, TextureStatic.GetClipRectangle(ImageType.AndroidTVBackButton, 0), Color.White * transparency, rotation, TextureStatic.GetOrigin(ImageType.AndroidTVBackButton, 0), 0.8f * scale, spriteEffects, baseLayerDepth);
					break;
			}
		}

		private static Color ButtonTextColor
		{
			get
			{
				return GameElements.StringManager.CurrentLanguageIsRomance()
					? new Color(150, 150, 150)
					: new Color(70, 70, 70);
			}
		}

		public static ImageType GetBaseImageType(Keys key)
		{
			switch (key)
			{
				case Keys.Escape:
					return ImageType.AndroidTVBackButton;
			}
			// Every key other than Escape falls through to Blank.
			return ImageType.Blank;
		}


		/// <summary>
		/// Each of these draws whatever key is currently bound to the named Controller action, so a
		/// rebound action shows its new key.
		/// </summary>
		public static void DrawWKey(Vector2 drawPosition, float transparency, float rotation, float scale, SpriteEffects spriteEffects, float baseLayerDepth)
		{
			DrawKey(drawPosition, transparency, rotation, scale, spriteEffects, baseLayerDepth, Controller.CustomOpenDoorAndInvert);
		}

		public static void DrawAKey(Vector2 drawPosition, float transparency, float rotation, float scale, SpriteEffects spriteEffects, float baseLayerDepth)
		{
			DrawKey(drawPosition, transparency, rotation, scale, spriteEffects, baseLayerDepth, Controller.CustomWalkLeft);
		}
		public static void DrawDKey(Vector2 drawPosition, float transparency, float rotation, float scale, SpriteEffects spriteEffects, float baseLayerDepth)
		{
			DrawKey(drawPosition, transparency, rotation, scale, spriteEffects, baseLayerDepth, Controller.CustomWalkRight);
		}

		public static void DrawLeftArrowKey(Vector2 drawPosition, float transparency, float rotation, float scale, SpriteEffects spriteEffects, float baseLayerDepth)
		{
			DrawKey(drawPosition, transparency, rotation, scale, spriteEffects, baseLayerDepth, Controller.CustomRotateCounterClockwise);
		}

		public static void DrawRightArrowKey(Vector2 drawPosition, float transparency, float rotation, float scale, SpriteEffects spriteEffects, float baseLayerDepth)
		{
			DrawKey(drawPosition, transparency, rotation, scale, spriteEffects, baseLayerDepth, Controller.CustomRotateClockwise);
		}

		public static void DrawSpaceKey(Vector2 drawPosition, float transparency, float rotation, float scale, SpriteEffects spriteEffects, float baseLayerDepth)
		{
			DrawKey(drawPosition, transparency, rotation, scale, spriteEffects, baseLayerDepth, Controller.CustomBacktrack);
		}

		public static bool IsUsingTouch()
		{
			return false;
		}

		public static bool IsGamePadConnected()
		{
			// Answers from the game world controller's IsUsingController flag rather than polling
			// GamePad state.
			return GameElements.GameWorld.controller.IsUsingController;
		}

		public static void DrawAOrW(Vector2 position, float transparency, float rotation, float scale, float layerDepth)
		{
			if (IsUsingTouch())
				Drawer.Draw(TextureStatic.Get(ImageType.Fingerprint), position, TextureStatic.GetClipRectangle(ImageType.Fingerprint, 0), Color.White * transparency, rotation, TextureStatic.GetOrigin(ImageType.Fingerprint, 0), scale * 0.5f, SpriteEffects.None, layerDepth);
			else if (IsGamePadConnected())
				Drawer.DrawControllerSymbol("a", position, Color.White * transparency, rotation, buttonOrigin, Vector2.One * scale, SpriteEffects.None, layerDepth);
		}

		public static bool IsForbiddenCustomKey(Keys key)
		{
			// True for Keys.None, Escape and both Windows keys; every other key may be bound.
			return key == Keys.None || key == Keys.Escape || key == Keys.LeftWindows || key == Keys.RightWindows;
		}
	}
}
