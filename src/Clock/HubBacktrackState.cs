/*
 * Snapshot node of the hub world's fake-tree flag at a backtrack-clock time, chained through Next
 * and refilled by Reset so nodes can be pooled.
 */
using Microsoft.Xna.Framework;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.Levels.Hub;

namespace TheBridge.Clock
{
    internal class HubBacktrackState
    {
        #region attributes

        public bool EnableFakeTree;

        public HubBacktrackState Next;
        
        public long TimeStamp;

        #endregion

        #region constructors

        public HubBacktrackState()
        {
            
        }

        #endregion

        #region reset

        public void Reset(bool enableFakeTree)
        {
            TimeStamp = GameClock.BacktrackNow;
            EnableFakeTree = enableFakeTree;
        }

        #endregion

        #region equals

        /// <summary>
        /// Only the fake-tree flag is compared, so it is the one hub value whose change makes Push
        /// record a node.
        /// </summary>
        public bool Equals(HubWorld hub)
        {
            return EnableFakeTree == hub.enableFakeTree;
        }

        #endregion
    }
}
