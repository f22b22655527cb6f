/*
 * Base for objects placed in a level. It holds the owning level and a layer depth, and Reset
 * restores the depth to its constructor value. Update and Draw do nothing unless overridden.
 */
using TheBridge.Levels;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Mathematics;

namespace TheBridge.LevelObjects
{
    /// <summary>
    /// The most base class for all objects in a level.
    /// </summary>
    class LevelObject
    {
        readonly float initialLayerDepth;
        public float LayerDepth;
        public Level level;
        public LevelObject(Level level, float layerDepth)
        {
            this.level = level;
            LayerDepth = layerDepth;
            initialLayerDepth = layerDepth;
        }
        public virtual void Update()
        {

        }
        public virtual void Draw()
        {

        }
        public virtual void Reset()
        {
            // Undoes any runtime change to LayerDepth. Overrides call this first through
            // base.Reset.
            LayerDepth = initialLayerDepth;
        }
    }
}
