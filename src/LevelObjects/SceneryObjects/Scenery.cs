/*
 * Draws a single texture frame as level scenery, with its own position, rotation, transparency and
 * scale. Scenery only adds a disposal flag to LevelObject, and SingleImageScenery builds on it.
 * Its Draw walks through a set of early returns before drawing: missing level or camera, disposal,
 * gravity direction, hub-world camera range and collision filtering. If every check passes, it
 * draws the frame and then runs the base drawing.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Clock;
using TheBridge.Levels;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.GameElements;
using TheBridge.Levels.Hub;
using TheBridge.Mathematics;
using TheBridge.Mathematics.AreaRegions;
using TheBridge.Rendering;

namespace TheBridge.LevelObjects.SceneryObjects
{
	internal class Scenery : LevelObject
	{
		/// <summary>
		/// Set to false on construction; SingleImageScenery.Draw returns early while it is true.
		/// </summary>
		public bool Disposed;

		public Scenery(Level level, float layerDepth) : base(level, layerDepth)
		{
			Disposed = false;
		}
	}

	internal class SingleImageScenery : Scenery
	{
		/// <summary>
		/// When non-null, the image is drawn only while the player's first fixture does not ignore
		/// this list's first body's first fixture; an empty list hides it.
		/// </summary>
		private readonly List<PhysicalBody> collideableFriends;
		public int Frame;
		public Vector2 Position;
		public float Rotation;
		public float Transparency;
		protected AngleRange badGravityAngle;
		internal ImageType imageType;
		/// <summary>
		/// Null makes Draw fall back to the texture frame's own origin.
		/// </summary>
		protected Vector2? origin;
		/// <summary>
		/// Draw doubles this, so the default 0.5 renders at 1, while the float-scale constructors
		/// store the value as given, so passing 1 renders at 2.
		/// </summary>
		protected Vector2 scale;

		public SingleImageScenery(Level level, float layerDepth, ImageType imageType, Vector2 worldPosition, float rotation)
			: base(level, layerDepth)
		{
			Transparency = 1;
			scale = Vector2.One*0.5f;
			badGravityAngle = null;
			origin = null;
			this.imageType = imageType;
			Position = worldPosition;
			Rotation = rotation;
			collideableFriends = null;
			Frame = 0;
		}

		public SingleImageScenery(Level level, float layerDepth, ImageType imageType, Vector2 worldPosition)
			: this(level, layerDepth, imageType, worldPosition, 0)
		{
		}

		public SingleImageScenery(Level level, float layerDepth, ImageType imageType, Vector2 worldPosition, float rotation,
			List<PhysicalBody> collideableFriends, float scale)
			: this(level, layerDepth, imageType, worldPosition, rotation)
		{
			this.collideableFriends = collideableFriends;
			this.scale = Vector2.One*scale;
		}


		public SingleImageScenery(Level level, float depth, ImageType type, Vector2 position, float rotation, float scale)
			: this(level, depth, type, position, rotation)
		{
			this.scale = Vector2.One*scale;
		}

		public override void Draw()
		{
			// The gravity test turns the player's gravity-plane vector into an angle and hides the
			// image outside badGravityAngle; a null range skips it.
			if (level == null || level.camera == null || Disposed ||
			    (badGravityAngle != null &&
			     !badGravityAngle.IsInRange(
				     RotationHelper.Vector2ToAngle(level.physicsSimulator.Gravity[(int) GameWorld.player.body.gravityPlane].X,
					     level.physicsSimulator.Gravity[(int) GameWorld.player.body.gravityPlane].Y))))
				return;

			// In the hub, images whose position the camera does not cover are skipped.
			if (LevelTitleHelper.IsHubWorld(level.levelTitle) && !level.camera.IsInRange(ref Position))
				return;

			if (collideableFriends != null)
			{
				// ReSharper disable PossibleNullReferenceException
				if (collideableFriends.Count <= 0)
				{
					return;
				}
				if (collideableFriends[0].body.FixtureList.Count <= 0)
				{
					return;
				}
				if (GameWorld.player.body.FixtureList.Count <= 0)
				{
					return;
				}
				if (GameWorld.player.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(collideableFriends[0].body.FixtureList[0])
					)
				{
					return;
				}
			}
			// Multiplying scales every channel of white, alpha included, so 0.5 halves each one.
			Color color = Color.White*Transparency;
			Drawer.Draw(TextureStatic.Get(imageType, Frame), Position, TextureStatic.GetClipRectangle(imageType, Frame), color,
				Rotation, origin ?? TextureStatic.GetOrigin(imageType, Frame),
				scale*2, SpriteEffects.None, LayerDepth);
			base.Draw();
		}
	}
}
