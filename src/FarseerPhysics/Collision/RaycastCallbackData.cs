/*
 * Bundles state for raycast callbacks in one struct. It carries a byte type tag and two groups of
 * fields. The fCast group keeps a best fraction and its body. The activeCallback group keeps a
 * start point, best value and depth, and a boolean result.
 */
using Microsoft.Xna.Framework;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.PhysicalObjects;

namespace FarseerPhysics.Collision
{
    internal struct RaycastCallbackData
    {
        public byte raycastCallbackType;

        public float fCastBestFr;
        public Dynamics.Body fCastBody;
        public bool fCastIsInPartOfPRR;

        public DynamicBody activeCallbackBody;
        public ShadowPoint activeCallbackShadowPoint;
        public Vector2 activeCallbackStart;
        public float activeCallbackBestValue;
        public float activeCallbackBestDepth;
        public float activeCallbackLayerDepthOverride;
        public bool activeCallbackBooleanToReturn;
    }
}
