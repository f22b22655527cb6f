/*
 * Builds a pressable button from two physics bodies. A static base holds the walls and slopes, and
 * a dynamic plate slides inside it on a joint. A force along the button's normal keeps pushing the
 * plate up. Each Update records or replays state for time backtracking, pushes the plate up, plays
 * a sound on a new press, and tells every delegate whether the button is active. It can also
 * freeze the plate while it rests fully up, if the player stands near at a steep gravity angle or
 * a key rests on it alone. Draw layers shadow, back, plate and front images, which share a sketch
 * frame that cycles over time.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using TheBridge.Audio.Enums;
using TheBridge.Cameras;
using TheBridge.Clock;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Levels;
using TheBridge.Levels.LevelActionDelegates;
using TheBridge.Mathematics;
using TheBridge.Rendering;
using TheBridge.GameElements;
using Microsoft.Xna.Framework.Graphics;

namespace TheBridge.LevelObjects.Mechanics {
	class Button : PhysicalBody {
		/// <summary>
		/// Alpha is the plate's travel, Sigma its half-width and Mu its height. Gamma is the gap
		/// between plate and walls, Beta the wall width and Phi the outer slope span. Every one is
		/// multiplied by scale.
		/// </summary>
		const float Alpha = 10;
		const float Mu = 20;
		const float Sigma = 50;
		const float Gamma = 0.35f;
		const float Beta = 6;
		const float Phi = 40;

		/// <summary>
		/// Compared with a squared length, so the plate counts as up or down within about 1.41
		/// units of either end.
		/// </summary>
		const float PushTollerance = 2f;

		public const float MaxButtonUpForce = 2000000;

		/// <summary>
		/// Amount added back each Update after a press zeroed the force. Going from 0 to 2,000,000
		/// at 9000 per Update takes 223 Updates.
		/// </summary>
		public float ButtonUpForceDelta = 9000;
		public float CurrentButtonUpForce;
		public ILevelActionDelegate[] Delegates;
		public float Transparency;
		public FarseerPhysics.Dynamics.Body buttonBody;
		public bool lastButtonStateIsUp;
		public ButtonBacktrackStateManager previousStates;
		public float scale; //not used for everything yet

		public List<Fixture> SmoothInsideFixtures;
		public bool DamperUpForce = true;
		public bool UseShadow = true;
		public Vector2 drawOffset = Vector2.Zero;

		readonly ImageType baseImageBack;
		readonly ImageType baseImageFront;
		readonly Vector2 buttonDownPosition;
		readonly ImageType buttonImage;
		readonly Vector2 buttonUpPosition;
		readonly Vector2 normalForceVector;
		readonly GameJoint spring;
		readonly float topImageLayerDepthOffset = 0.001001f;

		int currentSketchAnimation;
		long nextSketchAnimationFrameChange;

		public Button(Level level, float layerDepth, ILevelActionDelegate[] delegates, Vector2 position, float rotation, ImageType baseImageFront, ImageType baseImageBack, ImageType buttonImage)
			: this(level, layerDepth, delegates, position, rotation, baseImageFront, baseImageBack, buttonImage, 1) {
		}

		public Button(Level level, float layerDepth, ILevelActionDelegate[] delegates, Vector2 position, float rotation, ImageType baseImageFront, ImageType baseImageBack, ImageType buttonImage, float scale)
			: this(level, layerDepth, delegates, position, rotation, baseImageFront, baseImageBack, buttonImage, scale, true) {
		}

		public Button(Level level, float layerDepth, ILevelActionDelegate[] delegates, Vector2 position, float rotation, ImageType baseImageFront, ImageType baseImageBack, ImageType buttonImage, float scale, bool createSmoothInsideSlopes)
			: this(level, layerDepth, delegates, position, rotation, baseImageFront, baseImageBack, buttonImage, scale, createSmoothInsideSlopes, 1) {
		}

		public Button(Level level, float layerDepth, ILevelActionDelegate[] delegates, Vector2 position, float rotation, ImageType baseImageFront, ImageType baseImageBack, ImageType buttonImage, float scale, bool createSmoothInsideSlopes, float rightEdgeTrimForMemorial)
			: base(level, layerDepth) {
			this.scale = scale;
			previousStates = new ButtonBacktrackStateManager(this);
			nextSketchAnimationFrameChange = 0;
			currentSketchAnimation = 0;

			Delegates = delegates;
			// Multiplied by scale, so the push force grows with the button's size.
			normalForceVector = RotationHelper.AngleToVector2(rotation + MathHelper.PiOver2) * scale;

			List<Vertices> buttonBodyVertices = EarclipDecomposer.ConvexPartition(new Vertices(
				new Vector2(Sigma, -Mu) * scale,
				new Vector2(-Sigma, -Mu) * scale,
				new Vector2(-Sigma, 0) * scale,
				new Vector2(Sigma, 0) * scale
			));
			// π/4*6 equals π/2+π, so the down position lies Alpha*scale from the up position,
			// directly against the push direction.
			buttonDownPosition = position + (Alpha * RotationHelper.AngleToVector2(rotation + MathHelper.PiOver4 * 6) * scale);
			buttonUpPosition = position;
			buttonBody = BodyFactory.CreateBody(level.physicsSimulator, buttonUpPosition, GravityPlane.Normal);
			buttonBody.BodyType = BodyType.Dynamic;
			for (int i = 0; i < buttonBodyVertices.Count; i++) {
				buttonBody.CreateFixture(new PolygonShape(buttonBodyVertices[i], 1));
			}
			lastButtonStateIsUp = true;

			// it's faster to check if the outside has collided with the key/player first, because they're usually not colliding with the top
			List<Vertices> baseBodyVertices = EarclipDecomposer.ConvexPartition(new Vertices(
				new Vector2(-Gamma - Sigma - Beta - Phi, Mu) * scale,
				new Vector2(-Gamma - Sigma - Beta, -Mu) * scale,
				new Vector2(-Gamma - Sigma, -Mu) * scale,
				new Vector2(-Gamma - Sigma, Alpha) * scale,
				new Vector2(Gamma + Sigma, Alpha) * scale,
				new Vector2(Gamma + Sigma, -Mu) * scale,
				new Vector2(Gamma + Sigma + Beta, -Mu) * scale,
				new Vector2(Gamma + Sigma + Beta + rightEdgeTrimForMemorial * Phi, -Mu + rightEdgeTrimForMemorial * Phi) * scale
			));
			body = BodyFactory.CreateBody(level.physicsSimulator, position, GravityPlane.Normal);
			body.BodyType = BodyType.Static;
			for (int i = 0; i < baseBodyVertices.Count; i++) {
				body.CreateFixture(new PolygonShape(baseBodyVertices[i], 1));
			}

			// because the top of the button is currently circular shaped, we need to add some fixtures to smooth off the sides
			SmoothInsideFixtures = new List<Fixture>();
			if (createSmoothInsideSlopes) {
				List<Vertices>[] smoothInsideShoping = {
					EarclipDecomposer.ConvexPartition(new Vertices(
						new Vector2(-Gamma - Sigma, -Mu) * scale,
						new Vector2(Gamma + Sigma, Mu) * scale,
						new Vector2(-Gamma - Sigma, Mu) * scale
					)),
					EarclipDecomposer.ConvexPartition(new Vertices(
						new Vector2(Gamma + Sigma, -Mu) * scale,
						new Vector2(-Gamma - Sigma, Mu) * scale,
						new Vector2(Gamma + Sigma, Mu) * scale
					))
				};
				for (int i = 0; i < smoothInsideShoping.Length; i++) {
					for (int j = 0; j < smoothInsideShoping[i].Count; j++) {
						Fixture f = body.CreateFixture(new PolygonShape(smoothInsideShoping[i][j], 1));
						SmoothInsideFixtures.Add(f);
						// Each smoothing triangle ignores each plate fixture in both directions,
						// so the plate can still slide while other bodies ride over the filled
						// slot.
						for (int k = 0; k < buttonBody.FixtureList.Count; k++) {
							Fixture f2 = buttonBody.FixtureList[k];
							f2.CollisionFilter.IgnoreCollisionWith(f);
							f.CollisionFilter.IgnoreCollisionWith(f2);
						}
					}
				}
			}

			// The joint links the plate origin to the base point (0, Alpha*scale), with limits of
			// scale and Alpha*scale. CollideConnected stays on so the base walls still hold the
			// plate in.
			spring = new SliderJoint(buttonBody, body, new Vector2(0, 0), new Vector2(0, Alpha * scale), scale, Alpha * scale);
			spring.CollideConnected = true;
			level.physicsSimulator.AddJoint(spring);
			for (int i = 0; i < body.FixtureList.Count; i++) {
				body.FixtureList[i].Friction = 0f;
			}

			for (int i = 0; i < buttonBody.FixtureList.Count; i++) {
				buttonBody.FixtureList[i].Friction = 0f;
			}

			buttonBody.Rotation = rotation;
			body.Rotation = rotation;
			buttonBody.FixedRotation = true;

			this.buttonImage = buttonImage;
			this.baseImageBack = baseImageBack;
			this.baseImageFront = baseImageFront;
		}

		public override void Reset() {
			base.Reset();
			lastButtonStateIsUp = true;
			previousStates.Clear();
			CurrentButtonUpForce = MaxButtonUpForce;
			Transparency = 1f;
			nextSketchAnimationFrameChange = 0;
		}

		/// <summary>
		/// This has a side effect: it refreshes lastButtonStateIsUp first. A missing plate reads as
		/// up.
		/// </summary>
		public bool ButtonIsUp() {
			if (buttonBody == null) {
				return true;
			}
			SetButtonState();
			return lastButtonStateIsUp;
		}

		/// <summary>
		/// Between the two ends, neither test passes and the last state is kept. This gives
		/// hysteresis, so the state does not flicker mid-travel.
		/// </summary>
		void SetButtonState() {
			if ((buttonBody.Position - buttonUpPosition).LengthSquared() < PushTollerance) {
				lastButtonStateIsUp = true;
			} else
				if ((buttonBody.Position - buttonDownPosition).LengthSquared() < PushTollerance) {
				lastButtonStateIsUp = false;
			}
		}

		public override void Update() {
			base.Update();
			// While backtracking is active, the saved states are popped back onto the button
			// instead of being recorded.
			if (TimeBacktracker.HasInitiallized) {
				if (!TimeBacktracker.IsActive()) {
					previousStates.Push();
				} else {
					previousStates.PopAndSet();
				}
			}

			if (!TimeBacktracker.IsActive() && !VeilCameraOverride.IsActive) {
				if (DamperUpForce) {
					CurrentButtonUpForce += ButtonUpForceDelta;
					CurrentButtonUpForce = Math.Min(CurrentButtonUpForce, MaxButtonUpForce);
				}
				ApplyUpForce();

				// lastButtonStateIsUp is read before ButtonIsUp updates it, so the test catches
				// only the up-to-down change. No sound plays while the player is being drawn or
				// waiting to be drawn.
				if (lastButtonStateIsUp && !ButtonIsUp() && GameWorld.player.state != PlayerState.BeingDrawn && GameWorld.player.state != PlayerState.WaitingToBeDrawn) {
					level.camera.PlaySpatialSound(false, body.Position, SoundType.ButtonPress, 1, 0);
					if (DamperUpForce) {
						CurrentButtonUpForce = 0;
					}
				}

				// Every delegate is called on every Update with the current state, not only when
				// the state changes.
				if (Delegates != null) {
					bool isUp = ButtonIsUp();
					for (int i = 0; i < Delegates.Length; i++) {
						ILevelActionDelegate d = Delegates[i];
						if (isUp) {
							d.DoWhenNotActive();
						} else {
							d.DoWhenActive();
						}
					}
				}
				SetButtonState();

				// The plate is unlocked each Update and locked again only if the conditions still
				// hold.
				buttonBody.IsStatic = false;
				SetButtonStaticIfPlayerIsNearAndAngled(GameWorld.player);
			}

			if (GameClock.Now >= nextSketchAnimationFrameChange) {
				int lastSketchAnimation = currentSketchAnimation;
				// The loop repeats until the frame index actually differs from the previous one.
				do {
					currentSketchAnimation = (currentSketchAnimation + 1) % TextureStatic.GetFrames(ImageType.ButtonBack);
				} while (lastSketchAnimation == currentSketchAnimation);
				// The frame holds for 1,000,000 units divided by the backtrack speed. For example,
				// a speed of 2 gives 500,000.
				nextSketchAnimationFrameChange = GameClock.Now + (long)(1000000f / TimeBacktracker.GetBacktrackSpeed());
			}
		}

		public void SetButtonStaticIfPlayerIsNearAndAngled(Player player) {
			// Gravity is flipped for an inverted player, and the angle is divided by π. The 0.815
			// threshold is about 147° away from the push direction.
			float buttonOrientedAngle = RotationHelper.AngleDifference(level.physicsSimulator.Gravity[0] * (float)(player.body.Inverted ? -1 : 1), normalForceVector) / MathHelper.Pi;
			if ((buttonOrientedAngle < 0.815f && (player.body.Position - buttonBody.Position).LengthSquared() < 100 * 100) || (IsKeyOnButtonButNotOtherDB())) {
				// The base sits at the up position, so the plate is frozen only when it is within
				// 1 unit of fully up.
				if ((body.Position - buttonBody.Position).LengthSquared() < 1 * 1) {
					buttonBody.IsStatic = true;
				}
			}
		}

		/// <summary>
		/// True when the nearest key is within 120 units of the base and every other dynamic body
		/// is farther. It is always true with a key and no other bodies, and always false with no
		/// key.
		/// </summary>
		bool IsKeyOnButtonButNotOtherDB() {
			float shortestDistanceToAKey = float.MaxValue;
			float shortestDistanceToOtherDB = float.MaxValue;
			for (int i = 0; i < level.DynamicBodies.Count; i++) {
				DynamicBody d = level.DynamicBodies[i];
				float distanceSquared = (body.Position - d.body.Position).LengthSquared();
				if (d is Key) {
					if (distanceSquared < shortestDistanceToAKey) {
						shortestDistanceToAKey = distanceSquared;
					}
				} else {
					if (distanceSquared < shortestDistanceToOtherDB) {
						shortestDistanceToOtherDB = distanceSquared;
					}
				}
			}

			return shortestDistanceToAKey < 120 * 120 && shortestDistanceToOtherDB > 120 * 120;
		}

		public override void IgnoreCollisionWith(Body body) {
			base.IgnoreCollisionWith(body);

			// The base call acts on this.body, so the plate is swapped in briefly to apply the
			// same change to both bodies. The original must be restored afterwards.
			Body swap = this.body;
			this.body = buttonBody;
			base.IgnoreCollisionWith(body);
			this.body = swap;
		}

		public override void ResetCollisionWith(Body body) {
			base.ResetCollisionWith(body);

			Body swap = this.body;
			this.body = buttonBody;
			base.ResetCollisionWith(body);
			this.body = swap;
		}

		public void ApplyUpForce() {
			// The magnitude is CurrentButtonUpForce times scale, directed along the button's
			// normal.
			Vector2 upForceVector = CurrentButtonUpForce * normalForceVector;
			buttonBody.ApplyForce(ref upForceVector);
		}

		public override void Draw() {
			if (body == null || buttonBody == null || level == null) {
				return;
			}

			// Culling uses the plate position, not the base position.
			if (!level.camera.IsInRange(buttonBody.Position)) {
				return;
			}

			if (UseShadow) {
				Drawer.Draw(TextureStatic.Get(ImageType.ButtonShadow, 0), body.Position + drawOffset, TextureStatic.GetClipRectangle(ImageType.ButtonShadow, 0), Color.White * Transparency, body.Rotation, TextureStatic.GetOrigin(ImageType.ButtonShadow, 0), 0.47f * scale, SpriteEffects.None, LayerDepth - 0.000001f);
			}

			Drawer.Draw(TextureStatic.Get(baseImageBack, currentSketchAnimation), body.Position + drawOffset, TextureStatic.GetClipRectangle(baseImageBack, currentSketchAnimation), Color.White * Transparency, body.Rotation,
				TextureStatic.GetOrigin(baseImageBack, currentSketchAnimation), 0.5f * scale, SpriteEffects.None, LayerDepth);
			Drawer.Draw(TextureStatic.Get(buttonImage, currentSketchAnimation), buttonBody.Position + drawOffset, TextureStatic.GetClipRectangle(buttonImage, currentSketchAnimation), Color.White * Transparency, body.Rotation,
				TextureStatic.GetOrigin(buttonImage, currentSketchAnimation), 0.5f * scale, SpriteEffects.None, LayerDepth + 0.001f);
			// An offset of 0.001001 puts the front image just over the plate at +0.001, so the
			// base front covers the plate edges.
			Drawer.Draw(TextureStatic.Get(baseImageFront, currentSketchAnimation), body.Position + drawOffset, TextureStatic.GetClipRectangle(baseImageFront, currentSketchAnimation), Color.White * Transparency, body.Rotation,
				TextureStatic.GetOrigin(baseImageFront, currentSketchAnimation), 0.5f * scale, SpriteEffects.None, LayerDepth + this.topImageLayerDepthOffset);

			base.Draw();
		}
	}
}
