/*
 * Marks the player as inside a gravity plane control area, but only while
 * GravityPlaneController.Instance exists and its effect factor exceeds 0.3. Once the body center
 * is inside, the player stays counted until both side test points at distance 10 leave the
 * polygon, which keeps the mark steady at the edge. Each hit sets the static ContainsPlayer and
 * stamps LastInVeilTime with the backtrack clock.
 */
namespace TheBridge.LevelObjects.Gravity
{
    using FarseerPhysics.Common;
    using Microsoft.Xna.Framework;
    using TheBridge.Clock;
    using TheBridge.GameElements;
    using TheBridge.Levels;

    internal class GravityPlaneControlRegion : PolygonRegion
    {
        private bool previouslyinRegion;

        public GravityPlaneControlRegion(Level level, Vertices verts, Vector2 center)
            : base(level, 0, verts, center, false)
        {
            this.previouslyinRegion = false;
        }

        public override void Update()
        {
            base.Update();

            // previouslyinRegion keeps its value across these early returns.
            if (GravityPlaneController.Instance == null || GravityPlaneController.Instance.effect.Factor <= 0.3f)
            {
                return;
            }

            Vector2 playerCenter = GameWorld.player.body.Position;
            bool isInRegion = false;
            if (this.IsInsideRegion(ref playerCenter))
            {
                this.SetInRegion();
                isInRegion = true;
            }
            // The player has left by center only.
            if (!isInRegion && this.previouslyinRegion)
            {
                Vector2 playerLeft = GameWorld.player.GetLeftPRRTestPoint(10);
                Vector2 playerRight = GameWorld.player.GetRightPRRTestPoint(10);
                if (!this.IsInsideRegion(ref playerLeft) && !this.IsInsideRegion(ref playerRight))
                {
                    this.previouslyinRegion = false;
                    return;
                }
                this.SetInRegion();
            }
        }

        private void SetInRegion()
        {
            GravityPlaneController.ContainsPlayer = true;
            this.previouslyinRegion = true;
            GameWorld.player.LastInVeilTime = GameClock.BacktrackNow;
        }
    }
}
