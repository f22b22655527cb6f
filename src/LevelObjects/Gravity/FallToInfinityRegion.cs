/*
 * Kills the player with the PlayerFallOff scenario when the player's body is inside the polygon
 * and also outside the camera's buffered view rectangle, so death waits until the player has
 * dropped out of that view. The target is taken from GameWorld.player at construction. IsOn
 * switches detection off, and Draw renders nothing.
 */
using Microsoft.Xna.Framework;
using TheBridge.GameElements;
using TheBridge.Levels;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Screens;

namespace TheBridge.LevelObjects.Gravity
{
    class FallToInfinityRegion : PolygonRegion
    {
        public bool IsOn;
        public Player targetPlayer;

        public FallToInfinityRegion(Level level, FarseerPhysics.Common.Vertices vertices, Vector2 center) : base(level, 0, vertices, center, true)
        {
            targetPlayer = GameWorld.player;
            IsOn = true;
        }

        #region Logic

        public override void Update()
        {
            base.Update();

            // The check covers a missing player or a player without a body.
            if (targetPlayer != null && targetPlayer.body != null)
            {
                var position = targetPlayer.body.Position;

                if (IsInsideRegion(ref position))
                {
                    if (!level.camera.ContainsPointInBufferedViewRectangle(targetPlayer.body.Position))
                    {
                        // The scenario is stored statically before Kill is called.
                        LevelOverScreen.Scenerio = LevelResetScenerio.PlayerFallOff;
                        targetPlayer.Kill(false);
                    }
                }
            }
        }

        public override bool IsInsideRegion(ref Vector2 worldPoint)
        {
            // When switched off, no point is inside, so Update never kills.
            if (!IsOn)
            {
                return false;
            }

            return base.IsInsideRegion(ref worldPoint);
        }

        #endregion //Logic

        #region Render

        public override void Draw()
        {
        }

        #endregion
    }
}
