#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Rendering;
using TheBridge.GameElements;
using TheBridge.Levels;
using TheBridge.Clock;
using TheBridge.Levels.Enums;
using TheBridge.Input.Enums;
using TheBridge.Levels.Hub;
using TheBridge.Mathematics;
using TheBridge.Storage;
using TheBridge.LevelObjects.PhysicalObjects;

#endregion

namespace TheBridge.LevelObjects.Mechanics
{
    /// <summary>
    /// A door leading to nextLevel; it is open only when every lock in GoalLocks is open.
    /// </summary>
    class Goal : LevelObject
    {
        #region Fields
        public const long TimeBetweenLockFrames = 1000000;
        public static bool HasOpenedDoor;
        /// <summary>
        /// Static cooldowns are shared by all doors, so one popup or sound blocks the same one at
        /// every door.
        /// </summary>
        public static long LastDoorOpenSoundPlayedTime, LastOppositeInversionPopupTime, LastDoorLockedPopupTime;

        readonly Vector2 buttonImageOffset;
        readonly ImageType doorImage;
        readonly bool initiallyOpen;
        readonly tfloat tTransparency;

        public bool AllowDoorLockAnimation;
        public bool CanDoorBeOpened;
        public bool NeverDrawShadow;
        public float EnterAngle, EnterDistanceSquared;
        public bool ForcedLockOpenOrClosedOnReset;
        public int GoalLockIndexForKeyAssignment;
        public List<GoalLockAnimation> GoalLocks;
        public bool HasBeenOpened;
        public bool Inverted;
        public bool InvertedLock;
        public int OverlayNumber;
        public bool PlayEnterDoorNoiseIfLevelIsNull;
        public float Transparency;

        int currentSketchAnimation;
        public long enterDoorTime;
        private bool hasResetOnce;
        public List<Key> keys;
        long lastPlayerCloseTime;
        long nextErrorSound;
        public LevelTitle nextLevel;
        long nextSketchAnimationFrameChange;
        public Vector2 position;
        bool previousPressX;
        bool previouslyAtDoor;
        public float rotation;
        public Player targetPlayer;
        #endregion

        public Goal(Level level, Vector2 position,
            float rotation, float layerDepth,
            LevelTitle nextLevel) :
            this(level, position, rotation, layerDepth, nextLevel, ImageType.Doorway) { }

        public Goal(Level level, Vector2 position,
            float rotation, float layerDepth,
            LevelTitle nextLevel, ImageType imageType) :
            this(level, position, rotation, layerDepth, nextLevel, imageType, false) { }

        public Goal(Level level, Vector2 position, 
            float rotation, float layerDepth,
            LevelTitle nextLevel, ImageType imageType, bool isOpen) :
            this(level, position, rotation, layerDepth, nextLevel, imageType, isOpen, false) { }

        public Goal(Level level, Vector2 position,
            float rotation, float layerDepth,
            LevelTitle nextLevel, ImageType imageType, bool isOpen, bool inverted) :
            this(level, position, rotation, layerDepth, nextLevel, imageType, isOpen, inverted, 1) { }

        public Goal(Level level, Vector2 position,
            float rotation, float layerDepth,
            LevelTitle nextLevel, ImageType imageType, bool isOpen, bool inverted, int numberOfLocks) :
            this(level, position, rotation, layerDepth, nextLevel, imageType, isOpen, inverted, numberOfLocks, Vector2.Zero) { }

        public Goal(Level level, Vector2 position,
            float rotation, float layerDepth,
            LevelTitle nextLevel, ImageType imageType,
            bool isOpen, bool inverted, int numberOfLocks,
            Vector2 topRightMiniLockOffset)
            : base(level, layerDepth)
        {
            targetPlayer = GameWorld.player;
            PlayEnterDoorNoiseIfLevelIsNull = true;
            GoalLockIndexForKeyAssignment = 0;

			// 5800 squared is a reach of about 76 units; 0.65 rad allows about 37° of rotation
			// mismatch either way.
			EnterDistanceSquared = 5800f;
            EnterAngle = 0.65f;
            ForcedLockOpenOrClosedOnReset = false;
            InvertedLock = inverted;
            OverlayNumber = 0;
            doorImage = imageType;
            initiallyOpen = isOpen;
            previouslyAtDoor = false;
            this.nextLevel = nextLevel;
            // Set far in the future so TryShowXButton waits until the player first arrives.
            // Subtracting 60000000 keeps the +30000000 there from overflowing.
            lastPlayerCloseTime = long.MaxValue - 60000000;
            tTransparency = new tfloat(0f);
            Inverted = inverted;
            // 25 units from the center along the door's own up direction, so the button turns with
            // the door.
            buttonImageOffset = 25f * RotationHelper.AngleToVector2(
                RotationHelper.Vector2ToAngle(0f, -25f) + rotation);
            nextErrorSound = 0;
            NeverDrawShadow = false;
            this.position = position;
            this.rotation = rotation;
            previousPressX = false;
            currentSketchAnimation = 0;
            nextSketchAnimationFrameChange = GameClock.Now + TimeBetweenLockFrames;
            AllowDoorLockAnimation = isOpen;
            hasResetOnce = false;
            Transparency = 1f;
            keys = new List<Key>();
            GoalLocks = new List<GoalLockAnimation>();
            CanDoorBeOpened = true;
            HasBeenOpened = false;

            // Only 1, 2 or 4 locks create anything; with none, IsOpen reports true. The holder
            // image is always added last, which Update and Reset rely on. Depth offsets stack the
            // pieces just above the door and below the X button at +0.001.
            if (numberOfLocks == 1)
            {
                GoalLocks.Add(new GoalLockAnimation(this, isOpen, 
                    InvertedLock ? ImageType.SmallLockHolderOne : ImageType.BigLockHolder, 
                    base.LayerDepth + 0.000001f));
            }
            else if (numberOfLocks == 2)
            {
                GoalLocks.Add(new GoalLockAnimation(this, isOpen, ImageType.SmallLockLower, base.LayerDepth + 0.000002f, topRightMiniLockOffset));
                GoalLocks.Add(new GoalLockAnimation(this, isOpen, ImageType.SmallLockUpper, base.LayerDepth + 0.000003f));
                GoalLocks.Add(new GoalLockAnimation(this, isOpen, ImageType.SmallLockHolderTwo, base.LayerDepth + 0.000001f));
            }
            else if (numberOfLocks == 4)
            {
                GoalLocks.Add(new GoalLockAnimation(this, isOpen, ImageType.SmallLockLowerInverted, base.LayerDepth + 0.000002f));
                GoalLocks.Add(new GoalLockAnimation(this, isOpen, ImageType.SmallLockLower, base.LayerDepth + 0.000002f));
                GoalLocks.Add(new GoalLockAnimation(this, isOpen, ImageType.SmallLockUpper, base.LayerDepth + 0.000003f));
                GoalLocks.Add(new GoalLockAnimation(this, isOpen, ImageType.SmallLockUpperInverted, base.LayerDepth + 0.000003f));
                GoalLocks.Add(new GoalLockAnimation(this, isOpen, ImageType.SmallLockHolderFour, base.LayerDepth + 0.000001f));
            }
        }

        public bool IsOpen
        {
            get
            {
                // True when every lock is open, and also when there are no locks.
                for (int i = 0; i < GoalLocks.Count; i++)
                {
                    if (!GoalLocks[i].isOpen) return false;
                }
                return true;
            }
            set
            {
                for (int i = 0; i < GoalLocks.Count; i++)
                {
                    GoalLocks[i].isOpen = value;
                }
            }
        }

        public override void Reset()
        {
            base.Reset();
            nextErrorSound = 0;
            nextSketchAnimationFrameChange = 0;
            tTransparency.Set(0f);
            HasBeenOpened = false;
            CanDoorBeOpened = true;
            nextErrorSound = 0;
            // Only the first reset starts every lock at frame 12.
            if (!hasResetOnce)
            {
                hasResetOnce = true;
                for (int i = 0; i < GoalLocks.Count; i++)
                {
                    GoalLocks[i].currentLockAnimationFrame = 12;
                }
            }

            for (int i = 0; i < GoalLocks.Count; i++)
            {
                GoalLockAnimation goalLock = GoalLocks[i];
                // A closed door whose lock has moved off frame 0 restarts at frame 12 at once;
                // otherwise the lock animation never advances.
                if (goalLock.currentLockAnimationFrame != 0 && !initiallyOpen)
                {
                    goalLock.currentLockAnimationFrame = 12;
                    goalLock.nextLockAnimationFrameChange = 0;
                }
                else
                {
                    goalLock.nextLockAnimationFrameChange = long.MaxValue;
                }
                goalLock.isOpen = initiallyOpen;
                goalLock.previousStates.Clear();
            }

            // With several locks, the last one (the holder) is forced shut; Update reopens it once
            // all the others are open.
            if (GoalLocks.Count > 1)
            {
                GoalLocks[GoalLocks.Count - 1].isOpen = false;
                GoalLocks[GoalLocks.Count - 1].ForceLockOpenOrClosed();
            }
            else
            {
                if (keys.Count > 0)
                {
                    // A single lock's holder image follows the first key's inversion when there is
                    // a key, otherwise the door's.
                    GoalLocks[0].imageType = keys[0].body.Inverted ? ImageType.SmallLockHolderOne : ImageType.BigLockHolder;
                }
                else GoalLocks[0].imageType = this.Inverted ? ImageType.SmallLockHolderOne : ImageType.BigLockHolder;
            }
            previousPressX = false;
            enterDoorTime = 0;
            Transparency = 1f;

            // Runs after the locks are restored, so the forced state matches the initial one.
            if (ForcedLockOpenOrClosedOnReset) ForceLockOpenOrClosed();
        }

        public bool SetAllowAnimationTrue()
        {
            if (!AllowDoorLockAnimation)
            {
                AllowDoorLockAnimation = true;
                for (int i = 0; i < GoalLocks.Count; i++)
                {
                    // Lock i starts 12 frames after lock i-1, so lock 2 begins 24000000 ticks from
                    // now. Returns true only on the first call.
                    GoalLocks[i].nextLockAnimationFrameChange = GameClock.Now + 
                        (12 * i * TimeBetweenLockFrames);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Half of long.MaxValue, so adding 30000000 in Draw cannot overflow before the first
        /// entry.
        /// </summary>
        public static long LastNeverOpenedDoorDTNow = long.MaxValue / 2;
        public override void Update()
        {
            base.Update();
            #region Special Lock transfer from two locks to last lock
            // The last lock (the holder) mirrors the others on every update.
            if (GoalLocks.Count > 1)
            {
                bool allButLastLockAreOpen = true;
                for (int i = 0; i < GoalLocks.Count - 1; i++)
                {
                    if (!GoalLocks[i].isOpen)
                    {
                        allButLastLockAreOpen = false;
                        break;
                    }
                }
                GoalLocks[GoalLocks.Count - 1].isOpen = allButLastLockAreOpen;
            }
            #endregion
            #region Update random sketch
            if (GameClock.Now >= nextSketchAnimationFrameChange)
            {
                int oldSketchPointer = currentSketchAnimation;
                // Picks a frame different from the current one; DoorSketchyAnimation needs at
                // least two frames or this loop never ends.
                do
                {
                    currentSketchAnimation = level.random.Next(TextureStatic.GetFrames(ImageType.DoorSketchyAnimation));
                } while (oldSketchPointer == currentSketchAnimation);

                // The interval is divided by the backtrack speed: at speed 2 the sketch changes
                // twice as often.
                nextSketchAnimationFrameChange = GameClock.Now + (long)(Goal.TimeBetweenLockFrames 
                    / TimeBacktracker.GetBacktrackSpeed());
            }
            #endregion
            #region Update Has Opened Door
            // Outside the intro, after 100000000 ticks and once the fade is done, this ends the
            // intro button pulse in Draw.
            if (level.levelTitle != LevelTitle.HubWorldConfigurationIntro && GameClock.Now > 100000000 &&
                GaussianSmoothing.IsDone())
            {
                HasOpenedDoor = true;
            }
            #endregion
            #region Try Play Sound
            for (int i = 0; i < GoalLocks.Count; i++)
            {
                GoalLocks[i].TryPlaySound();
            }
            #endregion
            #region Try enter doorway
            // Entering runs before switching, since TrySwitchLevel waits on the EnteringDoorway
            // state and enterDoorTime set there.
            if (IsOpenOrKeyInTransition()) TryEnterDoorway();
            #endregion
            #region Try Trigger Switch Level
            if (!TimeBacktracker.IsActive()) TrySwitchLevel();
            #endregion
            #region Update Transparency and try show x button
            if (IsOpenOrKeyInTransition()) TryShowXButton();
            // When it returns false, IsPlayerAtDoor also clears previouslyAtDoor.
            if (!IsPlayerAtDoor(false))
            {
                if ((tTransparency.Value == 1 && previouslyAtDoor) ||
                    (!previouslyAtDoor))
                {
                    if (!tTransparency.IsTransitioning)
                        tTransparency.GoTo(0f, 2f, false, TransitionType.Cubic);
                }
            }
            tTransparency.Update();
            #endregion
            #region Play error noise
            if (!TimeBacktracker.IsActive()) TryPlayErrorNoise();
            #endregion
            #region Update Locks
            for (int i = 0; i < GoalLocks.Count; i++)
            {
                GoalLocks[i].Update();
            }
            #endregion
        }

        /// <summary>
        /// Also true while a key is flying into the lock and every other key has been picked up, so
        /// the player need not wait for the animation. Null keys are skipped.
        /// </summary>
        bool IsOpenOrKeyInTransition()
        {
            if (IsOpen) return true;
            for (int i = 0; i < keys.Count; i++)
            {
                Key key = keys[i];
                if (key != null && key.transitionPosition.IsTransitioning)
                {
                    for (int j = 0; j < keys.Count; j++)
                    {
                        Key otherKey = keys[j];
                        if (otherKey != null && !otherKey.Equals(key) && !otherKey.HasBeenPickedUp) return false;
                    }
                    return true;
                }
            }
            return false;
        }

        public void ForceLockOpenOrClosed()
        {
            for (int i = 0; i < GoalLocks.Count; i++)
            {
                GoalLocks[i].ForceLockOpenOrClosed();
            }
        }

        bool IsPlayerTryingToEnterDoor()
        {
            if (GameWorld.controller.ContainsAsBool(ActionType.DoorOrInvert)) return true;
            return false;
        }

        void TryPlayErrorNoise()
        {
            // Runs only when the player presses at the door and either the inversion differs or
            // the door is shut.
            if (IsPlayerTryingToEnterDoor() && IsPlayerAtDoor(false))
            {
                if (Inverted != targetPlayer.body.Inverted || !IsOpenOrKeyInTransition())
                {
                    // The wrong-inversion popup shows at most every 250000000 DT ticks, for
                    // 100000000. The locked popup below shows at most every 150000000, for
                    // 50000000.
                    if (IsOpen && Inverted != targetPlayer.body.Inverted &&
                        GameClock.DTNow > LastOppositeInversionPopupTime + 250000000)
                    {
                        LastOppositeInversionPopupTime = GameClock.DTNow;
                        List<Phrase> phrases = new List<Phrase>();
                        List<Vector2> positions = new List<Vector2>();

                        phrases.Add(Inverted ? Phrase.EnterInvertedDoorErrorBlue : Phrase.EnterInvertedDoorErrorYellow);
                        positions.Add(new Vector2(960f, 930f));

                        GameWorld.screens.Play(
                            new Screens.TextOverlayScreen(
                            Screens.TextOverlayScreen.ConvertPhraseListToStringList(phrases),
                            positions, 100000000, false));
                    }
                    else if (!IsOpen && GameClock.DTNow > LastDoorLockedPopupTime + 150000000)
                    {
                        LastDoorLockedPopupTime = GameClock.DTNow;
                        List<Phrase> phrases = new List<Phrase>();
                        List<Vector2> positions = new List<Vector2>();

                        phrases.Add(Phrase.EnterDoorErrorLocked);
                        positions.Add(new Vector2(960f, 930f));

                        GameWorld.screens.Play(
                            new Screens.TextOverlayScreen(
                            Screens.TextOverlayScreen.ConvertPhraseListToStringList(phrases),
                            positions, 50000000, false));
                    }
                    // The error sound plays at most once per 10000000 ticks per door.
                    if (GameClock.Now >= nextErrorSound)
                    {
                        level.camera.PlaySpatialSound(false, position, Audio.Enums.SoundType.DoorError, 0.75f, -1f);
                        nextErrorSound = GameClock.Now + 10000000;
                    }
                }
            }
        }

        public void TryShowXButton()
        {
            // The button fades in once the player has stood at the door for 30000000 ticks since
            // arriving.
            if ((lastPlayerCloseTime + 30000000) < GameClock.Now && previouslyAtDoor && 
                !tTransparency.IsTransitioning && tTransparency.Value != 1)
            {
                tTransparency.GoTo(1f, 2f, false, TransitionType.Cubic);
            }
        }
        
        public void TrySwitchLevel()
        {
            // Stays armed while the player is entering, or within 30000000 DT ticks of the press.
            if (this.targetPlayer != null && nextLevel != LevelTitle.None &&
                (targetPlayer.state == Enums.PlayerState.EnteringDoorway ||
                enterDoorTime + 30000000 > GameClock.DTNow))
            {
                // The level switches at the fade's halfway point, and only from the door nearest
                // the player, so every door seeing the same state switches just once. World4Door
                // is checked in addition to LevelObjects.
                if (GaussianSmoothing.IsHalfway() && targetPlayer.body != null)
                {
                    float shortestDistance = float.MaxValue;
                    Goal closestGoal = this;
                    if (level is HubWorld)
                    {
                        float distance = (level.LevelAsHubWorld.World4Door.position - targetPlayer.body.Position).LengthSquared() ;
                        if (distance < shortestDistance)
                        {
                            shortestDistance = distance;
                            closestGoal = level.LevelAsHubWorld.World4Door;
                        }
                    }

					for (int i = 0; i < level.LevelObjects.Count; i++)
					{
						LevelObject levelObject = level.LevelObjects[i];
						if (levelObject is Goal)
						{
							float distance = ((levelObject as Goal).position - targetPlayer.body.Position).LengthSquared() ;
							if (distance < shortestDistance)
							{
								shortestDistance = distance;
								closestGoal = levelObject as Goal;
							}
						}
					}

                    // On a tie, the first door found keeps the switch.
                    if (closestGoal.Equals(this))
                    {
                        LevelManager.RecordWinLevel(level.levelTitle);
                        LevelManager.SwitchToLevel(nextLevel);
                    }
                }
            }
        }

        public bool IsPlayerAtDoor(bool checkInverted)
        {
            if (targetPlayer != null && targetPlayer.body != null && CanDoorBeOpened)
            {
                if (checkInverted && targetPlayer.body.Inverted != Inverted) return false;
                // The absolute rotation difference is wrapped into 0..2π and accepted within
                // EnterAngle either way. Example: door 0, player 6.1 → 6.1 > 2π - 0.65 ≈ 5.63,
                // accepted.
                float rotationWithOneNudge = ((Math.Abs(rotation - targetPlayer.body.Rotation) + 1000 * MathHelper.TwoPi) % MathHelper.TwoPi);
                if ((position - targetPlayer.body.Position).LengthSquared() < EnterDistanceSquared)
                {
                    if (rotationWithOneNudge < EnterAngle || rotationWithOneNudge > MathHelper.TwoPi - EnterAngle)
                    {
                        if (targetPlayer.state == Enums.PlayerState.Idle ||
                            targetPlayer.state == Enums.PlayerState.Walking ||
                            targetPlayer.state == Enums.PlayerState.Trudging ||
                            targetPlayer.state == Enums.PlayerState.Waiting)
                        {
                            // Only the inversion-checking call records the arrival time used by
                            // TryShowXButton.
                            if (checkInverted && !previouslyAtDoor)
                            {
                                lastPlayerCloseTime = GameClock.Now;
                                previouslyAtDoor = true;
                            }
                            return true;
                        }
                    }
                }
            }
            previouslyAtDoor = false;
            return false;
        }

        void TryEnterDoorway()
        {
            if (IsPlayerAtDoor(true) && !TimeBacktracker.IsActive() && targetPlayer != null &&
                GameWorld.controller != null && targetPlayer.body != null &&
                targetPlayer.state != Enums.PlayerState.EnteringDoorway)
            {
                if (targetPlayer.state == Enums.PlayerState.Idle ||
                            targetPlayer.state == Enums.PlayerState.Walking ||
                            targetPlayer.state == Enums.PlayerState.Trudging ||
                            targetPlayer.state == Enums.PlayerState.Waiting)
                {
                    // No entering while any of the player's points lie inside a vortex field.
                    if (targetPlayer.intersectingRegions.WorldPoints.Count > 0) return;

                    if (IsPlayerTryingToEnterDoor())
                    {
                        // One entry per press; releasing the button re-arms it.
                        if (!previousPressX)
                        {
                            previousPressX = true;
                            if (nextLevel != LevelTitle.None || PlayEnterDoorNoiseIfLevelIsNull)
                            {
                                // The door sound is throttled to once per 5000000 DT ticks across
                                // all doors.
                                if (GameClock.DTNow > LastDoorOpenSoundPlayedTime + 5000000)
                                {
                                    LastDoorOpenSoundPlayedTime = GameClock.DTNow;
                                    level.camera.PlaySpatialSound(false, position, Audio.Enums.SoundType.DoorEnter, 1f, 0f);
                                }
                            }

                            // Marked opened even when nextLevel is None; only a real level starts
                            // the transition.
                            HasBeenOpened = true;
                            if (nextLevel != LevelTitle.None)
                            {
                                targetPlayer.state = Enums.PlayerState.EnteringDoorway;
                                targetPlayer.body.LinearVelocity = Vector2.Zero;
                                LevelManager.NextLevel = nextLevel;
                                // The first entry starts a 30000000-tick grace period in which
                                // Draw keeps the intro hint.
                                if (!HasOpenedDoor)
                                {
                                    HasOpenedDoor = true;
                                    LastNeverOpenedDoorDTNow = GameClock.DTNow;
                                }
                                GaussianSmoothing.SetFadeOut(0.75f);
                                LevelManager.TryFadeMusic(level.levelTitle);
                                enterDoorTime = GameClock.DTNow;
                            }
                        }
                    }
                    else
                    {
                        this.previousPressX = false;
                    }
                }
            }
        }

        public override void Draw()
        {
            // Nothing is drawn off-camera.
            if (!level.camera.IsInRange(ref position)) return;

            // The inverted doorway keeps frame 0 and gets the sketch animation as a separate
            // overlay above it.
            int frame = doorImage == ImageType.DoorwayInverted ? 0 : currentSketchAnimation;
            
            #region Draw Doors
            Drawer.Draw(TextureStatic.Get(doorImage, frame),
                position, TextureStatic.GetClipRectangle(doorImage, frame),
                Color.White * Transparency, rotation, TextureStatic.GetOrigin(doorImage, frame),
                0.3f, SpriteEffects.None, LayerDepth);

            if (doorImage == ImageType.DoorwayInverted || doorImage == ImageType.DoorwayInvertedNoBricks)
            {
                Drawer.Draw(TextureStatic.Get(ImageType.DoorSketchyAnimation, currentSketchAnimation),
                    position, TextureStatic.GetClipRectangle(ImageType.DoorSketchyAnimation, currentSketchAnimation),
                    Color.White * Transparency, rotation, TextureStatic.GetOrigin(ImageType.DoorSketchyAnimation, currentSketchAnimation),
                    0.3f, SpriteEffects.None, LayerDepth + .00000033f);
            }
            #region Draw Overlays
            if (OverlayNumber != 0)
            {
                // Overlay 1 is the default, and numbers other than 2–6 fall back to it; each has a
                // mirrored variant.
                ImageType imageType = Drawer.MirrorScreen ? ImageType.WorldConfiguration1Overlay1Mirrored :
                    ImageType.WorldConfiguration1Overlay1;

                if (OverlayNumber == 2) imageType = Drawer.MirrorScreen ? ImageType.WorldConfiguration1Overlay2Mirrored :
                    ImageType.WorldConfiguration1Overlay2;
                else if (OverlayNumber == 3) imageType = Drawer.MirrorScreen ? ImageType.WorldConfiguration1Overlay3Mirrored :
                    ImageType.WorldConfiguration1Overlay3;
                else if (OverlayNumber == 4) imageType = Drawer.MirrorScreen ? ImageType.WorldConfiguration1Overlay4Mirrored :
                    ImageType.WorldConfiguration1Overlay4;
                else if (OverlayNumber == 5) imageType = Drawer.MirrorScreen ? ImageType.WorldConfiguration1Overlay5Mirrored :
                    ImageType.WorldConfiguration1Overlay5;
                else if (OverlayNumber == 6) imageType = Drawer.MirrorScreen ? ImageType.WorldConfiguration1Overlay6Mirrored :
                    ImageType.WorldConfiguration1Overlay6;

                Drawer.Draw(TextureStatic.Get(imageType),
                    position,
                    TextureStatic.GetClipRectangle(imageType, 0), Color.White * Transparency, rotation,
                    TextureStatic.GetOrigin(imageType, 0), 0.3f, SpriteEffects.None,
                    LayerDepth + .00000066f);
            }
            #endregion
            #endregion

            #region Draw/Animate Goal Locks
            for (int i = 0; i < GoalLocks.Count; i++)
            {
                GoalLocks[i].Draw();
            }

            #endregion

            #region Draw X Button
            float transparent = tTransparency.Value * Transparency;
            // In the intro, before world 1 is completed, the open door's button pulses 0..1 with a
            // period of 2π × 3000000 ≈ 18850000 ticks.
            if (!HasOpenedDoor || GameClock.DTNow < Goal.LastNeverOpenedDoorDTNow + 30000000)
            {
                if (IsOpen && level.levelTitle == LevelTitle.HubWorldConfigurationIntro &&
                    !LevelTimesManager.HasCompletedWorld(1) && 
                    !GameWorld.EnableDarkWorlds)
                    transparent = (float)(Math.Cos(GameClock.Now / 3000000f) + 1) * 0.5f;
            }

            if (transparent != 0f)
            {
                Input.PCIntegrator.DrawAOrW(position + buttonImageOffset, 
                    transparent, rotation, 0.7f, LayerDepth + 0.001f);
            }
            #endregion

            #region Draw Door Shadow
            // The shadow is drawn only for the two plain doorway images, just below the door.
            if (doorImage == ImageType.Doorway || doorImage == ImageType.DoorwayInverted)
            {
                if (!NeverDrawShadow)
                {
                    Drawer.Draw(TextureStatic.Get(ImageType.DoorwayShadow),
                        position, TextureStatic.GetClipRectangle(ImageType.DoorwayShadow, 0),
                        Color.White * Transparency, rotation,
                        TextureStatic.GetOrigin(ImageType.DoorwayShadow, 0),
                        0.3f, SpriteEffects.None, LayerDepth - 0.000001f);
                }
            }
            #endregion

            base.Draw();
        }
    }
}
