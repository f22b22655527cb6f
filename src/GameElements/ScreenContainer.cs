/*
 * Keeps the game's stack of screens, bottom to top, and runs it each frame. Update first repairs
 * the stack (pause state, screens below the lowest level, stray text overlays) and performs a
 * pending backtrack level switch. It then removes disposed screens, adds the one queued by Play,
 * and updates screens from the top down. The skipNextUpdate flag is set whenever the list changes,
 * and it holds back the rest of that frame's screen updates. IsPaused follows whether a live pause
 * screen exists and is kept in step by Pause, Kill and MaintainPausedIntegrety. DrawLevels draws
 * levels (and text overlays when DrawWithEffect is set), and DrawMenus draws everything else.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TheBridge.Audio.Enums;
using TheBridge.Clock;
using TheBridge.Input.Enums;
using TheBridge.Levels;
using TheBridge.Levels.Enums;
using TheBridge.Levels.Hub;
using TheBridge.Mathematics;
using TheBridge.Menus;
using TheBridge.Screens;

namespace TheBridge.GameElements
{
	/// <summary>
	/// Index 0 is the bottom screen and the last index is the top, which is why several queries
	/// scan from the end to meet the top screen first.
	/// </summary>
	class ScreenContainer : List<GameScreen>
	{
		public bool AllowPause;
		/// <summary>
		/// Cover-up opacity in 0..1, recomputed each frame by MaintainPausedIntegrety and moved by
		/// 0.02 per frame toward its target.
		/// </summary>
		public float PauseScreenCoverupTransparency;

		public ScreenContainer()
		{
			this.lastPauseTime = 0;
			this.IsPaused = false;
			this.HasEverPaused = false;
			this.toAdd = null;
			this.skipNextUpdate = false;
			this.killOnFadeOut = false;
			this.PauseScreenCoverupTransparency = 0.0f;
			this.AllowPause = true;
		}

		/// <summary>
		/// Queues the screen instead of adding it at once, so a screen can call this from its own
		/// Update without changing the list mid-loop. The loop sees skipNextUpdate and returns, and
		/// the next Update adds the screen after Kill. A second call before then replaces the first
		/// queued screen.
		/// </summary>
		public void Play(GameScreen toAdd)
		{
			this.toAdd = toAdd;
			this.skipNextUpdate = true;
		}

		private void Add()
		{
			if (this.toAdd != null)
			{
				// Setting the flag again holds back screen updates for the frame in which the new
				// screen appears, because Add runs before the update loop.
				this.skipNextUpdate = true;
				this.Add(this.toAdd);
				this.toAdd = null;
			}
		}

		/// <summary>
		/// Walks from the top down so that removals don't shift indices still to be visited.
		/// </summary>
		private void Kill()
		{
			for (int i = this.Count - 1; i >= 0; --i)
			{
				if (this[i].Disposed)
				{
					if (this[i].IsPauseScreen)
					{
						// Removing a pause screen ends the pause only when no other pause screen
						// remains and the queued screen is not a pause screen, so swapping one
						// pause screen for another keeps the game paused.
						if (this.toAdd == null || !this.toAdd.IsPauseScreen)
						{
							bool foundOtherPauseScreen = false;

							for (int k = 0; k < this.Count; ++k)
							{
								if (i != k && this[k].IsPauseScreen)
								{
									foundOtherPauseScreen = true;
									break;
								}
							}

							if (!foundOtherPauseScreen)
							{
								this.IsPaused = false;
							}
						}
					}

					this.skipNextUpdate = true;
					this.Remove(this[i]);
				}
			}
		}

		private bool killOnFadeOut;
		private LevelTitle nextLevelTitle;

		/// <summary>
		/// Arms a backtrack: Update waits until GaussianSmoothing.IsHalfway, then disposes every
		/// screen at once and switches to levelTitleNext.
		/// </summary>
		public void KillOnFadeOutAndLaunchLevel(LevelTitle levelTitleNext) /// Used for BackTracks
		{
			this.nextLevelTitle = levelTitleNext;
			this.killOnFadeOut = true;
		}

		/// <summary>
		/// With killOnFadeOut set, screens are marked Disposed so this frame's Kill removes them;
		/// otherwise each screen only begins fading out.
		/// </summary>
		public void KillAll()
		{
			for (int i = 0; i < this.Count; ++i)
			{
				GameScreen g = this[i];

				if (this.killOnFadeOut)
				{
					g.Disposed = true;
				}
				else
				{
					g.BeginFadeOut();
				}
			}
		}

		/// <summary>
		/// Scans from the top and passes over overlay, level-over, hint and restarting screens. It
		/// returns true only when the first other screen it meets is a Level, e.g. [Level,
		/// LevelOverScreen] gives true, [Level, PauseScreen] gives false, and an empty list gives
		/// false.
		/// </summary>
		public bool HasLevelOnTopWithRegardsToBacktrackingRules()
		{
			for (int i = this.Count - 1; i >= 0; --i)
			{
				if (this[i] is Level)
				{
					return true;
				}
				else if (this[i] is TextOverlayScreen || this[i] is LevelOverScreen || this[i] is TheVortexHintScreen || this[i] is TheLoftHintScreen || this[i] is RestartingScreen)
				{

				}
				else
				{
					return false;
				}
			}

			return false;
		}

		public bool skipNextUpdate;
		public long lastPauseTime;
		public bool IsPaused;
		public bool HasEverPaused;


		public GameScreen toAdd;

		public void Pause()
		{
			if (!this.IsPaused && GaussianSmoothing.IsDone() && StartScreen.HasStartedGame && this.AllowPause)
			{
				bool pauseMenuAlreadyExists = false;
				for (int i = 0; i < this.Count; ++i)
				{
					GameScreen g = this[i];

					// A pause screen that is fading out does not count, so pausing during its
					// fade-out adds a new one.
					if (g.IsPauseScreen && !g.FadingOut)
					{
						pauseMenuAlreadyExists = true;
						break;
					}
				}

				if (!pauseMenuAlreadyExists)
				{
					// Menu selections restart at the first entry on every new pause.
					PauseMenu.LastIndex = 0;
					PauseOptionsMenu.LastIndex = 0;
					// Added directly rather than through Play. skipNextUpdate is set so that, if
					// this runs inside the update loop, the loop returns before other screens run.
					this.Add((GameScreen)new PauseScreen());
					GameWorld.audioManager.PauseSounds();
					GameWorld.audioManager.PlaySound(false, SoundType.MenuSelect, 0.35f);
					this.skipNextUpdate = true;
					this.IsPaused = true;
					GC.Collect();
				}
			}
		}

		public bool ContainsLevel()
		{
			for (int i = 0; i < this.Count; ++i)
			{
				GameScreen g = this[i];

				// Hub worlds are excluded even though they pass the Level test.
				if (g is Level && !(g is HubWorld))
				{
					return true;
				}
			}

			return false;
		}

		public bool ContainsLevelOverScreenThatIsntFadingOut()
		{
			for (int i = 0; i < this.Count; ++i)
			{
				GameScreen g = this[i];

				if (g is LevelOverScreen && !g.FadingOut)
				{
					return true;
				}
			}

			return false;
		}

		public bool ContainsLoadingScreen()
		{
			for (int i = 0; i < this.Count; ++i)
			{
				GameScreen g = this[i];

				// Start screens and the W3L2 explosion screen also count as loading screens for
				// every caller of this check.
				if (g is LoadingScreen || g is W3L2ExplosionScreen || g is StartScreen)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True when no Level-type screen holds a hub world title; an empty list also gives true.
		/// </summary>
		public bool ContainsHintlessHubWorldConfiguration()
		{
			for (int i = 0; i < this.Count; ++i)
			{
				GameScreen g = this[i];

				if (g.ScreenType == ScreenType.Level && LevelTitleHelper.IsHubWorld(g.ThisAsLevel.levelTitle))
				{
					return false;
				}
			}

			return true;
		}

		public bool ContainsWorldHub() /// Not the same as a level of type world1Hub, this includes the chapter overscreens
		{
			return this.ContainsWorldHub(true);
		}

		/// <summary>
		/// Matches the hub titles, their Done variants and TrialOverHallway. With
		/// includeChapterOverScreens false, the Done variants are skipped and the scan continues,
		/// so [World1HubDone, World2Hub] still returns true.
		/// </summary>
		public bool ContainsWorldHub(bool includeChapterOverScreens)
		{
			for (int i = 0; i < this.Count; ++i)
			{
				GameScreen g = this[i];

				if (g.ScreenType != ScreenType.Level)
				{
					continue;
				}

				if (g.ThisAsLevel.levelTitle == LevelTitle.World1Hub || g.ThisAsLevel.levelTitle == LevelTitle.World2Hub ||
					g.ThisAsLevel.levelTitle == LevelTitle.World3Hub || g.ThisAsLevel.levelTitle == LevelTitle.World4Hub ||
					g.ThisAsLevel.levelTitle == LevelTitle.World1HubDone ||  g.ThisAsLevel.levelTitle == LevelTitle.World2HubDone ||
					g.ThisAsLevel.levelTitle == LevelTitle.World3HubDone ||  g.ThisAsLevel.levelTitle == LevelTitle.World4HubDone ||
					g.ThisAsLevel.levelTitle == LevelTitle.TrialOverHallway)
				{
					if (!includeChapterOverScreens && (g.ThisAsLevel.levelTitle == LevelTitle.World1HubDone ||
						g.ThisAsLevel.levelTitle == LevelTitle.World2HubDone || g.ThisAsLevel.levelTitle == LevelTitle.World3HubDone ||
						g.ThisAsLevel.levelTitle == LevelTitle.World4HubDone))
					{
						continue;
					}

					return true;
				}
			}

			return false;
		}

		public bool ContainsHub()
		{
			for (int i = 0; i < this.Count; ++i)
			{
				GameScreen g = this[i];

				if (g is HubWorld)
				{
					return true;
				}
			}

			return false;
		}

		public bool ContainsHallway()
		{
			for (int i = 0; i < this.Count; ++i)
			{
				GameScreen g = this[i];

				if (g is Hallway)
				{
					return true;
				}
			}

			return false;
		}

		public bool ContainsLevelWithCinematicsRunning()
		{
			// Each link of the chain is checked for null, so a missing player, level, camera or
			// cinematics gives false.
			if (GameWorld.player != null && GameWorld.player.level != null && GameWorld.player.level.camera != null && GameWorld.player.level.camera.cinematics != null && !GameWorld.player.level.camera.cinematics.IsDone())
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Runs first in every Update. IsPaused is rebuilt from scratch and becomes true once a
		/// non-fading pause screen is seen, scanning from the bottom up.
		/// </summary>
		private void MaintainPausedIntegrety()
		{
			this.IsPaused = false;

			bool foundLevelTopLevelokay = false;

			for (int i = 0; i < this.Count; ++i)
			{
				GameScreen g = this[i];

				if (g.IsPauseScreen && !g.FadingOut)
				{
					this.IsPaused = true;
				} 
				else if (this.IsPaused && g is Level)
				{
					/// Level is on top of the pausescreen and doesn't need a pausescreen
					foundLevelTopLevelokay = true;
					break;
				}
			}

			// A Level above a live pause screen causes every pause screen, fading or not, to be
			// removed at once. The loop runs backward so RemoveAt does not shift unvisited
			// indices.
			if (foundLevelTopLevelokay)
			{
				for (int i = this.Count - 1; i >= 0; --i)
				{
					if (this[i].IsPauseScreen)
					{
						this.RemoveAt(i);
					}
				}
			}

			// While GameClock.Now is below 10000000 and no loading screen is present, the cover-up
			// is held fully opaque.
			if (GameClock.Now < 10000000 && !this.ContainsLoadingScreen())
			{
				this.PauseScreenCoverupTransparency = 1.0f;
			} 
			else if (this.ContainsNonLevelOverMenu(false) && (this.ContainsNonPauseScreenThatNeedsCoveredUp() && !this.ContainsFadingOutPauseScreenAndNotOneThatIsnt()))
			{
				// Fades in by 0.02 per frame, about 50 frames from 0 to 1, when a pause screen
				// exists, something needing cover is in the stack, and the pause screens are not
				// all fading out.
				this.PauseScreenCoverupTransparency += 0.02f;
			}
			else if (this.PauseScreenCoverupTransparency == 1.0f)
			{
				// Nudging down from exactly 1.0 gives 0.99999988 in float, which is no longer
				// equal to 1.0, so the following frame takes the 0.02 step. Full opacity is
				// therefore held for one extra frame.
				this.PauseScreenCoverupTransparency -= 0.0000001f;
			}
			else
			{
				this.PauseScreenCoverupTransparency -= 0.02f;
			}

			// Clamping absorbs overshoot from the fixed steps, e.g. 0.01 - 0.02 becomes 0 and 0.99
			// + 0.02 becomes 1.
			this.PauseScreenCoverupTransparency = MathHelper.Clamp(this.PauseScreenCoverupTransparency, 0, 1);
		}

		public bool ContainsNonPauseScreenThatNeedsCoveredUp()
		{
			// Being on the bridge is enough on its own, before the stack is inspected.
			if (HubWorld.IsPlayerOnTheBridge())
			{
				return true;
			}

			for (int i = this.Count - 1; i >= 0; --i)
			{
				if (this[i] is LevelOverScreen)
				{
					return true;
				}
				else if (this[i] is TheVortexHintScreen)
				{
					return true;
				}
				else if (this[i] is TheLoftHintScreen)
				{
					return true;
				}
			}

			if (this.ContainsLoadingScreen())
			{
				return true;
			}

			if (this.ContainsHallway())
			{
				return true;
			}

			return false;
		}

		public bool ContainsNonLevelOverMenu()
		{
			return this.ContainsNonLevelOverMenu(false);
		}

		/// <summary>
		/// Returns true for any pause screen, and also for a TextOverlayScreen when
		/// countTextOverlay is true.
		/// </summary>
		public bool ContainsNonLevelOverMenu(bool countTextOverlay)
		{
			for (int i = this.Count - 1; i >= 0; --i)
			{
				if (this[i].IsPauseScreen || (countTextOverlay && this[i] is TextOverlayScreen))
				{
					return true;
				}
			}

			return false;
		}

		public void Update()
		{
			// Order matters: the stack is repaired before Kill, so screens marked Disposed by
			// MaintainLevelIntegrety are removed in this same frame. Add follows Kill, so a screen
			// queued by Play lands on the cleaned stack.
			this.MaintainPausedIntegrety();
			this.MaintainLevelIntegrety();
			this.MaintainJustOneTextOverlayScreen();
			
			// KillAll runs while killOnFadeOut is still true so it disposes screens rather than
			// fading them, and the flag is cleared before the level switch.
			if (this.killOnFadeOut && GaussianSmoothing.IsHalfway())
			{
				this.KillAll();
				GameWorld.ResetLevelContent();
				this.killOnFadeOut = false;
				LevelManager.SwitchToLevel(this.nextLevelTitle);
			}

			this.Kill();
			this.Add();

			// Any add or removal earlier in this frame suppresses every screen update until the
			// next frame.
			if (!this.skipNextUpdate)
			{
				bool foundNonFadingOutScreenBelow = false;

				for (int i = this.Count - 1; i >= 0; --i) /// Allows for fading screens to be on top of non fading screens
				{
					// Bounds are rechecked because a screen's Update may shrink the list. For
					// example, scanning [Level, PauseScreen fading, TextOverlay] from the top,
					// TextOverlay updates and marks a live screen as found, the fading PauseScreen
					// still updates, and the Level is skipped.
					if (i < this.Count && i >= 0)
					{
						if (this[i].FadingOut || !foundNonFadingOutScreenBelow)
						{
							this[i].Update();

							// A screen that called Play or Pause stops the loop. Returning also
							// skips the reset below, so the next frame skips screen updates as
							// well.
							if (this.skipNextUpdate)
							{
								return;
							}
						}
					}

					if (i < this.Count && i >= 0 && !this[i].FadingOut)
					{
						foundNonFadingOutScreenBelow = true;
					}
				}
			}

			this.skipNextUpdate = false;

			// DontBacktrack is cleared only once the Backtrack action is no longer held.
			if (GameWorld.player != null && !GameWorld.controller.ContainsAsBool(ActionType.Backtrack))
			{
				GameWorld.player.DontBacktrack = false;
			}

			if (this.IsPaused)
			{
				// Refreshed on every paused frame, so after unpausing it holds the time of the
				// last paused frame.
				this.lastPauseTime = GameClock.DTNow;
			}
		}

		/// <summary>
		/// False as soon as a live pause screen is found. True only when pause screens exist and
		/// all of them are fading out, so an empty stack gives false.
		/// </summary>
		public bool ContainsFadingOutPauseScreenAndNotOneThatIsnt()
		{
			bool screenFading = false;

			for (int i = 0; i < this.Count; ++i)
			{
				GameScreen g = this[i];

				if (g.IsPauseScreen)
				{
					if (!g.FadingOut)
					{
						return false;
					}
					else if (g.FadingOut)
					{
						screenFading = true;
					}
				}
			}

			return screenFading;
		}

		public bool ContainsPauseScreen()
		{
			for (int i = 0; i < this.Count; ++i)
			{
				if (this[i].IsPauseScreen)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Acts only while a pause, loading or W3L2 explosion screen is present.
		/// </summary>
		private void MaintainJustOneTextOverlayScreen()
		{
			bool pauseScreenPresent = false;
			int numTextOverlayScreens = 0;

			for (int i = 0; i < this.Count; ++i)
			{
				GameScreen g = this[i];

				if (g is TextOverlayScreen)
				{
					++numTextOverlayScreens;
				}

				if (g.IsPauseScreen || g is LoadingScreen || g is W3L2ExplosionScreen)
				{
					pauseScreenPresent = true;
				}
			}

			if (!pauseScreenPresent)
			{
				return;
			}

			for (int i = 0; i < this.Count; ++i)
			{
				GameScreen g = this[i];

				if (numTextOverlayScreens <= 0)
				{
					break;
				}

				if (g is TextOverlayScreen)
				{
					// Overlays not yet manually fading are told to fade. Overlays already fading
					// manually get an extra Update here when a live, undisposed screen sits above
					// them, found by scanning down from the top until this overlay is reached.
					if (!((TextOverlayScreen)g).hasStartedManualFadeOut)
					{
						g.BeginFadeOut();
						--numTextOverlayScreens;
					}
					else
					{
						bool breakEarly = false;

						for (int n = this.Count - 1; n >= 0; --n)
						{
							if (this[n].Equals(g))
							{
								break;
							}

							if (!this[n].FadingOut && !this[n].Disposed)
							{
								breakEarly = true;
								break;
							}
						}

						if (breakEarly)
						{
							g.Update();
						}
					}
				}
			}
		}

		/// <summary>
		/// Marks every screen below the lowest Level as Disposed, e.g. [StartScreen, Level,
		/// PauseScreen] disposes StartScreen, and Kill removes it later in the same Update.
		/// </summary>
		private void MaintainLevelIntegrety()
		{
			bool foundLevel = false;
			int i = 0;
			
			for (; i < this.Count; ++i)
			{
				if (this[i] is Level)
				{
					foundLevel = true;
					break;
				}
			}

			if (foundLevel)
			{
				for (int k = 0; k < i; ++k)
				{
					this[k].Disposed = true;
				}
			}
		}

		public void DrawLevels()
		{
			if (this.Count > 0)
			{
				// A fully opaque CreditsScreen on top hides the levels, so nothing is drawn.
				CreditsScreen creditsScreenOnTop = (this[this.Count - 1])as CreditsScreen;

				if (creditsScreenOnTop != null && creditsScreenOnTop.transparency.Value == 1.0f)
				{
					return;
				}
			}

			for (int i = 0; i < this.Count; ++i)
			{
				GameScreen g = this[i];

				// Drawn bottom to top so upper screens paint over lower ones.
				if (g is Level || (TextOverlayScreen.DrawWithEffect && g is TextOverlayScreen))
				{
					g.Draw();
				}
			}
		}

		/// <summary>
		/// Draws bottom to top every screen that DrawLevels does not take, which is everything
		/// except Levels and, when DrawWithEffect is set, text overlays.
		/// </summary>
		public void DrawMenus()
		{
			for (int i = 0;  i < this.Count; ++i)
			{
				GameScreen g = this[i];

				if ((g is Level))
				{
					continue;
				}

				///keep skipping them
				if (TextOverlayScreen.DrawWithEffect && g is TextOverlayScreen)
				{
					continue;
				}

				g.Draw();
			}
		}
	}
}
