/*
 * Steps a sprite-sheet animation forward on game-clock time and draws its current frame. Update
 * moves CurrentIndex one frame, forward or backward, once more than Speed clock units have passed
 * since the last switch. It counts a cycle each time the index lands on 0. Playback runs only
 * after Start and until currentCycles reaches Cycles. While TimeBacktracker is active, Update
 * replays stored snapshots instead of advancing; otherwise it records one per call.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using TheBridge.Clock;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.OverlayPainting;

namespace TheBridge.Rendering
{
    internal class GameAnimation
    {
        public int CurrentIndex;
        public int currentCycles;
        public int Cycles;
        public int Frames;
        public ImageType imageType;
        public Vector2 Position;
        public float Rotation;
        public bool start;
        /// <summary>
        /// Snapshot store bound to this instance, filled on normal Update calls and read back while
        /// time is backtracked.
        /// </summary>
        private readonly AnimationBacktrackStateManager previousStates;
        /// <summary>
        /// Clock reading of the last frame change; the next change waits until Speed has elapsed
        /// from here.
        /// </summary>
        private long lastSwitch;
        /// <summary>
        /// Set by the Speed setter for a non-positive value, making Update step frames downward.
        /// </summary>
        private bool reversed;
        private long speed;

        public GameAnimation(Vector2 position, float rotation, long speed, ImageType image, int frames, int cycles)
        {
            Position = position;
            Rotation = rotation;
            // Goes through the property so that a negative speed selects reverse playback.
            Speed = speed;
            imageType = image;
            Frames = frames;
            lastSwitch = GameClock.Now;
            CurrentIndex = 0;
            Cycles = cycles;
            currentCycles = 0;
            start = false;
            previousStates = new AnimationBacktrackStateManager(this);
        }

        public long Speed
        {
            get => speed;
            set
            {
                // The sign picks direction and only the magnitude is stored: -100 gives speed 100
                // played in reverse, and 0 also takes the reverse branch.
                if(value > 0)
                {
                    speed = value;
                    reversed = false;
                }
                else
                {
                    speed = -value;
                    reversed = true;
                }
            }
        }

        /// <summary>
        /// Zeroing Cycles as well keeps IsActive false until Cycles is set again.
        /// </summary>
        public void ResetCycles()
        {
            currentCycles = 0;
            Cycles = 0;
        }

        public void Start()
        {
            start = true;
            // Restarting the timer makes the first frame stay for a full Speed interval.
            lastSwitch = GameClock.Now;
        }

        public bool IsActive()
        {
            return start && currentCycles < Cycles;
        }

        public void Update()
        {
            Update(false);
        }

        public void Update(bool ignoreBacktrackStates)
        {
            // ignoreBacktrackStates forces normal stepping even while TimeBacktracker is active.
            if(!TimeBacktracker.IsActive() || ignoreBacktrackStates)
            {
                // Strict comparison: with Speed 100 and lastSwitch 1000, the frame changes on the
                // first call where Now exceeds 1100.
                if(IsActive() && (lastSwitch + Speed) < GameClock.Now)
                {
                    // Adding Frames before subtracting keeps the result non-negative: with Frames
                    // 4, index 0 steps to 3. Frames must be nonzero for the modulo.
                    if(reversed)
                        CurrentIndex = (CurrentIndex + Frames - 1) %Frames;
                    else
                        CurrentIndex = (CurrentIndex + 1) % Frames;
                    lastSwitch = GameClock.Now;

                    if(CurrentIndex == 0)
                    {
                        currentCycles++;
                    }
                }

                // Pushed on every non-backtracked call, even when no frame changed.
                previousStates.Push();
            }else
                previousStates.PopAndSet();
        }

        public void Draw(Vector2 offset, float transparency, float scale, float layerDepth)
        {
            Drawer.Draw(TextureStatic.Get(imageType, CurrentIndex),Position+offset, TextureStatic.GetClipRectangle(imageType, CurrentIndex), Color.White*transparency, Rotation, TextureStatic.GetOrigin(imageType, CurrentIndex), scale, SpriteEffects.None, layerDepth);
        }

        public void Draw(float transparency, float scale, float layerDepth)
        {
            Drawer.Draw(TextureStatic.Get(imageType, CurrentIndex), Position, TextureStatic.GetClipRectangle(imageType, CurrentIndex), Color.White * transparency, Rotation, TextureStatic.GetOrigin(imageType, CurrentIndex), scale, SpriteEffects.None, layerDepth);
        }

        public void Draw(float scale, float layerDepth, DynamicBody bodyForOverlayPainter)
        {
            Draw(scale, layerDepth, bodyForOverlayPainter, 1);
        }

        public void Draw(float scale, float layerDepth, DynamicBody bodyForOverlayPainter, float transparency)
        {
            // The painter texture is drawn whole, with no clip rectangle, and its origin comes
            // from the masks entry indexed by imageType.
            Drawer.Draw(OverlayPainter.GetTexture(bodyForOverlayPainter, imageType, CurrentIndex), Position, null, Color.White*transparency, Rotation, TextureStatic.GetOrigin(OverlayPainter.masks[(int) imageType], CurrentIndex), scale, SpriteEffects.None, layerDepth);
        }
    }
}
