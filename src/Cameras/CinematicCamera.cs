/*
 * Plays a camera fly-through built from keyframes. Each Add after the first creates a
 * CameraMovement from the previous keyframe to the new one. Run arms a 17-update delay, after
 * which Update plays the movements in order and exposes the current pose through Position,
 * Rotation and Scale. On the second-to-last movement it waits while the player is in a drawing
 * state, starting the drawing once. At DoorUnlockFrame it releases Goal animations and lengthens
 * the next movement.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TheBridge.GameElements;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.Mathematics;
using TheBridge.Rendering;

namespace TheBridge.Cameras
{
    internal class CinematicCamera
    {
        private readonly GameCamera camera;
        private readonly List<CameraMovement> movements;
        /// <summary>
        /// Index of the movement at whose start goals are released. The default -1 is never
        /// reached, since the index only counts up from 0.
        /// </summary>
        public int DoorUnlockFrame;

        public float TotalCinematicTime;
        private int currentIndex;
        private bool hasDrawnPlayer;
        private bool hasStarted;
        private Vector2 previousPosition;
        private float previousRotation;
        private float previousScale;
        private bool previouslyAddedHalfMovement;
        private int updatesUntilActualStart;
        /// <summary>
        /// When nonzero, this is the step to a second unlock index after a goal accepts the first.
        /// </summary>
        public int SecondDoorUnlockFrameDifference;

        public CinematicCamera(GameCamera camera)
        {
            this.camera = camera;
            movements = new List<CameraMovement>();
            previouslyAddedHalfMovement = false;
            hasStarted = false;
            currentIndex = 0;
            TotalCinematicTime = 0;
            hasDrawnPlayer = false;
            DoorUnlockFrame = -1;
            updatesUntilActualStart = int.MaxValue;
            SecondDoorUnlockFrameDifference = 0;
        }

        /// <summary>
        /// Whole movements done plus the current movement's progress along X, divided by the count.
        /// For example, halfway through index 2 of 4 gives (2 + 0.5) / 4 = 0.625.
        /// </summary>
        public float GetPercentageDone()
        {
            if (currentIndex < 0) return 0;
            if (currentIndex >= Count) return 1;
            return (float)(currentIndex + movements[currentIndex].Position.X.GetPercentageDone())/Count;
        }

        public int Count
        {
            get { return movements == null ? 0 : movements.Count; }
        }

        public Vector2 Position
        {
            // Once playback is done, the pose falls back to zero position, zero rotation and unit
            // scale.
            get { return IsDone() ? Vector2.Zero : movements[currentIndex].Position.Value; }
        }

        public float Rotation
        {
            get { return IsDone() ? 0 : movements[currentIndex].Rotation.Value; }
        }

        public float Scale
        {
            get { return IsDone() ? 1 : movements[currentIndex].Scale.Value; }
        }

        /// <summary>
        /// velScale is the duration in seconds of the movement into this keyframe. The first call
        /// ignores it, because it only records the keyframe and snaps the camera there, so N calls
        /// give N - 1 movements.
        /// </summary>
        public void Add(Vector2 position, float rotation, float scale, float velScale = 0)
        {
            float durationFromPrevious = velScale;
            if (movements.Count == 0)
            {
                camera.Position.X = position.X;
                camera.Position.Y = position.Y;

                camera.setPosition.X = position.X;
                camera.setPosition.Y = position.Y;
            }
            if (previouslyAddedHalfMovement)
            {
                movements.Add(new CameraMovement(previousPosition, previousRotation, previousScale,
                    position, rotation, scale, durationFromPrevious));
                TotalCinematicTime += durationFromPrevious;
            }
            previouslyAddedHalfMovement = true;
            previousPosition = position;
            previousRotation = rotation;
            previousScale = scale;
            // After all Add calls, this holds the last keyframe's rotation.
            camera.initialRotation = rotation;
        }

        /// <summary>
        /// Needs at least one movement. The camera is turned to the first keyframe's rotation
        /// immediately, so it is correct during the delay.
        /// </summary>
        public void Run()
        {
            // Because Update decrements before testing, the first movement starts on the 17th
            // Update after this call.
            updatesUntilActualStart = 17;
            camera.Rotation = RotationHelper.AngleToVector2(movements[0].Rotation.Value);
            camera.ComputeAngle();
            hasDrawnPlayer = false;
        }

        /// <summary>
        /// Jumps to the last movement. Its position is snapped to the target, rotation and scale
        /// are held at their current values, and the movement restarts with 1.25 s so those two
        /// ease to their targets.
        /// </summary>
        public void ForceDone()
        {
            if (!IsDone())
            {
                currentIndex = movements.Count - 1;
                movements[movements.Count - 1].duration = 1.25f;
                movements[movements.Count - 1].Position.Set(movements[movements.Count - 1].Position.Target.X,
                    movements[movements.Count - 1].Position.Target.Y);
                movements[movements.Count - 1].Rotation.
                    Set(movements[movements.Count - 1].Rotation.Value);
                movements[movements.Count - 1].Scale.
                    Set(movements[movements.Count - 1].Scale.Value);
                movements[movements.Count - 1].Start();
            }
        }

        public bool IsDone()
        {
            // Done only when not playing and the index is past the last movement. With no
            // movements, this holds from construction.
            return (!hasStarted && !(currentIndex < movements.Count));
        }


        public void Update()
        {
            updatesUntilActualStart--;
            if (updatesUntilActualStart <= 0 && !hasStarted && !IsDone())
            {
                hasStarted = true;
                currentIndex = 0;
                if (movements.Count > 0) movements[0].Start();
            }
            if (hasStarted)
            {
                if (currentIndex < movements.Count)
                {
                    movements[currentIndex].Update();
                    if (movements[currentIndex].HasCompleted)
                    {
                        bool gg = true;
                        // On the second-to-last movement, advancing is held while the player is in
                        // any of the three drawing states.
                        if (currentIndex == movements.Count - 2)
                        {
                            if (GameWorld.player.state == PlayerState.WaitingToBeDrawn || 
                                GameWorld.player.state == PlayerState.BeingDrawn || GameWorld.player.state == PlayerState.Drawing)
                            {
                                gg = false;
                                // Drawing is started at most once per playback, and never in hub
                                // or hallway levels.
                                if (!hasDrawnPlayer && GameWorld.player.level != null && !LevelTitleHelper.IsHubOrHallway(GameWorld.player.level.levelTitle))
                                {
                                    GameWorld.player.StartDrawing();
                                    hasDrawnPlayer = true;
                                }
                            }
                        }
                        if (gg)
                        {
                            currentIndex++;
                            if (currentIndex == DoorUnlockFrame)
                            {
                                if (GameWorld.player != null && GameWorld.player.level != null &&
                                    GameWorld.player.level.LevelObjects != null)
                                {
                                    for (int i = 0; i < GameWorld.player.level.LevelObjects.Count; i++)
                                    {
                                        var goal = GameWorld.player.level.LevelObjects[i] as Goal;
                                        // SetAllowAnimationTrue runs on each goal in turn until
                                        // one returns true while the difference is nonzero.
                                        // DoorUnlockFrame then moves ahead, so the remaining goals
                                        // are released at a later movement.
                                        if (goal != null && goal.SetAllowAnimationTrue() && SecondDoorUnlockFrameDifference != 0)
                                        {
                                            DoorUnlockFrame += SecondDoorUnlockFrameDifference;
                                            break;
                                        }
                                    }
                                }
                                // Adds 1000000 * 1e-7 = 0.1 s per lock animation frame; for
                                // example, 12 frames add 1.2 s. This has to happen before Start,
                                // which reads duration.
                                if (currentIndex < movements.Count) movements[currentIndex].duration += 1000000L * TextureStatic.GetFrames(ImageType.LockAnimation) * 1e-07f;
                            }
                            if (currentIndex < movements.Count) movements[currentIndex].Start();
                        }
                    }
                }
                // Past the last movement, playback stops and IsDone becomes true. The player is
                // sent to drawing if still in a drawing state, except in hub or hallway levels.
                if (currentIndex >= movements.Count)
                {
                    hasStarted = false;
                    hasDrawnPlayer = false;
                    if (GameWorld.player.state == PlayerState.WaitingToBeDrawn ||
                        GameWorld.player.state == PlayerState.BeingDrawn || GameWorld.player.state == PlayerState.Drawing)
                    {
                        if (GameWorld.player.level != null && !LevelTitleHelper.IsHubOrHallway(GameWorld.player.level.levelTitle))
                        {
                            GameWorld.player.StartDrawing();
                        }
                    }
                }
            }
        }
    }
}
