/*
 * Builds a hanging chain of small dynamic boxes in the Farseer world and pins its first link to a
 * fixed world point. Depending on the constructor, the last link is joined to a moving body,
 * pinned to a second fixed point, or left free. Each frame Update applies vortex forces, records
 * or replays per-link states through the time backtracker, and enables or disables links by camera
 * range in the hub. It then refreshes layer depths from Escherian trigger regions and near the
 * connected body, and plays a bend sound. Draw stamps alternating rope sprites along the straight
 * segments between consecutive positions, from the attach point through every link to the
 * connected body.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Common;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Audio;
using TheBridge.Audio.Enums;
using TheBridge.GameElements;
using TheBridge.LevelObjects.Gravity;
using TheBridge.Levels;
using TheBridge.Levels.Hub;
using TheBridge.Mathematics;
using TheBridge.Rendering;
using TheBridge.Clock;

namespace TheBridge.LevelObjects.PhysicalObjects
{
    /// <summary>
    /// Snapshot of a body's drawable state: position, rotation, layer depth and inversion, plus
    /// player-only animation data.
    /// </summary>
    struct BodyState
    {
        public int DrawFrame;
        public bool FacingRight; // player only
        public bool Inverted;
        public float LayerDepth; // player only
        public Vector2 Position;
        public float Rotation;
        public float ContactAngle;
        public Mechanics.Enums.PlayerState State; // player only

        /// <summary>
        /// Short form for non-player bodies: state Idle, frame 0, contact angle 0, facing right.
        /// </summary>
        public BodyState(Vector2 position, float rotation, float layerDepth, bool inverted)
            :this(position, rotation, layerDepth, inverted, Mechanics.Enums.PlayerState.Idle, 0, 0, true)
        { }

        public BodyState(Vector2 position, float rotation, float layerDepth, bool inverted,
            Mechanics.Enums.PlayerState state, int drawFrame, float contactAngle, bool facingRight)
        {
            Position = position;
            Rotation = rotation;
            LayerDepth = layerDepth;
            Inverted = inverted;

            State = state;
            DrawFrame = drawFrame;
            ContactAngle = contactAngle;
            FacingRight = facingRight;
        }
    }

    class Chain : LevelObject
    {
        /// <summary>
        /// Squared radius (60 units) so it can be compared with LengthSquared without a square
        /// root; links closer than this to the connected body take its layer depth in Update.
        /// </summary>
        const float DistSqToCheckForChainLinkLayerDepth = 60 * 60;
        const float ChainLinkWidth = 10; // actually 9.3, i increased it to make the gaps will lower
        const float ChainLinkHeight = 25;  // actually 24, but i increased it to make the gaps bit smaller, i tried with 27, to do that, spacing must be zero.

        /// <summary>
        /// Sprite kinds alternated along the chain in Draw; the body-attached constructor picks the
        /// _Inv variants when the connecting body is inverted.
        /// </summary>
        readonly ImageType imageType0, imageType1;

        /// <summary>
        /// EnableETRChecking turns on per-link trigger-region layer depth lookup in Update and
        /// chooses the connected body's draw offset in Draw; ForceDrawOffset makes Draw use
        /// ForcedDrawOffset instead.
        /// </summary>
        public bool EnableETRChecking, ForceDrawOffset;
        public Vector2 ForcedDrawOffset;
        /// <summary>
        /// When true, Update skips pulling nearby link layer depths to the connected body's depth.
        /// </summary>
        public bool NeverChangeLDIfNotEnableETRChecking;
        /// <summary>
        /// Multiplies the sprite colour in Draw; Reset sets it back to 1.
        /// </summary>
        public float Transparency;

        /// <summary>
        /// Body the last link is jointed to; null for chains built by the fixed-point constructors,
        /// which several methods check before use.
        /// </summary>
        public DynamicBody connectingBody;
        /// <summary>
        /// Squared distance between the two chain ends, measured at construction.
        /// </summary>
        public float initialDS;
        public ChainLink[] links;
        /// <summary>
        /// Whether the previous Update ran while the time backtracker was active; Update compares
        /// against it to catch the start and end of a backtrack.
        /// </summary>
        bool previouslyBacktracking;
        /// <summary>
        /// Camera-range state of the connected body in the hub; starts true so the first
        /// out-of-range frame disables the links.
        /// </summary>
        bool previouslyInRange;
        /// <summary>
        /// Scratch vector reused by Draw for each sprite position.
        /// </summary>
        Vector2 tempVector;

        /// <summary>
        /// Optional vortex whose force field MaintainVortexForces applies to the links.
        /// </summary>
        public Vortex vortex;
        /// <summary>
        /// World point the first drawn segment starts from; also used by GetAngle for index 0.
        /// </summary>
        Vector2 worldAttachPoint;
        public bool DrawEvenIfNotEnabled;

        public Chain(Level level, DynamicBody connectingBody, Vector2 worldAttachPoint)
            : this(level, connectingBody, worldAttachPoint, 1f)
        { 
        }

        public Chain(Level level, DynamicBody connectingBody, Vector2 worldAttachPoint, float chainMassMultiplier)
            :this(level, connectingBody, worldAttachPoint, chainMassMultiplier, 1f)
        {
        }

        /// <summary>
        /// Lays out a chain from worldAttachPoint down to connectingBody. The chain is pinned at
        /// the top and jointed to the body at the bottom, and the last ten links can be made
        /// heavier.
        /// </summary>
        public Chain(Level level, DynamicBody connectingBody, Vector2 worldAttachPoint, float chainMassMultiplier, float additionalChainMassMultiplierForLast10)
            :base(level, connectingBody.LayerDepth - 0.001f)
        {
            ForceDrawOffset = false;
            ForcedDrawOffset = Vector2.Zero;

            // Each Body exposes Inverted, so the rope sprites match the body's orientation.
            imageType0 = connectingBody.body.Inverted ? ImageType.RopePiece0_Inv : ImageType.RopePiece0;
            imageType1 = connectingBody.body.Inverted ? ImageType.RopePiece1_Inv : ImageType.RopePiece1;

            EnableETRChecking = false;
            previouslyInRange = true;
            tempVector = new Vector2();

            this.worldAttachPoint = worldAttachPoint;
            this.connectingBody = connectingBody;
            DrawEvenIfNotEnabled = false;

            // Unit vector pointing from the body toward the attach point; subtracting multiples of
            // it moves toward the body.
            Vector2 normalVectorFromPlayerToLastLinkPosition = this.worldAttachPoint - this.connectingBody.body.Position;
            normalVectorFromPlayerToLastLinkPosition.Normalize();
            this.worldAttachPoint = this.worldAttachPoint - 8.59f * normalVectorFromPlayerToLastLinkPosition;
            float length = (this.worldAttachPoint - this.connectingBody.body.Position).Length();
            // Link count rounds up. For example, a length of 100 gives ceil(100 / 25) = 4 links,
            // and a length of 101 gives 5.
            int chainLength = (int)(System.Math.Ceiling(length / ChainLinkHeight));

            Path path = new Path();
            // Path runs from half a link below the given attach point to (chainLength - 1) link
            // heights further along. For 4 links it spans 75 units, so the link centres land 25
            // apart.
            path.Add(worldAttachPoint - 12.5f * normalVectorFromPlayerToLastLinkPosition);
            path.Add(worldAttachPoint - 12.5f * normalVectorFromPlayerToLastLinkPosition - normalVectorFromPlayerToLastLinkPosition * ChainLinkHeight * (float)(chainLength - 1));
            path.Closed = false;

            // In Farseer, CreateRectangle takes half extents, so each link is a 10 by 25 box, and
            // 12.5 below is the distance from its centre to either end.
            Vertices vertices = PolygonTools.CreateRectangle(5, 12.5f);  
            var polygonShape = new PolygonShape(vertices, 5000);
            // Creates chainLength dynamic bodies spread evenly along the path, on the connecting
            // body's gravity plane.
            var torso = PathManager.EvenlyDistributeShapesAlongPath(level.physicsSimulator, path, polygonShape, BodyType.Dynamic, chainLength, connectingBody.body.gravityPlane).ToArray();

            links = new ChainLink[torso.Length];
            for (int i = 0; i < links.Length; i++)
            {
                links[i].Body = torso[i];
                links[i].InitialPosition = torso[i].Position;
                links[i].InitialRotation = torso[i].Rotation;
                // Every link starts at the chain's own depth, set just in front of the body's
                // depth by the base call.
                links[i].LayerDepth = LayerDepth;
                links[i].Body.Mass *= chainMassMultiplier;
                // Only the final ten links (or all of them when there are ten or fewer) get the
                // extra multiplier. With 4 links, indices 0 to 3 all match, since 4 - 10 is
                // negative.
                if (i >= links.Length - 10)
                {
                    links[i].Body.Mass *= additionalChainMassMultiplierForLast10;
                }
                // Each link gets its own history of states, keyed by its index, which
                // MaintainPreviousStates pushes and pops.
                links[i].PreviousStates = new ChainBodyBacktrackStateManager(this, i);
            }

            for (int i = 0; i < torso.Length; i++)
            {
                Body body = torso[i];
                body.Inverted = connectingBody.body.Inverted;
                // Don't collide with connecting body
                for (int j = 0; j < body.FixtureList.Count; j++)
                {
                    Fixture fixture = body.FixtureList[j];
                    // In Farseer, fixtures sharing a negative collision group never collide, so
                    // links don't hit each other.
                    fixture.CollisionFilter.CollisionGroup = -2; // Has to be the same as one in the EscherianTriggerRegion class
                    for (int k = 0; k < connectingBody.body.FixtureList.Count; k++)
                    {
                        // Link fixtures are told to ignore every fixture of the connecting body,
                        // so the chain and its body never push each other apart.
                        fixture.CollisionFilter.IgnoreCollisionWith(connectingBody.body.FixtureList[k]);
                    }
                }
            }

             // Pins link 0 at its local (0, 12.5) end to the world attach point while letting it
             // rotate.
             JointFactory.CreateFixedRevoluteJoint(
                                   this.level.physicsSimulator,
                                       torso[0],
                                       new Vector2(0, 12.5f),
                                       worldAttachPoint);

            // Joins the (0, 12.5) end of each link to the (0, -12.5) end of the link before it.
            // Link 0 has no such joint, so its Joint and InitialJointImpulse stay default.
            for (int i = 1; i < torso.Length; ++i)
             {
                 RevoluteJoint joint = new RevoluteJoint(torso[i], torso[i - 1],
                                     new Vector2(0, 12.5f),
                                     new Vector2(0, -12.5f));
                 joint.CollideConnected = false;

                 this.level.physicsSimulator.AddJoint(joint);

                 links[i].Joint = joint;
                 // Impulse recorded right after creation, kept per link next to its initial
                 // position and rotation.
                 links[i].InitialJointImpulse = joint._impulse;
             }

            // The last link's (0, -12.5) end is joined to the connecting body's origin.
            RevoluteJoint joint2 = new RevoluteJoint(torso[torso.Length - 1], connectingBody.body,
                 new Vector2(0, -12.5f),
                 Vector2.Zero);
             joint2.CollideConnected = false;
             this.level.physicsSimulator.AddJoint(joint2);

            initialDS = (worldAttachPoint - this.connectingBody.body.Position).LengthSquared();
            // The body gets strong angular and moderate linear damping, and every link copies
            // those values below, so the whole chain settles together.
            this.connectingBody.body.AngularDamping = 8f;
            this.connectingBody.body.LinearDamping = 0.8f;

            for (int i = 0; i < torso.Length; i++)
            {
                Body b = torso[i];
                b.LinearDamping = this.connectingBody.body.LinearDamping;
                b.AngularDamping = this.connectingBody.body.AngularDamping;
            }

            NeverChangeLDIfNotEnableETRChecking = false;
         }

        public Chain(Level level, float layerDepth, Vector2 worldAttachPointA,
            Vector2 intermediateWorldPoint, Vector2 worldAttachPointB)
            : this(level, layerDepth, worldAttachPointA,
            intermediateWorldPoint, worldAttachPointB, 1f)
        {
        }

        /// <summary>
        /// Builds a chain fixed at both ends, running from worldAttachPointA toward
        /// intermediateWorldPoint and, if that differs from worldAttachPointB, on to B. The links
        /// of both legs are counted and spread along one path.
        /// </summary>
        public Chain(Level level, float layerDepth, Vector2 worldAttachPointA,
            Vector2 intermediateWorldPoint, Vector2 worldAttachPointB, float chainMassMultiplier)
            :base(level, layerDepth)
        {
            ForceDrawOffset = false;
            ForcedDrawOffset = Vector2.Zero;

            imageType0 = ImageType.RopePiece0;
            imageType1 = ImageType.RopePiece1;

            worldAttachPoint = worldAttachPointA;

            EnableETRChecking = false;
            previouslyInRange = true;
            tempVector = new Vector2();

            // Unit vector pointing from the intermediate point toward A; the first leg is sized
            // from A, shifted 8.59 toward the intermediate point.
            Vector2 normalVectorFromSecondHookToFirstHook = worldAttachPointA - intermediateWorldPoint;
            normalVectorFromSecondHookToFirstHook.Normalize();
            worldAttachPointA = worldAttachPointA - 8.59f * normalVectorFromSecondHookToFirstHook;

            float length = (worldAttachPointA - intermediateWorldPoint).Length();
            int chainLength = (int)(System.Math.Ceiling(length / ChainLinkHeight));

            Path path = new Path();
            path.Add(worldAttachPointA - 12.5f * normalVectorFromSecondHookToFirstHook);
            path.Add(worldAttachPointA - 12.5f * normalVectorFromSecondHookToFirstHook - normalVectorFromSecondHookToFirstHook * ChainLinkHeight * (float)(chainLength - 1));

            // When the intermediate point equals B the path keeps two points and the chain is one
            // straight leg.
            if (!intermediateWorldPoint.Equals(worldAttachPointB))
            {
                // Reused for the second leg: now the unit vector from B toward the intermediate
                // point, so subtracting moves toward B.
                normalVectorFromSecondHookToFirstHook = intermediateWorldPoint - worldAttachPointB;
                normalVectorFromSecondHookToFirstHook.Normalize();
                intermediateWorldPoint = intermediateWorldPoint - 8.59f * normalVectorFromSecondHookToFirstHook;

                length = (intermediateWorldPoint - worldAttachPointB).Length();
                int chainLengthOther = (int)(System.Math.Ceiling(length / ChainLinkHeight));
                chainLength += chainLengthOther;
                // Adds a third path point about half a link plus (chainLengthOther - 1) link
                // heights past the shifted intermediate point, toward B. chainLength now counts
                // both legs, so the links spread over the whole bent path.
                path.Add(intermediateWorldPoint - 12.5f * normalVectorFromSecondHookToFirstHook - normalVectorFromSecondHookToFirstHook * ChainLinkHeight * (float)(chainLengthOther - 1));
            }

            path.Closed = false;

            Vertices vertices = PolygonTools.CreateRectangle(5, 12.5f);
            var polygonShape = new PolygonShape(vertices, 5000f);
            // This constructor never assigns connectingBody, so the links are created on
            // GravityPlane.Normal.
            var torso = PathManager.EvenlyDistributeShapesAlongPath(level.physicsSimulator, path, polygonShape, BodyType.Dynamic, chainLength, connectingBody == null ? GravityPlane.Normal : connectingBody.body.gravityPlane).ToArray();

            links = new ChainLink[torso.Length];
            for (int i = 0; i < links.Length; i++)
            {
                links[i].Body = torso[i];
                links[i].InitialPosition = torso[i].Position;
                links[i].InitialRotation = torso[i].Rotation;
                links[i].LayerDepth = LayerDepth;
                links[i].Body.Mass *= chainMassMultiplier;

                links[i].PreviousStates = new ChainBodyBacktrackStateManager(this, i);
            }
            
            // All link fixtures join collision group -2, so links in this chain don't collide with
            // each other.
            for (int i = 0; i < torso.Length; i++)
            for (int j = 0; j < torso[i].FixtureList.Count; j++)
            torso[i].FixtureList[j].CollisionFilter.CollisionGroup = -2; // Has to be the same as one in the EscherianTriggerRegion class
          
            JointFactory.CreateFixedRevoluteJoint(
                                   this.level.physicsSimulator,
                                       torso[0],
                                       new Vector2(0, 12.5f),
                                       worldAttachPointA);

            // Unlike the body-attached chain, the last link's (0, -12.5) end is pinned to the
            // fixed world point B instead of a body.
            JointFactory.CreateFixedRevoluteJoint(
                                   this.level.physicsSimulator,
                                        torso[torso.Length - 1],
                                       new Vector2(0, -12.5f),
                                       worldAttachPointB);

            for (int i = 1; i < torso.Length; ++i)
            {
                RevoluteJoint joint = new RevoluteJoint(torso[i], torso[i - 1],
                                    new Vector2(0, 12.5f),
                                    new Vector2(0, -12.5f));
                joint.CollideConnected = false;

                this.level.physicsSimulator.AddJoint(joint);

                links[i].Joint = joint;
                links[i].InitialJointImpulse = joint._impulse;
            }

            // Squared distance between the two shifted end points.
            initialDS =
                (worldAttachPointA - worldAttachPointB).LengthSquared();

            for (int i = 0; i < torso.Length; i++)
            {
                Body b = torso[i];
                b.LinearDamping = 0.8f;
                b.AngularDamping = 8f;
            }

            NeverChangeLDIfNotEnableETRChecking = false;
        }

        public Chain(Level level, float layerDepth, Vector2 worldAttachPointA,
            Vector2 nonStaticEndPoint)
            : this(level, layerDepth, worldAttachPointA,
            nonStaticEndPoint, 1f)
        {
        }

        public Chain(Level level, float layerDepth, Vector2 worldAttachPointA,
            Vector2 nonStaticEndPoint, float chainMassMultiplier)
            : this(level, layerDepth, worldAttachPointA,
            nonStaticEndPoint, chainMassMultiplier, GravityPlane.Normal)
        { 
        }

        /// <summary>
        /// Builds a chain pinned only at worldAttachPointA, laid out toward nonStaticEndPoint, with
        /// the last link left free on the given gravity plane. Its links use density 1 where the
        /// other constructors use 5000.
        /// </summary>
        public Chain(Level level, float layerDepth, Vector2 worldAttachPointA,
            Vector2 nonStaticEndPoint, float chainMassMultiplier, GravityPlane gravityPlane)
            : base(level, layerDepth)
        {
            ForceDrawOffset = false;
            ForcedDrawOffset = Vector2.Zero;

            imageType0 = ImageType.RopePiece0;
            imageType1 = ImageType.RopePiece1;

            worldAttachPoint = worldAttachPointA;

            EnableETRChecking = false;
            previouslyInRange = true;
            tempVector = new Vector2();

            // Unit vector from the free end toward A; A is pulled 8.59 toward the free end before
            // the length is measured.
            Vector2 normalVectorFromSecondHookToFirstHook = worldAttachPointA - nonStaticEndPoint;
            normalVectorFromSecondHookToFirstHook.Normalize();
            worldAttachPointA = worldAttachPointA - 8.59f * normalVectorFromSecondHookToFirstHook;

            float length = (worldAttachPointA - nonStaticEndPoint).Length();
            int chainLength = (int)(System.Math.Ceiling(length / ChainLinkHeight));

            Path path = new Path();
            path.Add(worldAttachPointA - 12.5f * normalVectorFromSecondHookToFirstHook);
            path.Add(worldAttachPointA - 12.5f * normalVectorFromSecondHookToFirstHook - normalVectorFromSecondHookToFirstHook * ChainLinkHeight * (float)(chainLength - 1));
            path.Closed = false;

            Vertices vertices = PolygonTools.CreateRectangle(5, 12.5f);
            var polygonShape = new PolygonShape(vertices, 1f);
            var torso = PathManager.EvenlyDistributeShapesAlongPath(level.physicsSimulator, path, polygonShape, BodyType.Dynamic, chainLength, gravityPlane).ToArray();

            links = new ChainLink[torso.Length];
            for (int i = 0; i < links.Length; i++)
            {
                links[i].Body = torso[i];
                links[i].InitialPosition = torso[i].Position;
                links[i].InitialRotation = torso[i].Rotation;
                links[i].LayerDepth = LayerDepth;
                links[i].Body.Mass *= chainMassMultiplier;

                links[i].PreviousStates = new ChainBodyBacktrackStateManager(this, i);
            }

            for (int i = 0; i < torso.Length; i++)
                for (int j = 0; j < torso[i].FixtureList.Count; j++)
                    torso[i].FixtureList[j].CollisionFilter.CollisionGroup = -2; // Has to be the same as one in the EscherianTriggerRegion class

            // Only the first link is pinned; no joint holds the far end.
            JointFactory.CreateFixedRevoluteJoint(
                                   this.level.physicsSimulator,
                                       torso[0],
                                       new Vector2(0, 12.5f),
                                       worldAttachPointA);

            for (int i = 1; i < torso.Length; ++i)
            {
                RevoluteJoint joint = new RevoluteJoint(torso[i], torso[i - 1],
                                    new Vector2(0, 12.5f),
                                    new Vector2(0, -12.5f));
                joint.CollideConnected = false;

                this.level.physicsSimulator.AddJoint(joint);

                links[i].Joint = joint;
                links[i].InitialJointImpulse = joint._impulse;
            }

            initialDS =
                (worldAttachPointA - nonStaticEndPoint).LengthSquared();

            for (int i = 0; i < torso.Length; i++)
            {
                Body b = torso[i];
                b.LinearDamping = 0.8f;
                b.AngularDamping = 8f;
            }

            NeverChangeLDIfNotEnableETRChecking = false;
        }

        /// <summary>
        /// Restores each link, then makes the end links ignore all other bodies, turns the chain
        /// back on and clears the backtrack flag.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            for (int i = 0; i < links.Length; i++)
                links[i].Reset();

            // Guards the links[0] and last-link access for an empty chain.
            if (links.Length > 0)
            {
                // Initial collision
                for (int fixtureIndex = 0; fixtureIndex < level.physicsSimulator.BodyList.Count; fixtureIndex++)
                {
                    // Loops over every body in the simulator, though the counter is named
                    // fixtureIndex.
                    var body = level.physicsSimulator.BodyList[fixtureIndex];
                    for (int i = 0; i < links[0].Body.FixtureList.Count; i++)
                    {
                        var f = links[0].Body.FixtureList[i];
                        for (int j = 0; j < body.FixtureList.Count; j++)
                        {
                            var b = body.FixtureList[j];
                            // Ignoring is set on both fixtures of each pair, so the first link
                            // collides with nothing that existed in the world at reset time.
                            f.CollisionFilter.IgnoreCollisionWith(b);
                            b.CollisionFilter.IgnoreCollisionWith(f);
                        }
                    }

                    // Same for the last link; when the chain has one link this repeats the pass
                    // above.
                    for (int i = 0; i < links[links.Length - 1].Body.FixtureList.Count; i++)
                    {
                        var f = links[links.Length - 1].Body.FixtureList[i];
                        for (int j = 0; j < body.FixtureList.Count; j++)
                        {
                            var b = body.FixtureList[j];
                            f.CollisionFilter.IgnoreCollisionWith(b);
                            b.CollisionFilter.IgnoreCollisionWith(f);
                        }
                    }
                }
            }

            Transparency = 1;
            // Re-enables all link bodies, undoing any hub out-of-range disable.
            Enable();
            previouslyBacktracking = false;
        }

        /// <summary>
        /// Order matters: vortex forces are applied before the state history step, and the
        /// backtrack flag is read before MaintainPreviousStates overwrites it.
        /// </summary>
        public override void Update()
        {
            base.Update();
            MaintainVortexForces();
            // Captures last frame's state, because MaintainPreviousStates sets
            // previouslyBacktracking to this frame's state.
            bool wasBacktracking = previouslyBacktracking;
            MaintainPreviousStates();
            // Only in the hub world with a connected body: links turn off when the body leaves
            // camera range and back on when it returns, and each change happens once per crossing.
            if (this.level is HubWorld && connectingBody != null)
            {
                if (!previouslyInRange && level.camera.IsInRange(connectingBody.body.Position))
                {
                    previouslyInRange = true;
                    Enable();
                }
                else if (previouslyInRange && !level.camera.IsInRange(connectingBody.body.Position))
                {
                    previouslyInRange = false;
                    Disable();
                }
            }

            // BACKTRACKING
            if (!TimeBacktracker.IsActive())
            {
                // First frame after a backtrack ends: bodies disabled during playback are turned
                // on again and each link resets its stored previous angle.
                if (wasBacktracking)
                {
                    for (int i = 0; i < links.Length; i++)
                    {
                        var link = links[i];
                        link.Body.Enabled = true;
                        link.ResetPreviousAngleAfterBacktrack();
                    }
                }
                // Angles and bend sounds are only processed while time runs forward.
                UpdateAnglesAndBendSounds();
                previouslyBacktracking = false;
            }
            else
            {
                // On the first backtracking frame all link bodies are disabled, so the physics
                // step doesn't fight the positions being replayed.
                if (!wasBacktracking)
                    for (int i = 0; i < links.Length; i++)
                        links[i].Body.Enabled = false;

                previouslyBacktracking = true;
            }

            if (EnableETRChecking)
            {
                for (int i = 0; i < links.Length; i++)
                {
                    Vector2 pos = links[i].Body.Position;

                    // A link still inside its cached region keeps it and its layer depth, so no
                    // search runs.
                    if (links[i].EscherianTriggerRegion != null && links[i].EscherianTriggerRegion.IsInsideRegion(ref pos))
                        continue;

                    // Otherwise the cache is cleared and the first region in AllRegions containing
                    // the link is taken. If none contains it, the link keeps its current layer
                    // depth.
                    links[i].EscherianTriggerRegion = null;
                    for (int j = 0; j < EscherianTriggerRegion.AllRegions.Count; j++)
                    {
                        var r = EscherianTriggerRegion.AllRegions[j];
                        if (r.IsInsideRegion(ref pos))
                        {
                            links[i].EscherianTriggerRegion = r;
                            break;
                        }
                    }
                    if (links[i].EscherianTriggerRegion != null)
                        links[i].LayerDepth = links[i].EscherianTriggerRegion.LayerDepth;
                }
            }
           
            // make chain link LD same as the player LD to make it look smoother cause the starting LD might be deeper,
            // if every LD, but the first chain link, is changing to player LD, then the first chain link should behave normal, no need to look smoother
            if (connectingBody != null && !NeverChangeLDIfNotEnableETRChecking)
                for (int i = 0; i < links.Length; i++)
                    if (links[i].LayerDepth >= connectingBody.LayerDepth)
                        if ((links[i].Body.Position - connectingBody.body.Position).LengthSquared() <= DistSqToCheckForChainLinkLayerDepth)
                            links[i].LayerDepth = connectingBody.LayerDepth - 0.0001f;
        }

        /// <summary>
        /// Finds the interior link whose angle changed most while its velocity also changed a lot,
        /// and plays one chain sound scaled by that change at its position.
        /// </summary>
        void UpdateAnglesAndBendSounds()
        {
            float maxDelta = -1;
            Vector2 pos = new Vector2();
            // End links are skipped because the angle calculation needs a neighbour on each side;
            // chains with fewer than three links play nothing.
            for (int i = 1; i < links.Length - 1; i++)
            {
                // velocity between last instances are different, which means it is been affected by the forces,
                // which means it is very likely that it will bend, because of the forces applied
                bool lastVelocityAndVelocityIsDifferent = (links[i].Body.LinearVelocity - links[i].PreviousVelocity).LengthSquared() > 100;
                links[i].CalculateAngleAndStorePreviousValues(ref links[i - 1], ref links[i + 1]);

                if (lastVelocityAndVelocityIsDifferent)
                {
                    var delta = System.Math.Abs(links[i].Angle - links[i].PreviousAngle);
                    if (delta > maxDelta)
                    {
                        maxDelta = delta;
                        pos = links[i].Body.Position;
                    }
                }
            }

            // maxDelta starts at -1, so if no link qualified it stays negative and no sound plays.
            // Otherwise the raw change must exceed 0.015 to be heard.
            maxDelta -= 0.005f;
            if (maxDelta > 0.01f && GameWorld.IsRunningSmoothly())
            {
                // Example: raw change 0.105 becomes 0.1, giving volume 0.5 * 0.1 = 0.05 times the
                // camera's relative volume. The clamp caps the base volume at 0.1.
                float temp = 0.5f * MathHelper.Clamp(maxDelta, 0, 0.2f) * level.camera.GetRelativeVolume(ref pos);
                if (temp > 0)
                    GameWorld.audioManager.PlaySound(false, SoundType.Chain, temp, (float)level.random.NextDouble() * 0.06f - 0.03f, level.camera.GetHorizontalPan(ref pos));
            }
        }

        /// <summary>
        /// Inside an active vortex, links drop gravity and get the vortex force scaled by their
        /// mass. When the vortex acted or the connected body touches regions, the other links are
        /// pushed against gravity.
        /// </summary>
        public void MaintainVortexForces()
        {
            if (vortex != null)
            {
                bool hasApplied = false;
                for (int i = 0; i < links.Length; i++)
                {
                    var link = links[i];
                    var pos = link.Body.Position;
                    if (vortex.IsOn && vortex.IsInsideRegion(ref pos))
                    {
                        // IgnoreGravity is reset to false for every link outside the vortex or
                        // while it is off, so turning the vortex off restores normal falling.
                        link.Body.IgnoreGravity = true;
                        // GetForce is multiplied by mass, so it acts as an acceleration and light
                        // and heavy links move alike.
                        link.Body.ApplyForce(vortex.GetForce(pos, link.Body.LinearVelocity) * link.Body.Mass);
                        hasApplied = true;
                    }
                    else
                        link.Body.IgnoreGravity = false;
                }

                // Only with a connected body; triggered by any vortex push this frame or by the
                // body currently having intersecting region points.
                if (connectingBody != null && (hasApplied || connectingBody.intersectingRegions.WorldPoints.Count > 0))
                {
                    Vector2 gravity = level.physicsSimulator.Gravity[(int)connectingBody.body.gravityPlane];
                    gravity.Normalize();
                    // Force opposite to the body's gravity plane direction, 425 times link 0's
                    // mass, applied equally to every link outside the vortex region. The region
                    // test here doesn't check IsOn.
                    gravity = -425f * gravity * links[0].Body.Mass;

                    for (int i = 0; i < links.Length; i++)
                    {
                        var link = links[i];
                        var pos = link.Body.Position;
                        if (!vortex.IsInsideRegion(ref pos))
                        {
                            link.Body.ApplyForce(ref gravity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing until the time backtracker is initialised. After that, each link records a
        /// state per forward frame and replays one per backtracking frame.
        /// </summary>
        void MaintainPreviousStates()
        {
            if (!TimeBacktracker.HasInitiallized)
                return;

            if (!TimeBacktracker.IsActive())
            {
                for (int i = 0; i < links.Length; i++)
                    links[i].PreviousStates.Push();

                previouslyBacktracking = false;
            }
            else
            {
                for (int i = 0; i < links.Length; i++)
                    links[i].PreviousStates.PopAndSet();

                previouslyBacktracking = true;
            }
        }

        /// <summary>
        /// Makes every link and the connected body ignore the given body, setting the filter on
        /// both fixtures of each pair; ResetCollision undoes the same pairs.
        /// </summary>
        public void IgnoreCollision(Body body)
        {
            for (int i = 0; i < links.Length; i++)
            {
                var l = links[i];
                for (int j = 0; j < l.Body.FixtureList.Count; j++)
                {
                    var f = l.Body.FixtureList[j];
                    for (int k = 0; k < body.FixtureList.Count; k++)
                    {
                        var fb = body.FixtureList[k];
                        f.CollisionFilter.IgnoreCollisionWith(fb);
                        fb.CollisionFilter.IgnoreCollisionWith(f);
                    }
                }
            }
            if (connectingBody != null)
            {
                for (int i = 0; i < connectingBody.body.FixtureList.Count; i++)
                {
                    var f = connectingBody.body.FixtureList[i];
                    for (int j = 0; j < body.FixtureList.Count; j++)
                    {
                        var fb = body.FixtureList[j];
                        f.CollisionFilter.IgnoreCollisionWith(fb);
                        fb.CollisionFilter.IgnoreCollisionWith(f);
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of IgnoreCollision: restores collision between each link and the connected body
        /// on one side and every fixture of the given body on the other.
        /// </summary>
        public void ResetCollision(Body body)
        {

            for (int i = 0; i < links.Length; i++)
            {
                var l = links[i];
                for (int j = 0; j < l.Body.FixtureList.Count; j++)
                {
                    var f = l.Body.FixtureList[j];
                    for (int k = 0; k < body.FixtureList.Count; k++)
                    {
                        var fb = body.FixtureList[k];
                        f.CollisionFilter.RestoreCollisionWith(fb);
                        fb.CollisionFilter.RestoreCollisionWith(f);
                    }
                }
            }
            if (connectingBody != null)
            {
                for (int i = 0; i < connectingBody.body.FixtureList.Count; i++)
                {
                    var f = connectingBody.body.FixtureList[i];
                    for (int j = 0; j < body.FixtureList.Count; j++)
                    {
                        var fb = body.FixtureList[j];
                        f.CollisionFilter.RestoreCollisionWith(fb);
                        fb.CollisionFilter.RestoreCollisionWith(f);
                    }
                }
            }
        }

        /// <summary>
        /// Enables or disables only the link bodies; the connected body is left as it is.
        /// </summary>
        public void Enable()
        {
            for (int i = 0; i < links.Length; i++)
            {
                links[i].Body.Enabled = true;
            }
        }

        public void Disable()
        {
            for (int i = 0; i < links.Length; i++)
            {
                links[i].Body.Enabled = false;
            }
        }

        /// <summary>
        /// Angle for the segment ending at index: 0 runs from the attach point to link 0,
        /// links.Length runs from the last link to the connected body, and anything else runs
        /// between links index - 1 and index. A quarter turn is added to RotationHelper's angle.
        /// </summary>
        float GetAngle(int index)
        {
            var p1 = index == 0 ? worldAttachPoint : links[index - 1].Body.Position;
            // The links.Length case reads connectingBody, so it's only called when one exists.
            var p2 = index == links.Length ? connectingBody.body.Position : links[index].Body.Position;

            return MathHelper.PiOver2 + RotationHelper.Vector2ToAngle(p2.X - p1.X, p2.Y - p1.Y);
        }

        public override void Draw()
        {
            base.Draw();

            // Hidden while link 0 is disabled, for example after Disable or during backtracking,
            // unless DrawEvenIfNotEnabled is set.
            if (!links[0].Body.Enabled && !DrawEvenIfNotEnabled)
                return;

            // Draw types and offsets

            float layerDepth = links[0].LayerDepth;
            // Offset priority: the forced offset, then the connected body's offset when trigger
            // checking is on, then 30% of the global perspective offset.
            Vector2 drawOffset = ForceDrawOffset ? ForcedDrawOffset :
                                 (EnableETRChecking && connectingBody != null ? connectingBody.drawOffset :
                                 0.3f * PerspectiveFinder.GetOffsetVector());
            // Shared across all segments, so the two sprite kinds keep alternating where one
            // segment meets the next.
            bool drawingType0 = true;

            // While the game isn't running smoothly and no cinematic camera runs, type-1 pieces
            // are skipped, roughly halving the sprites drawn.
            bool drawType1Now = !GameWorld.IsRunningSmoothly() && level.camera != null && !level.camera.IsCinematicCameraRunning();

            if (connectingBody != null)
            {
                // Step gives one piece per 10 units of segment length. For a 30-unit gap, f = 0,
                // 0.33 and 0.67 give about three pieces; a zero-length gap gives one piece,
                // because the step becomes infinite.
                float increment0 = ChainLinkWidth / (worldAttachPoint - links[0].Body.Position).Length();
                for (float f = 0; f < 1; f += increment0)
                {
                    if (drawingType0 || !drawType1Now)
                    {
                        tempVector.X = MathHelper.Lerp(worldAttachPoint.X, links[0].Body.Position.X, f);
                        tempVector.Y = MathHelper.Lerp(worldAttachPoint.Y, links[0].Body.Position.Y, f);

                        Drawer.Draw(TextureStatic.Get(drawingType0 ? imageType0 : imageType1),
                            tempVector + drawOffset,
                            TextureStatic.GetClipRectangle(drawingType0 ? imageType0 : imageType1, 0), Color.White * Transparency, GetAngle(0),
                            TextureStatic.GetOrigin(drawingType0 ? imageType0 : imageType1, 0), 0.25f,
                            SpriteEffects.None, layerDepth + (drawingType0 ? 0 : 2.5e-05f));
                    }
                    layerDepth -= 1e-05f;
                    drawingType0 = !drawingType0;
                }
            }

            for (int i = 1; i < links.Length; i++)
            {
                // Each link segment restarts from that link's own layer depth, so trigger-region
                // and near-body depth changes show up per segment.
                layerDepth = links[i].LayerDepth;
                // Fixed step for link-to-link segments: f = 0, 0.359 and 0.718 give three pieces
                // per pair before f passes 1.
                float increment = 0.35885137f;
                for (float f = 0; f < 1; f += increment)
                {
                    if (drawingType0 || !drawType1Now)
                    {
                        tempVector.X = MathHelper.Lerp(links[i - 1].Body.Position.X, links[i].Body.Position.X, f);
                        tempVector.Y = MathHelper.Lerp(links[i - 1].Body.Position.Y, links[i].Body.Position.Y, f);

                        Drawer.Draw(TextureStatic.Get(drawingType0 ? imageType0 : imageType1),
                            tempVector + drawOffset,
                            TextureStatic.GetClipRectangle(drawingType0 ? imageType0 : imageType1, 0), Color.White * Transparency, GetAngle(i),
                            TextureStatic.GetOrigin(drawingType0 ? imageType0 : imageType1, 0), 0.25f,
                            SpriteEffects.None, layerDepth + (drawingType0 ? 0 : 2.5e-05f));
                    }
                    layerDepth -= 1e-05f;
                    drawingType0 = !drawingType0;
                }
            }

            // The closing segment is drawn only while the connected body is enabled. It continues
            // the depth left after the last link segment.
            if (connectingBody != null && connectingBody.body.Enabled)
            {
                float increment1 = ChainLinkWidth / (links[links.Length - 1].Body.Position - connectingBody.body.Position).Length();
                for (float f = 0; f < 1; f += increment1)
                {
                    if (drawingType0 || !drawType1Now)
                    {
                        tempVector.X = MathHelper.Lerp(links[links.Length - 1].Body.Position.X, connectingBody.body.Position.X, f);
                        tempVector.Y = MathHelper.Lerp(links[links.Length - 1].Body.Position.Y, connectingBody.body.Position.Y, f);

                        Drawer.Draw(TextureStatic.Get(drawingType0 ? imageType0 : imageType1),
                            tempVector + drawOffset,
                            TextureStatic.GetClipRectangle(drawingType0 ? imageType0 : imageType1, 0), Color.White * Transparency, GetAngle(links.Length),
                            TextureStatic.GetOrigin(drawingType0 ? imageType0 : imageType1, 0), 0.25f,
                            SpriteEffects.None, layerDepth + (drawingType0 ? 0 : 2.5e-05f));
                    }
                    layerDepth -= 1e-05f;
                    drawingType0 = !drawingType0;
                }
            }
        }
    }
}
