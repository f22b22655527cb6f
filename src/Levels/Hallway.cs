/*
 * Builds and runs a hub hallway level: a row of doorway goals, scenery, a camera that tracks the
 * player along the hall, and text labels that fade in over doors. The constructor fixes the build
 * order, since spawn, platforms, scenery and doorways each read fields set just before them, and
 * labels are built only once the doorway list is filled. Each frame, Update recomputes door locks
 * on a timer, fades the labels, lets the triggers tilt gravity within a narrow band, and toggles
 * collision with the right wall. Draw renders the labels with their sub-headings and level
 * pictures, or the fog text in the chapter-over variant.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Cameras;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Input;
using TheBridge.Input.Enums;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Levels.Enums;
using TheBridge.Mathematics;
using TheBridge.Particles;
using TheBridge.Rendering;
using TheBridge.Storage;
using TheBridge.WispManagement;

namespace TheBridge.Levels
{
	/// <summary>
	/// Hub level; one class serves the regular world hubs, the trial hub and the chapter-over
	/// variant, chosen by levelTitle and chapterOverHallway.
	/// </summary>
	internal class Hallway : Level
	{
		public Hallway(LevelTitle levelTitle, ImageType backgroundImage, ImageType backgroundImage2, ImageType normalPortraitImage, ImageType mirroredPortraitImage, bool verticalPortrait, bool chapterOverHallway, ImageType bustImage) : base(levelTitle, new Vector2(0f, 1f))
		{
			ShadowDisplay.StopThread();
			this.chapterOverHallway = chapterOverHallway;
			this.bustImage = bustImage;
			startingSpawnConfiguration = GetSpawnIndex(LevelManager.PreviousLevelReset);

			// Spawn configurations 1 to 6 start the camera 26.8321 further right each step
			// (689.4528, 716.2849, ...). Configuration 0 and any other value keep 644.4063.
			float cameraX = this.chapterOverHallway ? 796.8441f : 644.4063f;
			if (!this.chapterOverHallway)
			{
				switch (startingSpawnConfiguration)
				{
				case 1: cameraX = 689.4528f; break;
				case 2: cameraX = 716.2849f; break;
				case 3: cameraX = 743.117f; break;
				case 4: cameraX = 769.949f; break;
				case 5: cameraX = 796.7811f; break;
				case 6: cameraX = 823.6132f; break;
				}
			}
			// The trial hub overrides any camera value chosen above.
			if (this.levelTitle == LevelTitle.TrialOverHallway)
			{
				cameraX = 627.0477f;
			}
			Vector2 cameraStart = new Vector2(cameraX, 177.0715f);

			camera = new GameCamera(cameraStart, 17800f);
			camera.cinematics.Add(cameraStart, 0f, 1.75f, 0f);
			camera.cinematics.Add(cameraStart, 0f, 1.75f, 1e-05f);
			camera.cinematics.Run();
			camera.HubCamera = true;
			background = new BackgroundManager(this, ImageType.Blank);

			doorways = new List<Goal>();
			nextUnlockCheck = 0L;
			// Starts the door cursor at leftDoorX; each AddGoal(LevelTitle) call advances it.
			currentXValueForAddGoalMethod = leftDoorX;
			previouslyInMirroredMode = Drawer.MirrorScreen;
			this.backgroundImage = backgroundImage;
			this.backgroundImage2 = backgroundImage2;
			this.normalPortraitImage = normalPortraitImage;
			this.mirroredPortraitImage = mirroredPortraitImage;
			this.verticalPortrait = verticalPortrait;

			// The image and flag fields must be assigned before these calls, since the portrait
			// and background scenery read them.
			SetPlayerSpawnPoint();
			AddStaticPlatforms();
			AddNonStaticBlocks();
			AddAdditionalLevelObjects();
			Reset();
			AddGoal();

			levelTitleDrawPosition = new Vector2(0f, -17f);
			transparencies = new List<float>();
			words = new List<string>();
			origins = new List<Vector2>();
			previousLanguageIndex = StringManager.CurrentLanguageIndex;
			SetNames();

			particles = new TextFogParticleContainer(EndingFogScale, 0.85f, 0.84f);
			CreateParticles();

			GameWorld.audioManager.LoadSong(string.Empty, string.Empty);
			GameWorld.audioManager.SongPlay(string.Empty, true);
			ShadowDisplay.ResumeThread();
		}

		/// <summary>
		/// Quote mark used around quoted text; language index 16 gets none.
		/// </summary>
		protected string GetQuoteCharacter()
		{
			return StringManager.CurrentLanguageIndex == 16 ? string.Empty : "\"";
		}

		protected virtual void CreateParticles()
		{
			particles.ClearText();
		}

		/// <summary>
		/// Default spawn configuration; subclasses can map the previous level to a door index 1 to
		/// 6.
		/// </summary>
		protected virtual int GetSpawnIndex(LevelTitle levelTitle)
		{
			return 0;
		}

		public override void Reset()
		{
			ShadowDisplay.StopThread();
			base.Reset();
			// In the chapter-over variant, both facing-right flags are cleared on every reset.
			if (chapterOverHallway)
			{
				GameWorld.player.FacingRight = false;
				GameWorld.player.previouslyFacingRight = false;
			}
			ShadowDisplay.ResumeThread();
		}

		/// <summary>
		/// Rebuilds three parallel lists. Entry i is the label, its centring origin (half its
		/// measured size) and its current fade for doorway i; one more entry follows when the
		/// hypercube is present. All entries start fully transparent.
		/// </summary>
		public void SetNames()
		{
			words.Clear();
			origins.Clear();
			transparencies.Clear();
			// The trial hub has just two fixed labels and blank sub-heading phrases, so nothing
			// else is drawn above them.
			if (levelTitle == LevelTitle.TrialOverHallway)
			{
				transparencies.Add(0.0f);
				words.Add(StringManager.GetString(Phrase.UnlockFullGame));
				origins.Add(Drawer.fontBold.MeasureString(StringManager.GetString(Phrase.UnlockFullGame)) / 2.0f);
				transparencies.Add(0.0f);
				words.Add(StringManager.GetString(Phrase.ExitGame));
				origins.Add(Drawer.fontBold.MeasureString(StringManager.GetString(Phrase.ExitGame)) / 2f);
				phraseReturnTo = string.Empty;
				phraseRevisit = string.Empty;
				phraseReturnToThe = string.Empty;
				phraseExploreThe = string.Empty;
				return;
			}
			for (int i = 0; i < doorways.Count; i++)
			{
				transparencies.Add(0.0f);
				string text;
				if (GameWorld.IsInTrialMode)
				{
					// In trial mode, doorway 0 reads as home, even indices read as locked in the
					// trial, and odd ones show the level title. With four doorways: home, title,
					// locked, title.
					text = ((i == 0) ? StringManager.GetString(Phrase.MyHome) : ((i % 2 == 0) ? StringManager.GetString(Phrase.LockedInTrial) : LevelManager.GetLevelTitleNoNumber(doorways[i].nextLevel)));
				}
				else
				{
					text = ((i == 0) ? StringManager.GetString(Phrase.MyHome) : LevelManager.GetLevelTitleNoNumber(doorways[i].nextLevel));
				}
				words.Add(text);
				origins.Add(Drawer.fontBold.MeasureString(text) / 2f);
			}
			// The hypercube label sits at index doorways.Count. It names the world the unlocker
			// would switch to, which is the opposite of the current one.
			if (this.ShouldAddHypercube())
			{
				string text2;
				if (GameWorld.EnableDarkWorlds)
				{
					text2 = StringManager.GetString(Phrase.StandardWorld);
				}
				else
				{
					text2 = StringManager.GetString(Phrase.MirroredWorld);
				}
				words.Add(text2);
				origins.Add(Drawer.fontBold.MeasureString(text2) / 2f);
				transparencies.Add(0.0f);
			}
			phraseReturnTo = StringManager.GetString(Phrase.ReturnTo) + " ";
			phraseRevisit = StringManager.GetString(Phrase.Revisit) + " ";
			phraseReturnToThe = StringManager.GetString(Phrase.ReturnToThe) + " ";
			phraseExploreThe = StringManager.GetString(Phrase.ExploreThe) + " ";
		}

		/// <summary>
		/// The portrait is left out in the chapter-over variant, so Update only swaps its image
		/// when chapterOverHallway is false.
		/// </summary>
		public override void AddAdditionalLevelObjects()
		{
			base.AddAdditionalLevelObjects();
			if (!chapterOverHallway)
			{
				// The portrait image is picked from EnableDarkWorlds here; Update later switches
				// it with Drawer.MirrorScreen.
				LevelObjects.Add(portrait = new SingleImageScenery(this, 0.201f, GameWorld.EnableDarkWorlds ? mirroredPortraitImage : normalPortraitImage, BoxStatic.FromGridPosition(2.45f, verticalPortrait ? 0.5f : 0.4f), 0f, 0.25f));
			}
			LevelObjects.Add(new SingleImageScenery(this, 0.2f, backgroundImage, new Vector2(436.5f, 177f), 0f));
			LevelObjects.Add(new SingleImageScenery(this, 0.2001f, backgroundImage2, new Vector2(1267.5f, 177f), 0f));
			LevelObjects.Add(new SingleImageScenery(this, 0.9f, ImageType.HallwayOverlay, new Vector2(830f, 177f), 0f, 1f));
			if (ShouldAddHypercube())
			{
				LevelObjects.Add(new SingleImageScenery(this, 0.31f, ImageType.CubePedestal2, BoxStatic.FromGridPosition(2.45f, 1.039f) + new Vector2(-5f, 0f), 0f, 0.25f));
				LevelObjects.Add(new DarkLevelsUnlocker(this, 0.35f, BoxStatic.FromGridPosition(2.45f, 0.875f) + new Vector2(-5f, 0f)));
			}
			if (chapterOverHallway)
			{
				LevelObjects.Add(new SingleImageScenery(this, 0.202f, bustImage, new Vector2(Hallway.CenterX, 183f), 0f));
			}
			// Each world's doorway pictures start six entries further into the LevelPicture set.
			// Other titles leave the index at its previous value, 0 unless set before.
			switch (levelTitle)
			{
			case LevelTitle.World1Hub:
			case LevelTitle.World1HubDone:
				portraitStartIndex = 0;
				break;
			case LevelTitle.World2Hub:
			case LevelTitle.World2HubDone:
				portraitStartIndex = 6;
				break;
			case LevelTitle.World3Hub:
			case LevelTitle.World3HubDone:
				portraitStartIndex = 12;
				break;
			case LevelTitle.World4Hub:
			case LevelTitle.World4HubDone:
				portraitStartIndex = 18;
				break;
			}
			if (!WispManager.HasPickedUpWisp(WispType.MirroredHallwayChaper3) && !chapterOverHallway)
			{
				LevelObjects.Add(new Wisp(this, 0.92f, new Vector2(1515.128f, 200.2222f), WispType.MirroredHallwayChaper3));
			}
		}

		/// <summary>
		/// Doorway 0 gets no overlay number; the rest are numbered 1 upward. Locks are forced
		/// before the doors join LevelObjects, so they show their state without animating in.
		/// </summary>
		public override void AddGoal()
		{
			base.AddGoal();
			for (int i = 1; i < doorways.Count; i++)
			{
				doorways[i].OverlayNumber = i;
			}
			MaintainDoorLocks(true);
			for (int i = 0; i < doorways.Count; i++)
			{
				LevelObjects.Add(doorways[i]);
			}
		}

		/// <summary>
		/// Places a door at the cursor. After the first door at 1.4 the cursor jumps to 3.5, then
		/// steps by 0.7: 1.4, 3.5, 4.2, 4.9. A tolerance is used because the cursor is a float.
		/// </summary>
		protected void AddGoal(LevelTitle correspondingLevel)
		{
			doorways.Add(new Goal(this, BoxStatic.FromGridPosition(currentXValueForAddGoalMethod, 1f) + new Vector2(-5f, -30f), 0f, 0.4f, correspondingLevel, ImageType.DoorwayNoBricks, true));
			if (System.Math.Abs(currentXValueForAddGoalMethod - 1.4f) < 0.001f)
			{
				currentXValueForAddGoalMethod = 3.5f;
				return;
			}
			currentXValueForAddGoalMethod += 0.7f;
		}

		/// <summary>
		/// A row at grid y 2 from x 0 to 9 and a column at x 0 for y 0 to 2 use the first
		/// constructor. The 2x2 block at x 8 to 9, y 0 to 1 uses the second.
		/// </summary>
		public override void AddStaticPlatforms()
		{
			base.AddStaticPlatforms();
			LevelObjects.Add(new Platform(this, 0.391f, BoxStatic.FromGridPosition(0f, 0f), 0f, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), ImageType.Blank, new Vector2(0f, 0f)));
			LevelObjects.Add(new Platform(this, 0.39f, BoxStatic.FromGridPosition(0f, 1f), 0f, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), ImageType.Blank, new Vector2(0f, 0f)));
			LevelObjects.Add(new Platform(this, 0.38f, BoxStatic.FromGridPosition(0f, 2f), 0f, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), ImageType.Blank, new Vector2(0f, 0f)));
			LevelObjects.Add(new Platform(this, 0.36f, BoxStatic.FromGridPosition(1f, 2f), 0f, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), ImageType.Blank, new Vector2(0f, 0f)));
			LevelObjects.Add(new Platform(this, 0.35f, BoxStatic.FromGridPosition(2f, 2f), 0f, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), ImageType.Blank, new Vector2(0f, 0f)));
			LevelObjects.Add(new Platform(this, 0.34f, BoxStatic.FromGridPosition(3f, 2f), 0f, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), ImageType.Blank, new Vector2(0f, 0f)));
			LevelObjects.Add(new Platform(this, 0.33f, BoxStatic.FromGridPosition(4f, 2f), 0f, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), ImageType.Blank, new Vector2(0f, 0f)));
			LevelObjects.Add(new Platform(this, 0.32f, BoxStatic.FromGridPosition(5f, 2f), 0f, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), ImageType.Blank, new Vector2(0f, 0f)));
			LevelObjects.Add(new Platform(this, 0.325f, BoxStatic.FromGridPosition(6f, 2f), 0f, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), ImageType.Blank, new Vector2(0f, 0f)));
			LevelObjects.Add(new Platform(this, 0.38f, BoxStatic.FromGridPosition(7f, 2f), 0f, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), ImageType.Blank, new Vector2(0f, 0f)));
			LevelObjects.Add(new Platform(this, 0.381f, BoxStatic.FromGridPosition(8f, 2f), 0f, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), ImageType.Blank, new Vector2(0f, 0f)));
			LevelObjects.Add(new Platform(this, 0.382f, BoxStatic.FromGridPosition(9f, 2f), 0f, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), ImageType.Blank, new Vector2(0f, 0f)));
			List<LevelObject> levelObjects = LevelObjects;
			Hallway hallway = this;
			Platform item = new Platform(this, 0.36f, BoxStatic.FromGridPosition(8f, 1f), 0f, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), 1f, true, false);
			Platform platform = item;
			// The two blocks at x 8 are kept so Update can switch player collision with them on
			// and off.
			hallway.rightWallBottom = item;
			levelObjects.Add(platform);
			List<LevelObject> levelObjects2 = LevelObjects;
			Hallway hallway2 = this;
			item = new Platform(this, 0.37f, BoxStatic.FromGridPosition(8f, 0f), 0f, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), 1f, true, false);
			platform = item;
			hallway2.rightWallTop = item;
			levelObjects2.Add(platform);
			LevelObjects.Add(new Platform(this, 0.36f, BoxStatic.FromGridPosition(9f, 1f), 0f, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), 1f, true, false));
			LevelObjects.Add(new Platform(this, 0.37f, BoxStatic.FromGridPosition(9f, 0f), 0f, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0), 1f, true, false));
		}

		public override void SetPlayerSpawnPoint()
		{
			base.SetPlayerSpawnPoint();
			if (!chapterOverHallway)
			{
				if (levelTitle == LevelTitle.TrialOverHallway)
				{
					this.PlayerStartPosition = new Vector2(270.1635f, 200.2164f);
				}
				else if (startingSpawnConfiguration == 0)
				{
					this.PlayerStartPosition = new Vector2(350.7716f, 200.2143f);
				}
				else
				{
					// Configurations from 1 step right by 0.7 × 178 = 124.6 each, the same 0.7
					// step as the doors. For example, configuration 1 gives 560 and configuration
					// 3 gives 809.2.
					this.PlayerStartPosition = new Vector2(560f + (startingSpawnConfiguration - 1) * 0.7f * 178f, 200.2143f);
				}
			}
			else
			{
				this.PlayerStartPosition = new Vector2(1058.406f, 200.2177f);
			}
			this.PlayerStartRotation = 0f;
		}

		/// <summary>
		/// True only outside trial mode, after the game is won and outside the chapter-over
		/// variant. World2Hub and World3Hub also need world 1 completed, and World4Hub needs worlds
		/// 1 to 3. The Done titles and World1Hub have no extra condition.
		/// </summary>
		private bool ShouldAddHypercube()
		{
			if (GameWorld.IsInTrialMode)
			{
				return false;
			}
			bool result = false;
			if (GameWorld.HasWonGame)
			{
				if (!chapterOverHallway)
				{
					result = true;
					if (levelTitle == LevelTitle.World2Hub || levelTitle == LevelTitle.World3Hub)
					{
						if (!LevelTimesManager.HasCompletedWorld(1, true))
						{
							return false;
						}
					}
					if (levelTitle == LevelTitle.World4Hub && (!LevelTimesManager.HasCompletedWorld(1, true) || !LevelTimesManager.HasCompletedWorld(2, true) || !LevelTimesManager.HasCompletedWorld(3, true)))
					{
						result = false;
					}
				}
			}
			return result;
		}

		public override void Update()
		{
			base.Update();
			// Time backtracking is disabled on every frame in the hallway.
			Clock.TimeBacktracker.ForcedDisabled();
			float num = 1f;
			// Past X 1300 the camera speeds up. At X 1400 the factor is 1.475, so the lerp amount
			// is about 1.622 and the camera goes to about 999.4. MathHelper.Lerp does not clamp,
			// so values beyond 1 go past 845.7468.
			if (GameWorld.player.body.Position.X > 1300f)
			{
				num = 0.00475f * (GameWorld.player.body.Position.X - 1300f) + 1f;
			}
			// With the factor at 1, X 138.269 gives 598.6448 and X 1285.7359 gives 845.7468. The
			// camera's Y is unchanged.
			camera.ForcePosition(MathHelper.Lerp(598.6448f, 845.7468f, num * (GameWorld.player.body.Position.X - 138.269f) / 1147.4669f), camera.Position.Y);
			if (!chapterOverHallway)
			{
				// A mirror or language change relabels everything and swaps the portrait. The
				// trial hub also rebuilds its particle text.
				if (Drawer.MirrorScreen != previouslyInMirroredMode || previousLanguageIndex != StringManager.CurrentLanguageIndex)
				{
					previouslyInMirroredMode = Drawer.MirrorScreen;
					previousLanguageIndex = StringManager.CurrentLanguageIndex;
					portrait.imageType = (Drawer.MirrorScreen ? mirroredPortraitImage : normalPortraitImage);
					SetNames();
					if (levelTitle == LevelTitle.TrialOverHallway)
					{
						CreateParticles();
					}
				}
				// Re-evaluates the locks without forcing them, at most once per 20000000
				// GameClock.DTNow units.
				if (GameClock.DTNow >= nextUnlockCheck)
				{
					nextUnlockCheck = GameClock.DTNow + 20000000L;
					MaintainDoorLocks(false);
				}
				for (int i = 0; i < transparencies.Count; i++)
				{
					bool flag = false;
					if (i < doorways.Count)
					{
						if (GameWorld.IsInTrialMode)
						{
							bool flag2 = true;
							// In trial mode an even door beyond 1 still shows its "locked" label
							// when the player stands at it and every odd door before it is beaten,
							// even though it stays closed.
							for (int j = 1; j < i; j++)
							{
								if (j % 2 != 0 && !LevelTimesManager.HasBeatenLevel(doorways[j].nextLevel, GameWorld.EnableDarkWorlds))
								{
									flag2 = false;
									break;
								}
							}
							flag = (doorways[i].IsPlayerAtDoor(false) && (doorways[i].IsOpen || (i > 1 && i % 2 == 0 && flag2)));
						}
						else
						{
							flag = (doorways[i].IsPlayerAtDoor(false) && doorways[i].IsOpen);
						}
					}
					else
					{
						// Entries past the doorways, the hypercube or the trial hub's extra label,
						// fade in within 50 units of X 436.1.
						flag = (System.Math.Abs(GameWorld.player.body.Position.X - 436.1f) < 50f);
					}
					if (flag)
					{
						// Fading in grows fast: from 0 it goes 0.033, 0.0693, 0.1092 and so on.
						// Fading out from 1 gives 0.8832 next. Both results are clamped to 0 to 1.
						transparencies[i] = (transparencies[i] + 0.03f) * 1.1f;
					}
					else
					{
						transparencies[i] = (transparencies[i] - 0.04f) * 0.92f;
					}
					transparencies[i] = MathHelper.Clamp(transparencies[i], 0f, 1f);
				}
			}
			if (GameWorld.player.state != PlayerState.BeingDrawn && GameWorld.player.state != PlayerState.WaitingToBeDrawn && GameWorld.player.state != PlayerState.Intro)
			{
				// The left trigger minus the right trigger gives a signed tilt, applied at 0.01
				// per frame per unit. The limits are checked before each step, so the angle can
				// pass 4.7624 or 4.6624 by up to one step. The band is centred on 4.7124.
				float num2 = System.Math.Abs(GameWorld.controller.Contains(ActionType.LeftTrigger)) - System.Math.Abs(GameWorld.controller.Contains(ActionType.RightTrigger));
				if (num2 > 0f && RotationHelper.Vector2ToAngle(physicsSimulator.Gravity[0].X, physicsSimulator.Gravity[0].Y) < 4.7624f)
				{
					physicsSimulator.RotateGravity(0.01f * num2, FarseerPhysics.Dynamics.GravityPlane.Normal);
				}
				if (num2 < 0f && RotationHelper.Vector2ToAngle(physicsSimulator.Gravity[0].X, physicsSimulator.Gravity[0].Y) > 4.6624f)
				{
					physicsSimulator.RotateGravity(0.01f * num2, FarseerPhysics.Dynamics.GravityPlane.Normal);
				}
			}
			// Only World3Hub in dark worlds lets the player pass through the right-hand wall
			// block. Collision is set again on every frame.
			if (GameWorld.EnableDarkWorlds && levelTitle == LevelTitle.World3Hub)
			{
				GameWorld.player.IgnoreCollisionWith(rightWallTop.body);
				GameWorld.player.IgnoreCollisionWith(rightWallBottom.body);
			}
			else
			{
				GameWorld.player.ResetCollisionWith(rightWallTop.body);
				GameWorld.player.ResetCollisionWith(rightWallBottom.body);
			}
		}

		/// <summary>
		/// Doorway 0 is never changed here. Passing true snaps each lock and marks it to stay
		/// snapped on reset.
		/// </summary>
		private void MaintainDoorLocks(bool instantlyLockDoors)
		{
			for (int i = 1; i < doorways.Count; i++)
			{
				if (GameWorld.IsInTrialMode)
				{
					// In trial mode only odd doors can open. Door 1 is always open; door 3 opens
					// once door 1 is beaten or door 3 was visited, door 5 once door 3 is beaten,
					// and so on.
					doorways[i].IsOpen = ((i == 1 || (i > 2 && (LevelTimesManager.HasBeatenLevel(doorways[i - 2].nextLevel, GameWorld.EnableDarkWorlds) || LevelTimesManager.HasVisitedLevel(doorways[i].nextLevel, GameWorld.EnableDarkWorlds)))) && i % 2 == 1);
				}
				else
				{
					bool flag = true;
					for (int j = 1; j < i; j++)
					{
						if (!LevelTimesManager.HasBeatenLevel(doorways[j].nextLevel, GameWorld.EnableDarkWorlds))
						{
							flag = false;
							break;
						}
					}
					// Outside trial mode a door opens when every earlier door from 1 is beaten. It
					// also opens if its level was visited and holds no trial token.
					doorways[i].IsOpen = (i == 1 || flag || (LevelTimesManager.HasVisitedLevel(doorways[i].nextLevel, GameWorld.EnableDarkWorlds) && !LevelTimesManager.GetTrialToken(doorways[i].nextLevel, GameWorld.EnableDarkWorlds)));
				}
				if (instantlyLockDoors)
				{
					doorways[i].ForceLockOpenOrClosed();
					doorways[i].ForcedLockOpenOrClosedOnReset = true;
				}
			}
		}

		public override void Draw()
		{
			base.Draw();
			// Rechecks the language at draw time too, so labels and particles rebuild even when
			// Update did not catch the change.
			if (previousLanguageIndex != StringManager.CurrentLanguageIndex)
			{
				previousLanguageIndex = StringManager.CurrentLanguageIndex;
				SetNames();
				CreateParticles();
			}
			if (!chapterOverHallway)
			{
				levelTitleDrawPosition.X = camera.Position.X;
				for (int i = 0; i < words.Count; i++)
				{
					// x is the label's full width at scale 0.225. Labels wider than 845 are shrunk
					// to fit: at 900 the extra factor is about 0.939.
					float x = origins[i].X * 2f * 0.225f;
					float num = 1f;
					if (x > 845f)
					{
						num = 845f / x;
					}
					Drawer.DrawStringBoldOutlined(words[i], levelTitleDrawPosition, Color.White * transparencies[i], 0f, origins[i], Vector2.One * 0.225f * num, Drawer.MirrorScreen ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0.9f);
					// The sub-heading goes on home (index 0), on the hypercube entry, and on
					// beaten doors. In trial mode even doors are skipped.
					if (i == 0 || i == doorways.Count || (i < doorways.Count && LevelTimesManager.HasBeatenLevel(doorways[i].nextLevel, GameWorld.EnableDarkWorlds)))
					{
						if (!GameWorld.IsInTrialMode || i >= doorways.Count || i == 0 || i % 2 == 1)
						{
							string text = (i == 0) ? phraseReturnTo : ((i >= doorways.Count) ? (Drawer.MirrorScreen ? phraseReturnToThe : phraseExploreThe) : phraseRevisit);
							// Placed at the title's left edge and raised by 39. In mirror mode it
							// is moved right by the width difference so it ends at the title's
							// right edge.
							Vector2 vector = levelTitleDrawPosition - 0.225f * num * origins[i] * 4f + new Vector2(0f, -39f);
							if (Drawer.MirrorScreen)
							{
								vector.X += (0.225f * num * origins[i].X * 2f - 0.175f * Drawer.fontBold.MeasureString(text).X) * 4f;
							}
							Drawer.DrawStringBoldOutlined(text, vector, Color.White * transparencies[i], 0f, Vector2.Zero, Vector2.One * 0.175f, Drawer.MirrorScreen ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0.9f);
						}
					}
				}
				if (levelTitle != LevelTitle.TrialOverHallway)
				{
					for (int i = 1; i < doorways.Count; i++)
					{
						Drawer.Draw(TextureStatic.Get(ImageType.LevelFrame, 0), doorways[i].position + new Vector2(0f, -110f), TextureStatic.GetClipRectangle(ImageType.LevelFrame, 0), Color.White, 0f, TextureStatic.GetOrigin(ImageType.LevelFrame, 0), 0.5f, SpriteEffects.None, 0.2011f);
						if (!GameWorld.IsInTrialMode || i % 2 != 0)
						{
							if (LevelTimesManager.HasBeatenLevel(doorways[i].nextLevel, Drawer.MirrorScreen))
							{
								// Picture index is portraitStartIndex + i - 1, so World2Hub door 3
								// shows picture 8. Whether the level is beaten is checked against
								// Drawer.MirrorScreen here.
								Drawer.Draw(TextureStatic.Get(ImageType.LevelPicture, portraitStartIndex + i - 1), doorways[i].position + new Vector2(0f, -110f), TextureStatic.GetClipRectangle(ImageType.LevelPicture, portraitStartIndex + i - 1), Color.White, 0f, TextureStatic.GetOrigin(ImageType.LevelPicture, portraitStartIndex + i - 1), 0.5f, SpriteEffects.None, 0.201f);
							}
						}
					}
					return;
				}
			}
			else
			{
				// The fog text fades with the square of the distance from CenterX. At 50 units the
				// fade is 0.25, and at 100 or more it is 1, fully hidden. The pause screen's
				// coverup dims it further.
				float num2 = System.Math.Abs(GameWorld.player.body.Position.X - CenterX);
				num2 *= 0.01f;
				num2 *= num2;
				num2 = MathHelper.Clamp(num2, 0f, 1f);
				particles.Draw(1f - GameWorld.screens.PauseScreenCoverupTransparency - num2, Vector2.Zero, 1f, 1f, false, Drawer.MirrorScreen ? SpriteEffects.FlipHorizontally : SpriteEffects.None, Color.White);
			}
		}

		public const float EndingTextScale = 0.15247059f;

		public const float EndingFogScale = 0.35999998f;

		public const float EndingTextMaxWidth = 910f;

		private readonly ImageType backgroundImage;

		private readonly ImageType backgroundImage2;

		/// <summary>
		/// Index 0 is the home door; the rest follow in the order AddGoal(LevelTitle) was called.
		/// </summary>
		protected readonly List<Goal> doorways;

		private readonly ImageType mirroredPortraitImage;

		private readonly ImageType normalPortraitImage;

		private readonly List<Vector2> origins;

		private readonly int startingSpawnConfiguration;

		private readonly List<float> transparencies;

		private readonly bool verticalPortrait;

		private readonly List<string> words;

		/// <summary>
		/// Horizontal centre used for the bust image and the fog-text fade.
		/// </summary>
		public const float CenterX = 712f;

		public bool chapterOverHallway;

		private float currentXValueForAddGoalMethod;

		private Vector2 levelTitleDrawPosition;

		/// <summary>
		/// AddGoal(LevelTitle) uses the literals 1.4, 3.5 and 0.7, which match these three
		/// constants.
		/// </summary>
		private const float leftDoorX = 1.4f;

		private const float firstLevelDoorX = 3.5f;

		private const float levelDoorSpacing = 0.7f;

		/// <summary>
		/// GameClock.DTNow value at which Update next re-evaluates door locks.
		/// </summary>
		private long nextUnlockCheck;

		private SingleImageScenery portrait;

		private int portraitStartIndex;

		private bool previouslyInMirroredMode;

		/// <summary>
		/// Language index the labels were last built for; Update and Draw compare it to detect a
		/// change.
		/// </summary>
		private int previousLanguageIndex;

		private PhysicalBody rightWallBottom;

		private PhysicalBody rightWallTop;

		protected TextFogParticleContainer particles;

		private ImageType bustImage;

		private string phraseReturnTo;

		private string phraseRevisit;

		private string phraseReturnToThe;

		private string phraseExploreThe;
	}
}
