/*
 * Models a hanging planter or lantern as a dynamic physics body with a triangular fixture, drawn
 * rotated about its hanging point. Its history for backtracking is kept by a
 * GenericDBBacktrackStateManager that links back to this body. Reset restores the starting
 * position and rotation and makes every body in level.PhysicalBodies ignore collisions with it.
 * Outside the Normal gravity plane, Draw adds a painted overlay and a blue overlay above the base
 * image.
 */
using TheBridge.Clock;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using TheBridge.Levels;
using TheBridge.Rendering;
using TheBridge.Audio;
using Microsoft.Xna.Framework.Audio;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Factories;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.OverlayPainting;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Mechanics.Enums;


namespace TheBridge.LevelObjects.SceneryObjects
{
    class Chandelier : DynamicBody
    {
        #region Private Fields

        private readonly Vector2 hangingPointOffset;
        private readonly ImageType blueOverlayImage;
        private readonly bool useOverlayPainting;

        #endregion

        #region Public Fields

        public ImageType imageType;

        public Vector2 initialPosition;

        public float initialRotation;

        #endregion

        #region Constructors

        /// <summary>
        /// The state manager is built inside the base call, before this object exists, so its
        /// dynamicBody link is set as the first step of the body.
        /// </summary>
        public Chandelier(Level level, float layerDepth, GravityPlane gravityPlane, Vector2 position, float rotation, ImageType imageType)
            : base(level, layerDepth, gravityPlane, null, 0, 0, 0, 1, Vector2.Zero, new GenericDBBacktrackStateManager(3000, 25000) { }, 0, false)
        {
            (previousStates as GenericDBBacktrackStateManager).dynamicBody = this;
            useOverlayPainting = (gravityPlane != GravityPlane.Normal);
            this.initialPosition = position;
            this.initialRotation = rotation;
            this.imageType = imageType;
            SkipShadowIfDynamic = true;

            // Triangle with its apex at the body origin and its 200-wide base at y=100, created
            // with density 100.
            var vertices = new Vertices();
            vertices.Add(new Vector2(0.0f, 0.0f));
            vertices.Add(new Vector2(100.0f, 100.0f));
            vertices.Add(new Vector2(-100.0f, 100.0f));
            body = BodyFactory.CreateBody(level.physicsSimulator, position, gravityPlane);
            body.BodyType = BodyType.Dynamic;

            Fixture fixture = body.CreateFixture(new PolygonShape(vertices, 100));
            Vector2 offset = new Vector2(0, 30);
            vertices.Translate(ref offset);

            body.gravityPlane = gravityPlane;
            body.Rotation = initialRotation;
            body.Enabled = true;
            body.UserData = this;

            hangingPointOffset = Vector2.Zero;
            // Only these two images get a hanging offset and a blue overlay. Any other image keeps
            // a zero offset and leaves blueOverlayImage at its default value.
            switch (this.imageType)
            {
                case ImageType.HangingPlanter:
                    hangingPointOffset = new Vector2(0, -85.5f);
                    blueOverlayImage = ImageType.HangingPlanterBlue;
                    break;
                case ImageType.HangingLantern:
                    hangingPointOffset = new Vector2(0, -89);
                    blueOverlayImage = ImageType.HangingLanternBlue;
                    break;
            }
        }

        #endregion

        #region Public Methods

        public override void Reset()
        {
            base.Reset();
            body.Position = initialPosition;
            body.Rotation = initialRotation;
            // Every body in the list ignores collisions with this one, so the chandelier swings
            // without touching any of them.
            for (int i = 0; i < level.PhysicalBodies.Count; i++)
                level.PhysicalBodies[i].IgnoreCollisionWith(body);
        }

        public override void Draw()
        {
            // The base image is drawn at half scale, so hangingPointOffset added to its origin
            // shifts the pivot by half the offset on screen. The overlays use full scale with half
            // the offset, which gives the same on-screen shift. Each overlay sits one small depth
            // step above the previous layer.
            Drawer.Draw(TextureStatic.Get(imageType, 0), body.Position, null, Color.White, body.Rotation,
                TextureStatic.GetOrigin(imageType, 0) + hangingPointOffset, 0.5f, SpriteEffects.None, LayerDepth);
            if (useOverlayPainting)
            {
                Drawer.Draw(OverlayPainter.GetTexture(this, imageType, 0), body.Position, null, Color.White, body.Rotation,
                    TextureStatic.GetOrigin(OverlayPainter.masks[(int)imageType], 0) + hangingPointOffset * 0.5f, 1.0f, SpriteEffects.None, LayerDepth + 0.00001f);
                Drawer.Draw(TextureStatic.Get(blueOverlayImage, 0), body.Position, null, Color.White, body.Rotation,
                    TextureStatic.GetOrigin(blueOverlayImage, 0) + hangingPointOffset * 0.5f, 1.0f, SpriteEffects.None, LayerDepth + 0.00002f);
            }
        }

        #endregion
    }
}
