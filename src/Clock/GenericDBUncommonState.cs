/*
 * Holds one snapshot of a dynamic body's force, torque, layer depth, enabled flag and
 * containing-region index, stamped with the backtrack clock. Next chains nodes into a newest-first
 * history and a free list, so a node is refilled by Reset rather than reallocated.
 */
using Microsoft.Xna.Framework;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Levels;

namespace TheBridge.Clock
{
    internal class GenericDBUncommonState
    {
        #region attributes

        /// <summary>
        /// Static list index of the containing region, or -1 when there was none; Equals maps a
        /// null region to -1 the same way.
        /// </summary>
        public int ContainingETRIndex;

        public bool Enabled;
        
        public Vector2 Force;
        
        public float LayerDepth;
        
        public GenericDBUncommonState Next;
        
        public long TimeStamp;
        
        public float Torque;

        #endregion

        #region constructors

        public GenericDBUncommonState()
        {
            
        }

        #endregion

        #region reset

        public void Reset(Vector2 force, float torque, float layerDepth,
            int containingETRIndex, bool enabled)
        {
            TimeStamp = GameClock.BacktrackNow;
            Force = force;
            Torque = torque;
            LayerDepth = layerDepth;
            ContainingETRIndex = containingETRIndex;
            Enabled = enabled;
        }

        #endregion

        #region equals

        /// <summary>
        /// Force and torque are not compared, so a change in them alone does not make this return
        /// false.
        /// </summary>
        public bool Equals(DynamicBody dynamicBody)
        {
            return LayerDepth == dynamicBody.LayerDepth
                && ContainingETRIndex == (dynamicBody.ContainingETR == null ? -1
                   : dynamicBody.ContainingETR.StaticListIndex)
                && Enabled == dynamicBody.body.Enabled;
        }

        #endregion
    }
}
