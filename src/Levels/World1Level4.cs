/*
 * Builds one level on a Farseer physics world and runs its per-frame rules. The constructor
 * scripts an opening camera flight, fills the shared object lists through the Add* overrides, then
 * calls Reset. With GameWorld.EnableDarkWorlds set, the key gets its own gravity plane and rain,
 * and the level ends once the key leaves the camera's circle. Otherwise an uncollected
 * CourtyardSky wisp turns on wisp mode: Reset sets the game clock to InitialBacktrackTime and
 * pushes a hard-coded fall-and-landing history onto the player's backtrack stacks, and Update
 * switches the top kill regions and the camera bound as that clock moves.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Common;
using TheBridge.Cameras;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Input;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Levels.Enums;
using TheBridge.Mathematics.AreaRegions;
using TheBridge.Rendering;
using TheBridge.Screens;
using TheBridge.WispManagement;

namespace TheBridge.Levels
{
    /// <summary>
    /// Every Add* override calls its base version first and then appends this level's objects to
    /// the LevelObjects, PhysicalBodies and DynamicBodies lists. The fields keep the few objects
    /// that later code must reach again: the ball, key, goal, tree, tree-top body and the three top
    /// kill regions. This lets Reset re-apply collision rules and Update switch regions without
    /// searching those lists. The builders depend on each other's results, so the constructor's
    /// call order is part of the contract.
    /// </summary>
    class World1Level4 : LevelBase
    {
        /// <summary>
        /// The base receives the level title, 0.0075 and a gravity direction of (0, 1). The same
        /// 0.0075 is the upper target Update eases rotationSpeedCap toward. The steps must run in
        /// this order. The goal must exist before the key that is handed it. Static platforms must
        /// exist before the dark-world rain scans PhysicalBodies. Reset must come last, because it
        /// dereferences the ball, key, tree and tree-top body without checking the tree.
        /// </summary>
        public World1Level4()
            : base(LevelTitle.World1Level4, 0.0075f, new Vector2(0.0f, 1.0f))
        {
            // This StopThread pairs with the ResumeThread that is the constructor's last step, so
            // all object creation happens between them. Reset, called in between, opens and closes
            // its own Stop/Resume pair inside this one.
            ShadowDisplay.StopThread();
            // The camera starts centred on (943.625, 622.9997), which is also where the last
            // cinematic frame ends. Its 1500 matches the bounding radius Update restores while
            // wisp mode keeps the top kill regions on.
            camera = new GameCamera(new Vector2(943.625f, 622.9997f), 1500.0f);
            camera.CustomViewportMultiplier = 0.53333336f;
            // Each Add appends one camera frame: a target point, then three numbers. The first
            // three frames all target (1691, 506), the same point the goal doorway is built at in
            // AddGoal. They differ only in the last value (0, 0.5, 0.25), so the camera holds on
            // the doorway across them.
            camera.cinematics.Add(new Vector2(1691, 506), 0.0f, 2.0f, 0.0f);
            camera.cinematics.Add(new Vector2(1691, 506), 0.0f, 2.0f, 0.5f);
            // Count is read after two frames have been added, so it is 2. It points at the frame
            // added on the next line, provided frames are counted from zero in insertion order.
            // Moving this line up or down shifts which frame the door unlock is tied to.
            camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
            camera.cinematics.Add(new Vector2(1691, 506), 0.0f, 2.0f, 0.25f);
            // These two frames target BoxStatic.FromGridPosition(5, 6.1f), the exact spot
            // AddNonStaticBlocks uses for the DeathBall. If the ball is moved, these frames must
            // move with it or the camera will look at empty space.
            camera.cinematics.Add(BoxStatic.FromGridPosition(5, 6.1f), 0.0f, 2.0f, 1);
            camera.cinematics.Add(BoxStatic.FromGridPosition(5, 6.1f), 0.0f, 2.0f, 1.1f);
            // Two frames hold on (324.8544, 982.88); again only the last value differs between
            // them (0.8, then 1.65).
            camera.cinematics.Add(new Vector2(324.8544f, 982.88f), 0.0f, 2.0f, 0.8f);
            camera.cinematics.Add(new Vector2(324.8544f, 982.88f), 0.0f, 2.0f, 1.65f);
            // This frame targets (251.075, 556.1727). That is the point where the seeded wisp-mode
            // history settles, and it lies next to PlayerStartPosition (251.1151, 556.1743). This
            // frame's third value is 2.5 instead of the 2.0 used before.
            camera.cinematics.Add(new Vector2(251.075f, 556.1727f), 0.0f, 2.5f, 1.5f);
            // The final frame returns to the camera's starting centre (943.625, 622.9997) with a
            // third value of 0.5563637. The flight therefore ends on the same view the camera was
            // built with.
            camera.cinematics.Add(new Vector2(943.625f, 622.9997f), 0.0f, 0.5563637f, 1.5f);
            // The script runs only after every frame is queued. Adding frames after Run is not
            // part of this sequence.
            camera.cinematics.Run();
            // This flag is set false only here, so Update's one-time clock assignment in wisp mode
            // fires on the first wisp-mode update of this instance and never again, even across
            // Reset calls.
            previouslyInCinematics = false;
            background = new BackgroundManager(this, ImageType.BackgroundValley);
            this.wispMode = false;
            // Wisp mode needs both conditions: dark worlds off and the CourtyardSky wisp not yet
            // picked up. Reset recomputes the same expression, so the two places must be kept
            // identical.
            if (!GameWorld.EnableDarkWorlds && !WispManager.HasPickedUpWisp(WispType.CourtyardSky))
            {
                this.wispMode = true;
                // The wisp is placed at (826, -1567) with 0.9 as its second argument. It is added
                // only in the branch that turns wisp mode on, so dark-world runs and repeat visits
                // after pickup never create it.
                LevelObjects.Add(
                    new Wisp(this, 0.9f,
                        new Vector2(826.0f, -1567.0f),
                        WispType.CourtyardSky));
            }
            // AddGoal runs before the other builders because AddNonStaticBlocks passes the goal
            // field into the Key constructor; without it the key would receive null.
            AddGoal();
            SetPlayerSpawnPoint();

            // AddStaticPlatforms must precede AddNonStaticBlocks. The dark-world rain registers
            // only the static bodies already present in PhysicalBodies, so platforms added later
            // would not collide with rain.
            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddAdditionalLevelObjects();

            // Reset is the final setup step. It wires collision ignores among player, ball and
            // key, sets up the tree, and in wisp mode sets the clock and seeds the backtrack
            // stacks.
            Reset();

            // The song is loaded under the key "Wizardtorium" and then played by that same key, so
            // the two string literals must match.
            GameWorld.audioManager.LoadSong("Wizardtorium", @"Music\Wizardtorium");
            GameWorld.audioManager.SongPlay("Wizardtorium", true);
            // MakeBasicPhysics is called after Reset has finished, so whatever settings it applies
            // are in place for the first Update rather than during object creation.
            FarseerPhysics.Settings.MakeBasicPhysics();
            ShadowDisplay.ResumeThread();
        }

        /// <summary>
        /// The base goal setup runs first, then a single Goal is created and stored in the goal
        /// field before being added to LevelObjects. The field is needed later by the Key.
        /// </summary>
        public override void AddGoal()
        {
            base.AddGoal();
            // The doorway sits at (1691, 506), matching the first three cinematic frames. The
            // target level comes from LevelManager.GetNextLevel for this level's title, so this
            // class names no successor itself.
            goal = new Goal(this, new Vector2(1691, 506),
                0.0f, 0.2301f,
                LevelManager.GetNextLevel(levelTitle),
                ImageType.Doorway, false);
            LevelObjects.Add(goal);
        }

        /// <summary>
        /// Creates the movable hazard and the key. The key's position, rotation, gravity plane and
        /// extra scenery depend on GameWorld.EnableDarkWorlds. Both objects go into DynamicBodies,
        /// and Reset later makes the player and key ignore collisions with them.
        /// </summary>
        public override void AddNonStaticBlocks()
        {
            base.AddNonStaticBlocks();
            // The ball is placed at grid (5, 6.1) on the Normal gravity plane, the same point the
            // camera's fourth and fifth cinematic frames target. Its depth of 0.50001 equals the
            // key's.
            ball = new DeathBall(this, 0.50001f, BoxStatic.FromGridPosition(5, 6.1f),
                0, GravityPlane.Normal);
            DynamicBodies.Add(ball);
            // The chain ties the ball to an anchor at grid (5, 2.55), in the same grid column as
            // the ball at (5, 6.1).
            LevelObjects.Add(new Chain(this, ball, BoxStatic.FromGridPosition(5, 2.55f)));

            // The assignment inside Add both stores the key in the field and registers it, and the
            // goal is passed in. In dark worlds the key starts at (277.1158, 893.537), rotated
            // 1.4314113, on PlaneC. Otherwise it starts at grid (1.5, 5.6), unrotated, on the
            // Normal plane.
            DynamicBodies.Add(key = new Key(this, 0.50001f, goal,
                GameWorld.EnableDarkWorlds ? new Vector2(277.1158f, 893.537f) : BoxStatic.FromGridPosition(1.5f, 5.6f),
                    GameWorld.EnableDarkWorlds ? 1.4314113f : 0, GameWorld.EnableDarkWorlds ? GravityPlane.PlaneC : GravityPlane.Normal,
                    false));

            // Only the Normal-plane key is chained, to an anchor at grid (1.825, 4.96), and its
            // drawOffset is zeroed. The dark-world key hangs free and gets rain and a gravity
            // controller instead.
            if (!GameWorld.EnableDarkWorlds)
            {
                key.drawOffset = Vector2.Zero;
                LevelObjects.Add(new Chain(this, key, BoxStatic.FromGridPosition(1.825f, 4.96f)));
            }
            else
            {
                ((Key)key).DrawBlue = true;
                // The controller is given direction (0, 1) for PlaneC, so the dark-world key's
                // plane has gravity along +Y.
                LevelObjects.Add(new TheBridge.LevelObjects.Gravity.GravityPlaneController(this, new Vector2(0, 1), GravityPlane.PlaneC, null));
                // Rain falls on PlaneC inside the rectangle area built from (-200, -670, 2400,
                // 2100). The 0.75 and 1.5 are passed through unexplained by this code.
                var raindrops = new RaindropManager(this, 0.75f,
                    GravityPlane.PlaneC, 1.5f, false, new ContainingArea(new RectangleArea(-200, -670, 2400, 2100)));
                // The direction is the negated result of PerspectiveFinder.GetOffsetVector(), read
                // once here at build time.
                raindrops.ForceLowLDIfInThisDirection = -PerspectiveFinder.GetOffsetVector();
                LevelObjects.Add(raindrops);
                // Registers every static body already in PhysicalBodies for rain collision.
                // Entries whose body is null are skipped, and bodies added to the list after this
                // loop are never registered.
                for (int i = 0; i < PhysicalBodies.Count; ++i)
                {
                    var body = PhysicalBodies[i];
                    if (body.body != null && body.body.IsStatic)
                        raindrops.AddBodyForRainCollision(body.body);
                }
            }
        }

        /// <summary>
        /// Adds all fixed collision geometry with the art drawn on it. Most platforms take an image
        /// offset written as "art position minus body position". Body position plus offset then
        /// always equals the art position, whatever grid position is chosen. The platforms with
        /// Blank images or no image give collision only.
        /// </summary>
        public override void AddStaticPlatforms()
        {
            base.AddStaticPlatforms();
            // This is the first of the offset-style platforms. The body sits at grid (10.5, 6.5),
            // and its offset is (1798, 1268) minus that same grid point. Adding them back gives
            // (1798, 1268) for the art, so moving the body changes the collision without moving
            // the picture.
            this.PhysicalBodies.Add(new Platform(this, 0.2f, BoxStatic.FromGridPosition(10.5f, 6.5f),
                0, ObjectStatic.GetVertices(ImageType.quarterSqCircle_2_collide),
                TextureStatic.GetOrigin(ImageType.quarterSqCircle_2_collide), ImageType.W1L3Piece8,
                new Vector2(1798, 1268) - BoxStatic.FromGridPosition(10.5f, 6.5f),
                0.625f));

            // These two platforms follow the same pattern in column 10.5. They place art at (1796,
            // 527.5) over the grid point (10.5, 4) and at (1797, 107) over (10.5, 1.5), each with
            // its own collision outline.
            this.PhysicalBodies.Add(new Platform(this, 0.21f, BoxStatic.FromGridPosition(10.5f, 4),
                0, ObjectStatic.GetVertices(ImageType.spline178_4_collide),
                TextureStatic.GetOrigin(ImageType.spline178_4_collide), ImageType.W1L3Piece7,
                new Vector2(1796, 527.5f) - BoxStatic.FromGridPosition(10.5f, 4),
                0.625f));

            this.PhysicalBodies.Add(new Platform(this, 0.22f, BoxStatic.FromGridPosition(10.5f, 1.5f),
                0, ObjectStatic.GetVertices(ImageType.quarterSqCircle_collide),
                TextureStatic.GetOrigin(ImageType.quarterSqCircle_collide), ImageType.W1L3Piece3,
                new Vector2(1797, 107) - BoxStatic.FromGridPosition(10.5f, 1.5f),
                0.625f));

            // offset1 is added to the body position and subtracted from the image offset. This
            // shifts the collision 120 units along +X while the sum still lands the art at (1596,
            // 711).
            var offset1 = new Vector2(120, 0);
            this.PhysicalBodies.Add(new Platform(this, 0.23f, BoxStatic.FromGridPosition(9, 4) + offset1,
                0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide),
                TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide), ImageType.W1L3Piece6,
                new Vector2(1596, 711) - BoxStatic.FromGridPosition(9, 4) - offset1,
                0.625f));

            // These two reuse the horizontal collision outline. They are plain offset-style
            // platforms at grid (9, 1) and (8.1, 1), with art at (1611, 106) and (1427, 179).
            this.PhysicalBodies.Add(new Platform(this, 0.23f, BoxStatic.FromGridPosition(9, 1),
                0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide),
                TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide), ImageType.W1L3Piece2,
                new Vector2(1611, 106) - BoxStatic.FromGridPosition(9, 1),
                0.625f));

            this.PhysicalBodies.Add(new Platform(this, 0.24f, BoxStatic.FromGridPosition(8.1f, 1),
                0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide),
                TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide), ImageType.W1L3Piece1,
                new Vector2(1427, 179) - BoxStatic.FromGridPosition(8.1f, 1),
                0.625f));

            // This platform is a 1-by-1 box at grid (10, 1). Its origin is given as
            // BoxStatic.FromGridPosition(0.5, 0.5), it takes 1.0 and two true flags, and it has no
            // image or offset.
            this.PhysicalBodies.Add(new Platform(this, 0.22f, BoxStatic.FromGridPosition(10, 1),
                0, BoxStatic.Get(BoxType.box1by1),
                BoxStatic.FromGridPosition(0.5f, 0.5f), 1.0f, true, true));

            // These are art positions for eight floor pieces, indexed 0 to 7 to match the loop's i
            // - 2. Consecutive X values are about 177 apart. The array length must stay equal to
            // the number of loop iterations.
            var xs = new Vector2[]{new Vector2(371, 1380), new Vector2(548, 1454), new Vector2(725, 1454),
                new Vector2(903, 1508), new Vector2(1080, 1508), new Vector2(1258, 1498), new Vector2(1434, 1447),
                new Vector2(1611, 1411)};
            // The images run in reverse numbering, Piece16 down to Piece9, so index 0 pairs
            // Piece16 with (371, 1380) and index 7 pairs Piece9 with (1611, 1411).
            var images = new ImageType[]{ImageType.W1L3Piece16, ImageType.W1L3Piece15, ImageType.W1L3Piece14,
                ImageType.W1L3Piece13, ImageType.W1L3Piece12, ImageType.W1L3Piece11, ImageType.W1L3Piece10,
                ImageType.W1L3Piece9};
            // The loop runs for i from 2 to 9, eight passes. Each pass adds one scenery image and
            // one imageless collision platform at grid (i, 7). Widening the range without growing
            // both arrays throws IndexOutOfRangeException.
            for (int i = 2; i <= 9; i++)
            {
                // Depth falls by 0.001 per piece. For example, i = 2 gives 0.30 for Piece16 and i
                // = 9 gives 0.30 - 7 × 0.001 = 0.293 for Piece9, so no two pieces share a depth.
                LevelObjects.Add(new SingleImageScenery(this, 0.30f - (i - 2) * 0.001f, images[i - 2], 
                    xs[i - 2], 0, 0.625f));
                // The collision strip is built separately from the art, at depth 0.301 with no
                // image. The pictures and the physics in this row can therefore be moved
                // independently.
                this.PhysicalBodies.Add(new Platform(this, 0.301f, BoxStatic.FromGridPosition(i, 7),
                    0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            }

            // This is a custom collision outline at (302, 572) with a Blank image and zero offset,
            // so it adds shape but no visible art.
            this.PhysicalBodies.Add(new Platform(this, 0.31f, new Vector2(302, 572),
                0, ObjectStatic.GetVertices(ImageType.W1L7Custom1Collide),
                TextureStatic.GetOrigin(ImageType.W1L7Custom1Collide), ImageType.Blank, new Vector2(0, 0)));

            // The tree-top outline at (803, 187) is kept in treeTopBody. Reset hands it to the
            // tree as the one body its leaves ignore, so reassigning or removing this platform
            // also changes that rule.
            this.PhysicalBodies.Add(treeTopBody = new Platform(this, 0.32f, new Vector2(803, 187),
                0, ObjectStatic.GetVertices(ImageType.W1L7Custom2Collide),
                TextureStatic.GetOrigin(ImageType.W1L7Custom2Collide), ImageType.Blank, new Vector2(0, 0)));

            // This is a 3-by-0.5 box at (475, 547) rotated by 2.375, with two true flags and no
            // image.
            this.PhysicalBodies.Add(new Platform(this, 0.32f, new Vector2(475, 547),
                2.375f, BoxStatic.Get(BoxType.box3byp5), true,true));

            // This platform uses the vertical collision outline at grid (11, 0), with art placed
            // at (1879, 19) by the same art-minus-body offset.
            this.PhysicalBodies.Add(new Platform(this, 0.36f, BoxStatic.FromGridPosition(11, 0),
                0, ObjectStatic.GetVertices(ImageType.Platform_178_178_VertCollide),
                TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide), ImageType.W1L3Piece4,
                new Vector2(1879, 19) - BoxStatic.FromGridPosition(11, 0),
                0.625f));

            // This hand-made polygon is in local coordinates around the body position. X runs from
            // about -88.16 to 90.84 and Y from about -381.5 to 342.5. Many vertices on the right
            // and bottom edges repeat the same X or Y and only add points along straight runs.
            var rightHill = new Vertices(new Vector2[]{
                new Vector2(-59.15695f, -381.5016f), new Vector2(0.8430481f, -367.5016f),
                new Vector2(12.84305f, -364.5016f), new Vector2(16.84305f, -363.5016f), 
                new Vector2(73.84305f, -287.5016f), new Vector2(85.84305f, -271.5016f), 
                new Vector2(90.84305f, -264.5016f), new Vector2(90.84305f, 191.4984f), 
                new Vector2(90.84305f, 267.4984f), new Vector2(90.84305f, 296.4984f),
                new Vector2(90.84305f, 310.4984f), new Vector2(90.84305f, 319.4984f), 
                new Vector2(90.84305f, 325.4984f), new Vector2(90.84305f, 329.4984f),
                new Vector2(90.84305f, 332.4984f), new Vector2(90.84305f, 335.4984f),
                new Vector2(90.84305f, 337.4984f), new Vector2(90.84305f, 339.4984f),
                new Vector2(90.84305f, 341.4984f), new Vector2(0.8430481f, 342.4984f),
                new Vector2(-44.15695f, 342.4984f), new Vector2(-61.15695f, 342.4984f),
                new Vector2(-70.15695f, 342.4984f), new Vector2(-75.15695f, 342.4984f),
                new Vector2(-79.15695f, 342.4984f), new Vector2(-82.15695f, 342.4984f),
                new Vector2(-84.15695f, 342.4984f), new Vector2(-86.15695f, 342.4984f),
                new Vector2(-88.15695f, 341.4984f), new Vector2(-88.15695f, -112.5016f),
                new Vector2(-88.15695f, -226.5016f), new Vector2(-88.15695f, -255.5016f),
                new Vector2(-62.15695f, -375.5016f)});
            // The hill body sits at (1957, -100). Its art offset works out to (1963, -362.5) -
            // (1957, -100) = (6, -262.5), which puts the picture at (1963, -362.5). It borrows the
            // vertical platform's texture origin although its vertices are custom.
            this.PhysicalBodies.Add(new Platform(this, 0.361f, new Vector2(1957, -100),
                0, rightHill,
                TextureStatic.GetOrigin(ImageType.Platform_178_178_VertCollide), ImageType.W1L3Piece5,
                new Vector2(1963, -362.5f) - new Vector2(1957, -100),
                0.625f));
        }

        /// <summary>
        /// Adds everything that is not a solid platform: the tree and its leaf zones, walkable
        /// grass, foreground overlays, background art, the fall-out regions and two retention
        /// regions. The three top kill regions are kept in fields because Update switches them in
        /// wisp mode.
        /// </summary>
        public override void AddAdditionalLevelObjects()
        {
            base.AddAdditionalLevelObjects();
            // The leaf area is one circle centred at (875, 185) with radius 270, over the tree-top
            // outline built at (803, 187).
            var leafArea = new ContainingArea();
            leafArea.Add(new CircleArea(new Vector2(875, 185), 270));
            // The tree uses Blank for both images, Vector2.Zero and 12000000 as given, and its
            // depth is 0.4559.
            LevelObjects.Add(tree = new Tree(this, 0.4559f, ImageType.Blank, ImageType.Blank,
                Vector2.Zero, 12000000, leafArea, false));
            // The kill-free zone is a union of two circles: centre (865, 830), radius 330, and
            // centre (350, 300), radius 230. A point inside either circle counts as inside the
            // zone.
            tree.NoLeafKillZone = new ContainingArea(new CircleArea(new Vector2(865, 830), 330));
            tree.NoLeafKillZone.Add(new CircleArea(new Vector2(350, 300), 230));

            // The outline lists nine grid points in order, from (0, 4) through (6.7, 4) and (10.2,
            // 0.5) to the far corners at (15, 20) and (0, 20). These points form one closed
            // polygon.
            var grassOutline = new Vertices(new Vector2[]{
                BoxStatic.FromGridPosition(0, 4), BoxStatic.FromGridPosition(6.7f, 4),
                BoxStatic.FromGridPosition(10.2f, 0.5f), BoxStatic.FromGridPosition(10.2f, -6),
                BoxStatic.FromGridPosition(12, -6), BoxStatic.FromGridPosition(12, 5),
                BoxStatic.FromGridPosition(15, 5), BoxStatic.FromGridPosition(15, 20),
                BoxStatic.FromGridPosition(0, 20)});
            // The second argument is the polygon's centroid, from Farseer's Vertices.GetCentroid,
            // shifted by (-920.7504, 90.182). Editing the outline therefore also moves this point.
            LevelObjects.Add(new GrassWalkingRegion(this, grassOutline,
                new Vector2(-920.7504f, 90.182f) + grassOutline.GetCentroid()));

            // This offset of (11, 10) is applied only to Overlay4 through Overlay7. For example,
            // Overlay4 ends up at (-64, 1003) + (11, 10) = (-53, 1013).
            var overlayOffset = new Vector2(11, 10);
            // Overlays use depths from 0.951 to 0.9561, background pieces 0.1 to 0.104, and
            // platforms 0.2 to 0.36. Each group keeps to its own band, and every image is drawn
            // with 0.625 as its last argument.
            LevelObjects.Add(new SingleImageScenery(this, 0.9561f, ImageType.W1L3Overlay1, new Vector2(1042, 1368), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.951f, ImageType.W1L3Overlay2, new Vector2(1794, 934), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.952f, ImageType.W1L3Overlay3, new Vector2(1713, 153), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.953f, ImageType.W1L3Overlay4, new Vector2(-64, 1003) + overlayOffset, 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.954f, ImageType.W1L3Overlay5, new Vector2(549, 1003) + overlayOffset, 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.955f, ImageType.W1L3Overlay6, new Vector2(-26.5f, 204) + overlayOffset, 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.956f, ImageType.W1L3Overlay7, new Vector2(801, 141) + overlayOffset, 0, 0.625f));
            // These five images sit in the 0.1 band. Piece17 at (-65, 1356) is placed here with a
            // background depth rather than in the floor loop's 0.293 to 0.30 band.
            LevelObjects.Add(new SingleImageScenery(this, 0.1f, ImageType.W1L3Background1, new Vector2(2110, 1543), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.101f, ImageType.W1L3Background2, new Vector2(808, 220), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.102f, ImageType.W1L3Background3, new Vector2(224, 586.5f), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.103f, ImageType.W1L3Background4, new Vector2(1039, 708), 0, 0.625f));
            LevelObjects.Add(new SingleImageScenery(this, 0.104f, ImageType.W1L3Piece17, new Vector2(-65, 1356), 0, 0.625f));

            // These three 15-by-15 regions span the top row at grid X -22, -10 and 5, all at Y -7.
            // Unlike the others, each is kept in a field so Update can set IsOn per frame in wisp
            // mode.
            LevelObjects.Add(topLeftKillRegion = new FallToInfinityRegion(this,
                BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(-22, -7)));
            LevelObjects.Add(topMiddleKillRegion = new FallToInfinityRegion(this,
                BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(-10, -7)));
            LevelObjects.Add(topRightKillRegion = new FallToInfinityRegion(this,
                BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(5, -7)));

            // Sixteen more cells surround the play area on grid rows Y -7, 3, 17 and 30 (two,
            // four, five and five cells). With the three top regions that makes nineteen regions
            // in all.
            var otherKillRegionCells = new Vector2[]{
                new Vector2(20, -7), new Vector2(32, -7),
                new Vector2(20, 3), new Vector2(-15, 3), new Vector2(32, 3), new Vector2(-27, 3),
                new Vector2(20, 17), new Vector2(-15, 17), new Vector2(0, 17), new Vector2(32, 17), new Vector2(-27, 17),
                new Vector2(15, 30), new Vector2(0, 30), new Vector2(-15, 30), new Vector2(30, 30), new Vector2(-27, 30)};
            // These regions are never stored, so nothing in this class switches them off; they
            // stay in whatever state their constructor leaves.
            foreach (var cell in otherKillRegionCells)
            {
                LevelObjects.Add(new FallToInfinityRegion(this,
                    BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(cell.X, cell.Y)));
            }

            // The two retention regions are 1-by-3 boxes at grid (10, 5.5) and (10, 2.5). Each
            // pairs with a second point half a cell toward lower X at the same height, and takes
            // 100000 twice as given.
            LevelObjects.Add(new PlayerRetentionRegion(this, BoxStatic.Get(BoxType.box1by3),
                BoxStatic.FromGridPosition(10, 5.5f), BoxStatic.FromGridPosition(9.5f, 5.5f), 100000, 100000));
            LevelObjects.Add(new PlayerRetentionRegion(this, BoxStatic.Get(BoxType.box1by3),
                BoxStatic.FromGridPosition(10, 2.5f), BoxStatic.FromGridPosition(9.5f, 2.5f), 100000, 100000));
        }

        /// <summary>
        /// Seeds the player's backtrack history for wisp mode. Entries are pushed oldest first, so
        /// the last push in each group is the newest state. The three overloads are told apart only
        /// by their parameter lists. The common-state overload takes position, rotation, linear
        /// velocity, angular velocity and time; the movement-state overload takes force, torque,
        /// gravity and time. Changing an argument's type can silently switch which stack a line
        /// writes to.
        /// </summary>
        private void AddWispModeBacktrackStates()
        {
            // The fall phase runs with X fixed at 250 and Y rising by about 8.194 per entry,
            // timestamps about 170,010 apart. The Y velocity sits near 491.6668, and 491.6668 / 60
            // ≈ 8.194, so each step's movement matches that velocity over one sixtieth.
            AddToPlayerPreviousStateStack(new Vector2(250f, -3009.25f), 0f, new Vector2(0f, 491.6169f), 9.691958e-08f, 24191384);
            AddToPlayerPreviousStateStack(new Vector2(250f, -3001.057f), 0f, new Vector2(0f, 491.6178f), -8.776922e-07f, 24361394);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2992.863f), 0f, new Vector2(0f, 491.6186f), -1.202563e-06f, 24531403);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2984.669f), 0f, new Vector2(0f, 491.6194f), 3.056851e-06f, 24691413);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2976.476f), 0f, new Vector2(0f, 491.6202f), 1.089517e-07f, 24861422);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2968.282f), 0f, new Vector2(0f, 491.621f), -8.736815e-07f, 25021432);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2960.089f), 0f, new Vector2(0f, 491.6218f), -1.201226e-06f, 25191441);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2951.895f), 0f, new Vector2(0f, 491.6226f), -1.310407e-06f, 25361451);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2943.701f), 0f, new Vector2(0f, 491.6233f), 3.020903e-06f, 25531461);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2935.508f), 0f, new Vector2(0f, 491.6241f), 9.6969e-08f, 25691470);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2927.314f), 0f, new Vector2(0f, 491.6248f), -8.776757e-07f, 25861480);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2919.12f), 0f, new Vector2(0f, 491.6255f), -1.202557e-06f, 26031489);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2910.926f), 0f, new Vector2(0f, 491.6262f), -1.310851e-06f, 26191498);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2902.732f), 0f, new Vector2(0f, 491.6269f), 3.020755e-06f, 26361508);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2894.538f), 0f, new Vector2(0f, 491.6276f), 9.691973e-08f, 26531518);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2886.344f), 0f, new Vector2(0f, 491.6282f), -8.776921e-07f, 26701528);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2878.151f), 0f, new Vector2(0f, 491.6289f), -1.202563e-06f, 26861537);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2869.957f), 0f, new Vector2(0f, 491.6295f), -1.310853e-06f, 27031546);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2861.763f), 0f, new Vector2(0f, 491.6302f), 3.020755e-06f, 27191556);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2853.569f), 0f, new Vector2(0f, 491.6308f), 9.691958e-08f, 27361565);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2845.375f), 0f, new Vector2(0f, 491.6314f), -8.776922e-07f, 27531575);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2837.181f), 0f, new Vector2(0f, 491.632f), -1.202563e-06f, 27691584);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2828.988f), 0f, new Vector2(0f, 491.6326f), -1.310853e-06f, 27861594);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2820.794f), 0f, new Vector2(0f, 491.6332f), 3.020755e-06f, 28031604);
            // Across the fall, rotation stays 0 and X velocity stays 0. Angular velocity only
            // cycles through a small repeating set of values near ±1e-6, so the recorded fall is
            // straight and effectively non-rotating.
            AddToPlayerPreviousStateStack(new Vector2(250f, -2812.6f), 0f, new Vector2(0f, 491.6338f), 9.691958e-08f, 28191613);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2804.406f), 0f, new Vector2(0f, 491.6344f), -8.776922e-07f, 28361623);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2796.212f), 0f, new Vector2(0f, 491.6349f), -1.202563e-06f, 28531632);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2788.018f), 0f, new Vector2(0f, 491.6355f), 3.056851e-06f, 28701642);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2779.824f), 0f, new Vector2(0f, 491.636f), 1.089517e-07f, 28861651);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2771.631f), 0f, new Vector2(0f, 491.6365f), -8.736815e-07f, 29031661);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2763.437f), 0f, new Vector2(0f, 491.6371f), -1.201226e-06f, 29201671);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2755.243f), 0f, new Vector2(0f, 491.6376f), -1.310407e-06f, 29361680);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2747.049f), 0f, new Vector2(0f, 491.6381f), 3.020903e-06f, 29531689);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2738.855f), 0f, new Vector2(0f, 491.6385f), 9.6969e-08f, 29701699);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2730.661f), 0f, new Vector2(0f, 491.639f), -8.776757e-07f, 29861708);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2722.467f), 0f, new Vector2(0f, 491.6395f), -1.202557e-06f, 30031718);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2714.273f), 0f, new Vector2(0f, 491.64f), -1.310851e-06f, 30201728);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2706.079f), 0f, new Vector2(0f, 491.6404f), 3.020755e-06f, 30361737);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2697.885f), 0f, new Vector2(0f, 491.6409f), 9.691973e-08f, 30531747);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2689.69f), 0f, new Vector2(0f, 491.6414f), -8.776921e-07f, 30701756);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2681.496f), 0f, new Vector2(0f, 491.6418f), -1.202563e-06f, 30861766);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2673.302f), 0f, new Vector2(0f, 491.6422f), -1.310853e-06f, 31031775);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2665.108f), 0f, new Vector2(0f, 491.6426f), 3.020755e-06f, 31201785);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2656.914f), 0f, new Vector2(0f, 491.6431f), 9.691958e-08f, 31361794);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2648.72f), 0f, new Vector2(0f, 491.6435f), -8.776922e-07f, 31531804);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2640.526f), 0f, new Vector2(0f, 491.6439f), -1.202563e-06f, 31701814);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2632.332f), 0f, new Vector2(0f, 491.6443f), -1.310853e-06f, 31861823);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2624.138f), 0f, new Vector2(0f, 491.6447f), 3.020755e-06f, 32031832);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2615.944f), 0f, new Vector2(0f, 491.6451f), 9.691958e-08f, 32201842);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2607.75f), 0f, new Vector2(0f, 491.6454f), -8.776922e-07f, 32371852);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2599.555f), 0f, new Vector2(0f, 491.6458f), -1.202563e-06f, 32531861);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2591.361f), 0f, new Vector2(0f, 491.6461f), 3.056851e-06f, 32701871);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2583.167f), 0f, new Vector2(0f, 491.6465f), 1.089517e-07f, 32871881);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2574.973f), 0f, new Vector2(0f, 491.6469f), -8.736815e-07f, 33031890);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2566.779f), 0f, new Vector2(0f, 491.6472f), -1.201226e-06f, 33201899);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2558.585f), 0f, new Vector2(0f, 491.6476f), -1.310407e-06f, 33371909);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2550.391f), 0f, new Vector2(0f, 491.6479f), 3.020903e-06f, 33531918);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2542.197f), 0f, new Vector2(0f, 491.6482f), 9.6969e-08f, 33701928);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2534.003f), 0f, new Vector2(0f, 491.6486f), -8.776757e-07f, 33871938);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2525.809f), 0f, new Vector2(0f, 491.6489f), -1.202557e-06f, 34031947);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2517.615f), 0f, new Vector2(0f, 491.6492f), -1.310851e-06f, 34201957);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2509.42f), 0f, new Vector2(0f, 491.6495f), 3.020755e-06f, 34371966);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2501.226f), 0f, new Vector2(0f, 491.6498f), 9.691973e-08f, 34531975);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2493.032f), 0f, new Vector2(0f, 491.6501f), -8.776921e-07f, 34701985);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2484.838f), 0f, new Vector2(0f, 491.6504f), -1.202563e-06f, 34871995);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2476.644f), 0f, new Vector2(0f, 491.6507f), -1.310853e-06f, 35042005);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2468.45f), 0f, new Vector2(0f, 491.6509f), 3.020755e-06f, 35202014);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2460.256f), 0f, new Vector2(0f, 491.6512f), 9.691958e-08f, 35372024);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2452.062f), 0f, new Vector2(0f, 491.6515f), -8.776922e-07f, 35532033);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2443.868f), 0f, new Vector2(0f, 491.6518f), -1.202563e-06f, 35702042);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2435.674f), 0f, new Vector2(0f, 491.652f), -1.310853e-06f, 35872052);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2427.479f), 0f, new Vector2(0f, 491.6523f), 3.020755e-06f, 36042062);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2419.285f), 0f, new Vector2(0f, 491.6526f), 9.691958e-08f, 36202071);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2411.091f), 0f, new Vector2(0f, 491.6528f), -8.776922e-07f, 36372081);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2402.897f), 0f, new Vector2(0f, 491.653f), -1.202563e-06f, 36542090);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2394.703f), 0f, new Vector2(0f, 491.6533f), 3.056851e-06f, 36712100);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2386.508f), 0f, new Vector2(0f, 491.6535f), 1.089517e-07f, 36872109);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2378.314f), 0f, new Vector2(0f, 491.6538f), -8.736815e-07f, 37042119);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2370.12f), 0f, new Vector2(0f, 491.654f), -1.201226e-06f, 37202128);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2361.925f), 0f, new Vector2(0f, 491.6542f), -1.310407e-06f, 37372138);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2353.731f), 0f, new Vector2(0f, 491.6544f), 3.020903e-06f, 37542148);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2345.537f), 0f, new Vector2(0f, 491.6547f), 9.6969e-08f, 37712157);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2337.342f), 0f, new Vector2(0f, 491.6549f), -8.776757e-07f, 37872167);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2329.148f), 0f, new Vector2(0f, 491.6551f), -1.202557e-06f, 38042176);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2320.954f), 0f, new Vector2(0f, 491.6553f), -1.310851e-06f, 38202185);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2312.759f), 0f, new Vector2(0f, 491.6555f), 3.020755e-06f, 38372195);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2304.565f), 0f, new Vector2(0f, 491.6557f), 9.691973e-08f, 38542205);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2296.371f), 0f, new Vector2(0f, 491.6559f), -8.776921e-07f, 38712215);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2288.176f), 0f, new Vector2(0f, 491.6561f), -1.202563e-06f, 38872224);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2279.982f), 0f, new Vector2(0f, 491.6563f), -1.310853e-06f, 39042233);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2271.788f), 0f, new Vector2(0f, 491.6565f), 3.020755e-06f, 39212243);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2263.593f), 0f, new Vector2(0f, 491.6567f), 9.691958e-08f, 39372252);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2255.399f), 0f, new Vector2(0f, 491.6569f), -8.776922e-07f, 39542262);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2247.205f), 0f, new Vector2(0f, 491.657f), -1.202563e-06f, 39712272);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2239.01f), 0f, new Vector2(0f, 491.6572f), -1.310853e-06f, 39872281);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2230.816f), 0f, new Vector2(0f, 491.6574f), 3.020755e-06f, 40042291);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2222.622f), 0f, new Vector2(0f, 491.6576f), 9.691958e-08f, 40212300);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2214.427f), 0f, new Vector2(0f, 491.6578f), -8.776922e-07f, 40382310);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2206.233f), 0f, new Vector2(0f, 491.6579f), -1.202563e-06f, 40542319);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2198.039f), 0f, new Vector2(0f, 491.6581f), 3.056851e-06f, 40712329);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2189.844f), 0f, new Vector2(0f, 491.6582f), 1.089517e-07f, 40872338);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2181.65f), 0f, new Vector2(0f, 491.6584f), -8.736815e-07f, 41042348);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2173.456f), 0f, new Vector2(0f, 491.6585f), -1.201226e-06f, 41212358);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2165.261f), 0f, new Vector2(0f, 491.6587f), -1.310407e-06f, 41372367);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2157.067f), 0f, new Vector2(0f, 491.6588f), 3.020903e-06f, 41542376);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2148.873f), 0f, new Vector2(0f, 491.659f), 9.6969e-08f, 41712386);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2140.678f), 0f, new Vector2(0f, 491.6591f), -8.776757e-07f, 41872395);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2132.484f), 0f, new Vector2(0f, 491.6593f), -1.202557e-06f, 42042405);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2124.29f), 0f, new Vector2(0f, 491.6595f), -1.310851e-06f, 42212415);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2116.095f), 0f, new Vector2(0f, 491.6596f), 3.020755e-06f, 42382425);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2107.901f), 0f, new Vector2(0f, 491.6597f), 9.691973e-08f, 42542434);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2099.707f), 0f, new Vector2(0f, 491.6599f), -8.776921e-07f, 42712443);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2091.512f), 0f, new Vector2(0f, 491.66f), -1.202563e-06f, 42882453);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2083.318f), 0f, new Vector2(0f, 491.6601f), -1.310853e-06f, 43042462);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2075.124f), 0f, new Vector2(0f, 491.6602f), 3.020755e-06f, 43212472);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2066.929f), 0f, new Vector2(0f, 491.6603f), 9.691958e-08f, 43382482);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2058.735f), 0f, new Vector2(0f, 491.6605f), -8.776922e-07f, 43542491);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2050.541f), 0f, new Vector2(0f, 491.6606f), -1.202563e-06f, 43712501);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2042.346f), 0f, new Vector2(0f, 491.6607f), -1.310853e-06f, 43882510);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2034.152f), 0f, new Vector2(0f, 491.6608f), 3.020755e-06f, 44042519);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2025.958f), 0f, new Vector2(0f, 491.6609f), 9.691958e-08f, 44212529);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2017.763f), 0f, new Vector2(0f, 491.6611f), -8.776922e-07f, 44382539);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2009.569f), 0f, new Vector2(0f, 491.6612f), -1.202563e-06f, 44542548);
            AddToPlayerPreviousStateStack(new Vector2(250f, -2001.375f), 0f, new Vector2(0f, 491.6613f), 3.056851e-06f, 44712558);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1993.18f), 0f, new Vector2(0f, 491.6614f), 1.089517e-07f, 44882568);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1984.986f), 0f, new Vector2(0f, 491.6615f), -8.736815e-07f, 45052577);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1976.792f), 0f, new Vector2(0f, 491.6616f), -1.201226e-06f, 45212586);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1968.597f), 0f, new Vector2(0f, 491.6617f), -1.310407e-06f, 45382596);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1960.403f), 0f, new Vector2(0f, 491.6618f), 3.020903e-06f, 45542605);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1952.208f), 0f, new Vector2(0f, 491.6619f), 9.6969e-08f, 45712615);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1944.014f), 0f, new Vector2(0f, 491.662f), -8.776757e-07f, 45882625);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1935.82f), 0f, new Vector2(0f, 491.6621f), -1.202557e-06f, 46052634);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1927.625f), 0f, new Vector2(0f, 491.6622f), -1.310851e-06f, 46212644);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1919.431f), 0f, new Vector2(0f, 491.6623f), 3.020755e-06f, 46382653);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1911.237f), 0f, new Vector2(0f, 491.6624f), 9.691973e-08f, 46552663);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1903.042f), 0f, new Vector2(0f, 491.6624f), -8.776921e-07f, 46712672);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1894.848f), 0f, new Vector2(0f, 491.6625f), -1.202563e-06f, 46882682);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1886.654f), 0f, new Vector2(0f, 491.6626f), -1.310853e-06f, 47052692);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1878.459f), 0f, new Vector2(0f, 491.6627f), 3.020755e-06f, 47212701);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1870.265f), 0f, new Vector2(0f, 491.6628f), 9.691958e-08f, 47382711);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1862.071f), 0f, new Vector2(0f, 491.6629f), -8.776922e-07f, 47552720);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1853.876f), 0f, new Vector2(0f, 491.663f), -1.202563e-06f, 47712729);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1845.682f), 0f, new Vector2(0f, 491.6631f), -1.310853e-06f, 47882739);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1837.488f), 0f, new Vector2(0f, 491.6632f), 3.020755e-06f, 48052749);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1829.293f), 0f, new Vector2(0f, 491.6632f), 9.691958e-08f, 48222759);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1821.099f), 0f, new Vector2(0f, 491.6633f), -8.776922e-07f, 48382768);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1812.905f), 0f, new Vector2(0f, 491.6634f), -1.202563e-06f, 48552777);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1804.71f), 0f, new Vector2(0f, 491.6634f), 3.056851e-06f, 48722787);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1796.516f), 0f, new Vector2(0f, 491.6635f), 1.089517e-07f, 48892797);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1788.322f), 0f, new Vector2(0f, 491.6635f), -8.736815e-07f, 49052806);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1780.127f), 0f, new Vector2(0f, 491.6636f), -1.201226e-06f, 49222816);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1771.933f), 0f, new Vector2(0f, 491.6637f), -1.310407e-06f, 49382825);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1763.739f), 0f, new Vector2(0f, 491.6637f), 3.020903e-06f, 49552835);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1755.544f), 0f, new Vector2(0f, 491.6638f), 9.6969e-08f, 49722844);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1747.35f), 0f, new Vector2(0f, 491.6638f), -8.776757e-07f, 49882854);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1739.156f), 0f, new Vector2(0f, 491.6639f), -1.202557e-06f, 50052863);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1730.961f), 0f, new Vector2(0f, 491.664f), -1.310851e-06f, 50222873);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1722.767f), 0f, new Vector2(0f, 491.664f), 3.020755e-06f, 50382882);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1714.572f), 0f, new Vector2(0f, 491.6641f), 9.691973e-08f, 50552892);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1706.378f), 0f, new Vector2(0f, 491.6642f), -8.776921e-07f, 50722902);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1698.183f), 0f, new Vector2(0f, 491.6642f), -1.202563e-06f, 50892911);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1689.989f), 0f, new Vector2(0f, 491.6643f), -1.310853e-06f, 51052920);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1681.794f), 0f, new Vector2(0f, 491.6643f), 3.020755e-06f, 51222930);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1673.6f), 0f, new Vector2(0f, 491.6644f), 9.691958e-08f, 51382939);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1665.405f), 0f, new Vector2(0f, 491.6645f), -8.776922e-07f, 51552949);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1657.211f), 0f, new Vector2(0f, 491.6645f), -1.202563e-06f, 51722959);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1649.016f), 0f, new Vector2(0f, 491.6646f), -1.310853e-06f, 51892968);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1640.822f), 0f, new Vector2(0f, 491.6646f), 3.020755e-06f, 52052978);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1632.628f), 0f, new Vector2(0f, 491.6647f), 9.691958e-08f, 52222987);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1624.433f), 0f, new Vector2(0f, 491.6648f), -8.776922e-07f, 52392997);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1616.239f), 0f, new Vector2(0f, 491.6648f), -1.202563e-06f, 52553006);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1608.044f), 0f, new Vector2(0f, 491.6649f), 3.056851e-06f, 52723016);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1599.85f), 0f, new Vector2(0f, 491.6649f), 1.089517e-07f, 52893026);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1591.655f), 0f, new Vector2(0f, 491.665f), -8.736815e-07f, 53053035);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1583.461f), 0f, new Vector2(0f, 491.665f), -1.201226e-06f, 53223045);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1575.266f), 0f, new Vector2(0f, 491.6651f), -1.310407e-06f, 53393054);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1567.072f), 0f, new Vector2(0f, 491.6651f), 3.020903e-06f, 53553063);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1558.877f), 0f, new Vector2(0f, 491.6651f), 9.6969e-08f, 53723073);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1550.683f), 0f, new Vector2(0f, 491.6652f), -8.776757e-07f, 53893083);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1542.489f), 0f, new Vector2(0f, 491.6652f), -1.202557e-06f, 54053092);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1534.294f), 0f, new Vector2(0f, 491.6652f), -1.310851e-06f, 54223102);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1526.1f), 0f, new Vector2(0f, 491.6653f), 3.020755e-06f, 54393111);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1517.905f), 0f, new Vector2(0f, 491.6653f), 9.691973e-08f, 54553121);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1509.711f), 0f, new Vector2(0f, 491.6653f), -8.776921e-07f, 54723130);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1501.516f), 0f, new Vector2(0f, 491.6653f), -1.202563e-06f, 54893140);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1493.322f), 0f, new Vector2(0f, 491.6654f), -1.310853e-06f, 55063150);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1485.127f), 0f, new Vector2(0f, 491.6654f), 3.020755e-06f, 55223159);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1476.933f), 0f, new Vector2(0f, 491.6654f), 9.691958e-08f, 55393169);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1468.738f), 0f, new Vector2(0f, 491.6655f), -8.776922e-07f, 55563178);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1460.544f), 0f, new Vector2(0f, 491.6655f), -1.202563e-06f, 55723188);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1452.349f), 0f, new Vector2(0f, 491.6655f), -1.310853e-06f, 55893197);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1444.155f), 0f, new Vector2(0f, 491.6656f), 3.020755e-06f, 56063207);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1435.961f), 0f, new Vector2(0f, 491.6656f), 9.691958e-08f, 56223216);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1427.766f), 0f, new Vector2(0f, 491.6656f), -8.776922e-07f, 56393226);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1419.572f), 0f, new Vector2(0f, 491.6656f), -1.202563e-06f, 56563236);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1411.377f), 0f, new Vector2(0f, 491.6657f), 3.056851e-06f, 56723245);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1403.183f), 0f, new Vector2(0f, 491.6657f), 1.089517e-07f, 56893254);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1394.988f), 0f, new Vector2(0f, 491.6657f), -8.736815e-07f, 57063264);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1386.794f), 0f, new Vector2(0f, 491.6658f), -1.201226e-06f, 57223273);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1378.599f), 0f, new Vector2(0f, 491.6658f), -1.310407e-06f, 57393283);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1370.405f), 0f, new Vector2(0f, 491.6658f), 3.020903e-06f, 57563293);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1362.21f), 0f, new Vector2(0f, 491.6659f), 9.6969e-08f, 57733303);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1354.016f), 0f, new Vector2(0f, 491.6659f), -8.776757e-07f, 57893312);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1345.822f), 0f, new Vector2(0f, 491.6659f), -1.202557e-06f, 58063321);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1337.627f), 0f, new Vector2(0f, 491.666f), -1.310851e-06f, 58233331);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1329.433f), 0f, new Vector2(0f, 491.666f), 3.020755e-06f, 58393340);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1321.238f), 0f, new Vector2(0f, 491.666f), 9.691973e-08f, 58563350);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1313.044f), 0f, new Vector2(0f, 491.666f), -8.776921e-07f, 58733360);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1304.849f), 0f, new Vector2(0f, 491.6661f), -1.202563e-06f, 58893369);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1296.655f), 0f, new Vector2(0f, 491.6661f), -1.310853e-06f, 59063379);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1288.46f), 0f, new Vector2(0f, 491.6661f), 3.020755e-06f, 59233388);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1280.266f), 0f, new Vector2(0f, 491.6662f), 9.691958e-08f, 59393397);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1272.071f), 0f, new Vector2(0f, 491.6662f), -8.776922e-07f, 59563407);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1263.877f), 0f, new Vector2(0f, 491.6662f), -1.202563e-06f, 59733417);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1255.682f), 0f, new Vector2(0f, 491.6663f), -1.310853e-06f, 59893426);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1247.488f), 0f, new Vector2(0f, 491.6663f), 3.020755e-06f, 60063436);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1239.294f), 0f, new Vector2(0f, 491.6663f), 9.691958e-08f, 60233446);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1231.099f), 0f, new Vector2(0f, 491.6664f), -8.776922e-07f, 60403455);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1222.905f), 0f, new Vector2(0f, 491.6664f), -1.202563e-06f, 60563464);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1214.71f), 0f, new Vector2(0f, 491.6664f), 3.056851e-06f, 60733474);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1206.516f), 0f, new Vector2(0f, 491.6664f), 1.089517e-07f, 60893483);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1198.321f), 0f, new Vector2(0f, 491.6665f), -8.736815e-07f, 61073494);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1190.127f), 0f, new Vector2(0f, 491.6665f), -1.201226e-06f, 61233503);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1181.932f), 0f, new Vector2(0f, 491.6665f), -1.310407e-06f, 61393512);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1173.738f), 0f, new Vector2(0f, 491.6666f), 3.020903e-06f, 61563522);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1165.543f), 0f, new Vector2(0f, 491.6666f), 9.6969e-08f, 61733531);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1157.349f), 0f, new Vector2(0f, 491.6666f), -8.776757e-07f, 61903541);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1149.155f), 0f, new Vector2(0f, 491.6667f), -1.202557e-06f, 62063550);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1140.96f), 0f, new Vector2(0f, 491.6667f), -1.310851e-06f, 62233560);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1132.766f), 0f, new Vector2(0f, 491.6667f), 3.020755e-06f, 62403570);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1124.571f), 0f, new Vector2(0f, 491.6667f), 9.691973e-08f, 62563579);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1116.377f), 0f, new Vector2(0f, 491.6668f), -8.776921e-07f, 62733589);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1108.182f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 62903598);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1099.988f), 0f, new Vector2(0f, 491.6668f), -1.310853e-06f, 63063607);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1091.793f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 63233617);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1083.599f), 0f, new Vector2(0f, 491.6668f), 9.691958e-08f, 63403627);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1075.404f), 0f, new Vector2(0f, 491.6668f), -8.776922e-07f, 63563636);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1067.21f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 63733646);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1059.016f), 0f, new Vector2(0f, 491.6668f), -1.310853e-06f, 63903655);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1050.821f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 64063665);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1042.627f), 0f, new Vector2(0f, 491.6668f), 9.691958e-08f, 64233674);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1034.432f), 0f, new Vector2(0f, 491.6668f), -8.776922e-07f, 64403684);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1026.238f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 64573694);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1018.043f), 0f, new Vector2(0f, 491.6668f), 3.056851e-06f, 64733703);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1009.849f), 0f, new Vector2(0f, 491.6668f), 1.089517e-07f, 64903713);
            AddToPlayerPreviousStateStack(new Vector2(250f, -1001.654f), 0f, new Vector2(0f, 491.6668f), -8.736815e-07f, 65073722);
            AddToPlayerPreviousStateStack(new Vector2(250f, -993.4598f), 0f, new Vector2(0f, 491.6668f), -1.201226e-06f, 65243732);
            AddToPlayerPreviousStateStack(new Vector2(250f, -985.2654f), 0f, new Vector2(0f, 491.6668f), -1.310407e-06f, 65403741);
            AddToPlayerPreviousStateStack(new Vector2(250f, -977.0709f), 0f, new Vector2(0f, 491.6668f), 3.020903e-06f, 65573751);
            AddToPlayerPreviousStateStack(new Vector2(250f, -968.8765f), 0f, new Vector2(0f, 491.6668f), 9.6969e-08f, 65733760);
            AddToPlayerPreviousStateStack(new Vector2(250f, -960.682f), 0f, new Vector2(0f, 491.6668f), -8.776757e-07f, 65903770);
            AddToPlayerPreviousStateStack(new Vector2(250f, -952.4875f), 0f, new Vector2(0f, 491.6668f), -1.202557e-06f, 66073780);
            AddToPlayerPreviousStateStack(new Vector2(250f, -944.2931f), 0f, new Vector2(0f, 491.6668f), -1.310851e-06f, 66233789);
            AddToPlayerPreviousStateStack(new Vector2(250f, -936.0986f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 66403798);
            AddToPlayerPreviousStateStack(new Vector2(250f, -927.9042f), 0f, new Vector2(0f, 491.6668f), 9.691973e-08f, 66573808);
            AddToPlayerPreviousStateStack(new Vector2(250f, -919.7097f), 0f, new Vector2(0f, 491.6668f), -8.776921e-07f, 66733817);
            AddToPlayerPreviousStateStack(new Vector2(250f, -911.5153f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 66903827);
            AddToPlayerPreviousStateStack(new Vector2(250f, -903.3208f), 0f, new Vector2(0f, 491.6668f), -1.310853e-06f, 67073837);
            AddToPlayerPreviousStateStack(new Vector2(250f, -895.1263f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 67243847);
            AddToPlayerPreviousStateStack(new Vector2(250f, -886.9319f), 0f, new Vector2(0f, 491.6668f), 9.691958e-08f, 67403856);
            AddToPlayerPreviousStateStack(new Vector2(250f, -878.7374f), 0f, new Vector2(0f, 491.6668f), -8.776922e-07f, 67573865);
            AddToPlayerPreviousStateStack(new Vector2(250f, -870.543f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 67733875);
            AddToPlayerPreviousStateStack(new Vector2(250f, -862.3485f), 0f, new Vector2(0f, 491.6668f), -1.310853e-06f, 67903884);
            AddToPlayerPreviousStateStack(new Vector2(250f, -854.1541f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 68073894);
            AddToPlayerPreviousStateStack(new Vector2(250f, -845.9596f), 0f, new Vector2(0f, 491.6668f), 9.691958e-08f, 68243904);
            AddToPlayerPreviousStateStack(new Vector2(250f, -837.7651f), 0f, new Vector2(0f, 491.6668f), -8.776922e-07f, 68403913);
            AddToPlayerPreviousStateStack(new Vector2(250f, -829.5707f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 68573923);
            AddToPlayerPreviousStateStack(new Vector2(250f, -821.3762f), 0f, new Vector2(0f, 491.6668f), 3.056851e-06f, 68743932);
            AddToPlayerPreviousStateStack(new Vector2(250f, -813.1818f), 0f, new Vector2(0f, 491.6668f), 1.089517e-07f, 68903941);
            AddToPlayerPreviousStateStack(new Vector2(250f, -804.9873f), 0f, new Vector2(0f, 491.6668f), -8.736815e-07f, 69073951);
            AddToPlayerPreviousStateStack(new Vector2(250f, -796.7928f), 0f, new Vector2(0f, 491.6668f), -1.201226e-06f, 69243961);
            AddToPlayerPreviousStateStack(new Vector2(250f, -788.5984f), 0f, new Vector2(0f, 491.6668f), -1.310407e-06f, 69403970);
            AddToPlayerPreviousStateStack(new Vector2(250f, -780.4039f), 0f, new Vector2(0f, 491.6668f), 3.020903e-06f, 69573980);
            AddToPlayerPreviousStateStack(new Vector2(250f, -772.2095f), 0f, new Vector2(0f, 491.6668f), 9.6969e-08f, 69743990);
            AddToPlayerPreviousStateStack(new Vector2(250f, -764.015f), 0f, new Vector2(0f, 491.6668f), -8.776757e-07f, 69903999);
            AddToPlayerPreviousStateStack(new Vector2(250f, -755.8206f), 0f, new Vector2(0f, 491.6668f), -1.202557e-06f, 70074008);
            AddToPlayerPreviousStateStack(new Vector2(250f, -747.6261f), 0f, new Vector2(0f, 491.6668f), -1.310851e-06f, 70244018);
            AddToPlayerPreviousStateStack(new Vector2(250f, -739.4316f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 70404027);
            AddToPlayerPreviousStateStack(new Vector2(250f, -731.2372f), 0f, new Vector2(0f, 491.6668f), 9.691973e-08f, 70574037);
            AddToPlayerPreviousStateStack(new Vector2(250f, -723.0427f), 0f, new Vector2(0f, 491.6668f), -8.776921e-07f, 70744047);
            AddToPlayerPreviousStateStack(new Vector2(250f, -714.8483f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 70904056);
            AddToPlayerPreviousStateStack(new Vector2(250f, -706.6538f), 0f, new Vector2(0f, 491.6668f), -1.310853e-06f, 71074066);
            AddToPlayerPreviousStateStack(new Vector2(250f, -698.4594f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 71244075);
            AddToPlayerPreviousStateStack(new Vector2(250f, -690.2649f), 0f, new Vector2(0f, 491.6668f), 9.691958e-08f, 71414085);
            AddToPlayerPreviousStateStack(new Vector2(250f, -682.0704f), 0f, new Vector2(0f, 491.6668f), -8.776922e-07f, 71574094);
            AddToPlayerPreviousStateStack(new Vector2(250f, -673.876f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 71744104);
            AddToPlayerPreviousStateStack(new Vector2(250f, -665.6815f), 0f, new Vector2(0f, 491.6668f), -1.310853e-06f, 71914114);
            AddToPlayerPreviousStateStack(new Vector2(250f, -657.4871f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 72074123);
            AddToPlayerPreviousStateStack(new Vector2(250f, -649.2926f), 0f, new Vector2(0f, 491.6668f), 9.691958e-08f, 72244133);
            AddToPlayerPreviousStateStack(new Vector2(250f, -641.0981f), 0f, new Vector2(0f, 491.6668f), -8.776922e-07f, 72414142);
            AddToPlayerPreviousStateStack(new Vector2(250f, -632.9037f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 72574151);
            AddToPlayerPreviousStateStack(new Vector2(250f, -624.7092f), 0f, new Vector2(0f, 491.6668f), 3.056851e-06f, 72744161);
            AddToPlayerPreviousStateStack(new Vector2(250f, -616.5148f), 0f, new Vector2(0f, 491.6668f), 1.089517e-07f, 72914171);
            AddToPlayerPreviousStateStack(new Vector2(250f, -608.3203f), 0f, new Vector2(0f, 491.6668f), -8.736815e-07f, 73074180);
            AddToPlayerPreviousStateStack(new Vector2(250f, -600.1259f), 0f, new Vector2(0f, 491.6668f), -1.201226e-06f, 73244190);
            AddToPlayerPreviousStateStack(new Vector2(250f, -591.9314f), 0f, new Vector2(0f, 491.6668f), -1.310407e-06f, 73414199);
            AddToPlayerPreviousStateStack(new Vector2(250f, -583.7369f), 0f, new Vector2(0f, 491.6668f), 3.020903e-06f, 73574209);
            AddToPlayerPreviousStateStack(new Vector2(250f, -575.5425f), 0f, new Vector2(0f, 491.6668f), 9.6969e-08f, 73744218);
            AddToPlayerPreviousStateStack(new Vector2(250f, -567.348f), 0f, new Vector2(0f, 491.6668f), -8.776757e-07f, 73914228);
            AddToPlayerPreviousStateStack(new Vector2(250f, -559.1536f), 0f, new Vector2(0f, 491.6668f), -1.202557e-06f, 74074237);
            AddToPlayerPreviousStateStack(new Vector2(250f, -550.9591f), 0f, new Vector2(0f, 491.6668f), -1.310851e-06f, 74244247);
            AddToPlayerPreviousStateStack(new Vector2(250f, -542.7646f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 74414257);
            AddToPlayerPreviousStateStack(new Vector2(250f, -534.5702f), 0f, new Vector2(0f, 491.6668f), 9.691973e-08f, 74584266);
            AddToPlayerPreviousStateStack(new Vector2(250f, -526.3757f), 0f, new Vector2(0f, 491.6668f), -8.776921e-07f, 74744276);
            AddToPlayerPreviousStateStack(new Vector2(250f, -518.1813f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 74914285);
            AddToPlayerPreviousStateStack(new Vector2(250f, -509.9868f), 0f, new Vector2(0f, 491.6668f), -1.310853e-06f, 75084295);
            AddToPlayerPreviousStateStack(new Vector2(250f, -501.7924f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 75254305);
            AddToPlayerPreviousStateStack(new Vector2(250f, -493.5979f), 0f, new Vector2(0f, 491.6668f), 9.691958e-08f, 75414314);
            AddToPlayerPreviousStateStack(new Vector2(250f, -485.4034f), 0f, new Vector2(0f, 491.6668f), -8.776922e-07f, 75584324);
            AddToPlayerPreviousStateStack(new Vector2(250f, -477.209f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 75744333);
            AddToPlayerPreviousStateStack(new Vector2(250f, -469.0145f), 0f, new Vector2(0f, 491.6668f), -1.310853e-06f, 75914342);
            AddToPlayerPreviousStateStack(new Vector2(250f, -460.8201f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 76084352);
            AddToPlayerPreviousStateStack(new Vector2(250f, -452.6256f), 0f, new Vector2(0f, 491.6668f), 9.691958e-08f, 76244361);
            AddToPlayerPreviousStateStack(new Vector2(250f, -444.4312f), 0f, new Vector2(0f, 491.6668f), -8.776922e-07f, 76414371);
            AddToPlayerPreviousStateStack(new Vector2(250f, -436.2367f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 76584381);
            AddToPlayerPreviousStateStack(new Vector2(250f, -428.0422f), 0f, new Vector2(0f, 491.6668f), 3.056851e-06f, 76744390);
            AddToPlayerPreviousStateStack(new Vector2(250f, -419.8478f), 0f, new Vector2(0f, 491.6668f), 1.089517e-07f, 76914400);
            AddToPlayerPreviousStateStack(new Vector2(250f, -411.6533f), 0f, new Vector2(0f, 491.6668f), -8.736815e-07f, 77084409);
            AddToPlayerPreviousStateStack(new Vector2(250f, -403.4589f), 0f, new Vector2(0f, 491.6668f), -1.201226e-06f, 77254419);
            AddToPlayerPreviousStateStack(new Vector2(250f, -395.2644f), 0f, new Vector2(0f, 491.6668f), -1.310407e-06f, 77414428);
            AddToPlayerPreviousStateStack(new Vector2(250f, -387.0699f), 0f, new Vector2(0f, 491.6668f), 3.020903e-06f, 77584438);
            AddToPlayerPreviousStateStack(new Vector2(250f, -378.8755f), 0f, new Vector2(0f, 491.6668f), 9.6969e-08f, 77754448);
            AddToPlayerPreviousStateStack(new Vector2(250f, -370.681f), 0f, new Vector2(0f, 491.6668f), -8.776757e-07f, 77914457);
            AddToPlayerPreviousStateStack(new Vector2(250f, -362.4866f), 0f, new Vector2(0f, 491.6668f), -1.202557e-06f, 78084467);
            AddToPlayerPreviousStateStack(new Vector2(250f, -354.2921f), 0f, new Vector2(0f, 491.6668f), -1.310851e-06f, 78254476);
            AddToPlayerPreviousStateStack(new Vector2(250f, -346.0977f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 78414485);
            AddToPlayerPreviousStateStack(new Vector2(250f, -337.9032f), 0f, new Vector2(0f, 491.6668f), 9.691973e-08f, 78584495);
            AddToPlayerPreviousStateStack(new Vector2(250f, -329.7087f), 0f, new Vector2(0f, 491.6668f), -8.776921e-07f, 78754505);
            AddToPlayerPreviousStateStack(new Vector2(250f, -321.5143f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 78914514);
            AddToPlayerPreviousStateStack(new Vector2(250f, -313.3198f), 0f, new Vector2(0f, 491.6668f), -1.310853e-06f, 79084524);
            AddToPlayerPreviousStateStack(new Vector2(250f, -305.1254f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 79254533);
            AddToPlayerPreviousStateStack(new Vector2(250f, -296.9309f), 0f, new Vector2(0f, 491.6668f), 9.691958e-08f, 79414543);
            AddToPlayerPreviousStateStack(new Vector2(250f, -288.7365f), 0f, new Vector2(0f, 491.6668f), -8.776922e-07f, 79584552);
            AddToPlayerPreviousStateStack(new Vector2(250f, -280.542f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 79754562);
            AddToPlayerPreviousStateStack(new Vector2(250f, -272.3475f), 0f, new Vector2(0f, 491.6668f), -1.310853e-06f, 79914571);
            AddToPlayerPreviousStateStack(new Vector2(250f, -264.1531f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 80084581);
            AddToPlayerPreviousStateStack(new Vector2(250f, -255.9586f), 0f, new Vector2(0f, 491.6668f), 9.691958e-08f, 80254591);
            AddToPlayerPreviousStateStack(new Vector2(250f, -247.7642f), 0f, new Vector2(0f, 491.6668f), -8.776922e-07f, 80424600);
            AddToPlayerPreviousStateStack(new Vector2(250f, -239.5697f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 80584610);
            AddToPlayerPreviousStateStack(new Vector2(250f, -231.3753f), 0f, new Vector2(0f, 491.6668f), 3.056851e-06f, 80754619);
            AddToPlayerPreviousStateStack(new Vector2(250f, -223.1809f), 0f, new Vector2(0f, 491.6668f), 1.089517e-07f, 80924629);
            AddToPlayerPreviousStateStack(new Vector2(250f, -214.9864f), 0f, new Vector2(0f, 491.6668f), -8.736815e-07f, 81084638);
            AddToPlayerPreviousStateStack(new Vector2(250f, -206.792f), 0f, new Vector2(0f, 491.6668f), -1.201226e-06f, 81254648);
            AddToPlayerPreviousStateStack(new Vector2(250f, -198.5975f), 0f, new Vector2(0f, 491.6668f), -1.310407e-06f, 81424658);
            AddToPlayerPreviousStateStack(new Vector2(250f, -190.4031f), 0f, new Vector2(0f, 491.6668f), 3.020903e-06f, 81584667);
            AddToPlayerPreviousStateStack(new Vector2(250f, -182.2086f), 0f, new Vector2(0f, 491.6668f), 9.6969e-08f, 81754676);
            AddToPlayerPreviousStateStack(new Vector2(250f, -174.0142f), 0f, new Vector2(0f, 491.6668f), -8.776757e-07f, 81924686);
            AddToPlayerPreviousStateStack(new Vector2(250f, -165.8198f), 0f, new Vector2(0f, 491.6668f), -1.202557e-06f, 82084695);
            AddToPlayerPreviousStateStack(new Vector2(250f, -157.6253f), 0f, new Vector2(0f, 491.6668f), -1.310851e-06f, 82254705);
            AddToPlayerPreviousStateStack(new Vector2(250f, -149.4309f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 82424715);
            AddToPlayerPreviousStateStack(new Vector2(250f, -141.2364f), 0f, new Vector2(0f, 491.6668f), 9.691973e-08f, 82584724);
            AddToPlayerPreviousStateStack(new Vector2(250f, -133.042f), 0f, new Vector2(0f, 491.6668f), -8.776921e-07f, 82754734);
            AddToPlayerPreviousStateStack(new Vector2(250f, -124.8475f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 82924743);
            AddToPlayerPreviousStateStack(new Vector2(250f, -116.6531f), 0f, new Vector2(0f, 491.6668f), -1.310853e-06f, 83084753);
            AddToPlayerPreviousStateStack(new Vector2(250f, -108.4586f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 83254762);
            AddToPlayerPreviousStateStack(new Vector2(250f, -100.2642f), 0f, new Vector2(0f, 491.6668f), 9.691958e-08f, 83424772);
            AddToPlayerPreviousStateStack(new Vector2(250f, -92.06973f), 0f, new Vector2(0f, 491.6668f), -8.776922e-07f, 83594782);
            AddToPlayerPreviousStateStack(new Vector2(250f, -83.87528f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 83754791);
            AddToPlayerPreviousStateStack(new Vector2(250f, -75.68083f), 0f, new Vector2(0f, 491.6668f), -1.310853e-06f, 83924801);
            AddToPlayerPreviousStateStack(new Vector2(250f, -67.48638f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 84084810);
            AddToPlayerPreviousStateStack(new Vector2(250f, -59.29194f), 0f, new Vector2(0f, 491.6668f), 9.691958e-08f, 84254819);
            AddToPlayerPreviousStateStack(new Vector2(250f, -51.09749f), 0f, new Vector2(0f, 491.6668f), -8.776922e-07f, 84424829);
            AddToPlayerPreviousStateStack(new Vector2(250f, -42.90305f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 84594839);
            AddToPlayerPreviousStateStack(new Vector2(250f, -34.7086f), 0f, new Vector2(0f, 491.6668f), 3.056851e-06f, 84754848);
            AddToPlayerPreviousStateStack(new Vector2(250f, -26.51415f), 0f, new Vector2(0f, 491.6668f), 1.089517e-07f, 84924858);
            AddToPlayerPreviousStateStack(new Vector2(250f, -18.3197f), 0f, new Vector2(0f, 491.6668f), -8.736815e-07f, 85094868);
            AddToPlayerPreviousStateStack(new Vector2(250f, -10.12525f), 0f, new Vector2(0f, 491.6668f), -1.201226e-06f, 85254877);
            // Y crosses zero between -1.930807 and 6.263641 here. Both signs are ordinary
            // positions in this history, not markers.
            AddToPlayerPreviousStateStack(new Vector2(250f, -1.930807f), 0f, new Vector2(0f, 491.6668f), -1.310407e-06f, 85424886);
            AddToPlayerPreviousStateStack(new Vector2(250f, 6.263641f), 0f, new Vector2(0f, 491.6668f), 3.020903e-06f, 85594896);
            AddToPlayerPreviousStateStack(new Vector2(250f, 14.45809f), 0f, new Vector2(0f, 491.6668f), 9.6969e-08f, 85754905);
            AddToPlayerPreviousStateStack(new Vector2(250f, 22.65254f), 0f, new Vector2(0f, 491.6668f), -8.776757e-07f, 85924915);
            AddToPlayerPreviousStateStack(new Vector2(250f, 30.84698f), 0f, new Vector2(0f, 491.6668f), -1.202557e-06f, 86094925);
            AddToPlayerPreviousStateStack(new Vector2(250f, 39.04143f), 0f, new Vector2(0f, 491.6668f), -1.310851e-06f, 86254934);
            AddToPlayerPreviousStateStack(new Vector2(250f, 47.23588f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 86424944);
            AddToPlayerPreviousStateStack(new Vector2(250f, 55.43032f), 0f, new Vector2(0f, 491.6668f), 9.691973e-08f, 86594953);
            AddToPlayerPreviousStateStack(new Vector2(250f, 63.62477f), 0f, new Vector2(0f, 491.6668f), -8.776921e-07f, 86754962);
            AddToPlayerPreviousStateStack(new Vector2(250f, 71.81922f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 86924972);
            AddToPlayerPreviousStateStack(new Vector2(250f, 80.01367f), 0f, new Vector2(0f, 491.6668f), -1.310853e-06f, 87094982);
            AddToPlayerPreviousStateStack(new Vector2(250f, 88.20812f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 87254991);
            AddToPlayerPreviousStateStack(new Vector2(250f, 96.40257f), 0f, new Vector2(0f, 491.6668f), 9.691958e-08f, 87435001);
            AddToPlayerPreviousStateStack(new Vector2(250f, 104.597f), 0f, new Vector2(0f, 491.6668f), -8.776922e-07f, 87595011);
            AddToPlayerPreviousStateStack(new Vector2(250f, 112.7915f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 87765020);
            AddToPlayerPreviousStateStack(new Vector2(250f, 120.9859f), 0f, new Vector2(0f, 491.6668f), -1.310853e-06f, 87925029);
            AddToPlayerPreviousStateStack(new Vector2(250f, 129.1804f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 88095039);
            AddToPlayerPreviousStateStack(new Vector2(250f, 137.3748f), 0f, new Vector2(0f, 491.6668f), 9.691958e-08f, 88265049);
            AddToPlayerPreviousStateStack(new Vector2(250f, 145.5692f), 0f, new Vector2(0f, 491.6668f), -8.776922e-07f, 88425058);
            AddToPlayerPreviousStateStack(new Vector2(250f, 153.7637f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 88595068);
            AddToPlayerPreviousStateStack(new Vector2(250f, 161.9581f), 0f, new Vector2(0f, 491.6668f), 3.056851e-06f, 88765077);
            AddToPlayerPreviousStateStack(new Vector2(250f, 170.1526f), 0f, new Vector2(0f, 491.6668f), 1.089517e-07f, 88925087);
            AddToPlayerPreviousStateStack(new Vector2(250f, 178.347f), 0f, new Vector2(0f, 491.6668f), -8.736815e-07f, 89095096);
            AddToPlayerPreviousStateStack(new Vector2(250f, 186.5415f), 0f, new Vector2(0f, 491.6668f), -1.201226e-06f, 89265106);
            AddToPlayerPreviousStateStack(new Vector2(250f, 194.7359f), 0f, new Vector2(0f, 491.6668f), -1.310407e-06f, 89435116);
            AddToPlayerPreviousStateStack(new Vector2(250f, 202.9303f), 0f, new Vector2(0f, 491.6668f), 3.020903e-06f, 89595125);
            AddToPlayerPreviousStateStack(new Vector2(250f, 211.1248f), 0f, new Vector2(0f, 491.6668f), 9.6969e-08f, 89765135);
            AddToPlayerPreviousStateStack(new Vector2(250f, 219.3192f), 0f, new Vector2(0f, 491.6668f), -8.776757e-07f, 89925144);
            AddToPlayerPreviousStateStack(new Vector2(250f, 227.5137f), 0f, new Vector2(0f, 491.6668f), -1.202557e-06f, 90095154);
            AddToPlayerPreviousStateStack(new Vector2(250f, 235.7081f), 0f, new Vector2(0f, 491.6668f), -1.310851e-06f, 90265163);
            AddToPlayerPreviousStateStack(new Vector2(250f, 243.9026f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 90435173);
            AddToPlayerPreviousStateStack(new Vector2(250f, 252.097f), 0f, new Vector2(0f, 491.6668f), 9.691973e-08f, 90595182);
            AddToPlayerPreviousStateStack(new Vector2(250f, 260.2914f), 0f, new Vector2(0f, 491.6668f), -8.776921e-07f, 90765192);
            AddToPlayerPreviousStateStack(new Vector2(250f, 268.4859f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 90935202);
            AddToPlayerPreviousStateStack(new Vector2(250f, 276.6804f), 0f, new Vector2(0f, 491.6668f), -1.310853e-06f, 91095211);
            AddToPlayerPreviousStateStack(new Vector2(250f, 284.8748f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 91265220);
            AddToPlayerPreviousStateStack(new Vector2(250f, 293.0693f), 0f, new Vector2(0f, 491.6668f), 9.691958e-08f, 91435230);
            AddToPlayerPreviousStateStack(new Vector2(250f, 301.2637f), 0f, new Vector2(0f, 491.6668f), -8.776922e-07f, 91595239);
            AddToPlayerPreviousStateStack(new Vector2(250f, 309.4582f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 91765249);
            AddToPlayerPreviousStateStack(new Vector2(250f, 317.6526f), 0f, new Vector2(0f, 491.6668f), -1.310853e-06f, 91935259);
            AddToPlayerPreviousStateStack(new Vector2(250f, 325.8471f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 92095268);
            AddToPlayerPreviousStateStack(new Vector2(250f, 334.0416f), 0f, new Vector2(0f, 491.6668f), 9.691958e-08f, 92265278);
            AddToPlayerPreviousStateStack(new Vector2(250f, 342.236f), 0f, new Vector2(0f, 491.6668f), -8.776922e-07f, 92435287);
            AddToPlayerPreviousStateStack(new Vector2(250f, 350.4305f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 92595297);
            AddToPlayerPreviousStateStack(new Vector2(250f, 358.6249f), 0f, new Vector2(0f, 491.6668f), 3.056851e-06f, 92765306);
            AddToPlayerPreviousStateStack(new Vector2(250f, 366.8194f), 0f, new Vector2(0f, 491.6668f), 1.089517e-07f, 92935316);
            AddToPlayerPreviousStateStack(new Vector2(250f, 375.0139f), 0f, new Vector2(0f, 491.6668f), -8.736815e-07f, 93095325);
            AddToPlayerPreviousStateStack(new Vector2(250f, 383.2083f), 0f, new Vector2(0f, 491.6668f), -1.201226e-06f, 93265335);
            AddToPlayerPreviousStateStack(new Vector2(250f, 391.4028f), 0f, new Vector2(0f, 491.6668f), -1.310407e-06f, 93435345);
            AddToPlayerPreviousStateStack(new Vector2(250f, 399.5972f), 0f, new Vector2(0f, 491.6668f), 3.020903e-06f, 93605354);
            AddToPlayerPreviousStateStack(new Vector2(250f, 407.7917f), 0f, new Vector2(0f, 491.6668f), 9.6969e-08f, 93765363);
            AddToPlayerPreviousStateStack(new Vector2(250f, 415.9861f), 0f, new Vector2(0f, 491.6668f), -8.776757e-07f, 93935373);
            AddToPlayerPreviousStateStack(new Vector2(250f, 424.1806f), 0f, new Vector2(0f, 491.6668f), -1.202557e-06f, 94095382);
            AddToPlayerPreviousStateStack(new Vector2(250f, 432.3751f), 0f, new Vector2(0f, 491.6668f), -1.310851e-06f, 94265392);
            AddToPlayerPreviousStateStack(new Vector2(250f, 440.5695f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 94435402);
            AddToPlayerPreviousStateStack(new Vector2(250f, 448.764f), 0f, new Vector2(0f, 491.6668f), 9.691973e-08f, 94605411);
            AddToPlayerPreviousStateStack(new Vector2(250f, 456.9584f), 0f, new Vector2(0f, 491.6668f), -8.776921e-07f, 94765421);
            AddToPlayerPreviousStateStack(new Vector2(250f, 465.1529f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 94935430);
            AddToPlayerPreviousStateStack(new Vector2(250f, 473.3474f), 0f, new Vector2(0f, 491.6668f), -1.310853e-06f, 95105440);
            AddToPlayerPreviousStateStack(new Vector2(250f, 481.5418f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 95265449);
            AddToPlayerPreviousStateStack(new Vector2(250f, 489.7363f), 0f, new Vector2(0f, 491.6668f), 9.691958e-08f, 95435459);
            AddToPlayerPreviousStateStack(new Vector2(250f, 497.9307f), 0f, new Vector2(0f, 491.6668f), -8.776922e-07f, 95605469);
            AddToPlayerPreviousStateStack(new Vector2(250f, 506.1252f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 95765478);
            AddToPlayerPreviousStateStack(new Vector2(250f, 514.3196f), 0f, new Vector2(0f, 491.6668f), -1.310853e-06f, 95935488);
            AddToPlayerPreviousStateStack(new Vector2(250f, 522.5141f), 0f, new Vector2(0f, 491.6668f), 3.020755e-06f, 96105497);
            AddToPlayerPreviousStateStack(new Vector2(250f, 530.7086f), 0f, new Vector2(0f, 491.6668f), 9.691958e-08f, 96265506);
            AddToPlayerPreviousStateStack(new Vector2(250f, 538.903f), 0f, new Vector2(0f, 491.6668f), -8.776922e-07f, 96435516);
            AddToPlayerPreviousStateStack(new Vector2(250f, 547.0975f), 0f, new Vector2(0f, 491.6668f), -1.202563e-06f, 96605526);
            AddToPlayerPreviousStateStack(new Vector2(250f, 555.2919f), 0f, new Vector2(0f, 491.6668f), 3.056851e-06f, 96765535);
            AddToPlayerPreviousStateStack(new Vector2(250f, 563.4864f), 0f, new Vector2(0f, 491.6668f), 1.089517e-07f, 96935545);
            // The landing begins here: Y stops rising at 563.4864 and drops to 562.1608. Velocity
            // switches from (0, 491.6668) to a small sideways (4.702444, 0.1880977), and from here
            // on the steps are no longer uniform.
            AddToPlayerPreviousStateStack(new Vector2(250.1315f, 562.1608f), 0f, new Vector2(4.702444f, 0.1880977f), 9.096058e-13f, 97105554);
            AddToPlayerPreviousStateStack(new Vector2(250.2402f, 560.9648f), 0f, new Vector2(3.65162f, -0.06891932f), 0.05726611f, 97265564);
            AddToPlayerPreviousStateStack(new Vector2(250.3369f, 559.7691f), 0f, new Vector2(2.932419f, -0.05363766f), 0.04555922f, 97435573);
            AddToPlayerPreviousStateStack(new Vector2(250.4232f, 558.6172f), 0f, new Vector2(2.416916f, -0.04333793f), 0.03720398f, 97615584);
            AddToPlayerPreviousStateStack(new Vector2(250.481f, 558.0366f), 0f, new Vector2(2.0754f, -0.0368745f), 0.0316657f, 97775593);
            AddToPlayerPreviousStateStack(new Vector2(250.5283f, 557.6407f), 0f, new Vector2(1.89315f, -0.03426911f), 0.02875712f, 97935602);
            AddToPlayerPreviousStateStack(new Vector2(250.5749f, 557.2451f), 0f, new Vector2(1.845176f, -0.0343552f), 0.02794388f, 98105612);
            AddToPlayerPreviousStateStack(new Vector2(250.6214f, 556.8736f), 0f, new Vector2(1.904037f, -0.03648186f), 0.02874868f, 98275621);
            AddToPlayerPreviousStateStack(new Vector2(250.6653f, 556.6234f), 0f, new Vector2(2.035419f, -0.03996876f), 0.03064595f, 98435631);
            AddToPlayerPreviousStateStack(new Vector2(250.7079f, 556.463f), 0f, new Vector2(2.170876f, -0.04292482f), 0.03262355f, 98605640);
            AddToPlayerPreviousStateStack(new Vector2(250.7498f, 556.36f), 0f, new Vector2(2.269145f, -0.04457555f), 0.03405892f, 98775650);
            AddToPlayerPreviousStateStack(new Vector2(250.791f, 556.2939f), 0f, new Vector2(2.312115f, -0.0447186f), 0.03467682f, 98935659);
            AddToPlayerPreviousStateStack(new Vector2(250.8309f, 556.2513f), 0f, new Vector2(2.295856f, -0.04346411f), 0.03441563f, 99105669);
            AddToPlayerPreviousStateStack(new Vector2(250.8691f, 556.2238f), 0f, new Vector2(2.224753f, -0.04107938f), 0.03333891f, 99275679);
            AddToPlayerPreviousStateStack(new Vector2(250.9049f, 556.2061f), 0f, new Vector2(2.107412f, -0.03788531f), 0.0315738f, 99435688);
            AddToPlayerPreviousStateStack(new Vector2(250.9379f, 556.1945f), 0f, new Vector2(1.95415f, -0.03418598f), 0.02927354f, 99605697);
            AddToPlayerPreviousStateStack(new Vector2(250.9677f, 556.187f), 0f, new Vector2(1.77559f, -0.03024445f), 0.02659624f, 99775707);
            AddToPlayerPreviousStateStack(new Vector2(250.9943f, 556.1821f), 0f, new Vector2(1.581723f, -0.02626867f), 0.02369094f, 99935716);
            AddToPlayerPreviousStateStack(new Vector2(251.0174f, 556.1788f), 0f, new Vector2(1.381333f, -0.02241083f), 0.02068868f, 100105726);
            AddToPlayerPreviousStateStack(new Vector2(251.0372f, 556.1766f), 0f, new Vector2(1.181879f, -0.01877585f), 0.0177009f, 100275736);
            AddToPlayerPreviousStateStack(new Vector2(251.0537f, 556.1752f), 0f, new Vector2(0.9892038f, -0.0154273f), 0.01481494f, 100445746);
            AddToPlayerPreviousStateStack(new Vector2(251.0672f, 556.1746f), 0f, new Vector2(0.8078766f, -0.01240208f), 0.01209912f, 100605755);
            AddToPlayerPreviousStateStack(new Vector2(251.0779f, 556.174f), 0f, new Vector2(0.6409559f, -0.009711059f), 0.009599175f, 100775764);
            AddToPlayerPreviousStateStack(new Vector2(251.0861f, 556.1736f), 0f, new Vector2(0.4906854f, -0.007356287f), 0.00734864f, 100945774);
            AddToPlayerPreviousStateStack(new Vector2(251.0921f, 556.1734f), 0f, new Vector2(0.3582498f, -0.005327137f), 0.005365227f, 101105783);
            AddToPlayerPreviousStateStack(new Vector2(251.0961f, 556.1732f), 0f, new Vector2(0.2438807f, -0.003604638f), 0.003652401f, 101275793);
            AddToPlayerPreviousStateStack(new Vector2(251.0986f, 556.173f), 0f, new Vector2(0.1472768f, -0.002167911f), 0.002205637f, 101445803);
            AddToPlayerPreviousStateStack(new Vector2(251.0997f, 556.1729f), 0f, new Vector2(0.067621f, -0.0009931285f), 0.001012701f, 101615812);
            // X velocity changes sign between this entry (0.003666884) and the next (-0.04599658).
            // It crosses back near the entry stamped 105,446,032, so the body rocks slightly
            // around X 251.07 to 251.10 while settling.
            AddToPlayerPreviousStateStack(new Vector2(251.0998f, 556.1728f), 0f, new Vector2(0.003666884f, -5.38568e-05f), 5.491611e-05f, 101775822);
            AddToPlayerPreviousStateStack(new Vector2(251.099f, 556.1727f), 0f, new Vector2(-0.04599658f, 0.0006745025f), -0.0006888498f, 101945831);
            AddToPlayerPreviousStateStack(new Vector2(251.0976f, 556.1727f), 0f, new Vector2(-0.08292249f, 0.00121712f), -0.001241854f, 102105840);
            AddToPlayerPreviousStateStack(new Vector2(251.0958f, 556.1726f), 0f, new Vector2(-0.1088498f, 0.001599923f), -0.001630143f, 102275850);
            AddToPlayerPreviousStateStack(new Vector2(251.0937f, 556.1726f), 0f, new Vector2(-0.1253495f, 0.001845764f), -0.001877244f, 102445860);
            AddToPlayerPreviousStateStack(new Vector2(251.0915f, 556.1727f), 0f, new Vector2(-0.1340473f, 0.001978257f), -0.002007504f, 102605869);
            AddToPlayerPreviousStateStack(new Vector2(251.0892f, 556.1727f), 0f, new Vector2(-0.1363596f, 0.002016828f), -0.002042135f, 102775879);
            AddToPlayerPreviousStateStack(new Vector2(251.087f, 556.1727f), 0f, new Vector2(-0.1337229f, 0.001982482f), -0.002002648f, 102945889);
            AddToPlayerPreviousStateStack(new Vector2(251.0849f, 556.1728f), 0f, new Vector2(-0.1272683f, 0.001891326f), -0.001905984f, 103105898);
            AddToPlayerPreviousStateStack(new Vector2(251.0829f, 556.1727f), 0f, new Vector2(-0.1180652f, 0.001758024f), -0.001768159f, 103275907);
            AddToPlayerPreviousStateStack(new Vector2(251.0811f, 556.1727f), 0f, new Vector2(-0.10707f, 0.001597471f), -0.001603494f, 103445917);
            AddToPlayerPreviousStateStack(new Vector2(251.0795f, 556.1727f), 0f, new Vector2(-0.0950179f, 0.001420368f), -0.001422999f, 103615927);
            AddToPlayerPreviousStateStack(new Vector2(251.0782f, 556.1727f), 0f, new Vector2(-0.08258689f, 0.001236329f), -0.001236832f, 103775936);
            AddToPlayerPreviousStateStack(new Vector2(251.077f, 556.1727f), 0f, new Vector2(-0.07021341f, 0.001052829f), -0.001051525f, 103945946);
            AddToPlayerPreviousStateStack(new Vector2(251.076f, 556.1727f), 0f, new Vector2(-0.05832552f, 0.0008752858f), -0.0008734899f, 104115955);
            AddToPlayerPreviousStateStack(new Vector2(251.0752f, 556.1727f), 0f, new Vector2(-0.04722027f, 0.0007094101f), -0.0007071776f, 104275965);
            AddToPlayerPreviousStateStack(new Vector2(251.0746f, 556.1727f), 0f, new Vector2(-0.03701521f, 0.0005564923f), -0.000554344f, 104445974);
            AddToPlayerPreviousStateStack(new Vector2(251.0741f, 556.1727f), 0f, new Vector2(-0.02787427f, 0.0004195018f), -0.0004174482f, 104615984);
            AddToPlayerPreviousStateStack(new Vector2(251.0738f, 556.1727f), 0f, new Vector2(-0.01993906f, 0.0002999985f), -0.000298611f, 104775993);
            AddToPlayerPreviousStateStack(new Vector2(251.0736f, 556.1727f), 0f, new Vector2(-0.01312993f, 0.000197519f), -0.0001966348f, 104946003);
            AddToPlayerPreviousStateStack(new Vector2(251.0735f, 556.1727f), 0f, new Vector2(-0.00738594f, 0.0001114709f), -0.0001106126f, 105116013);
            AddToPlayerPreviousStateStack(new Vector2(251.0734f, 556.1727f), 0f, new Vector2(-0.002720277f, 4.119409e-05f), -4.073855e-05f, 105276022);
            AddToPlayerPreviousStateStack(new Vector2(251.0734f, 556.1727f), 0f, new Vector2(0.0009843783f, -1.502665e-05f), 1.474204e-05f, 105446032);
            AddToPlayerPreviousStateStack(new Vector2(251.0735f, 556.1727f), 0f, new Vector2(0.003824746f, -5.768879e-05f), 5.72794e-05f, 105616041);
            AddToPlayerPreviousStateStack(new Vector2(251.0736f, 556.1727f), 0f, new Vector2(0.005945925f, -8.946777e-05f), 8.90466e-05f, 105786051);
            AddToPlayerPreviousStateStack(new Vector2(251.0737f, 556.1727f), 0f, new Vector2(0.007403781f, -0.000111744f), 0.0001108808f, 105946060);
            AddToPlayerPreviousStateStack(new Vector2(251.0739f, 556.1727f), 0f, new Vector2(0.008242239f, -0.0001239693f), 0.000123438f, 106116070);
            AddToPlayerPreviousStateStack(new Vector2(251.074f, 556.1727f), 0f, new Vector2(0.00862922f, -0.0001300704f), 0.0001292321f, 106276079);
            AddToPlayerPreviousStateStack(new Vector2(251.0741f, 556.1727f), 0f, new Vector2(0.008638246f, -0.000130139f), 0.0001293682f, 106446089);
            AddToPlayerPreviousStateStack(new Vector2(251.0743f, 556.1727f), 0f, new Vector2(0.008397958f, -0.0001262436f), 0.0001257682f, 106616098);
            AddToPlayerPreviousStateStack(new Vector2(251.0744f, 556.1727f), 0f, new Vector2(0.007947437f, -0.0001195456f), 0.0001190227f, 106776108);
            AddToPlayerPreviousStateStack(new Vector2(251.0745f, 556.1727f), 0f, new Vector2(0.007320978f, -0.0001101509f), 0.00010964f, 106946117);
            AddToPlayerPreviousStateStack(new Vector2(251.0746f, 556.1727f), 0f, new Vector2(0.006611349f, -9.950544e-05f), 9.901267e-05f, 107116127);
            AddToPlayerPreviousStateStack(new Vector2(251.0747f, 556.1727f), 0f, new Vector2(0.005830676f, -8.75537e-05f), 8.732107e-05f, 107276136);
            AddToPlayerPreviousStateStack(new Vector2(251.0748f, 556.1727f), 0f, new Vector2(0.005054658f, -7.614997e-05f), 7.569919e-05f, 107446146);
            AddToPlayerPreviousStateStack(new Vector2(251.0749f, 556.1727f), 0f, new Vector2(0.004282549f, -6.423489e-05f), 6.413526e-05f, 107616156);
            AddToPlayerPreviousStateStack(new Vector2(251.075f, 556.1727f), 0f, new Vector2(0.003512228f, -5.287343e-05f), 5.259992e-05f, 107786165);
            AddToPlayerPreviousStateStack(new Vector2(251.075f, 556.1727f), 0f, new Vector2(0.002806141f, -4.240593e-05f), 4.202432e-05f, 107946175);
            AddToPlayerPreviousStateStack(new Vector2(251.075f, 556.1727f), 0f, new Vector2(0.002153813f, -3.225156e-05f), 3.225514e-05f, 108116184);
            AddToPlayerPreviousStateStack(new Vector2(251.0751f, 556.1727f), 0f, new Vector2(0.00161206f, -2.44187e-05f), 2.414234e-05f, 108286194);
            AddToPlayerPreviousStateStack(new Vector2(251.0751f, 556.1727f), 0f, new Vector2(0.001095839f, -1.663924e-05f), 1.641221e-05f, 108446203);
            AddToPlayerPreviousStateStack(new Vector2(251.0751f, 556.1727f), 0f, new Vector2(0.0006651562f, -1.006823e-05f), 9.961991e-06f, 108616213);
            // The timestamp gap before this entry is 109,616,270 - 108,616,213 = 1,000,057. The
            // usual step is about 170,010, so this pair is not evenly spaced like the rest.
            AddToPlayerPreviousStateStack(new Vector2(251.0751f, 556.1727f), 0f, new Vector2(-0.0004813459f, 7.266499e-06f), -7.207937e-06f, 109616270);
            AddToPlayerPreviousStateStack(new Vector2(251.0751f, 556.1727f), 0f, new Vector2(-0.0005254099f, 8.000811e-06f), -7.868061e-06f, 109786280);
            // This last common state is zero velocity at (251.075, 556.1727). It ends up at the
            // top of the stack and lies about 0.04 in X from PlayerStartPosition (251.1151,
            // 556.1743).
            AddToPlayerPreviousStateStack(new Vector2(251.075f, 556.1727f), 0f, new Vector2(0f, 0f), 0f, 109946289);
            // These five PlayerState entries go to the separate uncommon stack, all facing right.
            // Each LastStateSwitch is exactly one step (170,010 or 170,009) before its creation
            // time. The first two creation times equal the first two common timestamps, and the
            // third equals the entry stamped 97,435,573 just after the landing starts.
            AddToPlayerPreviousStateStack(PlayerState.Idle, true, 24021374, 24191384);
            AddToPlayerPreviousStateStack(PlayerState.Falling, true, 24191384, 24361394);
            AddToPlayerPreviousStateStack(PlayerState.Idle, true, 97265564, 97435573);
            // The Waiting and final Idle entries are stamped 287,476,443 and 323,518,505. Both are
            // later than the last common state (109,946,289), so the Idle stamped 323,518,505 ends
            // on top of this stack.
            AddToPlayerPreviousStateStack(PlayerState.Waiting, true, 287306433, 287476443);
            AddToPlayerPreviousStateStack(PlayerState.Idle, true, 323348495, 323518505);
            // This four-argument call matches the movement-state overload, not the common one. It
            // records zero force, zero torque and gravity (0, 500), stamped 24,191,384 like the
            // first common state.
            AddToPlayerPreviousStateStack(new Vector2(0, 0), 0, new Vector2(0, 500), 24191384);
        }

        /// <summary>
        /// Pushes one PlayerCommonState onto the singly linked list headed by CommonStates: the new
        /// node becomes the head and its Next points at the old head. CommonStatesCount rises by
        /// one per call to match. GameWorld.player.previousStates must be a
        /// PlayerBacktrackStateManager; otherwise the as cast yields null and the first member
        /// access throws NullReferenceException.
        /// </summary>
        private void AddToPlayerPreviousStateStack(Vector2 position,
            float rotation, Vector2 linearVelocity, float angularVelocity, long creationTime)
        {
            // The old head must be read before it is overwritten. Reading it after the assignment
            // would link the new node to itself and drop the rest of the chain.
            var topStateIndex = (GameWorld.player.previousStates as PlayerBacktrackStateManager).CommonStates;
            (GameWorld.player.previousStates as PlayerBacktrackStateManager).CommonStates = new PlayerCommonState()
            {
                Position = position,
                Rotation = rotation,
                LinearVelocity = linearVelocity,
                AngularVelocity = angularVelocity,
                TimeStamp = creationTime
            };
            (GameWorld.player.previousStates as PlayerBacktrackStateManager).CommonStates.Next = topStateIndex;
            (GameWorld.player.previousStates as PlayerBacktrackStateManager).CommonStatesCount++;
        }

        /// <summary>
        /// Pushes onto the UncommonStates list the same way, head first with Next pointing at the
        /// old head. LayerDepth is always 0.5, ContainingETRIndex is always -1 and Enabled is
        /// always true. No count field is changed here, unlike the common-state overload.
        /// </summary>
        private void AddToPlayerPreviousStateStack(PlayerState state,
            bool isFacingRight, long lastFrameSwitchTime, long creationTime)
        {
            var topStateIndex = (GameWorld.player.previousStates as PlayerBacktrackStateManager).UncommonStates;
            (GameWorld.player.previousStates as PlayerBacktrackStateManager).UncommonStates = new PlayerUncommonState()
            {
                LayerDepth = 0.5f,
                State = state,
                FacingRight = isFacingRight,
                ContainingETRIndex = -1,
                Enabled = true,
                LastStateSwitch = lastFrameSwitchTime,
                TimeStamp = creationTime
            };
            (GameWorld.player.previousStates as PlayerBacktrackStateManager).UncommonStates.Next = topStateIndex;
        }

        /// <summary>
        /// Pushes onto the ActiveMovementStates list with the same head-and-Next linking. The
        /// gravity argument fills NormalGravity only; OffsetGravity is always (0, 500) whatever is
        /// passed.
        /// </summary>
        private void AddToPlayerPreviousStateStack(Vector2 force, float torque,
            Vector2 gravity, long creationTime)
        {
            var topStateIndex = (GameWorld.player.previousStates as PlayerBacktrackStateManager).ActiveMovementStates;
            (GameWorld.player.previousStates as PlayerBacktrackStateManager).ActiveMovementStates = new PlayerActiveMovementState()
            {
                Force = force,
                Torque = torque,
                NormalGravity = gravity,
                OffsetGravity = new Vector2(0.0f, 500.0f),
                TimeStamp = creationTime
            };
            (GameWorld.player.previousStates as PlayerBacktrackStateManager).ActiveMovementStates.Next = topStateIndex;
        }

        /// <summary>
        /// The base version runs first, then this level overrides the start pose. Any value the
        /// base assigns to these two properties is replaced.
        /// </summary>
        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();
            // The spawn point sits just beside the resting point of the seeded wisp-mode history
            // and the cinematic frame at (251.075, 556.1727). A player restored from that history
            // therefore ends up where a fresh spawn would.
            PlayerStartPosition = new Vector2(251.1151f, 556.1743f);
            PlayerStartRotation = 0.0f;
        }

        /// <summary>
        /// Runs from the constructor and after that wherever it is called again. It re-applies the
        /// collision ignores and tree settings after base.Reset, then recomputes wisp mode, and in
        /// wisp mode sets the clock and reseeds the backtrack stacks. It needs the tree to exist,
        /// because it is dereferenced without a null check.
        /// </summary>
        public override void Reset()
        {
            // Shadow work is bracketed by this StopThread and the ResumeThread at the end, so
            // everything Reset changes happens between the two calls.
            ShadowDisplay.StopThread();
            base.Reset();
            // The player and the key each ignore collisions with the ball, but only if the ball
            // exists. The key's own check is nested, so a missing ball skips both ball rules.
            if (ball != null)
            {
                TheBridge.GameElements.GameWorld.player.IgnoreCollisionWith(ball.body);
                if (key != null)
                    key.IgnoreCollisionWith(ball.body);
            }
            // This check stands outside the ball block, so the player ignores the key whenever the
            // key exists, with or without a ball.
            if (key != null)
                TheBridge.GameElements.GameWorld.player.IgnoreCollisionWith(key.body);
            // The tree flag is set true here, and Update sets it back to false right after the
            // first base.Update following this reset. Its leaves ignore the tree-top outline
            // stored during AddStaticPlatforms.
            tree.hasDoneInitialLeafIteration = true;
            tree.PhysicalBodyToIgnoreForLeafCollision = treeTopBody;
            // This arms Update's one-shot step that clears hasDoneInitialLeafIteration after the
            // first frame.
            firstUpdate = true;

            // This is the same condition the constructor uses. Recomputing it here means a reset
            // after HasPickedUpWisp turns true leaves wisp mode off, and the clock and stacks
            // below are then left alone.
            this.wispMode = !TheBridge.GameElements.GameWorld.EnableDarkWorlds &&
                !TheBridge.WispManagement.WispManager.HasPickedUpWisp(WispType.CourtyardSky);
            if (wispMode)
            {
                // The clock is set to 3,000,000,000 here, and Update sets it again on its first
                // wisp-mode frame. Both paths start the clock above the 100,000,000 threshold that
                // keeps the top kill regions on.
                GameClock.BacktrackNow = InitialBacktrackTime;
                tree.KillReversedLeaves = true;
                tree.SaveFinishedLeafStatesWhenDoingInitialIteration = true;
                // The stacks are seeded after base.Reset and after the clock is set. Each
                // wisp-mode reset pushes the full hard-coded history again onto whatever the
                // stacks already hold.
                AddWispModeBacktrackStates();
            }
            ShadowDisplay.ResumeThread();
        }

        /// <summary>
        /// True only when dark worlds are off and the wisp has not been picked up, as set in both
        /// the constructor and Reset. Update reads it to decide whether the clock-driven rules
        /// apply.
        /// </summary>
        private bool wispMode;
        /// <summary>
        /// The value is 3000 × 1000 × 1000 = 3,000,000,000, above int.MaxValue (2,147,483,647). The
        /// L makes the whole product long; without it this int constant expression would overflow
        /// and fail to compile.
        /// </summary>
        private const long InitialBacktrackTime = 3000L * 1000 * 1000;
        /// <summary>
        /// This is set in AddNonStaticBlocks. Reset and Update use it for collision ignores and for
        /// the backtrack blinking switch; Update reads it in wisp mode without a null check.
        /// </summary>
        private DeathBall ball;
        /// <summary>
        /// Set true by each Reset and cleared by the first Update after it, so the tree's
        /// hasDoneInitialLeafIteration stays true for exactly one base.Update.
        /// </summary>
        private bool firstUpdate;
        /// <summary>
        /// Set in AddGoal and read in AddNonStaticBlocks, where the key is given it, so AddGoal
        /// must run first.
        /// </summary>
        private Goal goal;
        /// <summary>
        /// Used for collision ignores in Reset and, in dark worlds, for the off-camera check and
        /// award in Update. Update reads it there without a null check.
        /// </summary>
        private Key key;

        /// <summary>
        /// Marks that wisp mode has already forced the clock once. It is cleared only in the
        /// constructor, so later resets do not re-arm it.
        /// </summary>
        private bool previouslyInCinematics;

        //top left
        FallToInfinityRegion topLeftKillRegion;
        //top middle
        FallToInfinityRegion topMiddleKillRegion;
        //top right
        FallToInfinityRegion topRightKillRegion;

        /// <summary>
        /// Set in AddAdditionalLevelObjects. Reset and Update dereference it without checks, so
        /// that method must have run before either.
        /// </summary>
        private Tree tree;
        /// <summary>
        /// Holds the tree-top collision platform from AddStaticPlatforms, handed to the tree in
        /// Reset as the body its leaves ignore.
        /// </summary>
        private TheBridge.LevelObjects.PhysicalObjects.PhysicalBody treeTopBody;

        /// <summary>
        /// Applies the wisp-mode clock rules before base.Update and the other rules after it. The
        /// wisp-mode block thus sets kill regions, camera bound and ball blinking for this frame
        /// before the shared update runs. The remaining steps, which use the frame's results,
        /// follow the base call.
        /// </summary>
        public override void Update()
        {
            if (wispMode)
            {
                // On the first wisp-mode frame only, the clock is forced to InitialBacktrackTime.
                // The flag then blocks this for the rest of the instance's life.
                if (!previouslyInCinematics)
                {
                    GameClock.BacktrackNow = InitialBacktrackTime;
                    previouslyInCinematics = true;
                }
                // The three top kill regions are on and the camera radius is 1500 only while the
                // clock is above 100,000,000; otherwise the regions are off and the radius widens.
                // In the seeded common history, 100,000,000 lies between the entries stamped
                // 99,935,716 and 100,105,726.
                if (GameClock.BacktrackNow > 100 * 1000 * 1000)
                {
                    topLeftKillRegion.IsOn = true;
                    topMiddleKillRegion.IsOn = true;
                    topRightKillRegion.IsOn = true;
                    camera.SetBoundingRadius(1500.0f);
                }
                else
                {
                    // Below the threshold, only the three field-held top regions are switched off;
                    // the sixteen other kill regions are not touched here.
                    topLeftKillRegion.IsOn = false;
                    topMiddleKillRegion.IsOn = false;
                    topRightKillRegion.IsOn = false;
                    // The product 1.5 × 1000 × 1000 × 1000 = 1,500,000,000 is one million times
                    // the normal 1500. The camera radius is widened that far while the clock is at
                    // or below the threshold.
                    camera.SetBoundingRadius(1.5f * 1000 * 1000 * 1000);
                }
                // Blinking is ignored only once the clock has dropped below 3,000,000,000. While
                // it still equals InitialBacktrackTime exactly, the flag is false.
                ball.IgnoreBacktrackBlinking = GameClock.BacktrackNow < InitialBacktrackTime;
            }
            
            // The level's own wisp-mode settings above are already in place when the shared update
            // runs.
            base.Update();
            // After the first frame following a reset, the tree's initial-iteration flag is
            // cleared, so the true value Reset set lasts exactly one base.Update.
            if (firstUpdate)
            {
                firstUpdate = false;
                tree.hasDoneInitialLeafIteration = false;
            }
            // Dark-world rules: losing the key ends the level, and the key's transition grants an
            // award.
            if (TheBridge.GameElements.GameWorld.EnableDarkWorlds)
            {
                // The loss check is skipped while TimeBacktracker.IsActive() returns true or the
                // player is in the EnteringDoorway state.
                if (!TimeBacktracker.IsActive() &&
                    TheBridge.GameElements.GameWorld.player.state != PlayerState.EnteringDoorway)
                {
                    // Squared distances are compared, so no square root is needed. With radius
                    // 1500 the limit is 2,250,000: a key 1600 from AABBCenter gives 2,560,000 and
                    // opens the screen, while one at 1400 gives 1,960,000 and does not.
                    if ((key.body.Position - camera.AABBCenter).LengthSquared() >= camera.BoundingCircleRadius *
                        camera.BoundingCircleRadius)
                    {
                        // The scenario is set on the static before the screen is created, so the
                        // new LevelOverScreen sees KeyFallOff.
                        TheBridge.Screens.LevelOverScreen.Scenerio = LevelResetScenerio.KeyFallOff;
                        TheBridge.GameElements.GameWorld.screens.Add(new LevelOverScreen());
                    }
                }
                // WinAward is called on every frame the key's transitionPosition reports
                // IsTransitioning, not just once.
                if (key.transitionPosition.IsTransitioning)
                {
                    Awards.AwardManager.WinAward(Awards.AwardType.Catcher);
                }
            }
            // This bounding box decides how far rotationSpeedCap is allowed. The lower target
            // applies when the player is left of X 60, right of X 1850, or below Y 1350; otherwise
            // the upper target applies.
            if (TheBridge.GameElements.GameWorld.player.body.Position.X < 60 || 
                TheBridge.GameElements.GameWorld.player.body.Position.X > 1850 ||
                TheBridge.GameElements.GameWorld.player.body.Position.Y > 1350)
            {
                // Each frame the cap moves 3% of the way toward its target instead of jumping.
                // Starting from 0.0075 with the target 0.0025, one frame gives 0.0075 + (0.0025 -
                // 0.0075) × 0.03 = 0.00735. The gap halves after about 23 frames, since 0.97 to
                // the 23rd power ≈ 0.496.
                rotationSpeedCap +=
                    (0.0025f - rotationSpeedCap) * 0.03f;
            }
            else
            {
                // Inside the box the same 3% easing pulls the cap back toward 0.0075, the value
                // also passed to the base constructor. Crossing the box edge back and forth makes
                // the cap drift smoothly rather than flip.
                rotationSpeedCap +=
                    (0.0075f - rotationSpeedCap) * 0.03f;
            }
        }
    }
}
