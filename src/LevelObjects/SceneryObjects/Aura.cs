#region Using Statements

using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Clock;
using TheBridge.Levels;
using TheBridge.Rendering;

#endregion

namespace TheBridge.LevelObjects.SceneryObjects
{
    /// <summary>
    ///     An instance of a cube aura.
    /// </summary>
    internal class Aura : LevelObject
    {
        private readonly Vector2 position;

        /// <summary>
        ///     Create a new cube aura.
        /// </summary>
        /// <param name="level">The level that this cube aura will be stored in.</param>
        /// <param name="layerDepth">The layer of the cube bridge in which this cube aura will be drawn.</param>
        /// <param name="position">The position of the cube aura</param>
        public Aura(Level level, float layerDepth, Vector2 position)
            : base(level, layerDepth)
        {
            this.position = position;
        }

        private long GetCurrentTicks()
        {
            // BacktrackNow is scaled by 1200 and truncated, so the angle advances in whole scaled
            // ticks and follows the backtrack clock.
            return (long) (GameClock.BacktrackNow*1200.0f);
        }

        /// <summary>
        ///     The angle of which the aura should be oriented on the cube's current frame
        /// </summary>
        /// <returns>The angle of which the aura should be oriented on the cube's current frame</returns>
        public float GetAngle()
        {
            // One full turn per 36,000,000,000 scaled ticks, i.e. every 30,000,000 of
            // BacktrackNow; 15,000,000 gives π. The angle is never wrapped.
            return MathHelper.TwoPi*((float) GetCurrentTicks()/36000000000.0f);
        }

        /// <summary>
        ///     Draw the cube aura.
        /// </summary>
        public override void Draw()
        {
            Draw(Vector2.Zero, 1.0f);
        }

        public void Draw(Vector2 offset, float transparency)
        {
            Draw(offset, 1.0f, transparency);
        }

        public void Draw(Vector2 offset, float scale, float transparency)
        {
            // A fully transparent aura skips both sprites and base.Draw.
            if (transparency == 0) return;
            base.Draw();
            // Both layers are drawn at half scale around the same point but turn in opposite
            // directions. The first sits 0.00001 below LayerDepth so their order stays fixed.
            Rendering.Drawer.Draw(TextureStatic.Get(ImageType.CubeAura1), position + offset,
                TextureStatic.GetClipRectangle(ImageType.CubeAura1, 0), Color.White*transparency,
                GetAngle(), TextureStatic.GetOrigin(ImageType.CubeAura1, 0), 0.5f*scale, SpriteEffects.None,
                LayerDepth - 0.00001f);
            Rendering.Drawer.Draw(TextureStatic.Get(ImageType.CubeAura2), position + offset,
                TextureStatic.GetClipRectangle(ImageType.CubeAura2, 0), Color.White*transparency,
                -GetAngle(), TextureStatic.GetOrigin(ImageType.CubeAura2, 0), 0.5f*scale, SpriteEffects.None, LayerDepth);
        }
    }
}
