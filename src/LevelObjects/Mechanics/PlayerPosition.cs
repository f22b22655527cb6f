using Microsoft.Xna.Framework;

using TheBridge.Levels;
using TheBridge.LevelObjects.PhysicalObjects;

namespace TheBridge.LevelObjects.Mechanics
{
    /// <summary>
    /// PlayerPosition is used to store the location and state of the player.
    /// </summary>
    class PlayerPosition
    {
        //Layer depth can change if it is too close to any other object.
        const float SqDistanceToDoLayerDepthPush = 100 * 100;
        /// <summary>
        /// DeadFromRight, FacingRight and Inverted are only stored here; nothing in this class
        /// reads them.
        /// </summary>
        public bool DeadFromRight, FacingRight, Inverted;
        public float LayerDepth;
        public Vector2 Position;
        public float Rotation;

        /// <summary>
        /// Creates a new PlayerPosition object.
        /// </summary>
        public PlayerPosition(Vector2 position, float rotation, bool facingRight, float layerDepth, bool deadFromRight, bool inverted)
        {
            Position = position;
            Rotation = rotation;
            FacingRight = facingRight;
            LayerDepth = layerDepth;
            DeadFromRight = deadFromRight;
            Inverted = inverted;
        }

        //Puts the player in front of any body that is too close.
        public void Update(Level level)
        {
            for (int i = 0; i < level.DynamicBodies.Count; i++)
            {
                DynamicBody body = level.DynamicBodies[i];
                // Depth only ever decreases, so once pushed the player keeps the lower value even
                // after the body moves away.
                if(body.LayerDepth < LayerDepth)
                if ((body.body.Position - Position).LengthSquared() < SqDistanceToDoLayerDepthPush)
                {
                    // A body at depth 0.5 within 100 units of the player (squared 10000) moves the
                    // player to 0.4999.
                    LayerDepth = body.LayerDepth - .0001f;
                }
            }
        }
    }
}
