using System;
using System.Linq;
using TheBridge.LevelObjects.PhysicalObjects;

namespace TheBridge.Clock
{
    /// <summary>
    /// The state manager for a link in a <see cref="TheBridge.LevelObjects.PhysicalObjects.Chain"/>.
    /// </summary>
    class ChainBodyBacktrackStateManager : IBacktrackStateManager
    {
        /// <summary>
        /// The first, and most recent, state in the linked list of states.
        /// </summary>
        public ChainBodyState States;

        /// <summary>
        /// The first state in the linked list of trash states.
        /// </summary>
        public ChainBodyState Trash;

        /// <summary>
        /// The count of the number of backtrack states that exist in the pool of backtrack states.
        /// </summary>
        public int StatesCount;

        /// <summary>
        /// The <see cref="TheBridge.LevelObjects.PhysicalObjects.Chain"/> that contains the link for which this
        /// backtrack manager is managing the state.
        /// </summary>
        public Chain chain;

        /// <summary>
        /// The specific index of the <see cref="TheBridge.LevelObjects.PhysicalObjects.ChainLink"/>, in
        /// <see cref="chain"/>'s <see cref="TheBridge.LevelObjects.PhysicalObjects.Chain.links"/> array,
        /// for which this backtrack state manager is managing the state.
        /// </summary>
        public int chainLinkIndex;

        /// <summary>
        /// Creates a new instance of the <see cref="ChainBodyBacktrackStateManager"/> class with the specified
        /// <see cref="TheBridge.LevelObjects.PhysicalObjects.Chain"/> and chain link index. Also, initializes
        /// a trash pool of a set number of backtrack states.
        /// </summary>
        /// <param name="chain">The <see cref="TheBridge.LevelObjects.PhysicalObjects.Chain"/>
        /// that contains the link for which this backtrack body manager is managing the state.</param>
        /// <param name="linkIndex">The index of the <see cref="TheBridge.LevelObjects.PhysicalObjects.ChainLink"/>
        /// within the <paramref name="chain"/>'s links array.</param>
        public ChainBodyBacktrackStateManager(Chain chain, int linkIndex)
        {
            this.StatesCount = 0;
            this.chain = chain;
            this.chainLinkIndex = linkIndex;

            // Preallocates 400 states. CheckPurge only runs once this pool is used up.
            for (int i = 0; i < 400; i++)
            {
                ChainBodyState state = new ChainBodyState();
                state.Next = this.Trash;
                this.Trash = state;
            }
        }

        /// <summary>
        /// Moves all states to the trash. Called whenever the game clock is restarted.
        /// </summary>
        public void Clear()
        {
            this.StatesCount = 0;
            this.Trash = null;

            int i = 0;

            // Move the existing states for the chain link to the trash.
            while (this.States != null)
            {
                ChainBodyState newTrash = this.Trash;
                this.Trash = this.States;
                this.States = this.States.Next;
                this.Trash.Next = newTrash;

                if ((i = i + 1) > 400) // Failsafe
                {
                    break;
                }
            }

            this.States = null;
        }

        private void CheckPurge()
        {
            // Purging runs only when there are over 25000 states and the trash is empty, which is
            // when the next Push would otherwise allocate. Example: with 30000 states, start is
            // 3000 and end is 28500, so the newest states up to index 3000 and the oldest from
            // index 28500 are never removed.
            if (this.StatesCount > 25000 && this.Trash == null) // If we have more than 25000 states and no trash...
            {
                int start = (int)(0.1f * this.StatesCount); // Start at 10% into the states.
                int end = (int)(0.95f * this.StatesCount); // End at 95% into the states.

                int i = 0;
                ChainBodyState current = this.States;
                ChainBodyState previous = null;

                // previous only advances past kept states, so each candidate is compared with the
                // last state kept before it.
                while (current != null) // Purge states between 10% and 95% into the list.
                {
                    ChainBodyState next = current.Next;
                    // Because i is greater than start, which is at least 0, i is at least 1 here.
                    // Index 0 is always kept, so previous is never null.
                    if (i > start && i < end)
                    {
                        // Ticks are 100 ns, so 600000 is 0.06 s. The list runs newest to oldest,
                        // and a state is removed if it lies within 0.06 s of the newer kept state
                        // before it. Any state whose index is divisible by 100 is removed
                        // regardless.
                        if ((previous.TimeStamp - current.TimeStamp < 600000 /* 0.06s */) || (i % 100 == 0))
                        {
                            previous.Next = current.Next;
                            current.Next = this.Trash;
                            this.Trash = current;
                            this.StatesCount--;
                            current = next;
                            i++;
                            continue;
                        }
                    }

                    previous = current;
                    current = next;
                    i++;
                }
            }
        }

        /// <summary>
        /// Pushes a backtrack state onto the stack, based off of the current state of the
        /// <see cref="TheBridge.LevelObjects.PhysicalObjects.ChainLink"/>'s body. Called from the physics update.
        /// </summary>
        public void Push()
        {
            // Purging happens before the Equals check, so a state reclaimed here can serve this
            // same push.
            this.CheckPurge();

            if (this.States == null || !this.States.Equals(chain, ref chainLinkIndex))
            // Only bother to push the state if it differs from the topmost state in the stack
            // by a noticable amount, or if it pops all the way to the bottom of the stack.
            {
                ChainBodyState newState = null;

                if (this.Trash != null) // Should almost alwy go into this if statement.
                {
                    newState = this.Trash;
                    this.Trash = this.Trash.Next;
                    newState.Next = null;
                }
                else
                {
                    newState = new ChainBodyState();
                }

                // With ETR checking off, the chain-wide LayerDepth is stored and the region index
                // is -1. A link with no region also stores -1. The joint impulse is copied into a
                // new Vector2, or stored as Zero when the link has no joint.
                newState.Reset(
                    this.chain.links[chainLinkIndex].Body.Position
                  , this.chain.links[chainLinkIndex].Body.Rotation
                  , this.chain.links[chainLinkIndex].Body.LinearVelocity
                  , this.chain.links[chainLinkIndex].Body.AngularVelocity
                  , this.chain.links[chainLinkIndex].Body.Force
                  , this.chain.links[chainLinkIndex].Body.Torque
                  , this.chain.EnableETRChecking ? this.chain.links[chainLinkIndex].LayerDepth : this.chain.LayerDepth
                  , this.chain.links[chainLinkIndex].Body.Enabled
                  , this.chain.EnableETRChecking ? (this.chain.links[chainLinkIndex].EscherianTriggerRegion == null ? -1 : this.chain.links[chainLinkIndex].EscherianTriggerRegion.StaticListIndex) : -1
                  , this.chain.links[chainLinkIndex].Joint == null ? Microsoft.Xna.Framework.Vector2.Zero : new Microsoft.Xna.Framework.Vector2(chain.links[chainLinkIndex].Joint._impulse.X, chain.links[chainLinkIndex].Joint._impulse.Y));

                ChainBodyState nextState = this.States;
                this.States = newState;
                this.States.Next = nextState;
                // StatesCount must rise here and fall in PopAndSet, because CheckPurge sizes its
                // range from it.
                this.StatesCount++;
            }
        }

        /// <summary>
        /// Pops off the uppermost state on the state stack and applies it to the
        /// <see cref="TheBridge.LevelObjects.PhysicalObjects.ChainLink"/>'s body. Called whenever it's time to backtrack,
        /// in the game's draw update.
        /// </summary>
        public void PopAndSet()
        {
            bool splice = false; // Set to true if we pop off any states in the loop.
            ChainBodyState spliceState = null; // The temporary backtrack state to which we set the body.

            while (this.States != null && this.States.TimeStamp > GameClock.BacktrackNow)
            {
                splice = true;
                spliceState = this.States;
                this.States = this.States.Next;
                spliceState.Next = this.Trash; // Effectively pops the state.
                this.Trash = spliceState;
                // Keep the count in step with each state that leaves the list.
                this.StatesCount--;
            }

            if (this.States != null && this.States.TimeStamp <= GameClock.BacktrackNow) // If we've finished popping off states...
            {
                splice = true; // ...it's time to set the body to its backtrack state.
                spliceState = this.States;
            }

            if (splice)
            {
                this.chain.links[chainLinkIndex].Body.Position = spliceState.Position;
                this.chain.links[chainLinkIndex].Body.Rotation = spliceState.Rotation;
                this.chain.links[chainLinkIndex].Body.LinearVelocity = spliceState.LinearVelocity;
                this.chain.links[chainLinkIndex].Body.AngularVelocity = spliceState.AngularVelocity;
                this.chain.links[chainLinkIndex].Body.Force = spliceState.Force;
                this.chain.links[chainLinkIndex].Body.Torque = spliceState.Torque;
                this.chain.links[chainLinkIndex].Body.Enabled = spliceState.Enabled;

                // The stored impulse is restored only if the link has a joint now. A Zero stored
                // for a jointless link is never applied.
                if (this.chain.links[chainLinkIndex].Joint != null)
                {
                    this.chain.links[chainLinkIndex].Joint._impulse.X = spliceState.JointImpulse.X;
                    this.chain.links[chainLinkIndex].Joint._impulse.Y = spliceState.JointImpulse.Y;
                }

                // With ETR checking off, every link's manager writes the same chain-wide
                // LayerDepth.
                if (!this.chain.EnableETRChecking)
                {
                    this.chain.LayerDepth = spliceState.LayerDepth;
                }
                else
                {
                    this.chain.links[chainLinkIndex].LayerDepth = spliceState.LayerDepth;
                    // -1 maps back to no region. Any other value indexes
                    // EscherianTriggerRegion.AllRegions, so that list must keep the same order it
                    // had when the state was recorded.
                    this.chain.links[chainLinkIndex].EscherianTriggerRegion
                        = spliceState.CorrespondingETRIndex == -1 ? null : TheBridge.LevelObjects.Gravity.EscherianTriggerRegion.AllRegions[spliceState.CorrespondingETRIndex];
                }
            }
        }
    }
}
