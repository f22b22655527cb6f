/*
 * Keeps groups of hub-world images in memory based on where the camera is, and unloads them when
 * the hub leaves the screen stack. CreateHubContentBoundaries builds every HubContentCollection,
 * each pairing areas with image types, into AllContent. Initiallize rebuilds that list and loads
 * nearby groups synchronously. Update then runs each frame: it asks every collection whether it
 * needs loading and queues the ones that do for LoadingThread. The worker and Update share
 * toBeLoaded under toBeLoadedLock, and the worker keeps running only while ThumpThump keeps
 * lastHubHeartbeat recent.
 */
#region Using Statements
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml.Schema;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using TheBridge.Clock;
using TheBridge.Rendering;
using TheBridge.Screens;
using TheBridge.GameElements;
using TheBridge.Mathematics;
using TheBridge.Mathematics.AreaRegions;
using TheBridge.Levels.Enums;
using TheBridge.Cameras;
using TheBridge.Storage;
#endregion
// End of Using Statements

namespace TheBridge.Levels.Hub
{
	internal static class HubContentManager
	{
		/// <summary>
		/// Registration order is load priority. Initiallize walks it front to back, and Update
		/// queues collections in the same order. It is null before CreateHubContentBoundaries runs
		/// and after Update finds no hub.
		/// </summary>
		public static List<HubContentCollection> AllContent;
		/// <summary>
		/// Passed by ref to every DoUnloadOrLoadCheck. Initiallize and ContainsHubWorld set it from
		/// the hub level's camera.
		/// </summary>
		private static Vector2 previousCameraLocation;
		/// <summary>
		/// Starts at long.MinValue, so the worker's limit is long.MinValue + 100000000, which stays
		/// far below any ordinary clock reading. A worker started before any ThumpThump call would
		/// therefore stop on its first check.
		/// </summary>
		private static long lastHubHeartbeat = -9223372036854775808L;
		/// <summary>
		/// Set by Update before the task is created and cleared by LoadingThread as it exits, so at
		/// most one worker is started per cycle.
		/// </summary>
		public static bool IsThreadActive = false;
		/// <summary>
		/// Update appends to this list under toBeLoadedLock, and the worker swaps it for a fresh
		/// list under the same lock.
		/// </summary>
		private static List<HubContentCollection> toBeLoaded = new List<HubContentCollection>();
		private static readonly object toBeLoadedLock = new object();

		/// <summary>
		/// Runs on the background task until the heartbeat is older than 100000000 clock units or
		/// the game has exited, polling about every 13 ms.
		/// </summary>
		private static void LoadingThread()
		{
			while (GameClock.DTNow < lastHubHeartbeat + 100000000L && !GameWorld.HasExitedGame)
			{
				if (toBeLoaded.Count > 0)
				{
					List<HubContentCollection> tempList;
					// Only the swap is locked, so Update can keep queuing while the slow Load
					// calls run on the detached list.
					lock (toBeLoadedLock)
					{
						tempList = toBeLoaded;
						toBeLoaded = new List<HubContentCollection>();
					}

					for (int i = 0; i < tempList.Count; i++)
					{
						// Loads run outside the lock in queue order. The true argument is what
						// separates this path from Initiallize's synchronous Load(false).
						tempList[i].Load(true);
					}
				}

				WorkQueue.Sleep(13);
			}

			// Clearing the flag lets the next Update that sees a hub start a new worker.
			IsThreadActive = false;
		}

		/// <summary>
		/// Does nothing when AllContent is null, for example after Update has dropped it.
		/// </summary>
		public static void Reset()
		{
			if (AllContent != null)
			{
				for (int i = 0; i < AllContent.Count; i++)
				{
					AllContent[i].Reset();
				}
			}
		}

		/// <summary>
		/// Adds two areas and seven images to the given collection. It is only used on
		/// NonBridgeContent, which already has its own areas, so those images are kept whenever any
		/// of its areas applies.
		/// </summary>
		private static void AddHouseContent(HubContentCollection hcc)
		{
			hcc.Area.Add(new RectangleArea(-1723, -5000, 5000, 6500));
			hcc.Area.Add(new RectangleArea(40000, -5000, 25000, 4950));

			hcc.Add(ImageType.HubPiece7);
			hcc.Add(ImageType.DoorwayNoBricks);
			hcc.Add(ImageType.Bookcase);
			hcc.Add(ImageType.LockAnimation);
			hcc.Add(ImageType.LockAnimationInverted);
			hcc.Add(ImageType.Numeral1);
			hcc.Add(ImageType.DoorSketchyAnimation);
		}

		/// <summary>
		/// Each call builds fresh collections and replaces AllContent and the three named fields
		/// that the HasLoaded queries read. Every collection created here is added to AllContent.
		/// </summary>
		private static void CreateHubContentBoundaries()
		{
			// Gets no areas or images, yet is still registered first in AllContent.
			HubContentCollection hcc0 = new HubContentCollection(false, true);

			// Kept in a field so HasLoadedBasement can report its state.
			BasementContent = new HubContentCollection(false, true, true);
			BasementContent.IsSpecialAfterWorld3 = true;
			
			BasementContent.Area.Add(new RectangleArea(-723, 640, 20000, 6500));
			BasementContent.Area.Add(new RectangleArea(40000, -5000, 25000, 4950));
			BasementContent.Area.Add(new RectangleArea(-1250, -100, 2210, 800));
			
			BasementContent.Add(ImageType.BasementOverlay7);
			BasementContent.Add(ImageType.BasementOverlay6);
			BasementContent.Add(ImageType.BasementOverlay8);
			BasementContent.Add(ImageType.BasementBackground0);

			BasementContent.Add(ImageType.DoorwayInvertedNoBricks);
			BasementContent.Add(ImageType.BasementOverlay4);
			BasementContent.Add(ImageType.BasementBackground1);
			BasementContent.Add(ImageType.BasementBackground2);
			
			BasementContent.Add(ImageType.BasementBlue);
			BasementContent.Add(ImageType.BasementOverlay5);
			BasementContent.Add(ImageType.BasementBackground3);
			BasementContent.Add(ImageType.BasementBackground4);
			
			BasementContent.Add(ImageType.BasementBackground5);
			BasementContent.Add(ImageType.BasementOverlay3);
			BasementContent.Add(ImageType.BasementOverlay2);
			BasementContent.Add(ImageType.BasementOverlay0);
			
			BasementContent.Add(ImageType.BasementOverlay1);
			BasementContent.Add(ImageType.BasementBlockShadow);
			BasementContent.Add(ImageType.BasementBlockBackground);
			BasementContent.Add(ImageType.BasementBlockBackgroundMask);

			BasementContent.Add(ImageType.BasementBlockBlue);
			BasementContent.Add(ImageType.SketchyTriangle);

			// An InfiniteArea means the area check never rules this collection out by position, so
			// its flags and the DoUnloadOrLoadCheck logic decide when it loads.
			HubContentCollection hcc0_5 = new HubContentCollection();
			hcc0_5.IsSpecialPlayerDrawnInverted = true;

			//Keep this as large as physically possible
			hcc0_5.Area.Add(new InfiniteArea());

			hcc0_5.Add(ImageType.PlayerDrawnWhite);

			HubContentCollection hcc0_7 = new HubContentCollection();
			hcc0_7.IsSpecialHubUI = true;

			//Keep this as large as physically possible
			hcc0_7.Area.Add(new InfiniteArea());

			hcc0_7.Add(ImageType.Thumbstick0);

			HubContentCollection hcc1 = new HubContentCollection(true, true);
			// Some collections add Finale.GlobalOffset to their coordinates, so their areas move
			// with that offset. Those without it stay at fixed world coordinates.
			hcc1.Area.Add(new RectangleArea(2727 + Finale.GlobalOffset.X, -2000 + Finale.GlobalOffset.Y, 61938, 6500));

			hcc1.Add(ImageType.HubPiece7Color);
			hcc1.Add(ImageType.HouseBackgroundColor);
			hcc1.Add(ImageType.HouseForegroundColor);
			hcc1.Add(ImageType.FinaleHypercubeRubble);

			HubContentCollection hcc2 = new HubContentCollection();
			hcc2.ForceLoadedWhenEndingScreenShows = true;

			//Keep this as large as physically possible
			hcc2.Area.Add(new InfiniteArea());

			hcc2.Add(ImageType.NMOverlay);
			hcc2.Add(ImageType.Wisp);
			hcc2.Add(ImageType.Hypercube);
			hcc2.Add(ImageType.CubeAura1);
			hcc2.Add(ImageType.AwardBackground);
			hcc2.Add(ImageType.SecretPortraitPiece);

			NonBridgeContent = new HubContentCollection();
			NonBridgeContent.ForceLoadedWhenEndingScreenShows = true;

			//Keep this as large as physically possible
			NonBridgeContent.Area.Add(new RectangleArea(-10000, -10000, 30000, 30000));
			NonBridgeContent.Area.Add(new RectangleArea(40000, -5000, 25000, 4950));
			
			NonBridgeContent.Add(ImageType.HubFence);
			NonBridgeContent.Add(ImageType.HouseForeground);

			NonBridgeContent.Add(ImageType.HouseBackground);
			NonBridgeContent.Add(ImageType.HouseOverlay);
			NonBridgeContent.Add(ImageType.HouseInnerOverlay);
			NonBridgeContent.Add(ImageType.BackgroundCountryside);

			NonBridgeContent.Add(ImageType.SkyGradientHalf);
			NonBridgeContent.Add(ImageType.Cloud0);
			NonBridgeContent.Add(ImageType.Apple);
			NonBridgeContent.Add(ImageType.Leaf);

			AddHouseContent(NonBridgeContent);

			HubContentCollection hcc3 = new HubContentCollection();
			hcc3.Area.Add(new RectangleArea(40000, -30000, 100000, 31200));
			hcc3.Area.Add(new RectangleArea(1000, 800, 10000, 10000));
			hcc3.Area.Add(new RectangleArea(0, 600, 5000, 5000));

			hcc3.Add(ImageType.TowerBackground);
			hcc3.Add(ImageType.BridgeTileBackgroundStart);
			hcc3.Add(ImageType.BridgeTileOverlayStart);
			hcc3.Add(ImageType.BridgeTileBackground);

			hcc3.Add(ImageType.BridgeTileOverlay);
			hcc3.Add(ImageType.ImpossibleDebris1);
			hcc3.Add(ImageType.ImpossibleDebris2);
			hcc3.Add(ImageType.ImpossibleDebris3);

			hcc3.Add(ImageType.ImpossibleDebris4);
			hcc3.Add(ImageType.ImpossibleDebris5);
			hcc3.Add(ImageType.ExplosionParticle);

			HubContentCollection hcc3_c = new HubContentCollection(true);
			hcc3_c.Area.Add(new RectangleArea(61000, -30000, 100000, 31200));

			hcc3_c.Add(ImageType.EndCharacters);

			HubContentCollection hcc3_25 = new HubContentCollection();
			hcc3_25.Area.Add(new RectangleArea(1000, 800, 10000, 10000));
			hcc3_25.Area.Add(new RectangleArea(40000, -30000, 100000, 100000));
			hcc3_25.Area.Add(new RectangleArea(0, 600, 5000, 5000));

			hcc3_25.Add(ImageType.BackgroundCountrysideColor);
			hcc3_25.Add(ImageType.SkyGradientColor);
			hcc3_25.Add(ImageType.PlayerFallingColor);
			hcc3_25.Add(ImageType.Cloud0Color);
			hcc3_25.Add(ImageType.ColorApple);
			
			HubContentCollection hcc4 = new HubContentCollection();
			hcc4.ForceLoadedWhenEndingScreenShows = true;
			hcc4.Area.Add(new RectangleArea(40000, 100, 100000, 100000));
			
			hcc4.Add(ImageType.TheBridge);
			hcc4.Add(ImageType.TheBridge2);
			hcc4.Add(ImageType.EndBackground);

			HubContentCollection hcc4_1 = new HubContentCollection();
			hcc4_1.UnloadWhenPlayerNotAsleep = true;
			hcc4_1.Area.Add(new RectangleArea(40000, 100, 100000, 100000));

			hcc4_1.Add(ImageType.PlayerWakingColor);
			hcc4_1.Add(ImageType.PlayerSleepingColor);

			HubContentCollection hcc5 = new HubContentCollection(true);
			hcc5.Area.Add(new RectangleArea(40000, 100, 100000, 100000));

			hcc5.Add(ImageType.PlayerIdleColor);
			hcc5.Add(ImageType.PlayerSlidingColor);
			hcc5.Add(ImageType.PlayerTrudgingColor);
			hcc5.Add(ImageType.PlayerWalkingColor);

			hcc5.Add(ImageType.ColorWaiting);
			hcc5.Add(ImageType.Bird);

			// Held in a field for HasLoadedTree. It spans three ground rectangles; for example,
			// the first runs from x = -5120 for 6000 units.
			GroundContent345 = new HubContentCollection();
			GroundContent345.ForceLoadedWhenEndingScreenShows = true;
			GroundContent345.Area.Add(new RectangleArea(-5120, -500, 6000, 1450));
			GroundContent345.Area.Add(new RectangleArea(-19733, -500, 16827, 1450));
			GroundContent345.Area.Add(new RectangleArea(0, -500, 10000, 1450));
			
			GroundContent345.Add(ImageType.HubPiece3);
			GroundContent345.Add(ImageType.HubPiece4);
			GroundContent345.Add(ImageType.Tree2Base);
			GroundContent345.Add(ImageType.Tree2Top);
			
			GroundContent345.Add(ImageType.HubPiece5);
			GroundContent345.Add(ImageType.Tree2LeafCover);

			HubContentCollection hcc5_1 = new HubContentCollection();
			hcc5_1.ForceLoadedWhenEndingScreenShows = true;
			hcc5_1.UnloadWhenPlayerNotAsleep = true;
			hcc5_1.DontLoadWhenNotStartingAsleep = true;
			hcc5_1.Area.Add(new RectangleArea(-19733, -500, 16827, 1450));

			hcc5_1.Add(ImageType.PlayerSleeping);

			HubContentCollection hcc5_3 = new HubContentCollection();
			hcc5_3.Area.Add(new RectangleArea(-670 + Finale.GlobalOffset.X, 1500 + Finale.GlobalOffset.Y, 6000, 10000));
			hcc5_3.Area.Add(new RectangleArea(-15283 + Finale.GlobalOffset.X, 1500 + Finale.GlobalOffset.Y, 16827, 10000));
			hcc5_3.Area.Add(new RectangleArea(4450 + Finale.GlobalOffset.X, 1500 + Finale.GlobalOffset.Y, 10000, 10000));

			hcc5_3.Add(ImageType.HubPiece4Color);

			hcc5_3.Add(ImageType.Tree2BaseColor);
			hcc5_3.Add(ImageType.Tree2TopColor);
			hcc5_3.Add(ImageType.Tree2LeafCoverColor);

			hcc5_3.Add(ImageType.HubPiece3Color);

			hcc5_3.Add(ImageType.HubPiece5Color);
			hcc5_3.Add(ImageType.HubPiece2Color);

			HubContentCollection hcc6 = new HubContentCollection();
			hcc6.ForceLoadedWhenEndingScreenShows = true;
			hcc6.Area.Add(new RectangleArea(-10000, -500, 20000, 1450));

			hcc6.Add(ImageType.HubPiece1);
			hcc6.Add(ImageType.HubPiece1B);
			hcc6.Add(ImageType.HubPiece2);

			HubContentCollection hcc6_1 = new HubContentCollection(true);
			hcc6_1.Area.Add(new RectangleArea(-5550 + Finale.GlobalOffset.X, 2500 + Finale.GlobalOffset.Y, 20000, 1450));

			hcc6_1.Add(ImageType.HubPiece1Color);
			hcc6_1.Add(ImageType.HubPiece1BColor);

			HubContentCollection hcc6_4 = new HubContentCollection();
			hcc6_4.ForceLoadedWhenEndingScreenShows = true;
			hcc6_4.Area.Add(new RectangleArea(-10000, -10000, 30000, 30000));

			hcc6_4.Add(ImageType.HubPiece6);

			HubContentCollection hcc6_5 = new HubContentCollection(true);
			hcc6_5.Area.Add(new RectangleArea(40000, 0, 100000, 100000));

			hcc6_5.Add(ImageType.HubPiece6Color);

			// The order of these Add calls sets the load order; hcc0_5 is registered last even
			// though it is created near the top.
			AllContent = new List<HubContentCollection>();
			AllContent.Add(hcc0);
			AllContent.Add(BasementContent);
			AllContent.Add(hcc0_7);
			AllContent.Add(hcc1);

			AllContent.Add(hcc2);
			AllContent.Add(NonBridgeContent);
			AllContent.Add(GroundContent345);
			AllContent.Add(hcc5_1);

			AllContent.Add(hcc5_3);
			AllContent.Add(hcc6);
			AllContent.Add(hcc6_1);
			AllContent.Add(hcc6_4);

			AllContent.Add(hcc6_5);
			AllContent.Add(hcc3);
			AllContent.Add(hcc3_c);
			AllContent.Add(hcc3_25);

			AllContent.Add(hcc4);
			AllContent.Add(hcc4_1);
			AllContent.Add(hcc5);
			AllContent.Add(hcc0_5);
		}
		
		/// <summary>
		/// Must run before Update has collections to check. Unloading the old list before
		/// rebuilding keeps its images from staying resident alongside the new objects.
		/// </summary>
		public static void Initiallize(GameCamera camera)
		{
			previousCameraLocation = camera.Position;
			
			// Heartbeats between the slow steps keep a running worker from timing out while this
			// method blocks.
			ThumpThump();
			GameWorld.ResetLevelContent();
			if (AllContent != null)
			{
				for (int i = 0; i < AllContent.Count; i++)
				{
					AllContent[i].Unload();
				}
			}

			ThumpThump();
			CreateHubContentBoundaries();
			ThumpThump();
			// With a StartScreen present, nothing is loaded here, and Update's worker handles all
			// of it.
			bool foundStartScreen = false;
			foreach (GameScreen screen in GameWorld.screens)
			{
				if (screen is StartScreen)
				{
					foundStartScreen = true;
					break;
				}
			}

			//Maximum 3 loops to try to load everything reasonably close to the player, then we get slow and try to load everything else.
			if (!foundStartScreen)
			{
				// Each pass stops at the first Load that fails, sleeps 123 ms, and starts the list
				// again. Once a pass finishes with no failure, the loop ends. Anything still
				// unloaded after three passes is left to Update's queue.
				for (int j = 0; j < 3; j++)
				{
					bool allDone = true;
					for (int i = 0; i < AllContent.Count; i++)
					{
						HubContentCollection content = AllContent[i];
						if (content.DoUnloadOrLoadCheck(ref previousCameraLocation, false))
						{
							if (!content.Load(false))
							{
								//If we couldn't grab the lock, why should we expect that to work for another item?
								WorkQueue.Sleep(123);
								allDone = false;
								break;
							}
						}
					}

					if (allDone)
					{
						break;
					}
				}
				
				ThumpThump();
			}
		}
		
		/// <summary>
		/// Refreshes the heartbeat around the content reset, the optional white load and the song
		/// load. It then starts music through PlayMusic.
		/// </summary>
		public static void PostLoadToLevelContent(LevelTitle levelTitle)
		{
			ThumpThump();
			GameWorld.ResetLevelContent();
			
			ThumpThump();
			// Loader.LoadWhite runs either for the after-world-3 or after-world-4 configurations,
			// or once world 3 or 4 has been completed, whatever the title.
			if (levelTitle == LevelTitle.HubWorldConfigurationAfterWorld3 ||
			    LevelTimesManager.HasCompletedWorld(3) ||
			    levelTitle == LevelTitle.HubWorldConfigurationAfterWorld4 ||
			    LevelTimesManager.HasCompletedWorld(4))
			{
				Loader.LoadWhite();
			}

			GameWorld.audioManager.LoadSong("Earth Prelude", "Music\\Earth Prelude");

			PlayMusic(levelTitle);
			ThumpThump();
		}

		/// <summary>
		/// The intro configuration starts no song and only refreshes the heartbeat. Every other
		/// title plays the song that PostLoadToLevelContent loaded.
		/// </summary>
		public static void PlayMusic(LevelTitle levelTitle)
		{
			switch (levelTitle)
			{
				case LevelTitle.HubWorldConfigurationIntro:
					ThumpThump();
					break;
				default:
					GameWorld.audioManager.SongPlay("Earth Prelude", true);
					break;
			}
		}
		
		/// <summary>
		/// Set by CreateHubContentBoundaries. Until then, the HasLoaded queries below return false.
		/// </summary>
		static HubContentCollection BasementContent;
		static HubContentCollection GroundContent345;
		static HubContentCollection NonBridgeContent;
		
		/// <summary>
		/// Whether or not the basement has been loaded in
		/// </summary>
		public static bool HasLoadedBasement()
		{
			if (BasementContent == null)
			{
				return false;
			}
			else
			{
				return BasementContent.HasLoaded;
			}
		}
		/// <summary>
		/// Whether the tree has been loaded in
		/// </summary>
		public static bool HasLoadedTree()
		{
			if (GroundContent345 == null)
			{
				return false;
			}
			else
			{
				return GroundContent345.HasLoaded;
			}
		}
		
		/// <summary>
		/// Whether the non-bridge content has loaded
		/// </summary>
		public static bool HasLoadedNonBridgeContent()
		{
			if (NonBridgeContent == null)
			{
				return false;
			}
			else
			{
				return NonBridgeContent.HasLoaded;
			}
		}

		/// <summary>
		/// Returns at once while the loading screen's thread runs, so neither queuing nor unloading
		/// happens then.
		/// </summary>
		public static void Update()
		{
			if (LoadingScreen.IsLoadingScreenRunningThread)
			{
				return;
			}

			bool isPlayerOnTheBridge = false;
			// The checks run left to right, so the null tests guard the later dereferences. The
			// flag is true only when the player is on the bridge and the bridge has ended.
			if (GameWorld.player != null && GameWorld.player.level != null && GameWorld.player.body != null && HubWorld.IsPlayerOnTheBridge() &&
			    GameWorld.player.level.LevelAsHubWorld != null && GameWorld.player.level.LevelAsHubWorld.theBridge.hasEnded)
			{
				isPlayerOnTheBridge = true;
			}

			// ContainsHubWorld also updates previousCameraLocation from the hub level's camera
			// before the checks below.
			bool containsHubWorld = ContainsHubWorld();
			if (!IsThreadActive && containsHubWorld)
			{
				// The heartbeat is refreshed before the task starts. Without this, the worker's
				// loop condition could already be false and it would exit at once.
				ThumpThump();
				IsThreadActive = true;
				WorkQueue.CreateAsyncTask(delegate()
				{
					LoadingThread();
				}, true);
			}

			if (AllContent != null)
			{
				for (int i = 0; i < AllContent.Count; i++)
				{
					HubContentCollection content = AllContent[i];
					if (containsHubWorld)
					{
						// Collections are only queued here. The actual Load happens on the worker.
						if (content.DoUnloadOrLoadCheck(ref previousCameraLocation, isPlayerOnTheBridge))
						{
							lock (toBeLoadedLock)
							{
								toBeLoaded.Add(content);
							}
						}
					}
					else
					{
						// With no hub or start screen anywhere, every collection is unloaded on
						// the spot.
						content.Unload();
					}
				}
			}

			// The heartbeat is refreshed only while a hub exists, so after the hub goes the worker
			// stops once 100000000 clock units pass.
			if (!containsHubWorld)
			{
				AllContent = null;
			}
			else
			{
				ThumpThump();
			}
		}
		
		/// <summary>
		/// Checks the live screens first, then the pending toAdd screen, and finally falls back to
		/// HubWorld.IsHubBeingCreated.
		/// </summary>
		public static bool ContainsHubWorld()
		{
			for (int i = 0; i < GameWorld.screens.Count; i++)
			{
				GameScreen screen = GameWorld.screens[i];
				if (screen.ScreenType == ScreenType.Level && LevelTitleHelper.IsHubWorld(screen.ThisAsLevel.levelTitle))
				{
					// Only the first hub level in screen order gets to set the camera location.
					previousCameraLocation = screen.ThisAsLevel.camera.Position;
					return true;
				}
				else if (screen.ScreenType == ScreenType.StartScreen)
				{
					return true;
				}
			}
			// The pending screen is checked only when ThisAsLevel is non-null, and that applies to
			// the StartScreen case too.
			if (GameWorld.screens != null && GameWorld.screens.toAdd != null && GameWorld.screens.toAdd.ThisAsLevel != null)
			{
				if (GameWorld.screens.toAdd.ScreenType == ScreenType.StartScreen)
				{
					return true;
				}
				if (GameWorld.screens.toAdd.ScreenType == ScreenType.Level && LevelTitleHelper.IsHubWorld(GameWorld.screens.toAdd.ThisAsLevel.levelTitle))
				{
					return true;
				}
			}
			return HubWorld.IsHubBeingCreated;
		}
		
		/// <summary>
		/// Each call pushes the worker's stop time to GameClock.DTNow + 100000000.
		/// </summary>
		public static void ThumpThump()
		{
			lastHubHeartbeat = GameClock.DTNow;
		}

		/// <summary>
		/// Sets the worker's limit to -200000000 + 100000000 = -100000000. For any clock reading at
		/// or above that, the worker stops at its next loop check, and it stays stopped until
		/// ThumpThump runs again.
		/// </summary>
		public static void KillThumpThump()
		{
			lastHubHeartbeat = -200000000L;
		}
	}
}
