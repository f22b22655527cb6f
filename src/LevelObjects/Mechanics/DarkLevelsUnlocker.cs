/*
 * Shows an animated hypercube with an aura and a button prompt. When the player is close enough
 * and presses the door/invert action, it toggles GameWorld.EnableDarkWorlds and starts a negative
 * screen effect whose fading factor switches Drawer.MirrorScreen partway through. Update measures
 * the player's distance, handles activation, times the prompt, sets the animation speed and
 * looping sound, and then records or replays its state through a backtrack manager. Draw renders
 * the prompt, cube and aura normally, or spinning rubble pieces when the player is on the bridge.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Audio;
using TheBridge.Audio.Enums;
using TheBridge.Clock;
using TheBridge.Effects;
using TheBridge.GameElements;
using TheBridge.Input;
using TheBridge.Input.Enums;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Levels;
using TheBridge.Levels.Hub;
using TheBridge.Mathematics;
using TheBridge.Rendering;
using TheBridge.Storage;
using System;
using Drawer = TheBridge.Rendering.Drawer;

namespace TheBridge.LevelObjects.Mechanics
{
	class DarkLevelsUnlocker : LevelObject
	{
		/// <summary>
		/// Squared trigger radius, compared against squared distances so no square root is needed.
		/// 7200 is a radius of about 84.85 units.
		/// </summary>
		private const float TriggerDistSq = 7200f;
		private const float DSqForRespawn = 0f;
		/// <summary>
		/// Static, so it is shared by every instance. Each activation lengthens the delay before
		/// the prompt appears.
		/// </summary>
		private static int TimesActivated;
		private readonly GameAnimation animation;
		private readonly Aura aura;
		private readonly Vector2 buttonImageOffest;
		private readonly NegativeEffect negativeEffect;
		private readonly HypercubeBacktrackStateManager previousStates;
		private readonly tfloat tTransparency;
		public tfloat effectFactor;
		private long lastPlayerCloseTime;
		private long nextSoundPlayTime;
		private bool previouslyAtCube;
		private float smoothSoundVolumeMultiplier;
		private SoundEffectInstance sound;
		public tfloat transparency;

		public DarkLevelsUnlocker(Level level, float layerDepth, Vector2 position)
			: base(level, layerDepth)
		{
			previousStates = new HypercubeBacktrackStateManager(this);
			animation = new GameAnimation(position, 0f, 800000L, ImageType.Hypercube, TextureStatic.GetFrames(ImageType.Hypercube), int.MaxValue);
			animation.Start();
			transparency = new tfloat(1f);
			effectFactor = new tfloat(0f);
			negativeEffect = new NegativeEffect();
			// Registered in the shared effect bank, so the effect's factor set in Update reaches
			// the screen.
			EffectManager.EffectBank.Add(negativeEffect);
			nextSoundPlayTime = 0L;
			// Starts far in the future, so the prompt-delay check in TryShowXButton stays false
			// until the player first comes close.
			lastPlayerCloseTime = long.MaxValue - 60000000L;
			tTransparency = new tfloat(0f);
			previouslyAtCube = false;
			buttonImageOffest = new Vector2(0f, -65f);
			aura = new Aura(this.level, 0.309f, position);

			Reset();
		}

		public override void Reset()
		{
			base.Reset();
			animation.Start();
			nextSoundPlayTime = 0L;
			smoothSoundVolumeMultiplier = 0f;
			if (sound != null && !sound.IsDisposed)
				sound.Volume = 0;
			// Drops recorded states, so backtracking cannot restore anything from before the
			// reset.
			previousStates.Clear();
		}

		public override void Update()
		{
			base.Update();

			float sqDist = (GameWorld.player.body.Position - animation.Position).LengthSquared();

			if (sqDist < TriggerDistSq)
			{
				// The entry time is taken only on the frame the player enters the radius. It is
				// the start of the prompt delay.
				if (!previouslyAtCube)
					lastPlayerCloseTime = GameClock.Now;

				previouslyAtCube = true;

				// Activation needs the cube fully visible and not fading, and no backtracking in
				// progress. It also needs either the action pressed or the player standing on the
				// bridge.
				if (transparency.Value == 1 && !transparency.IsTransitioning && !TimeBacktracker.IsActive()
					&& (GameWorld.controller.ContainsAsBool(ActionType.DoorOrInvert) || HubWorld.IsPlayerOnTheBridge()))
				{
					if (HubWorld.IsPlayerOnTheBridge())
					{
						// On the bridge this ends the mirrored version and returns early, so the
						// animation, sound and state recording are skipped this frame.
						level.LevelAsHubWorld.theBridge.MirroredVersionEnd();
						return;
					}

					GameWorld.EnableDarkWorlds = !GameWorld.EnableDarkWorlds;
					transparency.GoTo(0f, 0.5f, false, TransitionType.Cubic);
					// The factor jumps to 1 and then eases to 0 over a duration of 4.
					effectFactor.Set(1);
					effectFactor.GoTo(0f, 4f, false, TransitionType.Cubic);
					lastPlayerCloseTime = GameClock.Now;
					++TimesActivated;
					// Turning dark worlds on before world 1 is completed clears the hub's flag for
					// the top-door opening.
					if (GameWorld.EnableDarkWorlds && !LevelTimesManager.HasCompletedWorld(1))
						HubWorld.HasShownTopDoorOpening = false;
					level.camera.PlaySpatialSound(true, animation.Position, SoundType.HypercubeActivate, 0.4f, 0f);
				}
			}
			else
				previouslyAtCube = false;

			// This groups as (prompt fully shown and at cube) or (not at cube) or (still inside
			// the delay). Any of these fades the prompt out.
			if (tTransparency.Value == 1 && previouslyAtCube || !previouslyAtCube
				|| lastPlayerCloseTime + 30000000 * (TimesActivated + 1) >= GameClock.Now)
			{
				if (!tTransparency.IsTransitioning)
					tTransparency.GoTo(0f, 1, false, TransitionType.Cubic);
			}

			// Example: at sqDist 14400 the formula gives 250000, and from 21600 onward it clamps
			// to 500000; inside the radius it clamps to 250000. The sign flips while backtracking.
			animation.Speed = (TimeBacktracker.IsActive() ? -1 : 1)
				* (long)MathHelper.Clamp(250000f * (sqDist - TriggerDistSq) / TriggerDistSq, 250000f, 500000f);

			if (!TimeBacktracker.IsActive())
			{
				// Since sqDist is never negative, the cube fades back in as soon as its fade-out
				// finishes.
				if (sqDist >= DSqForRespawn && transparency.Value == 0 && !transparency.IsTransitioning)
					transparency.GoTo(1, 0.5f, false, TransitionType.Cubic);

				transparency.Update();
			}
			animation.Update();

			TryShowXButton();
			effectFactor.Update();
			negativeEffect.Factor = effectFactor.Value;

			UpdateSound();

			if (GameWorld.EnableDarkWorlds)
			{
				// The mirror switch happens once the decaying factor drops to 0.5, partway through
				// the effect.
				if (effectFactor.Value != 0 && effectFactor.Value <= 0.5f && !Drawer.MirrorScreen)
					Drawer.MirrorScreen = true;
			}
			else if (effectFactor.Value != 0 && effectFactor.Value <= 0.5f && Drawer.MirrorScreen)
				Drawer.MirrorScreen = false;

			// Runs last, so the recorded state includes every change made this frame.
			if (!TimeBacktracker.IsActive())
				previousStates.Push();
			else
				previousStates.PopAndSet();
		}

		private void UpdateSound()
		{
			float vol = 0f;
			if (smoothSoundVolumeMultiplier < 1f)
			{
				// Fades the sound in from 0 after Reset, reaching 1 after 100 updates.
				smoothSoundVolumeMultiplier += 0.01f;
				smoothSoundVolumeMultiplier = Math.Min(smoothSoundVolumeMultiplier, 1f);
			}
			if (!TimeBacktracker.IsActive() && !HubWorld.IsPlayerOnTheBridge())
			{
				float dSq = (animation.Position - GameWorld.player.body.Position).LengthSquared();
				// Linear falloff: at dSq 0 the volume is 0.85, at 12000 it is 0.425, and from
				// 24000 on it is 0.
				vol = MathHelper.Clamp((24000f - dSq)
					/ 24000f, 0f, 1f)
					* 0.85f
					* smoothSoundVolumeMultiplier;
				if (vol > 0 && GameClock.Now >= nextSoundPlayTime)
				{
					Vector2 position = animation.Position;
					float finalVol = vol * level.camera.GetRelativeVolume(ref position);
					AudioManager.SoundInformation? info = null;
					if (finalVol > 0)
						info = GameWorld.audioManager.PlaySound(true, SoundType.Hypercube, finalVol, 0f, level.camera.GetHorizontalPan(ref position));

					if (info.HasValue)
					{
						// The next copy starts at 94% of the clip length, so the loop overlaps
						// slightly instead of leaving a gap.
						nextSoundPlayTime = GameClock.Now + (long)(info.Value.SoundEffect.Duration.Ticks * 0.94f);
						sound = info.Value.SoundEffectInstance;
					}
					else
						nextSoundPlayTime = GameClock.Now + 10000000L;
				}
			}
			// The running instance follows the cube's transparency. It drops to 0 while
			// backtracking or on the bridge, because vol stays 0 there.
			vol *= transparency.Value;
			if (sound != null && !sound.IsDisposed)
			{
				Vector2 position = animation.Position;
				sound.Volume = vol * level.camera.GetRelativeVolume(ref position);
				sound.Pan = level.camera.GetHorizontalPan(ref position);
			}
		}

		public void TryShowXButton()
		{
			// The prompt fades in only after the player has stayed in range past a delay of
			// 30,000,000 × (TimesActivated + 1): 30,000,000 at first, 60,000,000 after one
			// activation.
			if (lastPlayerCloseTime + 30000000 * (TimesActivated + 1) < GameClock.Now &&
				previouslyAtCube && !tTransparency.IsTransitioning
				&& tTransparency.Value != 1)
			{
				tTransparency.GoTo(1f, 2, false, TransitionType.Cubic);
			}
			tTransparency.Update();
		}

		public override void Draw()
		{
			if (transparency.Value == 0)
				return;

			base.Draw();

			if (!HubWorld.IsPlayerOnTheBridge())
				PCIntegrator.DrawAOrW(animation.Position + buttonImageOffest, tTransparency.Value * transparency.Value,
					0f, 0.7f, LayerDepth + 0.0001f);
			animation.Draw(transparency.Value, 0.5f, LayerDepth);
			aura.Draw(Vector2.Zero, transparency.Value);
			// On the bridge the cube is drawn as 25 rubble pieces whose spin alternates direction
			// and grows with the index (×1.05 for piece 0, ×2.25 for piece 24), driven by the
			// backtrack clock. Pieces with index mod 4 of 0 or 1 sit at depth 0.4.
			if (!HubWorld.IsPlayerOnTheBridge())
			{
				if (level.LevelAsHubWorld != null && level.LevelAsHubWorld.enableFakeTree)
				{
					// With the fake tree enabled, a second cube and aura are drawn shifted by the
					// negated warp offset.
					animation.Draw(-HubWorld.Warp1Offset, transparency.Value, 0.5f, LayerDepth);
					aura.Draw(-HubWorld.Warp1Offset, transparency.Value);
				}
			}
			else if (animation.Position.Y > 0 && level != null && level.camera != null && level.camera.IsInRange(ref animation.Position))
				for (int i = 0; i < 25; i++)
					Drawer.Draw(TextureStatic.Get(ImageType.FinaleHypercubeRubble, i), animation.Position, TextureStatic.GetClipRectangle(ImageType.FinaleHypercubeRubble, i),
						Color.White * transparency.Value, (i % 2 == 0 ? 1 : -1) * (1 + (i + 1) * 0.05f) * (GameClock.BacktrackNow / 19345678f), TextureStatic.GetOrigin(ImageType.FinaleHypercubeRubble, i),
						0.5f, SpriteEffects.None, i % 4 <= 1 ? 0.4f + i * 1e-05f : LayerDepth + 1e-05f * i);
		}
	}
}
