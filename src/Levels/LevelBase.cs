/*
 * Each frame, this level shows a one-time title overlay once camera cinematics finish, then
 * rotates gravity from trigger input, then brings an optional second physics world's gravity in
 * line with the main world's and steps it, before handing off to the base update. The constructor
 * keeps the base physics world as originalPhysicsSimulator and leaves the alternate world null, so
 * nothing runs for it until another part assigns it.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using TheBridge.Cameras;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Input.Enums;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.Levels.Enums;
using TheBridge.Rendering;
using TheBridge.Screens;

namespace TheBridge.Levels
{
    class LevelBase : Level
    {
        /// <summary>
        /// Set once the overlay is queued, so it plays only once per level instance.
        /// </summary>
        private bool hasDisplayedOverlayText;

        public float rotationSpeedCap;

        public World alternatePhysicsSimulator;
        protected World originalPhysicsSimulator;
        /// <summary>
        /// These bodies are woken whenever the alternate world's gravity changes, because a
        /// sleeping body would otherwise ignore the new gravity.
        /// </summary>
        protected List<Body> alternateBodiesToWake;

        public LevelBase(LevelTitle levelTitle, float rotationSpeedCap, Vector2 startingGravityNormal) : base(levelTitle, startingGravityNormal)
        {
            GameWorld.IsRunningSmoothlyDowngradeAttemptsBeforeGivingUp = 3;

            //level properties
            this.rotationSpeedCap = rotationSpeedCap;

            hasDisplayedOverlayText = false;

            alternatePhysicsSimulator = null;

            originalPhysicsSimulator = physicsSimulator;

            alternateBodiesToWake = new List<Body>();
        }

        public override void Update()
        {
            if (!hasDisplayedOverlayText && camera.cinematics.IsDone())
            {
                hasDisplayedOverlayText = true;

                List<string> textToDisplay = new List<string>();

                // For language index 16, the ellipsis placement is swapped around the title.
                if (StringManager.CurrentLanguageIndex == 16)
                    textToDisplay.Add("." + LevelManager.GetLevelTitleNoNumber(levelTitle) + "...");
                else
                    textToDisplay.Add("..." + LevelManager.GetLevelTitleNoNumber(levelTitle) + ".");

                List<Vector2> textToDisplayPositions = new List<Vector2>();

                Vector2 textToDisplaySize = Drawer.fontBold.MeasureString(textToDisplay[0]) * 0.144f * 4;

                // Places the text's bottom-right corner 120 units in from the right and bottom of
                // a 1920 by 1080 area.
                textToDisplayPositions.Add(new Vector2((1920f - 120f) - textToDisplaySize.X, (1080f - 120f) - textToDisplaySize.Y));

                GameWorld.screens.Play(new TextOverlayScreen(textToDisplay, textToDisplayPositions, 35000000, false));
            }

            // Reset every frame, so it reads true only on frames where the normal plane was
            // rotated.
            IsGravityRotating = false;

            // The trigger difference must be nonzero, so pressing both triggers equally rotates
            // nothing.
            if (!TimeBacktracker.IsActive() && GameWorld.player != null && GameWorld.controller != null && GameWorld.player.body != null && GameWorld.player.CanMoveEnoughForGravityRotating() 
                && GameWorld.player.CanRotateGravity && Math.Abs(GameWorld.controller.Contains(ActionType.RightTrigger) - GameWorld.controller.Contains(ActionType.LeftTrigger)) > 0 && !VeilCameraOverride.IsActive)
            {
                HasEverRotated = true;

                GravityPlane gravityPlaneToRotate = GravityPlane.Normal;

                // A player inside a gravity plane controller rotates the offset plane, which does
                // not set IsGravityRotating.
                if (GravityPlaneController.ContainsPlayer)
                {
                    gravityPlaneToRotate = GravityPlane.OffsetVector;
                }

                if (GameWorld.controller.Contains(ActionType.LeftTrigger) != 0)
                {
                    if (gravityPlaneToRotate != GravityPlane.OffsetVector)
                        IsGravityRotating = true;

                    // Speed is the larger of the two caps scaled by trigger depth; with unequal
                    // triggers both branches run, e.g. cap 2, left 0.8, right 0.3 gives +1.6 then
                    // -0.6.
                    physicsSimulator.RotateGravity(Math.Max(Math.Abs(Player.AutoGravityRotatingCap), rotationSpeedCap) * Math.Abs(GameWorld.controller.Contains(ActionType.LeftTrigger)), gravityPlaneToRotate);
                }

                if (GameWorld.controller.Contains(ActionType.RightTrigger) != 0)
                {
                    if (gravityPlaneToRotate != GravityPlane.OffsetVector)
                        IsGravityRotating = true;

                    physicsSimulator.RotateGravity(-Math.Max(Math.Abs(Player.AutoGravityRotatingCap), rotationSpeedCap) * Math.Abs(GameWorld.controller.Contains(ActionType.RightTrigger)), gravityPlaneToRotate);
                }
            }

            if (alternatePhysicsSimulator != null && !TimeBacktracker.IsActive() && !VeilCameraOverride.IsActive)
            {
                bool changedGravity = false;

                // Only entries that differ are copied, and the flag records whether any did.
                for (int i = 0; i < physicsSimulator.Gravity.Length; i++)
                {
                    if (!alternatePhysicsSimulator.Gravity[i].Equals(physicsSimulator.Gravity[i]))
                    {
                        changedGravity = true;
                        alternatePhysicsSimulator.Gravity[i] = physicsSimulator.Gravity[i];
                    }
                }

                if (changedGravity)
                {
                    for (int i = 0; i < alternateBodiesToWake.Count; i++)
                        alternateBodiesToWake[i].Awake = true;
                }

                // The alternate world advances a fixed 1/60 step, and only while time backtracking
                // and the veil camera override are inactive.
                alternatePhysicsSimulator.Step(1f / 60f);
            }

            base.Update();
        }
    }
}
