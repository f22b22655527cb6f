/*
 * Builds static Farseer bodies for level geometry and draws their images. Every constructor either
 * chains to another or follows the same steps. It takes an outline (from
 * collideImage.GetVertices(), a passed Vertices list or a ready Shape) and shifts it into body
 * space when its centroid lies away from the origin. It ear-clips the outline into convex pieces,
 * adds one polygon fixture per piece with friction 1, then applies rotation and enables the body.
 * Constructors differ in the origin and multiplier used for that shift, the images kept, and
 * whether body.UserData and SkipShadowIfDynamic are set. Draw renders collideImage and an optional
 * overlay at the body's transform.
 */
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Levels;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Rendering;

namespace TheBridge.LevelObjects.Platforms.Standard
{
    /// <summary>
    /// Static geometry: each constructor creates the body as BodyType.Static, and nothing in this
    /// class moves it after construction.
    /// </summary>
    internal class Platform : PhysicalBody
    {
        /// <summary>
        /// Set to true only by the constructor that takes vertices and a collideImage but no
        /// drawOffset; when true, Draw stops right after base.Draw.
        /// </summary>
        private readonly bool dontDraw;
        /// <summary>
        /// Image drawn first by Draw; ImageType.Blank turns off all image drawing, the overlay
        /// included.
        /// </summary>
        public ImageType collideImage;
        /// <summary>
        /// Added to body.Position only when drawing; fixtures are not moved by it.
        /// </summary>
        protected Vector2 drawOffset;
        /// <summary>
        /// Drawn above collideImage at LayerDepth + 0.5 using collideImage's origin; skipped when
        /// it equals collideImage or is Blank.
        /// </summary>
        public ImageType overlayImage;
        /// <summary>
        /// Half the draw scale: Draw passes scale * 2f, so the common value 0.5 draws images at
        /// 1:1.
        /// </summary>
        public float scale;

        public Platform(Level level, float layerDepth, Vector2 position, float rotation, ImageType collideImage,
            ImageType overlayImage, Vector2 drawOffset, float scale) : base(level, layerDepth)
        {
            this.scale = scale;
            this.drawOffset = drawOffset;
            this.overlayImage = overlayImage;
            SkipShadowIfDynamic = false;

            this.collideImage = collideImage;
            var vertices = this.collideImage.GetVertices();

            // A centroid more than one unit from the origin (squared length above 1) marks the
            // outline as not yet centred on the body; an outline already centred is used
            // unchanged.
            if (vertices.GetCentroid().LengthSquared() > 1)
            {
                // When GetOrigin reads zero, Get() is called before the origin is read again for
                // the shift.
                if (this.collideImage.GetOrigin().Equals(Vector2.Zero)) this.collideImage.Get();
                // Example: scale 0.5 and origin (200, 100) give a shift of (-100, -50) minus the
                // perspective offset.
                var center = -scale * this.collideImage.GetOrigin() - PerspectiveFinder.GetOffsetVector();
                // Copied first, so Translate changes this copy and not the list returned by
                // GetVertices.
                vertices = new Vertices(vertices);
                vertices.Translate(ref center);
            }

            // Ear clipping splits a possibly concave outline into convex polygons, since each
            // PolygonShape must be convex.
            var convexPieces = EarclipDecomposer.ConvexPartition(vertices);

            body = BodyFactory.CreateBody(level.physicsSimulator, position, GravityPlane.Normal);
            body.BodyType = BodyType.Static;
            body.UserData = this;

            for (var i = 0; i < convexPieces.Count; i++)
            {
                var convexPiece = convexPieces[i];
                // Pieces with fewer than two vertices are dropped rather than handed to
                // PolygonShape.
                if (convexPiece.Count < 2) continue;

                // Density 1; the body is static, so density has no effect on motion.
                body.CreateFixture(new PolygonShape(convexPiece, 1));
            }

            // Covers every fixture on the freshly created body, which are exactly the pieces added
            // above.
            for (var i = 0; i < body.FixtureList.Count; i++)
            {
                var fixture = body.FixtureList[i];
                fixture.Friction = 1f;
            }

            // Vertices are body-local, so rotation turns the whole outline about position.
            body.Rotation = rotation;
            body.Enabled = true;
        }

        /// <summary>
        /// Same build as the first constructor, but the shift uses half of forcedOrigin instead of
        /// scale times the image origin, and the image's origin is never read.
        /// </summary>
        public Platform(
            Level level,
            float layerDepth,
            Vector2 position,
            float rotation,
            ImageType collideImage,
            ImageType overlayImage,
            Vector2 drawOffset,
            Vector2 forcedOrigin,
            float scale
        ) : base(level, layerDepth)
        {
            this.scale = scale;
            this.drawOffset = drawOffset;
            SkipShadowIfDynamic = false;

            this.collideImage = collideImage;
            this.overlayImage = overlayImage;
            var vertices = this.collideImage.GetVertices();

            if (vertices.GetCentroid().LengthSquared() > 1)
            {
                // The multiplier is fixed at 0.5 whatever scale is: forcedOrigin (40, 20) gives
                // (-20, -10) before the perspective offset is subtracted.
                var center = -0.5f * forcedOrigin - PerspectiveFinder.GetOffsetVector();
                vertices = new Vertices(vertices);
                vertices.Translate(ref center);
            }

            var convexPieces = EarclipDecomposer.ConvexPartition(vertices);

            body = BodyFactory.CreateBody(level.physicsSimulator, position, GravityPlane.Normal);
            body.BodyType = BodyType.Static;
            body.UserData = this;

            for (var i = 0; i < convexPieces.Count; i++)
            {
                var convexPiece = convexPieces[i];
                if (convexPiece.Count < 2) continue;

                body.CreateFixture(new PolygonShape(convexPiece, 1));
            }

            for (var i = 0; i < body.FixtureList.Count; i++)
            {
                var fixture = body.FixtureList[i];
                fixture.Friction = 1f;
            }

            body.Rotation = rotation;
            body.Enabled = true;
        }

        /// <summary>
        /// Invisible platform: chains to the Vertices/imageOrigin/scale/bool constructor with
        /// origin (10, 10) and scale 0.5, so an off-centre outline shifts by (-5, -5) minus the
        /// perspective offset.
        /// </summary>
        public Platform(Level level, float layerDepth, Vector2 position, float rotation, Vertices vertices,
            bool playerCollidable) : this(level, layerDepth, position, rotation, vertices, 10f * Vector2.One, 0.5f, playerCollidable)
        {
            scale = 0.5f;
            // Non-collidable platforms also lose friction here, in addition to collision group -2
            // set by the chained constructor.
            if (!playerCollidable)
                for (var i = 0; i < body.FixtureList.Count; i++)
                    body.FixtureList[i].Friction = 0f;
        }

        public Platform(
            Level level,
            float layerDepth,
            Vector2 position,
            float rotation,
            Vertices vertices,
            bool playerCollidable,
            bool ignoreShadow
        ) : this(level, layerDepth, position, rotation, vertices, playerCollidable)
        {
            SkipShadowIfDynamic = ignoreShadow;
            // The chained constructor never sets UserData, so the body carries this Platform only
            // when shadows are not ignored.
            if (!SkipShadowIfDynamic) body.UserData = this;
        }

        /// <summary>
        /// collideImage serves as both collision reference and drawn image; the shift multiplier is
        /// scale * 2, which is a full origin at the common scale 0.5.
        /// </summary>
        public Platform(Level level, float layerDepth, Vector2 position, float rotation, Vertices vertices,
            ImageType collideImage, Vector2 drawOffset, float scale) : base(level, layerDepth)
        {
            this.scale = scale;
            this.drawOffset = drawOffset;
            SkipShadowIfDynamic = false;

            this.collideImage = collideImage;
            overlayImage = collideImage;

            if (vertices.GetCentroid().LengthSquared() > 1)
            {
                if (this.collideImage.GetOrigin().Equals(Vector2.Zero)) this.collideImage.Get();
                // Example: scale 0.5 and origin (60, 30) give (-60, -30) minus the perspective
                // offset.
                var center = -scale * 2 * this.collideImage.GetOrigin() - PerspectiveFinder.GetOffsetVector();
                vertices = new Vertices(vertices);
                vertices.Translate(ref center);
            }

            var convexPieces = EarclipDecomposer.ConvexPartition(vertices);

            body = BodyFactory.CreateBody(level.physicsSimulator, position, GravityPlane.Normal);
            body.BodyType = BodyType.Static;
            body.UserData = this;

            for (var i = 0; i < convexPieces.Count; i++)
            {
                var convexPiece = convexPieces[i];
                if (convexPiece.Count < 2) continue;

                body.CreateFixture(new PolygonShape(convexPiece, 1));
            }

            for (var i = 0; i < body.FixtureList.Count; i++)
            {
                var fixture = body.FixtureList[i];
                fixture.Friction = 1f;
            }

            body.Rotation = rotation;
            body.Enabled = true;
        }

        public Platform(Level level, float layerDepth, Vector2 position, float rotation, Vertices vertices,
            ImageType collideImage) : this(level, layerDepth, position, rotation, vertices, collideImage, Vector2.Zero)
        {
            // Same build as the next constructor, but Draw never renders its image; base.Draw
            // still runs.
            dontDraw = true;
        }

        /// <summary>
        /// Scale is fixed at 0.5 and the overlay equals collideImage, so Draw renders the image
        /// once.
        /// </summary>
        public Platform(Level level, float layerDepth, Vector2 position, float rotation, Vertices vertices,
            ImageType collideImage, Vector2 drawOffset) : base(level, layerDepth)
        {
            scale = 0.5f;
            this.drawOffset = drawOffset;
            SkipShadowIfDynamic = false;

            this.collideImage = collideImage;
            overlayImage = collideImage;

            if (vertices.GetCentroid().LengthSquared() > 1)
            {
                if (this.collideImage.GetOrigin().Equals(Vector2.Zero)) this.collideImage.Get();
                var center = -0.5f * this.collideImage.GetOrigin() - PerspectiveFinder.GetOffsetVector();
                vertices = new Vertices(vertices);
                vertices.Translate(ref center);
            }

            var convexPieces = EarclipDecomposer.ConvexPartition(vertices);

            body = BodyFactory.CreateBody(level.physicsSimulator, position, GravityPlane.Normal);
            body.BodyType = BodyType.Static;
            body.UserData = this;

            for (var i = 0; i < convexPieces.Count; i++)
            {
                var convexPiece = convexPieces[i];
                if (convexPiece.Count < 2) continue;

                body.CreateFixture(new PolygonShape(convexPiece, 1));
            }

            for (var i = 0; i < body.FixtureList.Count; i++)
            {
                var fixture = body.FixtureList[i];
                fixture.Friction = 1f;
            }

            body.Rotation = rotation;
            body.Enabled = true;
        }

        public Platform(
            Level level,
            float layerDepth,
            Vector2 position,
            float rotation,
            Vertices vertices,
            Vector2 forcedOrigin,
            ImageType collideImage,
            Vector2 drawOffset
        ) :
            this(level, layerDepth, position, rotation, vertices, forcedOrigin, collideImage, drawOffset, 0.5f)
        {
        }

        /// <summary>
        /// The shift always uses half of forcedOrigin; scale only affects drawing.
        /// </summary>
        public Platform(
            Level level,
            float layerDepth,
            Vector2 position,
            float rotation,
            Vertices vertices,
            Vector2 forcedOrigin,
            ImageType collideImage,
            Vector2 drawOffset,
            float scale) : base(level, layerDepth)
        {
            this.scale = scale;
            this.drawOffset = drawOffset;
            SkipShadowIfDynamic = false;

            this.collideImage = collideImage;
            overlayImage = collideImage;
            if (vertices.GetCentroid().LengthSquared() > 1)
            {
                var center = -0.5f * forcedOrigin - PerspectiveFinder.GetOffsetVector();
                vertices = new Vertices(vertices);
                vertices.Translate(ref center);
            }

            var convexPieces = EarclipDecomposer.ConvexPartition(vertices);

            body = BodyFactory.CreateBody(level.physicsSimulator, position, GravityPlane.Normal);
            body.BodyType = BodyType.Static;
            body.UserData = this;

            for (var i = 0; i < convexPieces.Count; i++)
            {
                var convexPiece = convexPieces[i];
                if (convexPiece.Count < 2) continue;

                body.CreateFixture(new PolygonShape(convexPiece, 1));
            }

            for (var i = 0; i < body.FixtureList.Count; i++)
            {
                var fixture = body.FixtureList[i];
                fixture.Friction = 1f;
            }

            body.Rotation = rotation;
            body.Enabled = true;
        }

        public Platform(
            Level level,
            float layerDepth,
            Vector2 position,
            float rotation,
            Vertices vertices,
            Vector2 forcedOrigin,
            ImageType collideImage,
            Vector2 drawOffset,
            List<PhysicalBody> collidableFriends
        ) : this(level, layerDepth, position, rotation, vertices, forcedOrigin, collideImage, drawOffset)
        {
            // A non-null list turns shadows off for this platform; a null list keeps the false set
            // by the chained constructor.
            SkipShadowIfDynamic = collidableFriends != null;
            this.collidableFriends = collidableFriends;
        }

        /// <summary>
        /// drawOffset is zero and imageOrigin is halved for the shift regardless of scale.
        /// </summary>
        public Platform(
            Level level,
            float layerDepth,
            Vector2 position,
            float rotation,
            Vertices vertices,
            Vector2 imageOrigin,
            float scale,
            ImageType collideImage
        ) : base(level, layerDepth)
        {
            this.scale = scale;
            drawOffset = Vector2.Zero;
            SkipShadowIfDynamic = false;

            this.collideImage = collideImage;
            overlayImage = collideImage;

            if (vertices.GetCentroid().LengthSquared() > 1)
            {
                var center = -0.5f * imageOrigin - PerspectiveFinder.GetOffsetVector();
                vertices = new Vertices(vertices);
                vertices.Translate(ref center);
            }

            var convexPieces = EarclipDecomposer.ConvexPartition(vertices);

            body = BodyFactory.CreateBody(level.physicsSimulator, position, GravityPlane.Normal);
            body.BodyType = BodyType.Static;
            body.UserData = this;

            for (var i = 0; i < convexPieces.Count; i++)
            {
                var convexPiece = convexPieces[i];
                if (convexPiece.Count < 2) continue;

                body.CreateFixture(new PolygonShape(convexPiece, 1));
            }

            for (var i = 0; i < body.FixtureList.Count; i++)
            {
                var fixture = body.FixtureList[i];
                fixture.Friction = 1f;
            }

            body.Rotation = rotation;
            body.Enabled = true;
        }

        public Platform(
            Level level,
            float layerDepth,
            Vector2 position,
            float rotation,
            Vertices vertices,
            Vector2 imageOrigin,
            float scale,
            bool playerCollidable,
            bool displayShadow
        ) : this(level, layerDepth, position, rotation, vertices, imageOrigin, scale, playerCollidable)
        {
            // Without displayShadow the chained constructor's state stands: no UserData and
            // SkipShadowIfDynamic true.
            if (!displayShadow) return;

            body.UserData = this;
            SkipShadowIfDynamic = false;
        }

        /// <summary>
        /// Collision-only platform: both images are Blank, so Draw renders nothing of its own, and
        /// UserData is left unset.
        /// </summary>
        public Platform(
            Level level,
            float layerDepth,
            Vector2 position,
            float rotation,
            Vertices vertices,
            Vector2 imageOrigin,
            float scale,
            bool playerCollidable
        ) : base(level, layerDepth)
        {
            dontDraw = false;
            this.scale = scale;
            drawOffset = Vector2.Zero;
            // Shadows are skipped by default; the chaining constructors can turn them back on.
            SkipShadowIfDynamic = true;

            collideImage = ImageType.Blank;
            overlayImage = ImageType.Blank;
            if (vertices.GetCentroid().LengthSquared() > 1)
            {
                // Unlike the other Vertices constructors, this shift multiplies imageOrigin by
                // scale itself.
                var center = -scale * imageOrigin - PerspectiveFinder.GetOffsetVector();
                vertices = new Vertices(vertices);
                vertices.Translate(ref center);
            }

            var convexPieces = EarclipDecomposer.ConvexPartition(vertices);

            body = BodyFactory.CreateBody(level.physicsSimulator, position, GravityPlane.Normal);
            body.BodyType = BodyType.Static;

            for (var i = 0; i < convexPieces.Count; i++)
            {
                var convexPiece = convexPieces[i];
                if (convexPiece.Count < 2) continue;

                body.CreateFixture(new PolygonShape(convexPiece, 1));
            }

            for (var i = 0; i < body.FixtureList.Count; i++)
            {
                var fixture = body.FixtureList[i];
                fixture.Friction = 1f;

                // -2 is the same group value Apple gives its own fixture.
                if (!playerCollidable)
                    fixture.CollisionFilter.CollisionGroup = -2;
            }

            body.Rotation = rotation;
            body.Enabled = true;
        }

        /// <summary>
        /// Takes a ready Shape, so no recentring or decomposition happens and exactly one fixture
        /// is created.
        /// </summary>
        public Platform(
            Level level,
            float layerDepth,
            Vector2 position,
            float rotation,
            Shape shape,
            float scale,
            bool playerCollidable,
            bool ignoreShadow
        ) : base(level, layerDepth)
        {
            dontDraw = false;
            this.scale = scale;
            drawOffset = Vector2.Zero;
            // Overwritten by ignoreShadow further down.
            SkipShadowIfDynamic = true;

            collideImage = ImageType.Blank;
            overlayImage = ImageType.Blank;

            body = BodyFactory.CreateBody(level.physicsSimulator, position, GravityPlane.Normal);
            body.BodyType = BodyType.Static;

            body.CreateFixture(shape);
            for (var i = 0; i < body.FixtureList.Count; i++)
            {
                var fixture = body.FixtureList[i];
                fixture.Friction = 1f;

                if (!playerCollidable)
                    fixture.CollisionFilter.CollisionGroup = -2;
            }

            SkipShadowIfDynamic = ignoreShadow;
            if (!SkipShadowIfDynamic) body.UserData = this;

            body.Rotation = rotation;
            body.Enabled = true;
        }

        /// <summary>
        /// base.Draw runs first, even for hidden or disabled platforms; images are drawn only after
        /// the checks below pass.
        /// </summary>
        public override void Draw()
        {
            base.Draw();

            if (dontDraw) return;

            if (body == null || !body.Enabled)
                return;
            // Only in the hub world are platforms culled when the camera does not cover their
            // position; elsewhere no range check is made.
            if (level.levelTitle.IsHubWorld() && !level.camera.IsInRange(body.Position))
                return;

            if (collideImage != ImageType.Blank)
            {
                // Rotation and origin follow the body, so the sprite turns together with the
                // fixtures.
                Drawer.Draw(collideImage.Get(), body.Position + drawOffset, collideImage.GetClipRectangle(0),
                    Color.White,
                    body.Rotation, collideImage.GetOrigin(), scale * 2f, SpriteEffects.None, LayerDepth);

                // The overlay reuses collideImage's origin so both layers line up, and sits half a
                // layer depth above.
                if (overlayImage != collideImage && overlayImage != ImageType.Blank)
                    Drawer.Draw(overlayImage.Get(), body.Position + drawOffset, overlayImage.GetClipRectangle(0),
                        Color.White,
                        body.Rotation, collideImage.GetOrigin(), scale * 2f, SpriteEffects.None, LayerDepth + 0.5f);
            }
        }
    }
}
