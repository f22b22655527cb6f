/*
 * On each update, sets the player's IsOnGrass and every DeathBall's IsInGrass from whether their
 * body positions lie inside the polygon. Each instance overwrites these flags, so with several
 * such regions the last one updated decides them.
 */
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;
using TheBridge.GameElements;
using TheBridge.Levels;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.LevelObjects.PhysicalObjects;

namespace TheBridge.LevelObjects.Gravity
{
    class GrassWalkingRegion : PolygonRegion
    {
        public GrassWalkingRegion(Level level, Vertices verts, Vector2 center) : base(level, 0, verts, center, true) { }

        public override void Update()
        {
            base.Update();
            var position = GameWorld.player.body.Position;
            GameWorld.player.IsOnGrass = IsInsideRegion(ref position);

            for (var i = 0; i < level.DynamicBodies.Count; i++)
            {
                var db = level.DynamicBodies[i];
                if (db is DeathBall)
                {
                    // position is reused because IsInsideRegion takes it by ref.
                    position = db.body.Position;

                    var db1 = ((DeathBall)db);
                    db1.IsInGrass = IsInsideRegion(ref position);
                }
            }
        }
    }
}
