/*
 * Gives each polygon region of this type a unique index from a static counter.
 */
using FarseerPhysics.Common;
using TheBridge.Levels;
using TheBridge.LevelObjects.PhysicalObjects;
using Microsoft.Xna.Framework;

namespace TheBridge.LevelObjects.Gravity
{
    internal class ShadowIgnoreRegion : PolygonRegion
    {
        public int UniqueIndex;
        
        public ShadowIgnoreRegion(Level level, Vertices verts, Vector2 center)
			: base(level, 0f, verts, center, false)
        {
            // Pre-increments, so the first region gets 1; the counter is never reset here, so
            // indices keep rising across levels.
            UniqueIndex = ++GloballySharedSIRIndex;
        }

        private static int GloballySharedSIRIndex = 0;
    }
}
