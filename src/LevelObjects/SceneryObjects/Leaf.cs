/*
 * Simulates one falling leaf for GameTree: each Update moves it along a drift vector, sways its
 * rotation with its age, and every FramesBetweenBoundingBoxChecks updates tests whether it should
 * start fading by hitting a static body or leaving its allowed area. Fading is timed from
 * transparencyFadeTime on the backtrack clock, so rewinding to before the fade start cancels it,
 * and a fully faded leaf sets RemovedTime, which makes HasFinishedDropping true. Objects are
 * reused through Reset.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Levels;
using TheBridge.Levels.Hub;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Mathematics.AreaRegions;
using TheBridge.Rendering;

namespace TheBridge.LevelObjects.SceneryObjects
{
	internal class Leaf
	{
		/// <summary>
		/// Fade length in backtrack-clock units; a transparencyFadeTime of -1 means no fade is
		/// running.
		/// </summary>
		public const float TransparencyFadeTime = 3e7f;
		public static int FramesBetweenBoundingBoxChecks = 150;
		public long CreationTime;
		public Vector2 InitialPosition;
		public float LayerDepth;

		public Vector2 Position;
		public long RemovedTime;
		public float Rotation;
		private float dropSpeed;
		private int frameIndex;
		private Vector2 initialPosition;
		private bool proximityDrop;
		private int ticker;
		public long transparencyFadeTime;

		public Leaf(float layerDepth, Vector2 initialPosition, float dropSpeed, int frameIndex)
		{
			Reset(layerDepth, initialPosition, dropSpeed, frameIndex);
		}

		public float Transparency
		{
			get
			{
				if (transparencyFadeTime == -1)
				{
					return 1;
				}
				// Rewinding before the fade start cancels the fade; otherwise opacity falls
				// linearly, e.g. 1.5e7 units after the start gives 0.5.
				if (GameClock.BacktrackNow < transparencyFadeTime)
				{
					transparencyFadeTime = -1;
					return 1;
				}
				return 1 - MathHelper.Clamp((GameClock.BacktrackNow - transparencyFadeTime)/ TransparencyFadeTime, 0, 1);
			}
		}

		public bool HasFinishedDropping
		{
			get { return RemovedTime != -1; }
		}

		/// <summary>
		/// Switches the leaf to proximity mode: collisions are checked only once it is far from its
		/// start, it fades by distance from the camera rather than by fixed heights, and it draws
		/// at scale 0.5 instead of 0.25.
		/// </summary>
		public void ResetTicker()
		{
			proximityDrop = true;
		}

		public void Reset(float layerDepth, Vector2 initialPosition, float dropSpeed, int frameIndex)
		{
			// Stored divided by 500, so 0.3 becomes 0.0006 and, with a drift vector of length 500,
			// moves the leaf 0.3 units per update.
			this.dropSpeed = dropSpeed/500;
			proximityDrop = false;
			this.frameIndex = frameIndex;
			this.initialPosition = initialPosition;
			Position = initialPosition;
			CreationTime = GameClock.BacktrackNow;
			LayerDepth = layerDepth;
			Rotation = 0;
			// Starting at 148 with the default of 150 makes the first check run on the third
			// update.
			ticker = 148;
			RemovedTime = -1;
			transparencyFadeTime = -1;
			InitialPosition = Position;
		}

		public void Update(ref Level level, ref Vector2 velocityDirection, float angleOffset,
			PhysicalBody physicalBodyToIgnoreForLeafCollision, float velocityMultiplier, ContainingArea noLeafKillRegion)
		{
			// Once fully faded the leaf marks itself removed at the current time and stops moving.
			if (Transparency == 0)
			{
				RemovedTime = GameClock.BacktrackNow;
				return;
			}
			Position += (velocityDirection)*dropSpeed*velocityMultiplier;
			if (ticker++ >= FramesBetweenBoundingBoxChecks && transparencyFadeTime == -1)
			{
				ticker = 0;
				// Proximity leaves test collisions only beyond 5 culling-square sizes from their
				// start, compared as 25 times the size squared.
				if (!proximityDrop || (proximityDrop &&
				                       (Position - initialPosition).LengthSquared() >
				                       GameWorld.CameraCullingSquareSize*5*GameWorld.CameraCullingSquareSize*5))
				{
					// Collisions never start a fade while the player is on the bridge or inside
					// noLeafKillRegion; a static body whose bounding box holds the truncated
					// position does.
					if (!HubWorld.IsPlayerOnTheBridge() && (noLeafKillRegion == null || !noLeafKillRegion.Contains(ref Position)))
					{
						for (int i = 0; i < level.PhysicalBodies.Count; i++)
						{
							PhysicalBody pb = level.PhysicalBodies[i];
							if (pb.body.IsStatic)
							{
								if (physicalBodyToIgnoreForLeafCollision != null &&
								    pb.Equals(physicalBodyToIgnoreForLeafCollision))
									continue;
								if (pb.boundingBox.Contains((int) Position.X, (int) Position.Y))
								{
									transparencyFadeTime = GameClock.BacktrackNow;
									return;
								}
							}
						}
					}
				}
				if (!proximityDrop)
				{
					// Normal leaves fade once Y is below -35 grid spaces, or above 220 grid spaces
					// while the player is on the bridge.
					if (Position.Y < -35*GameWorld.GridSpaceSize && transparencyFadeTime == -1)
					{
						transparencyFadeTime = GameClock.BacktrackNow;
					}
					if (transparencyFadeTime == -1 && Position.Y > 220*GameWorld.GridSpaceSize && HubWorld.IsPlayerOnTheBridge())
					{
						transparencyFadeTime = GameClock.BacktrackNow;
					}
				}
				else if ((Position - level.camera.AABBCenter).LengthSquared() >
				         (level.camera.BoundingCircleRadius*level.camera.BoundingCircleRadius)*2 &&
				         transparencyFadeTime == -1)
				{
					// Proximity leaves fade once their squared distance from the camera centre
					// exceeds twice the squared bounding radius, about 1.41 radii.
					transparencyFadeTime = GameClock.BacktrackNow;
				}
			}
			// Sways up to 0.4 rad either side of the drift angle, one cycle per about 4.1e7 units
			// of leaf age.
			Rotation = angleOffset + 0.4f*(float) Math.Cos((GameClock.BacktrackNow - CreationTime)/6.54321e6f);
		}

		public void Draw()
		{
			ImageType leaf = HubWorld.IsPlayerOnTheBridge()
				? ImageType.SmallLeaf
				: ImageType.GoldSmallLeaf;
			// With dropSpeed 0.0006 the offset is -50; the origin moves by it and the position by
			// it times the scale, so the unrotated image stays put while slower leaves swing on a
			// longer arm.
			Vector2 pivotOffset = new Vector2(0, -0.03f/dropSpeed);
			float pivot = proximityDrop ? 0.5f : 0.25f;
			Drawer.Draw(TextureStatic.Get(leaf, frameIndex),
				Position + pivot*pivotOffset, TextureStatic.GetClipRectangle(leaf, frameIndex),
				Color.White*Transparency, Rotation + MathHelper.PiOver4,
				TextureStatic.GetOrigin(leaf, frameIndex) + pivotOffset,
				pivot, SpriteEffects.None, LayerDepth);
		}
	}
}
