/*
 * Base class pairing a level object with a Farseer Body, plus shadow and collision flags for
 * subclasses and other systems to read. Collision between two bodies is changed pairwise across
 * all fixtures and in both directions, so the change holds whichever fixture's filter is
 * consulted. An integer bounding box enclosing the body's fixtures is built lazily on the first
 * Update and then kept, since nothing here clears the flag that gates it.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using TheBridge.Levels;

namespace TheBridge.LevelObjects.PhysicalObjects
{
    class PhysicalBody : LevelObject
    {
        public Body body;
        public Rectangle boundingBox;
        /// <summary>
        /// Gates the one-time bounding box computation in Update.
        /// </summary>
        bool hasFoundBoundingBox;
        public List<PhysicalBody> collidableFriends;

        /// <summary>
        /// Should this physical body ignore the shadows?
        /// </summary>
        public bool IsShadowIgnored;

        /// <summary>
        /// Should this physical body be used as a shadow blocker?
        /// </summary>
        public bool NeverUseAsShadowBlocker;

        /// <summary>
        /// Should this physical body always be skipped when getting collisionlayerdepth?
        /// </summary>
        public bool SkipShadowIfDynamic;

        public bool DisregardShadowLayerDepthCalculation;

        public bool UseThisLayerDepthForShadowsIfNoOtherPlatformFound;

        public bool NeverIgnoreCollisionWithAnything;

        public PhysicalBody(Level level, float layerDepth) : base(level, layerDepth)
        {

            // Shadow and collision flags all default to off; SkipShadowIfDynamic keeps a bool
            // field's default false.
            IsShadowIgnored = false;

            hasFoundBoundingBox = false;

            this.NeverIgnoreCollisionWithAnything = false;

            NeverUseAsShadowBlocker = false;
            DisregardShadowLayerDepthCalculation = false;
            UseThisLayerDepthForShadowsIfNoOtherPlatformFound = false;
        }

        /// <summary>
        /// Informs this body to ignore the collision requirements of the collision layers on the other body
        /// </summary>
        /// <param name="body"></param>
        public virtual void ResetCollisionWith(Body body)
        {
            // Does nothing unless both bodies exist. Each fixture pair is restored on both
            // filters, so neither side keeps an ignore entry for the other.
            if (this.body != null && body != null)
            {
                for (int i = 0; i < this.body.FixtureList.Count; i++)
                    for (int j = 0; j < body.FixtureList.Count; j++)
                    {
                        body.FixtureList[j].CollisionFilter.RestoreCollisionWith(this.body.FixtureList[i]);
                        this.body.FixtureList[i].CollisionFilter.RestoreCollisionWith(body.FixtureList[j]);
                    }
            }

        }
        /// <summary>
        /// Informs this body to ignore collision requirements of the collision layers on the other body
        /// </summary>
        /// <param name="body"></param>
        public virtual void IgnoreCollisionWith(Body body)
        {
            // Mirror of ResetCollisionWith: every fixture of each body ignores every fixture of
            // the other, both ways, so m and n fixtures give m×n pairs.
            if (this.body != null && body != null)
            {
                for (int i = 0; i < this.body.FixtureList.Count; i++)
                    for (int j = 0; j < body.FixtureList.Count; j++)
                    {
                        body.FixtureList[j].CollisionFilter.IgnoreCollisionWith(this.body.FixtureList[i]);
                        this.body.FixtureList[i].CollisionFilter.IgnoreCollisionWith(body.FixtureList[j]);
                    }
            }
        }

        private void FindBoundingBox()
        {
            // X and Y start at int.MaxValue so the first fixture's left and top always win; a body
            // with no fixtures keeps this placeholder with zero size.
            this.boundingBox = new Rectangle(int.MaxValue, int.MaxValue, 0, 0);

            if (this.body != null && this.body.FixtureList != null)
            {
                for (int i = 0; i < this.body.FixtureList.Count; i++)
                {
                    FarseerPhysics.Collision.AABB aabb;
                    // Box is built from each fixture's proxy 0 AABB.
                    this.body.FixtureList[i].GetAABB(out aabb, 0);

                    if (this.boundingBox.X > aabb.Center.X - aabb.Extents.X)
                    {
                        int newX = (int)(aabb.Center.X - aabb.Extents.X);
                        // For later fixtures the width grows by the leftward shift so the right
                        // edge stays put; the first fixture starts at width 0, so there is nothing
                        // to keep.
                        if (i > 0)
                            this.boundingBox.Width += this.boundingBox.X - newX;
                        this.boundingBox.X = newX;
                    }

                    if (this.boundingBox.Y > aabb.Center.Y - aabb.Extents.Y)
                    {
                        int newY = (int)(aabb.Center.Y - aabb.Extents.Y);
                        if (i > 0)
                            this.boundingBox.Height += this.boundingBox.Y - newY;
                        this.boundingBox.Y = newY;
                    }

                    // Right and bottom edges grow with Ceiling while X and Y are truncated by the
                    // int cast. Example: a fixture from x 10.5 to 30.2 gives X 10, width 21, right
                    // 31; a second from 5 to 12 moves X to 5 and widens to 26, keeping right at
                    // 31.
                    if (this.boundingBox.X + this.boundingBox.Width < aabb.Center.X + aabb.Extents.X)
                        this.boundingBox.Width += (int)Math.Ceiling(aabb.Center.X + aabb.Extents.X - (this.boundingBox.X + this.boundingBox.Width));

                    if (this.boundingBox.Y + this.boundingBox.Height < aabb.Center.Y + aabb.Extents.Y)
                        this.boundingBox.Height += (int)Math.Ceiling(aabb.Center.Y + aabb.Extents.Y - (this.boundingBox.Y + this.boundingBox.Height));
                    
                }
            }

        }

        public override void Update()
        {
            // Built on the first Update rather than in the constructor, by which time a subclass
            // constructor such as Key's has created the body and fixtures; the box is not
            // refreshed if the body later moves.
            if (!this.hasFoundBoundingBox)
            {
                this.FindBoundingBox();
                this.hasFoundBoundingBox = true;
            }
            base.Update();
        }
    }
}
