/*
 * Runs a second, mirrored player alongside the main one on two-player levels. Update drives
 * everything each frame: level objects that normally act on GameWorld.player are pointed at the
 * mirrored player, updated, then pointed back. It also enforces the two-player rules: the players
 * must not touch while on the same gravity side, and both keys and both doors must be taken
 * together. Each frame's state is pushed to a backtrack manager, or popped while time rewinding is
 * active. CreateMirroredPlayer must run before Reset or Update, since both dereference
 * mirroredPlayer.
 */
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using TheBridge.Audio;
using TheBridge.Audio.Enums;
using TheBridge.Cameras;
using TheBridge.Clock;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.Levels;
using TheBridge.Mathematics;
using TheBridge.Screens;

namespace TheBridge.GameElements
{
	class TwoPlayerHelper
	{
		/// <summary>
		/// Static, so it is shared across levels, and Reset never clears it. While false, the first
		/// single-key popup appears without waiting for the timers.
		/// </summary>
		public static bool HasEverShowedTwoKeyPopup = false;
		/// <summary>
		/// Points at the most recently constructed helper.
		/// </summary>
		public static TwoPlayerHelper Instance;

		/// <summary>
		/// When false, Update skips the touch check and the growl sound entirely.
		/// </summary>
		private readonly bool detectPlayerTouch;
		/// <summary>
		/// Cinematics progress the first run must pass before the mirrored player is drawn; see
		/// ManageSpecialPlayerDrawingAndMovement.
		/// </summary>
		private readonly float drawCinematicsPercentageDone;
		private readonly TwoPlayerBacktrackStateManager previousStates;

		public List<DeathBall> balls;
		public List<Button> buttons;
		public List<FallToInfinityRegion> f2is;

		public List<GravityInverterRegion> girs;
		public List<Goal> goals;
		private SoundEffectInstance growlingSound;

		public bool hasSimultaneouslyEnteredDoor;
		public List<Key> keys;
		public long lastNoSingleEntryPopupTime;
		public long lastNoSingleKeyPickupTime;
		public long lastSingleKeyPickupTime;
		public Player mirroredPlayer;
		/// <summary>
		/// The spawn values saved by CreateMirroredPlayer, so that Reset can put the mirrored
		/// player back.
		/// </summary>
		private float mirroredPlayerInitialLayerDepth;
		private Vector2 mirroredPlayerInitialPosition;
		private float mirroredPlayerInitialRotation;

		public long nextDoorErrorSoundTime;
		private long nextGrowlSoundPlayTime;
		/// <summary>
		/// Only Reset increments this, so it is 0 before the first Reset and 1 during the first
		/// run.
		/// </summary>
		public int numberOfMirroredWorldResets;

		public List<Player> players;

		/// <summary>
		/// The lists start empty; the level code is expected to fill them before Update runs.
		/// </summary>
		public TwoPlayerHelper(Level level, float drawCinematicsPercentageDone, bool detectPlayerTouch)
		{
			this.detectPlayerTouch = detectPlayerTouch;
			this.drawCinematicsPercentageDone = drawCinematicsPercentageDone;

			girs = new List<GravityInverterRegion>();
			players = new List<Player>();
			keys = new List<Key>();
			balls = new List<DeathBall>();
			goals = new List<Goal>();
			f2is = new List<FallToInfinityRegion>();
			buttons = new List<Button>();

			numberOfMirroredWorldResets = 0;

			previousStates = new TwoPlayerBacktrackStateManager(level.camera);

			Instance = this;
		}

		/// <summary>
		/// Returns the mirrored player to its spawn, clears the door and key timers and empties the
		/// backtrack history, so rewinding cannot cross a reset.
		/// </summary>
		public void Reset(Level level)
		{
			level.IgnorePlayerInversionForCamera = true;

			lastNoSingleEntryPopupTime = 0;
			nextDoorErrorSoundTime = 0;
			hasSimultaneouslyEnteredDoor = false;
			lastNoSingleKeyPickupTime = 0;
			lastSingleKeyPickupTime = 0;

			// The increment happens before the check below, so the second and later resets draw
			// the mirrored player at once. The first run waits for the cinematics instead.
			numberOfMirroredWorldResets++;
			mirroredPlayer.Reset(level, mirroredPlayerInitialLayerDepth, mirroredPlayerInitialRotation,
			                     mirroredPlayerInitialPosition, GravityPlane.Normal);
			mirroredPlayer.LayerDepth = mirroredPlayerInitialLayerDepth;

			nextGrowlSoundPlayTime = 0;
			growlingSound = null;

			previousStates.Clear();

			if (numberOfMirroredWorldResets > 1)
				mirroredPlayer.StartDrawing();
		}

		/// <summary>
		/// The main player is added first and the mirrored player second. ManageTwoKeyPickup relies
		/// on this order to tell index 0 from index 1.
		/// </summary>
		public void CreateMirroredPlayer(Level level, float layerDepth, float rotation, Vector2 position)
		{
			mirroredPlayerInitialPosition = position;
			mirroredPlayerInitialRotation = rotation;
			mirroredPlayerInitialLayerDepth = layerDepth;

			level.DynamicBodies.Add(mirroredPlayer = new Player());
			mirroredPlayer.Reset(level, layerDepth, rotation, position, GravityPlane.Normal);
			players.Add(GameWorld.player);
			players.Add(mirroredPlayer);
		}

		/// <summary>
		/// The order matters. Inversion is updated before anything compares Inverted. Key pickup is
		/// gated before the keys update with the mirrored player. Goals are updated before
		/// ManageDoorEntry reads HasBeenOpened.
		/// </summary>
		public void Update(Level level, bool playerInvertedBefore)
		{
			ManageSpecialPlayerDrawingAndMovement();
			LetAllGIRsCheckForMirroredPlayer(level, playerInvertedBefore);

			UpdateBallsUsingSpecialPlayer();
			UpdateF2IsUsingSpecialPlayer();

			MaintainButtonHacksForSpecialPlayer();

			if (detectPlayerTouch)
			{
				MakeSureTwoPlayersCantTouch();
				TryPlayCloseSound();
			}
			
			ManageTwoKeyPickup();
			UpdateKeysUsingSpecialPlayer();

			EnableDoorsToAcceptSpecialPlayer();
			ManageDoorEntry(level);

			if (!TimeBacktracker.IsActive())
				previousStates.Push();
			else
				previousStates.PopAndSet();
		}

		/// <summary>
		/// Volume rises as the players get closer. At a squared distance of 15000 it is
		/// (30000-15000)/30000 × 0.75 = 0.375, and it reaches 0 at a distance of about 173.
		/// </summary>
		public void TryPlayCloseSound()
		{
			float growlingVolume = 0f;
			// While rewinding, growlingVolume stays 0, so the live instance below is silenced
			// rather than stopped.
			if (!TimeBacktracker.IsActive())
			{
				// First, check shared inversion, dying state and see if the game is creating illusory growling.
				if (GameWorld.player.body.Inverted == mirroredPlayer.body.Inverted &&
				    GameWorld.player.state != PlayerState.Dying &&
				    mirroredPlayer.state != PlayerState.Dying)
				{
					float distanceSquared = (GameWorld.player.body.Position - mirroredPlayer.body.Position).LengthSquared();
					growlingVolume = MathHelper.Clamp((30000 - distanceSquared)/30000, 0, 1)*0.75f;
					if (growlingVolume > 0)
						if (GameClock.Now >= nextGrowlSoundPlayTime)
						{
							// The midpoint of the two players gives the camera-relative volume and
							// pan.
							Vector2 pos = (GameWorld.player.body.Position + mirroredPlayer.body.Position) / 2;
							AudioManager.SoundInformation? st =
								GameWorld.audioManager.PlaySound(true, SoundType.MenaceGrowl,
								                                 growlingVolume*
								                                 mirroredPlayer.level.camera.
								                                 GetRelativeVolume(ref pos), 0.5f,
								                                 mirroredPlayer.level.camera.GetHorizontalPan(ref pos));
							// The next growl is scheduled at 47.5% of the clip's length, so a new
							// instance starts before the current one ends. If PlaySound returned
							// null, it retries after 10,000,000 ticks.
							if (st != null)
							{
								nextGrowlSoundPlayTime = GameClock.Now + (long) (st.Value.SoundEffect.Duration.Ticks*0.5f*0.95f);
								growlingSound = st.Value.SoundEffectInstance;
							}
							else
								nextGrowlSoundPlayTime = GameClock.Now + 10000000L;
						}
				}
			}
			// Only the most recent instance is adjusted, and this happens every frame. When the
			// conditions fail, its volume therefore drops to 0.
			if (growlingSound != null && !growlingSound.IsDisposed)
			{
				Vector2 pos = (GameWorld.player.body.Position + mirroredPlayer.body.Position)/2;

				growlingSound.Volume = growlingVolume*mirroredPlayer.level.camera.GetRelativeVolume(ref pos);
				growlingSound.Pan = mirroredPlayer.level.camera.GetHorizontalPan(ref pos);
			}
		}

		/// <summary>
		/// A button is updated only when the mirrored player's proximity check changed its static
		/// state.
		/// </summary>
		public void MaintainButtonHacksForSpecialPlayer()
		{
			for (int i = 0; i < buttons.Count; i++)
			{
				Button button = buttons[i];
				bool previouslyStatic = button.body.IsStatic;
				button.SetButtonStaticIfPlayerIsNearAndAngled(mirroredPlayer);
				if (previouslyStatic != button.body.IsStatic)
					button.Update();
			}
		}

		/// <summary>
		/// Only goals[0] and goals[1] are read. If just one door opened, both are closed again; the
		/// error sound plays at most once per 10,000,000 ticks, and the popup at most once per
		/// 150,000,000 ticks of DTNow.
		/// </summary>
		public void ManageDoorEntry(Level level)
		{
			int numEnteringDoor = (goals[0].HasBeenOpened ? 1 : 0) + (goals[1].HasBeenOpened ? 1 : 0);
			if (numEnteringDoor == 1)
			{
				goals[0].HasBeenOpened = false;
				goals[1].HasBeenOpened = false;

				if (GameClock.Now >= nextDoorErrorSoundTime)
				{
					GameWorld.audioManager.PlaySound(false, SoundType.DoorError, 0.75f);
					nextDoorErrorSoundTime = GameClock.Now + 10000000L;
				}

				if (GameClock.DTNow > lastNoSingleEntryPopupTime + 150000000L)
				{
					// The timestamp advances even while rewinding, so no popup is queued up for
					// after the rewind.
					lastNoSingleEntryPopupTime = GameClock.DTNow;
					if (!TimeBacktracker.IsActive())
					{
						List<Phrase> strings = new List<Phrase> {Phrase.EnterDoorErrorSimultaneous};
						List<Vector2> positions = new List<Vector2> {new Vector2(960, 930)};
						GameWorld.screens.Play(new TextOverlayScreen(TextOverlayScreen.ConvertPhraseListToStringList(strings), positions,
						                                             100000000L));
					}
				}
			}
			else if (numEnteringDoor == 2 && !hasSimultaneouslyEnteredDoor)
			{
				// This latch makes the transition run once; only Reset clears it. Only goals[0]
				// receives nextLevel.
				hasSimultaneouslyEnteredDoor = true;
				goals[0].nextLevel = LevelManager.GetNextLevel(level.levelTitle);
				LevelManager.NextLevel = LevelManager.GetNextLevel(level.levelTitle);
				GaussianSmoothing.SetFadeOut(0.75f);
				LevelManager.TryFadeMusic(level.levelTitle);
				GameWorld.player.state = PlayerState.EnteringDoorway;
				GameWorld.player.body.LinearVelocity = Vector2.Zero;
				mirroredPlayer.state = PlayerState.EnteringDoorway;
				mirroredPlayer.body.LinearVelocity = Vector2.Zero;
				goals[0].enterDoorTime = GameClock.DTNow;
				goals[1].enterDoorTime = GameClock.DTNow;
				GameWorld.audioManager.PlaySound(false, SoundType.DoorEnter);
			}
		}

		/// <summary>
		/// Each goal is restored to the main player afterwards, so the main player remains its
		/// target outside this call. Keys, balls, fall regions and gravity regions below use the
		/// same swap.
		/// </summary>
		public void EnableDoorsToAcceptSpecialPlayer()
		{
			for (int i = 0; i < goals.Count; i++)
			{
				Goal goal = goals[i];
				goal.targetPlayer = mirroredPlayer;
				goal.Update();
				goal.targetPlayer = GameWorld.player;
			}
		}

		public void UpdateKeysUsingSpecialPlayer()
		{
			for (int i = 0; i < keys.Count; i++)
			{
				Key key = keys[i];
				key.targetPlayer = mirroredPlayer;
				key.Update();
				key.targetPlayer = GameWorld.player;
			}
		}

		public void UpdateBallsUsingSpecialPlayer()
		{
			for (int i = 0; i < balls.Count; i++)
			{
				DeathBall ball = balls[i];
				ball.targetPlayer = mirroredPlayer;
				ball.Update();
				ball.targetPlayer = GameWorld.player;
			}
		}

		public void UpdateF2IsUsingSpecialPlayer()
		{
			for (int i = 0; i < f2is.Count; i++)
			{
				FallToInfinityRegion f2i = f2is[i];
				f2i.targetPlayer = mirroredPlayer;
				f2i.Update();
				f2i.targetPlayer = GameWorld.player;
			}
		}

		/// <summary>
		/// The camera toggles when both players flip in the same frame, or when exactly one flips
		/// and they end up on different sides. For example, if the main player inverts alone, it
		/// toggles. When the mirrored player follows later, the sides match again, and the line
		/// below forces the flag to the shared inversion.
		/// </summary>
		public void LetAllGIRsCheckForMirroredPlayer(Level level, bool playerInvertedBefore)
		{
			// Captured before the regions update, so a flip caused by them can be detected.
			bool invertedBefore = mirroredPlayer.body.Inverted;

			for (int i = 0; i < girs.Count; i++)
			{
				GravityInverterRegion gir = girs[i];
				gir.targetPlayer = mirroredPlayer;
				gir.Update();
				gir.targetPlayer = GameWorld.player;
			}

			if (!TimeBacktracker.IsActive())
			{
				bool invertedMirrored = invertedBefore != mirroredPlayer.body.Inverted;
				bool invertedOriginal = playerInvertedBefore != GameWorld.player.body.Inverted;
				if ((invertedMirrored && invertedOriginal) ||
				    (GameWorld.player.body.Inverted != mirroredPlayer.body.Inverted && (invertedMirrored ^ invertedOriginal)))
					level.camera.FlipCameraRotation = !level.camera.FlipCameraRotation;
				if (GameWorld.player.body.Inverted == mirroredPlayer.body.Inverted)
					level.camera.FlipCameraRotation = GameWorld.player.body.Inverted;
			}
		}

		/// <summary>
		/// The mirrored player can move exactly when the main player can.
		/// </summary>
		public void ManageSpecialPlayerDrawingAndMovement()
		{
			mirroredPlayer.AllowMovement = GameWorld.player.CanMove();
			if (!mirroredPlayer.canBeginDrawingPlayer)
			{
				// After 0 or at least 2 resets it draws at once; when the count is 1, it waits
				// until the cinematics pass the threshold.
				if (numberOfMirroredWorldResets != 1 || mirroredPlayer.level.camera.cinematics.GetPercentageDone() > drawCinematicsPercentageDone)
					mirroredPlayer.StartDrawing();
			}
		}

		/// <summary>
		/// Only applies when both players share a gravity side. Below a distance of 65 the level
		/// ends; between 65 and 240 the camera shakes.
		/// </summary>
		public void MakeSureTwoPlayersCantTouch()
		{
			if (mirroredPlayer.body.Inverted == GameWorld.player.body.Inverted)
			{
				float distanceSquared = (mirroredPlayer.body.Position - GameWorld.player.body.Position).LengthSquared();
				if (distanceSquared < 65*65)
				{
					if (!TimeBacktracker.IsActive())
					{
						LevelOverScreen.Scenerio = LevelResetScenerio.PlayerTouchPlayer;
						GameWorld.screens.Add(new LevelOverScreen());
					}
				}
				else
				{
					float shakeIntensity = MathHelper.Clamp((240*240 - distanceSquared)/(240*240 - 65*65), 0, 1)*0.6f;
					// At a squared distance of 30912.5, halfway between 4225 and 57600, the
					// intensity is 0.5 × 0.6 = 0.3. That gives a rumble of 0.09 and a position
					// jitter of ±1.5. At zero intensity the shake is reset.
					if (shakeIntensity > 0)
					{
						if (!TimeBacktracker.IsActive())
							GameWorld.controller.Rumble(0.3f*shakeIntensity, 0.3f*shakeIntensity, 2500000);
						float rotationIntensity = shakeIntensity*MathHelper.PiOver4*0.006f;
						shakeIntensity *= 5;
						CameraShaker.PositionDisplacement.X = (float) (mirroredPlayer.level.random.NextDouble()*2*shakeIntensity - shakeIntensity);
						CameraShaker.PositionDisplacement.Y = (float) (mirroredPlayer.level.random.NextDouble()*2*shakeIntensity - shakeIntensity);
						CameraShaker.RotationDisplacement = (float) (mirroredPlayer.level.random.NextDouble()*2*rotationIntensity - rotationIntensity);
					}
					else
						CameraShaker.ResetValues();
				}
			}
		}

		/// <summary>
		/// A key counts as near if it is enabled, on the same gravity side as a player, and within
		/// a squared distance of 8500 (about 92 units) measured between draw positions.
		/// </summary>
		public void ManageTwoKeyPickup()
		{
			// First, iterate through all of these, counting how many are near a player or not.
			int numInCloseProximity = 0;
			bool isNearFirstPlayer = false;
			bool isNearSecondPlayer = false;
			for (int i = 0; i < keys.Count; i++)
			{
				Key key = keys[i];
				bool isKeyNear = false;
				int playerNumber = 0;
				for (int j = 0; j < players.Count; j++)
				{
					Player player = players[j];
					if (key.body.Inverted == player.body.Inverted)
					{
						float distanceSquared =
							(player.body.Position + player.GetDrawOffset() - (key.body.Position + key.drawOffset)).LengthSquared();
						if (key.body.Enabled && distanceSquared < 8500f)
						{
							if (playerNumber == 0)
								isNearFirstPlayer = true;
							else if (playerNumber == 1)
								isNearSecondPlayer = true;
							isKeyNear = true;
							// The break means each key flags only the first player in list order
							// that it is near. Both flags can therefore be set only by two
							// different keys.
							break;
						}
					}
					playerNumber++;
				}
				if (isKeyNear)
					numInCloseProximity++;
			}

			// Only one key is in close proximity: show a popup error that both must be picked up.
			if (numInCloseProximity == 1)
			{
				long dTnow = GameClock.DTNow;
				// The && binds first. After the first popup, another needs 200,000,000 ticks since
				// the last popup and 30,000,000 ticks during which exactly one key stayed near,
				// because the else branch keeps refreshing lastSingleKeyPickupTime whenever the
				// count is not 1.
				if (!HasEverShowedTwoKeyPopup ||
				    dTnow > lastNoSingleKeyPickupTime + 200000000L
				    && dTnow > lastSingleKeyPickupTime + 30000000L)
				{
					lastNoSingleKeyPickupTime = dTnow;
					if (!TimeBacktracker.IsActive())
					{
						HasEverShowedTwoKeyPopup = true;
						List<Phrase> strings = new List<Phrase> {Phrase.PickUpKeyErrorSimultaneous};
						List<Vector2> positions = new List<Vector2> {new Vector2(960, 930)};
						GameWorld.screens.Play(new TextOverlayScreen(TextOverlayScreen.ConvertPhraseListToStringList(strings), positions,
						                                             70000000L));
					}
				}
			}
			else
				lastSingleKeyPickupTime = GameClock.DTNow;

			// Second, depending on whether there's two in close proximity and both are near the first / second player, do
			// things!
			if (numInCloseProximity == 2 && isNearFirstPlayer && isNearSecondPlayer)
			{
				// Open text overlays, such as the key error popup, begin fading only while the
				// first key is still unpicked.
				if (keys.Count > 0 && !keys[0].HasBeenPickedUp)
					for (int i = 0; i < GameWorld.screens.Count; i++)
					{
						GameScreen screen = GameWorld.screens[i];
						if (screen is TextOverlayScreen)
							screen.BeginFadeOut();
					}
				for (int i = 0; i < keys.Count; i++)
				{
					Key key = keys[i];
					key.CanBePickedUp = true;
					key.ForceCloseDistance = true;
				}
			}
			else
			{
				// Outside the joint condition every key is blocked. Because this runs before
				// UpdateKeysUsingSpecialPlayer, neither player can take a key alone.
				for (int i = 0; i < keys.Count; i++)
				{
					Key key = keys[i];
					key.CanBePickedUp = false;
					key.ForceCloseDistance = false;
				}
			}
		}
	}
}
