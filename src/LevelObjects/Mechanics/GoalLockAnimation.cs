/*
 * Animates a goal's lock sprite between closed frame 0 and open frame 12, one frame per
 * Goal.TimeBetweenLockFrames of GameClock.Now. Callers set isOpen, and TryPlaySound notices the
 * change against previouslyOpen. It then schedules an immediate frame step and may play a lock or
 * unlock sound. Update steps frames toward the target end and parks the timer at long.MaxValue
 * once there. Each Update also records state into previousStates, or restores from it while
 * TimeBacktracker is active.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Rendering;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Audio.Enums;
#endregion

namespace TheBridge.LevelObjects.Mechanics
{
    class GoalLockAnimation
    {
        #region Fields
        readonly Vector2 drawOffset;
        public float LayerDepth;

        /// <summary>
        /// Ranges 0 to 12; 12 is fully open and is never drawn.
        /// </summary>
        public int currentLockAnimationFrame;
        public Goal goal;
        bool hasGottenTextureFromDraw;
        public bool hasPlayedInitialUnlockNoise;
        public ImageType imageType;
        public bool isOpen;
        /// <summary>
        /// Holds a GameClock.Now value; long.MaxValue means idle, so Update never steps.
        /// </summary>
        public long nextLockAnimationFrameChange;
        public GoalBacktrackStateManager previousStates;
        public bool previouslyOpen;
        #endregion

        public GoalLockAnimation(Goal goal, bool isOpen, ImageType imageType, float layerDepth, Vector2 drawOffset) 
            : this(goal, isOpen, imageType, layerDepth)
        {
            this.drawOffset = drawOffset;
        }

        public GoalLockAnimation(Goal goal, bool isOpen, ImageType imageType, float layerDepth)
        {
            this.goal = goal;
            drawOffset = Vector2.Zero;
            nextLockAnimationFrameChange = long.MaxValue;
            // Starting at the end frame that matches the state means no animation plays on load.
            currentLockAnimationFrame = isOpen ? 12 : 0;
            this.imageType = imageType;
            this.isOpen = isOpen;
            // For a goal created closed, the first TryPlaySound call sees a mismatch and starts
            // the lock animation and sound.
            previouslyOpen = true;
            previousStates = new GoalBacktrackStateManager(this);
            LayerDepth = layerDepth;
            // Open goals count as already having played the unlock noise, so Update skips it.
            hasPlayedInitialUnlockNoise = isOpen;
            hasGottenTextureFromDraw = false;
        }

        /// <summary>
        /// Jumps straight to the end frame and syncs previouslyOpen, so TryPlaySound sees no
        /// change; nextLockAnimationFrameChange is left as it was.
        /// </summary>
        public void ForceLockOpenOrClosed()
        {
            if (isOpen)
            {
                currentLockAnimationFrame = 12;
            }
            else
            {
                currentLockAnimationFrame = 0;
            }
            previouslyOpen = isOpen;
            this.hasPlayedInitialUnlockNoise = true;
        }

        public void TryPlaySound()
        {
            if (previouslyOpen != isOpen)
            {
                previouslyOpen = isOpen;
                // Setting the timer to now lets the next Update step a frame at once.
                nextLockAnimationFrameChange = GameClock.Now;
                // The sound is throttled by a static timestamp shared across goals, so a second
                // goal changing inside the window animates silently.
                if (!GameWorld.screens.ContainsWorldHub() && goal.AllowDoorLockAnimation && GameClock.DTNow >
                    Goal.LastDoorOpenSoundPlayedTime + Goal.TimeBetweenLockFrames)
                {
                    // The stamp is updated even when backtracking or a sleeping player then
                    // suppresses the sound.
                    Goal.LastDoorOpenSoundPlayedTime = GameClock.DTNow;
                    if (!TimeBacktracker.IsActive() && GameWorld.player.state != Enums.PlayerState.Sleeping)
                    {
                        if (isOpen)
                        {
                            goal.level.camera.PlaySpatialSound(false, goal.position, SoundType.DoorUnlock, 1f, 0f);
                        }
                        else
                        {
                            goal.level.camera.PlaySpatialSound(false, goal.position, SoundType.DoorLock, 0.4f, 0f);
                        }
                    }
                }
            }
        }

        public void Update()
        {
            #region Update Animation State
            if (!TimeBacktracker.IsActive() && goal.AllowDoorLockAnimation && GameClock.Now >= nextLockAnimationFrameChange)
            {
                if (!hasPlayedInitialUnlockNoise)
                {
                    // Inverting previouslyOpen makes TryPlaySound treat the current state as a
                    // fresh change.
                    previouslyOpen = !isOpen;
                    TryPlaySound();
                    hasPlayedInitialUnlockNoise = true;
                }

                nextLockAnimationFrameChange = GameClock.Now + Goal.TimeBetweenLockFrames;
                
                if (isOpen)
                {
                    // Opening from 0 takes 12 ticks to reach 12, and one more tick to clamp and go
                    // idle.
                    if (currentLockAnimationFrame >= 12)
                    {
                        currentLockAnimationFrame = 12;
                        nextLockAnimationFrameChange = long.MaxValue;
                    }
                    else
                    {
                        currentLockAnimationFrame++;
                    }
                }
                else
                {
                    if (currentLockAnimationFrame <= 0)
                    {
                        currentLockAnimationFrame = 0;
                        nextLockAnimationFrameChange = long.MaxValue;
                    }
                    else
                    {
                        currentLockAnimationFrame--;
                    }
                }
            }
            #endregion

            MaintainPreviousStates();
        }

        void MaintainPreviousStates()
        {
            // Nothing is recorded or restored before TimeBacktracker is initialized.
            if (TimeBacktracker.HasInitiallized)
            {
                if (!TimeBacktracker.IsActive())
                {
                    previousStates.Push();
                }
                else
                {
                    // While rewinding, the animation block above is skipped and each frame's state
                    // comes from the stack instead.
                    previousStates.PopAndSet();
                }
            }
        }

        public void Draw()
        {
            if (!hasGottenTextureFromDraw)
            {
                //cache texture
                TextureStatic.Get(imageType, 12);
                hasGottenTextureFromDraw = true;
            }

            // A fully open lock is not drawn at all, so it disappears.
            if (currentLockAnimationFrame != 12) 
            { 
                Drawer.Draw(TextureStatic.Get(imageType, currentLockAnimationFrame), goal.position + drawOffset,
                TextureStatic.GetClipRectangle(imageType, currentLockAnimationFrame),
                    Color.White * goal.Transparency, goal.rotation,
                    TextureStatic.GetOrigin(imageType, currentLockAnimationFrame),
                    0.3f, SpriteEffects.None, LayerDepth); 
            }
        }


    }
}
