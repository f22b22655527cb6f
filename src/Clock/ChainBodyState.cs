using System;
using Microsoft.Xna.Framework;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.GameElements;

namespace TheBridge.Clock
{
    /// <summary>
    /// The state for a link in a <see cref="TheBridge.LevelObjects.PhysicalObjects.Chain"/>.
    /// </summary>
    class ChainBodyState
    {
        /// <summary>
        /// Pointer to the next state in the linked list.
        /// </summary>
        public ChainBodyState Next;

        /// <summary>
        /// The game time at which this state occurred, in ticks.
        /// </summary>
        public long TimeStamp;

        /// <summary>
        /// The position of the corresponding <see cref="TheBridge.LevelObjects.PhysicalObjects.ChainLink"/>'s body.
        /// </summary>
        public Vector2 Position;

        /// <summary>
        /// The rotation of the corresponding <see cref="TheBridge.LevelObjects.PhysicalObjects.ChainLink"/>'s body.
        /// </summary>
        public float Rotation;

        /// <summary>
        /// The linear velocity of the corresponding <see cref="TheBridge.LevelObjects.PhysicalObjects.ChainLink"/>'s body.
        /// </summary>
        public Vector2 LinearVelocity;

        /// <summary>
        /// The angular velocity of the corresponding <see cref="TheBridge.LevelObjects.PhysicalObjects.ChainLink"/>'s body.
        /// </summary>
        public float AngularVelocity;

        /// <summary>
        /// The current force of the corresponding <see cref="TheBridge.LevelObjects.PhysicalObjects.ChainLink"/>'s body.
        /// </summary>
        public Vector2 Force;

        /// <summary>
        /// The current torque of the corresponding <see cref="TheBridge.LevelObjects.PhysicalObjects.ChainLink"/>'s body.
        /// </summary>
        public float Torque;

        /// <summary>
        /// The last layer depth that the <see cref="TheBridge.LevelObjects.PhysicalObjects.ChainLink"/>'s body was at.
        /// </summary>
        public float LayerDepth;

        /// <summary>
        /// The current state of whether the <see cref="TheBridge.LevelObjects.PhysicalObjects.ChainLink"/>'s body is enabled.
        /// </summary>
        public bool Enabled;

        /// <summary>
        /// The index of the <see cref="TheBridge.LevelObjects.Gravity.EscherianTriggerRegion"/>
        /// in <see cref="TheBridge.LevelObjects.Gravity.EscherianTriggerRegion.AllRegions"/>
        /// that was applied to the corresponding <see cref="TheBridge.LevelObjects.PhysicalObjects.ChainLink"/>'s body.
        /// </summary>
        public int CorrespondingETRIndex;

        /// <summary>
        /// Recorded by Reset but not compared in Equals. A change in joint impulse alone never
        /// causes a new state to be stored.
        /// </summary>
        public Vector2 JointImpulse;

        /// <summary>
        /// Resets the state with the specified parameters.
        /// </summary>
        /// <param name="position">The position of the object.</param>
        /// <param name="rotation">The rotation of the object.</param>
        /// <param name="linearVelocity">The linear velocity of the corresponding object.</param>
        /// <param name="angularVelocity">The angular velocity of the corresponding object.</param>
        /// <param name="force">The current force of the corresponding object.</param>
        /// <param name="torque">The current torque of the corresponding object.</param>
        /// <param name="layerDepth">The last layer depth of the corresponding object.</param>
        /// <param name="enabled">Whether the corresponding object is enabled.</param>
        /// <param name="correspondingETRIndex">The index of the corresponding <see cref="TheBridge.LevelObjects.Gravity.EscherianTriggerRegion"/>.</param>
        /// <param name="jointImpulse">The impulse of the corresponding object's joint.</param>
        public void Reset(Vector2 position, float rotation, Vector2 linearVelocity, float angularVelocity, Vector2 force, float torque, float layerDepth, bool enabled, int correspondingETRIndex, Vector2 jointImpulse)
        {
            // Every field is overwritten except Next. The caller owns list linking.
            this.TimeStamp = GameClock.BacktrackNow;
            this.Position = position;
            this.Rotation = rotation;
            this.LinearVelocity = linearVelocity;
            this.AngularVelocity = angularVelocity;
            this.Force = force;
            this.Torque = torque;
            this.LayerDepth = layerDepth;
            this.Enabled = enabled;
            this.CorrespondingETRIndex = correspondingETRIndex;
            this.JointImpulse = jointImpulse;
        }

        /// <summary>
        /// Determines whether the state is the same as the state of the specified <see cref="TheBridge.LevelObjects.PhysicalObjects.Chain"/>, within a tight threshold.
        /// If the state matches the object's, it is unnecessary to store the state.
        /// </summary>
        /// <param name="chain">The <see cref="TheBridge.LevelObjects.PhysicalObjects.Chain"/> whose properties are used for the comparison.</param>
        /// <param name="chainLinkIndex">The index of the <see cref="TheBridge.LevelObjects.PhysicalObjects.ChainLink"/> within
        /// the <paramref name="chain"/>'s links array.</param>
        /// <returns></returns>
        public bool Equals(Chain chain, ref int chainLinkIndex)
        {
            // chainLinkIndex must be a valid index into chain.links; it is passed by ref but never
            // changed here. Tolerances are looser than for generic bodies: under 4 units per
            // position axis, under 0.1 rotation, and under 60 per velocity axis. Angular velocity,
            // force, torque and joint impulse are not compared, so changes in those alone are not
            // stored. Layer depth is the link's own depth when ETR checking is on, else the
            // chain-wide depth. The region index is -1 when checking is off or the link has no
            // region, and Reset callers must record it the same way.
            return
                Math.Abs(this.Position.X - chain.links[chainLinkIndex].Body.Position.X) < 4f
             && Math.Abs(this.Position.Y - chain.links[chainLinkIndex].Body.Position.Y) < 4f
             && Math.Abs(this.Rotation - chain.links[chainLinkIndex].Body.Rotation) < 0.1f
             && Math.Abs(this.LinearVelocity.X - chain.links[chainLinkIndex].Body.LinearVelocity.X) < 60f
             && Math.Abs(this.LinearVelocity.Y - chain.links[chainLinkIndex].Body.LinearVelocity.Y) < 60f
             && this.LayerDepth == (chain.EnableETRChecking ? chain.links[chainLinkIndex].LayerDepth : chain.LayerDepth)
             && this.Enabled == chain.links[chainLinkIndex].Body.Enabled
             && this.CorrespondingETRIndex
                    == (chain.EnableETRChecking ? (chain.links[chainLinkIndex].EscherianTriggerRegion == null ? -1 : chain.links[chainLinkIndex].EscherianTriggerRegion.StaticListIndex) : -1);
        }
    }
}
