/*
 * Keeps a polygon region that, on each update, tests every dynamic body in the level and, when a
 * body's average-vector angle is in Range and its position is inside the polygon, makes that body
 * collide with the ActiveList bodies, ignore the DeactiveList bodies and take this region's layer
 * depth. Sixteen flags indexed by DynamicBodyIndex record which bodies have already been applied,
 * so this happens once per entry and is re-armed when the body leaves. Regions without
 * applyOnlyWhenActive are registered in the static AllRegions list and also become a body's
 * ContainingETR. While TimeBacktracker is active nothing is detected and the flags are cleared.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Levels;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Mathematics;

namespace TheBridge.LevelObjects.Gravity
{
    class EscherianTriggerRegion : PolygonRegion
    {
        /// <summary>
        /// Shared by all instances and filled in construction order; nothing in this class removes
        /// entries, so StaticListIndex matches a region's position here.
        /// </summary>
        public static List<EscherianTriggerRegion> AllRegions = new List<EscherianTriggerRegion>();

        public List<PhysicalBody> ActiveList, DeactiveList;
        public bool DoNotApplyToPlayer, NeverDetectObjects;

        public bool applyOnlyWhenActive;

        private readonly bool playerOnly;

        public AngleRange Range;
        public int StaticListIndex;
        /// <summary>
        /// Indexed directly by DynamicBodyIndex, so every body checked here must have an index
        /// between 0 and 15.
        /// </summary>
        private readonly bool[] touchingDynamicBodyIndexes;
        /// <summary>
        /// Holds a body's position because IsInsideRegion takes the point by ref.
        /// </summary>
        private Vector2 temp;

        /// <summary>
        /// These overloads chain to the last one, with playerOnly and applyOnlyWhenActive
        /// defaulting to false and Range to a new AngleRange.
        /// </summary>
        public EscherianTriggerRegion(Level level, Vertices verts, Vector2 center, List<PhysicalBody> activeList, List<PhysicalBody> deactiveList, float newLayerDepth) : this(level, verts, center, activeList, deactiveList, newLayerDepth, false) { }

        public EscherianTriggerRegion(Level level, Vertices verts, Vector2 center, List<PhysicalBody> activeList, List<PhysicalBody> deactiveList, float newLayerDepth, bool playerOnly) : this(level, verts, center, activeList, deactiveList, newLayerDepth, playerOnly, new AngleRange()) { }

        public EscherianTriggerRegion(Level level, Vertices verts, Vector2 center, List<PhysicalBody> activeList, List<PhysicalBody> deactiveList, float newLayerDepth, bool playerOnly, AngleRange range) : this(level, verts, center, activeList, deactiveList, newLayerDepth, playerOnly, range, false) { }

        public EscherianTriggerRegion(Level level, Vertices verts, Vector2 center, List<PhysicalBody> activeList, List<PhysicalBody> deactiveList, float newLayerDepth, bool playerOnly, bool applyOnlyWhenActive) : this(level, verts, center, activeList, deactiveList, newLayerDepth, playerOnly, new AngleRange(), applyOnlyWhenActive) { }

        public EscherianTriggerRegion(Level level, Vertices verts, Vector2 center, List<PhysicalBody> activeList, List<PhysicalBody> deactiveList, float newLayerDepth, bool playerOnly, AngleRange range, bool applyOnlyWhenActive) : base(level, newLayerDepth, verts, center, true)
        {
            NeverDetectObjects = false;
            DoNotApplyToPlayer = false;

            ActiveList = activeList;
            DeactiveList = deactiveList;

            touchingDynamicBodyIndexes = new bool[16];
            ClearTouchingDynamicBodyIndexes();

            this.playerOnly = playerOnly;
            Range = range;

            this.applyOnlyWhenActive = applyOnlyWhenActive;
            // -1 marks a region that is not in AllRegions; only regions with applyOnlyWhenActive
            // false get a real index.
            StaticListIndex = -1;

            if (!this.applyOnlyWhenActive)
            {
                StaticListIndex = AllRegions.Count;
                AllRegions.Add(this);
            }
        }

        private void ClearTouchingDynamicBodyIndexes()
        {
            for (var i = 0; i < touchingDynamicBodyIndexes.Length; i++)
            {
                touchingDynamicBodyIndexes[i] = false;
            }
        }

        #region Logic

        public override void Update()
        {
            base.Update();

            // Once the flags are cleared, every body that is still inside is applied again as soon
            // as detection resumes.
            if (TimeBacktracker.IsActive() || NeverDetectObjects)
            {
                ClearTouchingDynamicBodyIndexes();
            }

            // During backtracking no body is tested, so ContainingETR and the collision settings
            // stay as they were.
            if (!TimeBacktracker.IsActive())
            {
                for (var i = 0; i < level.DynamicBodies.Count; i++)
                {
                    var body = level.DynamicBodies[i];
                    if (body.IgnoreETRs)
                    {
                        continue;
                    }
                    var isPlayer = body is Mechanics.Player;

                    // With playerOnly set, only the player and keys without
                    // NeverIgnoreCollisionWithAnything pass, because && binds tighter than ||;
                    // otherwise every body passes.
                    if (!playerOnly || (playerOnly && (isPlayer || body is PhysicalObjects.Key && !body.NeverIgnoreCollisionWithAnything)))
                    {
                        // DoNotApplyToPlayer excludes the player even when playerOnly would admit
                        // it.
                        if (!isPlayer || !DoNotApplyToPlayer)
                        {
                            temp = body.body.Position;

                            // A body whose angle is outside Range counts as having left, even if
                            // its position is within the polygon.
                            if (Range.IsInRange(RotationHelper.Vector2ToAngle(body.AverageVector.X, body.AverageVector.Y)) && IsInsideRegion(ref temp))
                            {
                                if (!applyOnlyWhenActive)
                                {
                                    // Reassigned every frame the body stays inside, so among
                                    // overlapping registered regions the last one updated holds
                                    // it.
                                    body.ContainingETR = this;
                                }

                                // Without this check the collision lists would be rewritten on
                                // every frame the body stays inside.
                                if (!touchingDynamicBodyIndexes[body.DynamicBodyIndex])
                                {
                                    ApplyToDynamicBody(body);
                                }
                            }
                            else
                            {
                                // Re-arms the region so that the next entry applies again.
                                touchingDynamicBodyIndexes[body.DynamicBodyIndex] = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// NeverDetectObjects makes the region report every point as outside, which sends each body
        /// through the leaving branch in Update.
        /// </summary>
        public override bool IsInsideRegion(ref Vector2 worldPoint)
        {
            if (NeverDetectObjects)
            {
                return false;
            }

            return base.IsInsideRegion(ref worldPoint);
        }

        /// <summary>
        /// Marks the body as applied, copies LayerDepth, restores collision with each ActiveList
        /// body and ignores each DeactiveList body, skipping any marked
        /// NeverIgnoreCollisionWithAnything.
        /// </summary>
        public void ApplyToDynamicBody(DynamicBody dynamicBody)
        {
            // Special case for the keys to not be applied to inactive ETRs.
            if (applyOnlyWhenActive && ActiveList.Count > 0 
                && ActiveList[0].body.FixtureList.Count > 0 
                && dynamicBody.body.FixtureList.Count > 0 
                && dynamicBody.body.FixtureList[0].CollisionFilter.IsFixtureIgnored(ActiveList[0].body.FixtureList[0]))
            {
                // Returning leaves the flag unset, so Update tries again on each later frame while
                // the body stays inside.
                return;
            }
            
            touchingDynamicBodyIndexes[dynamicBody.DynamicBodyIndex] = true;
            dynamicBody.LayerDepth = LayerDepth;

            for (var i = 0; i < ActiveList.Count; i++)
            {
                var body = ActiveList[i];
                if (!body.NeverIgnoreCollisionWithAnything)
                {
                    body.ResetCollisionWith(dynamicBody.body);
                }
            }

            for (var i = 0; i < DeactiveList.Count; i++)
            {
                var body = DeactiveList[i];
                if (!body.NeverIgnoreCollisionWithAnything)
                {
                    body.IgnoreCollisionWith(dynamicBody.body);
                }
            }
        }

        public override void Reset()
        {
            base.Reset();
            // Bodies already inside are applied again on their next update after a reset.
            ClearTouchingDynamicBodyIndexes();
        }

        #endregion //Logic

        #region Render

        public override void Draw()
        {
            base.Draw();
        }

        #endregion //Render
    }
}
