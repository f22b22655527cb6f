/*
 * Holds one snapshot of the player's rarely changing fields, stamped with the backtrack clock and
 * linked into a list through Next. Reset fills a node from the player's values, and Equals tells
 * whether the player still matches the node, so the caller can skip storing a duplicate.
 */
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;

namespace TheBridge.Clock
{
    internal class PlayerUncommonState
    {
        public int ContainingETRIndex;
        public bool Enabled;
        public bool FacingRight;
        public bool Inverted;
        public long LastStateSwitch;
        public float LayerDepth;
        public PlayerUncommonState Next;
        public PlayerState State;
        public long TimeStamp;

        public void Reset(bool inverted, float layerDepth, PlayerState state, bool facingRight,
            int containingETRIndex, bool enabled, long lastStateSwitch)
        {
            TimeStamp = GameClock.BacktrackNow;
            Inverted = inverted;
            LayerDepth = layerDepth;
            State = state;
            FacingRight = facingRight;
            ContainingETRIndex = containingETRIndex;
            Enabled = enabled;
            LastStateSwitch = lastStateSwitch;
        }

        public bool Equals(Player player)
        {
            // A player with no containing ETR compares as index -1, so a node recorded in that
            // situation must have been reset with -1 to match.
            return Inverted == player.body.Inverted
                   && LayerDepth == player.LayerDepth
                   && State == player.state
                   && FacingRight == player.FacingRight
                   && ContainingETRIndex == (player.ContainingETR == null ? -1 : player.ContainingETR.StaticListIndex)
                   && Enabled == player.body.Enabled
                   && LastStateSwitch == player.lastStateSwitch;
        }
    }
}
