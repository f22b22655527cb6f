/*
 * Simulates a pushable block, or a round death ball, as a dynamic Farseer body and draws it with
 * its dust effects. The body is built from the collide image's outline, split into convex
 * polygons, or else from a circle. On a smash, DoSmashEffect picks an impact point and normal, and
 * LaunchSmashDustParticles spreads the 17 dust particles along that surface. Each launch is
 * recorded in previousDustStates unless time is being rewound. Update advances the particles and,
 * during a rewind, pops those records. Reset restores the starting pose and starts the dust
 * history again.
 */
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Audio;
using TheBridge.Clock;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.Levels;
using TheBridge.Mathematics;
using TheBridge.OverlayPainting;
using TheBridge.Particles;
using TheBridge.Rendering;

namespace TheBridge.LevelObjects.Platforms.Standard
{
	internal class Block : DynamicBody
	{
		/// <summary>
		/// Frame of the overlay texture: the current language index when
		/// UseCurrentLangaugeAsOverlayIndex is set, otherwise frame 0.
		/// </summary>
		private int OverlayFrame
		{
			get
			{
				return (UseCurrentLangaugeAsOverlayIndex) ? global::TheBridge.GameElements.StringManager.CurrentLanguageIndex : 0;
			}
		}

		/// <summary>
		/// Chains to the next overload with isDeathBall false, which in turn uses a scale of 1.
		/// </summary>
		public Block(Level level, float layerDepth, Vector2 position, float rotation, ImageType collideImage, ImageType overlayImage, GravityPlane gravityPlane, MovementSoundData soundData, float shadowNormalAverageTopHeight, float shadowNormalAverageBottomHeight, float shadowWidth, float shadowScale, Vector2 drawOffset, float length, Color smashParticleColor, float smashParticleFloorLayerDepth) : this(level, layerDepth, position, rotation, collideImage, overlayImage, gravityPlane, soundData, shadowNormalAverageTopHeight, shadowNormalAverageBottomHeight, shadowWidth, shadowScale, drawOffset, length, smashParticleColor, smashParticleFloorLayerDepth, false)
		{
		}

		public Block(Level level, float layerDepth, Vector2 position, float rotation, ImageType collideImage, ImageType overlayImage, GravityPlane gravityPlane, MovementSoundData soundData, float shadowNormalAverageTopHeight, float shadowNormalAverageBottomHeight, float shadowWidth, float shadowScale, Vector2 drawOffset, float length, Color smashParticleColor, float smashParticleFloorLayerDepth, bool isDeathBall) : this(level, layerDepth, position, rotation, collideImage, overlayImage, gravityPlane, soundData, shadowNormalAverageTopHeight, shadowNormalAverageBottomHeight, shadowWidth, shadowScale, drawOffset, length, smashParticleColor, smashParticleFloorLayerDepth, isDeathBall, 1f)
		{
		}

		/// <summary>
		/// Death balls pass larger values to the backtrack state manager than ordinary blocks: 3000
		/// and 25000 instead of 200 and 3125.
		/// </summary>
		public Block(Level level, float layerDepth, Vector2 position, float rotation, ImageType collideImage, ImageType overlayImage, GravityPlane gravityPlane, MovementSoundData soundData, float shadowNormalAverageTopHeight, float shadowNormalAverageBottomHeight, float shadowWidth, float shadowScale, Vector2 drawOffset, float length, Color smashParticleColor, float smashParticleFloorLayerDepth, bool isDeathBall, float scale) : base(level, layerDepth, gravityPlane, soundData, shadowNormalAverageTopHeight, shadowNormalAverageBottomHeight, shadowWidth, shadowScale, drawOffset, new GenericDBBacktrackStateManager((!isDeathBall) ? 200 : 3000, (!isDeathBall) ? 3125 : 25000), 3600f)
		{
			(this.previousStates as GenericDBBacktrackStateManager).dynamicBody = this;
			this.previousDustStates = new BlockDustBacktrackStateManager(this);
			this.IsDeathBall = isDeathBall;
			this.Length = length;
			this.initialPosition = position;
			this.initialRotation = rotation;
			this.collideImage = collideImage;
			this.overlayImage = overlayImage;
			base.SkipShadowIfDynamic = false;
			this.BlockBlueOverlay = ImageType.Blank;
			this.UseCurrentLangaugeAsOverlayIndex = false;
			this.ExpectedSmashForceVector = Vector2.Zero;
			// The body starts at the given position; its rotation is applied only after the
			// fixtures are attached.
			this.body = global::FarseerPhysics.Factories.BodyFactory.CreateBody(level.physicsSimulator, position, gravityPlane);
			this.body.BodyType = BodyType.Dynamic;
			if (!isDeathBall)
			{
				Vertices vertices = ObjectStatic.GetVertices(this.collideImage);
				// Scaling is done on a new Vertices built from a copied array, so the object
				// returned by GetVertices is not scaled in place.
				if (scale != 1f)
				{
					Vector2[] copiedVertices = new Vector2[vertices.Count];
					vertices.CopyTo(copiedVertices);
					vertices = new Vertices(copiedVertices);
					Vector2 scaleVector = new Vector2(scale, scale);
					vertices.Scale(ref scaleVector);
				}
				// Ear clipping splits a possibly concave outline into convex pieces, because
				// Farseer polygon shapes must be convex; each piece becomes one fixture of density
				// 1.
				List<Vertices> parts = EarclipDecomposer.ConvexPartition(vertices);
				for (int i = 0; i < parts.Count; i++)
				{
					this.body.CreateFixture(new PolygonShape(parts[i], 1f));
				}
			}
			else
			{
				// A death ball is a single circle of radius 58 times scale, e.g. a scale of 0.5
				// gives a radius of 29.
				this.body.CreateFixture(new CircleShape(58f * scale, 1f));
			}
			this.body.gravityPlane = gravityPlane;
			this.body.Rotation = this.initialRotation;
			this.body.Enabled = true;
			this.body.UserData = this;
			// Each dust particle is told its own index; the same 17 particles are reused on every
			// smash.
			this.smashParticles = new BlockDustParticle[17];
			for (int j = 0; j < this.smashParticles.Length; j++)
			{
				this.smashParticles[j] = new BlockDustParticle(j, smashParticleFloorLayerDepth);
			}
			this.smashParticleColor = smashParticleColor;
			if (this.IsDeathBall)
			{
				this.smashParticleOffsets = new Vector2[]
				{
					Vector2.Zero
				};
			}
			else
			{
				// There are 13 offsets, for k = -7 to 5 stored at k + 7, each 0.15·k times the
				// perspective vector, e.g. -1.05 times it at index 0 and 0.75 times it at index
				// 12. A death ball uses a single zero offset instead.
				this.smashParticleOffsets = new Vector2[13];
				for (int k = -7; k <= 5; k++)
				{
					this.smashParticleOffsets[k + 7] = 0.15f * (float)k * PerspectiveFinder.GetOffsetVector();
				}
			}
			if (!isDeathBall)
			{
				this.body.AlwaysCalculateValuesWhenSet = true;
			}
		}

		/// <summary>
		/// Finds where and in which direction dust should burst, from the velocity of the previous
		/// step, then hands off to LaunchSmashDustParticles at the current backtrack time.
		/// </summary>
		public override void DoSmashEffect(float smashForce)
		{
			if (this.IsDeathBall)
			{
				// For a death ball, the expected hit point lies Length along the last velocity.
				// Every non-zero contact point is projected onto the circle of radius Length
				// around the centre, and the candidate nearest the expected point wins; its
				// direction becomes the normal.
				Vector2 direction = this.previousVelocity;
				direction.Normalize();
				Vector2 expectedPoint = this.body.Position + direction * this.Length;
				Vector2 bestNormal = direction;
				Vector2 bestPosition = expectedPoint;
				float bestDistance = float.MaxValue;
				for (ContactEdge contactEdge = this.body.ContactList; contactEdge != null; contactEdge = contactEdge.Next)
				{
					Vector2 manifoldNormal;
					FixedArray2<Vector2> points;
					contactEdge.Contact.GetWorldManifold(out manifoldNormal, out points);
					if (!points[0].Equals(Vector2.Zero))
					{
						Vector2 firstDirection = points[0] - this.body.Position;
						firstDirection.Normalize();
						Vector2 firstCandidate = this.body.Position + firstDirection * this.Length;
						float firstDistance = (expectedPoint - firstCandidate).LengthSquared();
						if (firstDistance < bestDistance)
						{
							bestDistance = firstDistance;
							bestPosition = firstCandidate;
							bestNormal = firstDirection;
						}
					}
					if (!points[1].Equals(Vector2.Zero))
					{
						Vector2 secondDirection = points[1] - this.body.Position;
						secondDirection.Normalize();
						Vector2 secondCandidate = this.body.Position + secondDirection * this.Length;
						float secondDistance = (expectedPoint - secondCandidate).LengthSquared();
						if (secondDistance < bestDistance)
						{
							bestDistance = secondDistance;
							bestPosition = secondCandidate;
							bestNormal = secondDirection;
						}
					}
				}
				// If no contact point qualified, bestDistance is still MaxValue and no dust is
				// launched.
				if (bestDistance != float.MaxValue)
				{
					this.LaunchSmashDustParticles(bestPosition, this.body.Position, bestNormal, smashForce, GameClock.BacktrackNow);
				}
			}
			else
			{
				// An ordinary block puts dust Length ahead along its velocity, with the normal
				// pointing back against the motion.
				Vector2 velocityDirection = this.previousVelocity;
				velocityDirection.Normalize();
				this.LaunchSmashDustParticles(this.body.Position + velocityDirection * this.Length, this.body.Position, -velocityDirection, smashForce, GameClock.BacktrackNow);
			}
		}

		/// <summary>
		/// Places the dust particles in a fan across the impact surface, after optional filtering,
		/// and records the launch so that a rewind can replay it.
		/// </summary>
		public void LaunchSmashDustParticles(Vector2 position, Vector2 bodyPosition, Vector2 normal, float smashForce, long backtrackTime)
		{
			// A non-zero ExpectedSmashForceVector rejects normals more than 45° off that axis.
			// Angles over 90° are folded to 180° minus the angle, so the opposite direction also
			// passes: 150° folds to 30° and is kept, while 60° is rejected.
			if (!this.ExpectedSmashForceVector.Equals(Vector2.Zero))
			{
				float angleDifference = RotationHelper.AngleDifference(this.ExpectedSmashForceVector, normal);
				if (angleDifference > 1.57079637f)
				{
					angleDifference = 3.14159274f - angleDifference;
				}
				if (angleDifference > MathHelper.PiOver4)
				{
					return;
				}
			}
			// Death balls scaled below 1 make no dust.
			if (this is DeathBall && (this as DeathBall).scale < 1f)
			{
				return;
			}
			// Launches are recorded only during normal play, so a rewind does not record the dust
			// again.
			if (!TimeBacktracker.IsActive())
			{
				this.previousDustStates.Push(position, bodyPosition, normal, smashForce);
			}
			// The orthogonal vector flips sign each pass and the offsets add up, so particles
			// zigzag outward. Tracing it in units of the orthogonal vector: p, p+1, p-1.5, p+2.25,
			// p-3.75. Spread grows by 0.25 after every second particle.
			Vector2 orthogonal = RotationHelper.GetOrthogonal(ref normal);
			int step = 0;
			float spread = 0f;
			for (int i = 0; i < this.smashParticles.Length; i++)
			{
				orthogonal *= -1f;
				position += orthogonal * (float)step * (1f + spread);
				this.smashParticles[i].Reset(position, bodyPosition, 0.75f * spread, orthogonal, smashForce, backtrackTime);
				step++;
				if (step % 2 == 0)
				{
					spread += 0.25f;
				}
			}
		}

		public override void Update()
		{
			base.Update();
			for (int i = 0; i < this.smashParticles.Length; i++)
			{
				this.smashParticles[i].Update();
			}
			// Puts each particle just above the block, and each one above the previous: particle 0
			// is at LayerDepth + 0.0002023, and each next one is 1e-7 higher.
			for (int j = 0; j < this.smashParticles.Length; j++)
			{
				this.smashParticles[j].LayerDepth = this.LayerDepth + 0.000202f + 1E-07f * (float)(j + 3);
			}
			// While time is rewinding, the dust history is popped once per update.
			if (TimeBacktracker.IsActive())
			{
				this.previousDustStates.PopAndSet();
			}
		}

		/// <summary>
		/// Clears forces and velocities, then puts the body back at its starting position and
		/// rotation, enabled and fully opaque.
		/// </summary>
		public override void Reset()
		{
			this.body.Force = Vector2.Zero;
			this.body.LinearVelocity = Vector2.Zero;
			this.body.AngularVelocity = 0f;
			this.body.Torque = 0f;
			this.body.Awake = true;
			this.body.Position = this.initialPosition;
			this.body.Rotation = this.initialRotation;
			this.body.Enabled = true;
			this.Transparency = 1f;
			// The dust history is cleared before base.Reset, then seeded with one zero entry
			// afterwards.
			this.previousDustStates.Clear();
			base.Reset();
			this.previousDustStates.Push(Vector2.Zero, Vector2.Zero, Vector2.Zero, 0f);
		}

		public void SetDustParticlesFlip(bool value)
		{
			for (int i = 0; i < this.smashParticles.Length; i++)
			{
				this.smashParticles[i].Flip = value;
			}
		}

		/// <summary>
		/// Drawing stops when the block is outside the camera range or fully transparent.
		/// </summary>
		public override void Draw()
		{
			if (!this.level.camera.IsInRange(this.body.Position) || this.Transparency == 0f)
			{
				return;
			}
			for (int i = 0; i < this.smashParticles.Length; i++)
			{
				this.smashParticles[i].Draw(this.Transparency, this.body.Position, ref this.smashParticleColor, ref this.smashParticleOffsets, this.IsDeathBall);
			}
			if (this.body == null)
			{
				return;
			}
			// The collide image is drawn at scale 0.5, rotated with the body.
			Drawer.Draw(TextureStatic.Get(this.collideImage), this.body.Position, TextureStatic.GetClipRectangle(this.collideImage, 0), Color.White * this.Transparency, this.body.Rotation, TextureStatic.GetOrigin(this.collideImage, 0), 0.5f, SpriteEffects.None, this.LayerDepth);
			if (this.UseOverlayPainter)
			{
				// The painted overlay is drawn at scale 2 around the mask's origin. The blue
				// overlay is drawn on top of it, each one 1e-6 higher in layer depth than the one
				// before.
				Drawer.Draw(OverlayPainter.GetTexture(this, this.collideImage, 0), this.body.Position, null, Color.White * this.Transparency, this.body.Rotation, TextureStatic.GetOrigin(OverlayPainter.masks[(int)this.collideImage], 0), 2f, SpriteEffects.None, this.LayerDepth + 1E-06f);
				Drawer.Draw(TextureStatic.Get(this.BlockBlueOverlay, 0), this.body.Position, TextureStatic.GetClipRectangle(this.BlockBlueOverlay, 0), Color.White * this.Transparency, this.body.Rotation, TextureStatic.GetOrigin(this.BlockBlueOverlay, 0), 0.5f, SpriteEffects.None, this.LayerDepth + 2E-06f);
			}
			else
			{
				// Without the overlay painter, the plain overlay image is drawn half a layer above
				// the block, using the frame chosen by OverlayFrame.
				Drawer.Draw(TextureStatic.Get(this.overlayImage, this.OverlayFrame), this.body.Position, TextureStatic.GetClipRectangle(this.overlayImage, this.OverlayFrame), Color.White * this.Transparency, this.body.Rotation, TextureStatic.GetOrigin(this.overlayImage, this.OverlayFrame), 0.5f, SpriteEffects.None, this.LayerDepth + 0.5f);
			}
		}

		/// <summary>
		/// Drawn only when UseOverlayPainter is set; it starts out as Blank.
		/// </summary>
		public ImageType BlockBlueOverlay;

		public bool IsDeathBall;

		/// <summary>
		/// Distance from the body centre to where the dust bursts out.
		/// </summary>
		public float Length;

		/// <summary>
		/// Multiplies every draw colour; a value of 0 skips drawing entirely, and Reset sets it to
		/// 1.
		/// </summary>
		public float Transparency;

		public bool UseCurrentLangaugeAsOverlayIndex;

		public ImageType collideImage;

		public Vector2 initialPosition;

		public float initialRotation;

		public ImageType overlayImage;

		public BlockDustBacktrackStateManager previousDustStates;

		public Color smashParticleColor;

		public Vector2[] smashParticleOffsets;

		public BlockDustParticle[] smashParticles;

		/// <summary>
		/// Vector2.Zero turns off the normal filter in LaunchSmashDustParticles.
		/// </summary>
		public Vector2 ExpectedSmashForceVector;
	}
}
