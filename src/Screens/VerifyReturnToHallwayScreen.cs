/*
 * Two full-screen GameScreens live here: a fog-text confirmation prompt and a loading screen for
 * World3Level3 that shakes the image. VerifyReturnToHallwayScreen pauses the game clock on every
 * update and shows its menu. GoBack or Pause fades it out, and it marks itself Disposed once its
 * transparency reaches zero. W3L2ExplosionScreen unloads the old level content and builds the new
 * level on a WorkQueue task, then inserts that level at index 0 of the screen list. Once frame
 * timing is steady it shakes the image and rumbles the controller for four seconds, then trades
 * the loading text for a press-to-continue prompt. Update and Draw share flags: Draw sets
 * hasDrawnOncesTranspIs1 and hasDrawnAfterAdded, and these open each stage of Update.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using TheBridge.Audio.Enums;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.Levels;
using TheBridge.Levels.Enums;
using TheBridge.Mathematics;
using TheBridge.Menus;
using TheBridge.Particles;
using TheBridge.Rendering;

namespace TheBridge.Screens
{
	class VerifyReturnToHallwayScreen : GameScreen
	{
		private const float Scale = 0.36f;
		/// <summary>
		/// Fog particles are sized from the text scale: 0.36 / 0.66 ≈ 0.545.
		/// </summary>
		private const float FogScale = Scale / 0.66f;
		private readonly VerifyReturnToHallwayMenu menu;
		private readonly TextFogParticleContainer particles;
		private readonly tfloat transparency;
		
		public VerifyReturnToHallwayScreen()
			: base(true, ScreenType.VerifyReturnToHallwayScreen)
		{
			menu = new VerifyReturnToHallwayMenu(new Vector2(960, 640));
			particles = new TextFogParticleContainer(FogScale, 0.99995f, 0.99994f);
			// Both lines are centred on x = 960, at y = 225 and y = 325, above the menu at y =
			// 640.
			particles.AddText(StringManager.GetString(Phrase.VerifyReturnToHallwayLine1), new Vector2(960, 225), Scale);
			particles.AddText(StringManager.GetString(Phrase.VerifyReturnToHallwayLine2), new Vector2(960, 325), Scale);
			
			// Starts fully transparent and eases to 1 with a cubic curve, so the prompt fades in.
			transparency = new tfloat(0); transparency.GoTo(1, 1, true, TransitionType.Cubic);
		}

		public override void Update()
		{
			base.Update();
			// Runs on every update, so game time stays frozen for as long as this prompt is alive.
			GameClock.Pause();

			// The check is skipped once fading has begun, so holding the button does not call
			// BeginFadeOut again, which would replay the exit sound and could push another
			// PauseScreen.
			if (!FadingOut)
				if (GameWorld.controller.ContainsAsBool(ActionType.GoBack) || GameWorld.controller.ContainsAsBool(ActionType.Pause))
					BeginFadeOut();
			
			// This test runs before transparency.Update, so disposal happens on the update after
			// the fade has reached zero.
			if (FadingOut && transparency.Value == 0)
			{
				GC.Collect();
				Disposed = true;
			}

			transparency.Update();
			// While fading out, menu input is ignored and only each entry's transparency keeps
			// animating toward the zero set in BeginFadeOut.
			if (!FadingOut)
				menu.Update();
			else 
				foreach (MenuEntry m in menu)
					m.transparency.Update();
		}

		public override void BeginFadeOut()
		{
			FadingOut = true;
			GameWorld.audioManager.PlaySound(false, SoundType.MenuExit, 0.5f);
			foreach (MenuEntry entry in menu)
				entry.transparency.GoTo(0, 0.7f, true, TransitionType.Cubic);
			
			transparency.GoTo(0, 0.7f, true, TransitionType.Cubic);

			// If Pause did not trigger the exit (for example GoBack did), a PauseScreen is played
			// to take this screen's place.
			if (!GameWorld.controller.ContainsAsBool(ActionType.Pause))
				GameWorld.screens.Play(new PauseScreen());
		}

		public override void Draw()
		{
			base.Draw();
			// Fog text uses the screen-wide transparency; the menu draws with its entries' own
			// transparencies.
			particles.Draw(transparency.Value);
			menu.Draw();
		}
	}
}

namespace TheBridge.Screens
{
	class W3L2ExplosionScreen : GameScreen
	{
		#region Variables

		/// <summary>
		/// Four seconds in ticks (40,000,000). This is the length of the shake and rumble, and
		/// three times it (12 s) is the fallback start time.
		/// </summary>
		private const long Duration = 4 * TimeSpan.TicksPerSecond;
		private readonly TextFogParticleContainer levelTitleParticles;
		private readonly TextFogParticleContainer loadingParticles;
		private readonly long loadingScreenCreationTime;
		private readonly ImageType loadingScreenImage;
		private readonly Mathematics.tfloat loadingTrasp;
		private readonly TextFogParticleContainer pressAParticles;
		private readonly Mathematics.tfloat textTransp;
		/// <summary>
		/// Holds the last 15 update intervals; they are used to tell when the frame rate has
		/// settled before the explosion starts.
		/// </summary>
		private readonly Mathematics.FixedQueue<long> updateTimes;
		/// <summary>
		/// StartTime and FadeOutTime hold long.MaxValue until the explosion is scheduled, so every
		/// comparison against them stays false until then.
		/// </summary>
		private long FadeOutTime;
		private long StartTime;
		private bool hasAddedLevel;
		private bool hasDrawnAfterAdded;
		private bool hasDrawnOncesTranspIs1;
		private bool hasLoaded;
		private bool hasPlayedSound;
		private bool hasPressedEnter;
		private bool hasUnloaded;
		private bool hasUpdatedAfterFadeOut;
		private long lastUpdateTime;

		private long doneLoadingTime;
		private ContentManager loadingScreenCM;
		private float keyboardTransparency;
		private float controllerTransparency;
		private float touchTransparency;
		private Vector2 positionalDisplacement;
		public Mathematics.tfloat transparency;
		private int updates;
		private Level levelToAdd;
		private bool hasStartedLoading;
		private bool hasFinishedLoading;
		private int previousLanguageIndex;
		private float loadingAnimationTransparencyMultiplier;
		private long lastFrameAnimationTime;
		private Texture2D loadingAnimationTexture;
		#endregion

		#region Live Cycle Things
		public W3L2ExplosionScreen()
			: base(false, ScreenType.W3L2ExplosionScreen)
		{
			// Cleared here; Update sets it when the background load starts, and LoadLevel clears
			// it again when done.
			LoadingScreen.IsLoadingScreenRunningThread = false;
			doneLoadingTime = long.MaxValue;
			hasDrawnAfterAdded = false;
			loadingScreenCreationTime = DateTime.UtcNow.Ticks;
			updates = 0;
			hasPressedEnter = false;
			hasUnloaded = false;
			hasLoaded = false;
			hasDrawnOncesTranspIs1 = false;
			LevelObjects.Mechanics.Player.CanPlayDrawSoundDueToStartConfig = true;

			loadingTrasp = new Mathematics.tfloat(0);
			textTransp = new Mathematics.tfloat(0);
			textTransp.GoTo(1, 1, true, Mathematics.TransitionType.Cubic);
			loadingTrasp.GoTo(1, 0.25f, true, Mathematics.TransitionType.Cubic);
			positionalDisplacement = Vector2.Zero;

			Clock.GameClock.Reset();
			StartTime = long.MaxValue;
			FadeOutTime = long.MaxValue;
			transparency = new Mathematics.tfloat(1f);
			Mathematics.GaussianSmoothing.IgnoreUntilDone = true;
			hasPlayedSound = false;
			hasAddedLevel = false;
			lastUpdateTime = loadingScreenCreationTime;
			updateTimes = new Mathematics.FixedQueue<long>(15);

			previousLanguageIndex = StringManager.CurrentLanguageIndex;

			levelTitleParticles = new TextFogParticleContainer(0.43636364f, 0.99998f, 0.99997f);
			loadingParticles = new TextFogParticleContainer(0.43636364f, 0.99998f, 0.99997f);
			pressAParticles = new TextFogParticleContainer(0.43636364f, 0.99998f, 0.99997f);
			CreateParticles();

			// The three prompt transparencies start one-hot by input device: touch first, then
			// gamepad, then the rest. Update later eases them toward the current device.
			if (Input.PCIntegrator.IsUsingTouch())
			{
				keyboardTransparency = 0;
				controllerTransparency = 0;
				touchTransparency = 1;
			}
			else if (Input.PCIntegrator.IsGamePadConnected())
			{
				keyboardTransparency = 1;
				controllerTransparency = 0;
				touchTransparency = 0;
			}
			else
			{
				keyboardTransparency = 0;
				controllerTransparency = 1;
				touchTransparency = 0;
			}

			loadingScreenImage = LoadingScreenDrawer.GetLoadingScreenImage(LevelTitle.World3Level3);
			// The loading image and animation go into a private ContentManager, so they can be
			// unloaded on their own when this screen finishes.
			loadingScreenCM = new ContentManager(GameWorld.SharedContent.ServiceProvider, GameWorld.SharedContent.RootDirectory);
			loadingAnimationTexture = loadingScreenCM.Load<Texture2D>(TextureStatic.NonSharedInfo[(int)
															TextureStatic.Sprites[179][0].SpriteSheet].FilePath);
			TextureStatic.AddImage(loadingScreenImage, loadingScreenCM);
			hasStartedLoading = false;
			hasFinishedLoading = false;
			loadingAnimationTransparencyMultiplier = 1f;
			// Starting point for the capped clock that steps the loading animation in Draw.
			lastFrameAnimationTime = GameClock.DTNow;
		}
		#endregion

		/// <summary>
		/// Rebuilds all three fog texts from the current language. It is called at construction and
		/// again whenever the language index changes. The final argument is true only for language
		/// indices 7, 12, 14 and 16.
		/// </summary>
		private void CreateParticles()
		{
			levelTitleParticles.ClearText();
			loadingParticles.ClearText();
			pressAParticles.ClearText();

			string tempString = LevelManager.GetChapterNumerals(LevelTitle.World3Level3);
			levelTitleParticles.AddText(tempString, Drawer.Center + new Vector2(0, 290), 0.288f);
			loadingParticles.AddText(StringManager.GetString(Phrase.Loading), Drawer.Center + new Vector2(0, 375), 0.288f);
			pressAParticles.AddCenteredMultitext(StringManager.GetPressKeywordHackInToContinue(), StringManager.GetString(Phrase.ToContinue), 0.288f, true,
				Drawer.Center + new Vector2(0, 375), "a", 1, 13, 1, true, StringManager.CurrentLanguageIndex == 7 ||
				StringManager.CurrentLanguageIndex == 14 || StringManager.CurrentLanguageIndex == 12 || StringManager.CurrentLanguageIndex == 16);
		}

		public override void Update()
		{
			base.Update();
			if (previousLanguageIndex != StringManager.CurrentLanguageIndex)
			{
				previousLanguageIndex = StringManager.CurrentLanguageIndex;
				CreateParticles();
			}
			Clock.GameClock.Unpause();
			textTransp.Update();

			// Because of short-circuiting, updates only counts updates where the first three
			// conditions hold. It reads 0 through 6, so unloading happens on the seventh such
			// update.
			if (!hasUnloaded && hasDrawnOncesTranspIs1 && GameWorld.audioManager.MusicVolumeMultiplier < 0.1f && updates++ > 5)
			{
				GameWorld.ResetLevelContent();
				hasUnloaded = true;
			}
			else if (GameWorld.screens != null && !GameWorld.screens.IsPaused && Clock.GameClock.DTNow - GameWorld.screens.lastPauseTime
					> TimeSpan.TicksPerSecond / 4 && GameWorld.controller.ContainsAsBool(Input.Enums.ActionType.Select))
				hasPressedEnter = true;

			if (hasDrawnAfterAdded)
				Effects.EffectManager.ResetAllFactors();

			if (!hasAddedLevel)
			{
				if (hasDrawnOncesTranspIs1 && hasUnloaded)
				{
					// Runs once. It clears the player's level and sets DontResetLevelContent
					// before the worker task starts.
					if (!hasStartedLoading)
					{
						hasStartedLoading = true;
						hasFinishedLoading = false;
						Level.DontResetLevelContent = true;
						GameWorld.player.level = null;
						LoadingScreen.IsLoadingScreenRunningThread = true;
						WorkQueue.CreateAsyncTask(LoadLevel, false);
					}

					// hasFinishedLoading is set by LoadLevel on the worker as its last step, so
					// the level is inserted only after it is fully built.
					if (hasFinishedLoading)
					{
						GameWorld.screens.Insert(0, levelToAdd);
						hasAddedLevel = true;

						LevelManager.LoadAllImageAssetsForLevel(LevelTitle.World3Level3);
						Effects.EffectManager.SetAllFactorsToOne();
						Rendering.EffectStatic.HasPreDrawn = false;
						GC.Collect();
					}
				}
			}
			else if (hasDrawnAfterAdded)
			{
				if (Input.PCIntegrator.IsUsingTouch())
				{
					LoadingScreen.ChangeTransparency(ref touchTransparency, true);
					LoadingScreen.ChangeTransparency(ref keyboardTransparency, false);
					LoadingScreen.ChangeTransparency(ref controllerTransparency, false);
				}
				else
				{
					LoadingScreen.ChangeTransparency(ref touchTransparency, false);
					if (Input.PCIntegrator.IsGamePadConnected())
					{
						LoadingScreen.ChangeTransparency(ref keyboardTransparency, true);
						LoadingScreen.ChangeTransparency(ref controllerTransparency, false);
					}
					else
					{
						LoadingScreen.ChangeTransparency(ref keyboardTransparency, false);
						LoadingScreen.ChangeTransparency(ref controllerTransparency, true);
					}
				}

				// Wall-clock ticks are used here, not the game clock, so the explosion timing is
				// unaffected by GameClock resets.
				long time = DateTime.UtcNow.Ticks;
				if (StartTime == long.MaxValue)
				{
					updateTimes.Push(time - lastUpdateTime);
					lastUpdateTime = time;

					// The start needs all 15 intervals under 1/40 s (250,000 ticks), or 12 s since
					// creation as a fallback. FadeOutTime is then StartTime plus 4 s.
					if ((updateTimes.Count == updateTimes.MaxSize && updateTimes.Max() < TimeSpan.TicksPerSecond / 40) || loadingScreenCreationTime + Duration * 3 < time)
					{
						StartTime = time;
						FadeOutTime = time + Duration;
					}
				}


				if (!FadingOut && time >= StartTime)
				{
					if (!hasPlayedSound)
					{
						GameWorld.audioManager.PlaySound(false, Audio.Enums.SoundType.Explosion, 0.7f);
						hasPlayedSound = true;
					}
					// Strength is the smoothstep of the remaining fraction. At start it is 1; with
					// 2 s left it is smoothstep(0.5) = 0.5; at the end it is 0. A 0.1 s rumble is
					// issued on every update.
					float a = MathHelper.SmoothStep(0, 1, MathHelper.Clamp((float)(FadeOutTime - time) / Duration, 0, 1));
					GameWorld.controller.Rumble(a, a, TimeSpan.TicksPerSecond / 10);
				}

				#region Fading out
				if (!FadingOut && time >= FadeOutTime)
				{
					if (loadingAnimationTransparencyMultiplier > 0)
					{
						// Each update gives m·0.93 − 0.001, for example 1 → 0.929 → 0.863. The
						// subtraction lets it actually reach zero, which multiplication alone
						// would never do.
						loadingAnimationTransparencyMultiplier = Math.Max(0, loadingAnimationTransparencyMultiplier * 0.93f - 0.001f);
					}
					else 
					{
						// Once the animation has faded and the loading text is fully shown, it
						// fades out unless Select was already pressed. hasLoaded turns on the
						// press-to-continue text in Draw, and doneLoadingTime is recorded only the
						// first time.
						if (loadingTrasp.Value == 1 && !loadingTrasp.IsTransitioning)
						{
							if (!hasPressedEnter)
								loadingTrasp.GoTo(0, 1f, true, Mathematics.TransitionType.Cubic);

							if (textTransp.Value == 1)
							{
								if (!hasLoaded)
									doneLoadingTime = Clock.GameClock.DTNow;

								hasLoaded = true;
							}
						}

						if (hasPressedEnter && !loadingTrasp.IsTransitioning)
						{
							// BeginFadeOut only sets the flag. The actual fade to zero starts in
							// the outro block on a later update.
							BeginFadeOut();
							if (textTransp.Value == 1)
							{
								if (!hasLoaded)
									doneLoadingTime = Clock.GameClock.DTNow;

								hasLoaded = true;
							}
						}
					}
				}

				if (transparency.Value == 0 && FadingOut)
				{
					// The shared image slot is disposed and cleared only if it is still present,
					// before the private content is unloaded.
					if (TextureStatic.SingleImages[(int) loadingScreenImage] != null && !TextureStatic.SingleImages[(int) loadingScreenImage].IsDisposed)
					{
						TextureStatic.SingleImages[(int)loadingScreenImage].Dispose();
						TextureStatic.SingleImages[(int) loadingScreenImage] = null;
					}
					Disposed = true;
					loadingScreenCM.Unload();
					loadingScreenCM = null;
					GC.Collect();
				}
				#endregion

				transparency.Update();
			}
			// The first update after FadingOut only sets hasUpdatedAfterFadeOut. From the next
			// update on, the game clock is synced to wall time and a 1.5 fade to zero begins.
			if (FadingOut)
			{
				// Outro...
				if (hasUpdatedAfterFadeOut && !transparency.IsTransitioning && !Disposed)
				{
					Clock.GameClock.DTNow = DateTime.UtcNow.Ticks;
					transparency.GoTo(0, 1.5f, true, Mathematics.TransitionType.Cubic);
				}
				hasUpdatedAfterFadeOut = true;
			}
			loadingTrasp.Update();
		}

		/// <summary>
		/// Runs on the WorkQueue task: it builds the level, attaches the player, runs the initial
		/// physics passes and loads its images. Only then does it raise hasFinishedLoading, which
		/// Update polls.
		/// </summary>
		private void LoadLevel()
		{
			levelToAdd = LevelManager.SwitchToLevelWithoutLoader(LevelTitle.World3Level3).ThisAsLevel;
			GameWorld.player.level = levelToAdd;
			levelToAdd.DoInitialPhysicsIterations();
			GC.Collect();
			LevelManager.LoadAllImageAssetsForLevel(LevelTitle.World3Level3);
			hasFinishedLoading = true;
			LoadingScreen.IsLoadingScreenRunningThread = false;
		}

		/// <summary>
		/// Resets the game clock; the visible fade is started later by Update's outro block.
		/// </summary>
		public override void BeginFadeOut()
		{
			FadingOut = true;
			Clock.GameClock.Reset();
		}
		/// <summary>
		/// Scales a value by the smoothstep of the share of Duration still left after StartTime,
		/// and gives 0 before that. Example: 1 s in, 3/4 is left, smoothstep(0.75) = 0.84375, so 90
		/// becomes about 75.9.
		/// </summary>
		private float Normallize(float value)
		{
			long time = DateTime.UtcNow.Ticks;
			if (time >= StartTime)
			{
				return value * MathHelper.SmoothStep(0, 1, MathHelper.Clamp((float)(Duration - time + StartTime) / Duration, 0, 1));
			}

			return 0;
		}

		#region Draw
		public override void Draw()
		{
			if (Disposed)
				return;

			base.Draw();
			// This flag is what lets Update begin unloading and loading.
			if (textTransp.Value == 1)
				hasDrawnOncesTranspIs1 = true;

			if (!FadingOut)
			{
				// A random offset in [−90, 90) on each axis, scaled by Normallize, gives a shake
				// that fades out over Duration.
				positionalDisplacement.X = Normallize((float) (random.NextDouble() * 180 - 90));
				positionalDisplacement.Y = Normallize((float)(random.NextDouble() * 180 - 90));
			}
			else
			{
				positionalDisplacement.X = positionalDisplacement.Y = 0;
			}

			// Only the text and the loading art use the pause cover-up factor; the image and
			// backdrop use transparency and textTransp alone.
			float myTransparency = transparency.Value * textTransp.Value * (1 - GameWorld.screens.PauseScreenCoverupTransparency);
			Drawer.Draw(TextureStatic.Get(loadingScreenImage), Drawer.Center + positionalDisplacement, null, Color.White * transparency.Value * textTransp.Value, 0, TextureStatic.GetOrigin(loadingScreenImage, 0), 2.1357422f, Drawer.MirrorScreen ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0.999925f);
			Drawer.Draw(TextureStatic.Get(ImageType.Backdrop), Drawer.SlightlyBufferedRectangle, null, Mathematics.GaussianSmoothing.DeepGray * transparency.Value, 0, Vector2.Zero, SpriteEffects.None, 0.99992f);
			levelTitleParticles.Draw(myTransparency, positionalDisplacement);
			// After hasLoaded, the loading text and the prompt crossfade. With loadingTrasp at
			// 0.3, loading is drawn at 0.3 and the prompt at 0.7 × keyboardTransparency.
			float valueToDrawParticleText = hasLoaded ? loadingTrasp.Value : 1;
			loadingParticles.Draw(myTransparency * valueToDrawParticleText, positionalDisplacement);
			if (hasLoaded)
				pressAParticles.Draw(myTransparency * (1 - valueToDrawParticleText) * keyboardTransparency, positionalDisplacement);

			LoadingScreenDrawer.Draw(LevelTitle.World3Level3, myTransparency);

			// Animation time advances by the game-clock delta, capped at 0.1 s (1,000,000 ticks),
			// so a stall moves the animation at most one frame.
			long currTime = Math.Min(TimeSpan.TicksPerSecond / 10, Clock.GameClock.DTNow - lastFrameAnimationTime);
			lastFrameAnimationTime += currTime;

			// The frame is the number of tenths of a second between accumulated animation time and
			// creation time; Math.Abs keeps the index non-negative.
			int frame = Math.Abs((int)((lastFrameAnimationTime - loadingScreenCreationTime) / (TimeSpan.TicksPerSecond / 10)));
			Drawer.Draw(loadingAnimationTexture, LoadingScreen.LoadingAnimationDrawSpot + positionalDisplacement, TextureStatic.GetClipRectangle(
				ImageType.LoadingAnimation, frame), Color.White * (myTransparency * valueToDrawParticleText * loadingAnimationTransparencyMultiplier), 0, TextureStatic.GetOrigin(ImageType.LoadingAnimation,
				frame), 1, SpriteEffects.None, 1);

			// Set only after a Draw that follows insertion; Update waits on it before resetting
			// effects and scheduling the explosion.
			if (hasAddedLevel)
				hasDrawnAfterAdded = true;
		}
		#endregion
	}
}
