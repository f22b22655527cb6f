/*
 * Attaches this region's shadow ignore regions to the level's dynamic bodies while they are inside
 * the polygon, and detaches them again once they are not. On each Update every body in
 * level.DynamicBodies is put through three gates in turn: the optional collision group, the
 * optional angle range, then the polygon test. A body that passes all three gains any region it
 * lacks. A body that fails any gate loses any it has. Each body keeps a hash of UniqueIndex values
 * and a linked list of regions, and the two always change together. Turning IsOn off makes the
 * polygon test fail, so the next Update strips the regions from every body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Levels;
using TheBridge.Mathematics;
using TheBridge.Rendering;
using TheBridge.LevelObjects.PhysicalObjects;

namespace TheBridge.LevelObjects.Gravity
{
    class ShadowIgnoreTriggerRegion : PolygonRegion
    {
        /// <summary>
        /// The same region instances are placed into each qualifying body's ShadowIgnoreRegions
        /// list, and their presence there is tracked only by UniqueIndex in the body's hash.
        /// </summary>
        public ShadowIgnoreRegion[] IgnoreRegions;
        /// <summary>
        /// Null lets every body through. Otherwise only the first fixture of the group's first body
        /// is consulted, as a collision filter against the candidate body's first fixture.
        /// </summary>
        readonly List<PhysicalBody> activeCollisionGroup;
        /// <summary>
        /// Null skips the direction test entirely.
        /// </summary>
        readonly AngleRange activeAngleRange;
        public bool IsOn;

        public ShadowIgnoreTriggerRegion(Level level, FarseerPhysics.Common.Vertices verts, Vector2 center, ShadowIgnoreRegion ignoreRegion, List<PhysicalBody> activeCollisionGroup, AngleRange activeAngleRange)
            : this(level, verts, center, new ShadowIgnoreRegion[] { ignoreRegion }, activeCollisionGroup, activeAngleRange)
        { }
        public ShadowIgnoreTriggerRegion(Level level, FarseerPhysics.Common.Vertices verts, Vector2 center, ShadowIgnoreRegion ignoreRegion, List<PhysicalBody> activeCollisionGroup)
            : this(level, verts, center, new ShadowIgnoreRegion[] { ignoreRegion }, activeCollisionGroup, null)
        { }
        public ShadowIgnoreTriggerRegion(Level level, FarseerPhysics.Common.Vertices verts, Vector2 center, ShadowIgnoreRegion ignoreRegion)
            : this(level, verts, center, new ShadowIgnoreRegion[] { ignoreRegion }, null, null)
        { }
        /// <summary>
        /// Every other constructor funnels into this one, passing null for whichever filters it
        /// omits. The region starts switched on.
        /// </summary>
        public ShadowIgnoreTriggerRegion(Level level, FarseerPhysics.Common.Vertices verts, Vector2 center, ShadowIgnoreRegion[] ignoreRegions, List<PhysicalBody> activeCollisionGroup, AngleRange activeAngleRange)
            : base(level, 0.0f, verts, center, false)
        {
            this.activeCollisionGroup = activeCollisionGroup;
            this.activeAngleRange = activeAngleRange;
            IgnoreRegions = ignoreRegions;
            IsOn = true;
        }
        public ShadowIgnoreTriggerRegion(Level level, FarseerPhysics.Common.Vertices verts, Vector2 center, ShadowIgnoreRegion[] ignoreRegions, List<PhysicalBody> activeCollisionGroup)
            : this(level, verts, center, ignoreRegions, activeCollisionGroup, null)
        { }
        public ShadowIgnoreTriggerRegion(Level level, FarseerPhysics.Common.Vertices verts, Vector2 center, ShadowIgnoreRegion[] ignoreRegions)
            : this(level, verts, center, ignoreRegions, null)
        { }
        /// <summary>
        /// Because membership is gated on IsOn, switching the region off also makes Update treat
        /// every body as outside, which detaches the regions on the next pass.
        /// </summary>
        public override bool IsInsideRegion(ref Vector2 worldPoint)
        {
            if (!IsOn)
                return false;
            return base.IsInsideRegion(ref worldPoint);
        }
        public override void Update()
        {
            base.Update();
            for (int a = 0; a < level.DynamicBodies.Count; ++a)
            {
                DynamicBody dynamicBody = level.DynamicBodies[a];
                Vector2 position = dynamicBody.body.Position;
                
                // Collision gate. It passes when no group is set, or when all of these hold: the
                // group has a body, that body has a fixture, the dynamic body has a fixture, and
                // the group fixture's filter does not ignore the dynamic body's fixture. An empty
                // group or a fixtureless body fails, so those bodies lose the regions.
                if (activeCollisionGroup == null || (activeCollisionGroup.Count > 0 && activeCollisionGroup[0].body.FixtureList.Count > 0 && dynamicBody.body.FixtureList.Count > 0 && !activeCollisionGroup[0].body.FixtureList[0].CollisionFilter.IsFixtureIgnored(dynamicBody.body.FixtureList[0])))
                {
                    // Direction gate: the angle of the body's AverageVector must fall inside the
                    // configured range.
                    if (activeAngleRange == null || activeAngleRange.IsInRange(RotationHelper.Vector2ToAngle(dynamicBody.AverageVector.X, dynamicBody.AverageVector.Y)))
                    {
                        if (IsInsideRegion(ref position))
                        {
                            // The hash check stops a body that stays inside over many frames from
                            // getting the same region appended to its list again.
                            for (int b = 0; b < IgnoreRegions.Length; ++b)
                            {
                                ShadowIgnoreRegion ignoreRegion = IgnoreRegions[b];
                                if (!dynamicBody.ShadowIgnoreRegionIndexHash.Contains(ignoreRegion.UniqueIndex))
                                {
                                    dynamicBody.ShadowIgnoreRegionIndexHash.Add(ignoreRegion.UniqueIndex);
                                    dynamicBody.ShadowIgnoreRegions.AddLast(ignoreRegion);
                                }
                            }
                            // Only a body that passed all three gates reaches this point. It skips
                            // the removal loop below, which every failing body falls through to.
                            continue;
                        }
                    }
                }
                for (int b = 0; b < IgnoreRegions.Length; ++b)
                {
                    ShadowIgnoreRegion ignoreRegion = IgnoreRegions[b];
                    if (dynamicBody.ShadowIgnoreRegionIndexHash.Contains(ignoreRegion.UniqueIndex))
                    {
                        dynamicBody.ShadowIgnoreRegionIndexHash.Remove(ignoreRegion.UniqueIndex);
                        // The list removal is paired with the hash removal so the two collections
                        // stay in step.
                        dynamicBody.ShadowIgnoreRegions.Remove(ignoreRegion);
                    }
                }
            }
        }
    }
}
