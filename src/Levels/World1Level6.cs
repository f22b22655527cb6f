/*
 * Builds one level in two layouts, chosen by GameWorld.EnableDarkWorlds, which also sets the float
 * and direction vector passed to the base constructor. The constructor queues a camera cinematic,
 * then fills the level through the overridden Add methods and calls Reset. The order matters:
 * AddGoal runs before AddNonStaticBlocks because the Key takes the goal, and Reset reads the ball,
 * key, button and slope fields those methods assign. The shadow thread is stopped around both
 * construction and Reset, so each StopThread has a matching ResumeThread.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using TheBridge.Cameras;
using TheBridge.GameElements;
using TheBridge.Levels.Enums;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Gravity;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Mathematics.AreaRegions;
using TheBridge.Rendering;

namespace TheBridge.Levels
{
    class World1Level6 : LevelBase
    {
        /// <summary>
        /// Only ball is assigned in both layouts; button, chain, key and the two slopes are set
        /// only when EnableDarkWorlds is true and stay null otherwise.
        /// </summary>
        DeathBall ball;
        Button button;
        Chain chain;
        Goal goal;
        Key key;
        Platform nmHackSlopeLeft, nmHackSlopeRight;

        public World1Level6()
            : base(LevelTitle.World1Level6, GameWorld.EnableDarkWorlds ? 0.0065f : 0.0055f, GameWorld.EnableDarkWorlds ? Vector2.UnitX * -1 : Vector2.UnitY)
        {
            // Paired with ResumeThread at the end of the constructor; code added between them must
            // not return early, or the thread stays stopped.
            ShadowDisplay.StopThread();

            // Starts at grid (2.25, 2.85), the same point as the final keyframe added below, so
            // the cinematic ends where it began.
            camera = new GameCamera(BoxStatic.FromGridPosition(2.25f, 2.85f), 712);

            if (!GameWorld.EnableDarkWorlds)
            {
                // Light-layout tour: the goal at (510, 593.3), then the ball at (178, 384.9797),
                // then the player spawn at (178.0085, 823.2145). Each point is added twice with a
                // different last argument.
                camera.cinematics.Add(new Vector2(510f, 593.3f), 0, 2.5f, 0f);
                camera.cinematics.Add(new Vector2(510f, 593.3f), 0, 2.5f, 0.85f);
                camera.cinematics.Add(new Vector2(178f, 384.9797f), 0, 2.5f, 1f);
                camera.cinematics.Add(new Vector2(178f, 384.9797f), 0, 2.5f, 1f);
                camera.cinematics.Add(new Vector2(178.0085f, 823.2145f), 0, 2.5f, 1.1f);
            }
            else
            {
                // Dark-layout tour, all at rotation 1.5π: it starts at the vortex/key point (grid
                // 3.5, 1.25 shifted -33 in x), then the button (135, 878), then (510, 743.3). It
                // ends at the ball (146.9827, 294.9862) and the spawn (155.7845, 395.9215).
                camera.cinematics.Add(BoxStatic.FromGridPosition(3.5f, 1.25f) + new Vector2(-33f, 0f), (float)Math.PI * 1.5f, 1.75f, 0f);
                camera.cinematics.Add(BoxStatic.FromGridPosition(3.5f, 1.25f) + new Vector2(-33f, 0f), (float)Math.PI * 1.5f, 1.75f, 1.65f);
                camera.cinematics.Add(new Vector2(135f, 878f), (float)Math.PI * 1.5f, 2.5f, 0.75f);
                camera.cinematics.Add(new Vector2(135f, 878f), (float)Math.PI * 1.5f, 2.5f, 1.05f);
                camera.cinematics.Add(new Vector2(510f, 743.3f), (float)Math.PI * 1.5f, 2.5f, 0.45f);
                camera.cinematics.Add(new Vector2(510f, 743.3f), (float)Math.PI * 1.5f, 2.5f, 0.45f);
                // Count is read before the next Add, so DoorUnlockFrame is the index of the
                // keyframe on the following line. With six frames already added, that index is 6,
                // the seventh keyframe.
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
                camera.cinematics.Add(new Vector2(510f, 743.3f), (float)Math.PI * 1.5f, 2.5f, 0.4f);
                camera.cinematics.Add(new Vector2(146.9827f, 294.9862f), (float)Math.PI * 1.5f, 2.5f, 0.65f);
                camera.cinematics.Add(new Vector2(155.7845f, 395.9215f), (float)Math.PI * 1.5f, 2.5f, 0.2f);
            }

            // The last keyframe for both layouts matches the camera's start position, with the
            // rotation that layout uses.
            camera.cinematics.Add(BoxStatic.FromGridPosition(2.25f, 2.85f), GameWorld.EnableDarkWorlds ? (float)Math.PI * 1.5f : 0, 1.011236f, 1.25f);
            
            // Called only after every keyframe is queued.
            camera.cinematics.Run();

            background = new BackgroundManager(this, ImageType.BackgroundValley);

            // Key construction in AddNonStaticBlocks needs goal, so AddGoal comes first; Reset
            // comes last because it uses the bodies created here.
            AddGoal();
            SetPlayerSpawnPoint();
            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddAdditionalLevelObjects();
            Reset();

            // The song is loaded and then played under the same key string; the names must match.
            GameWorld.audioManager.LoadSong("Wizardtorium", @"Music\Wizardtorium");
            GameWorld.audioManager.SongPlay("Wizardtorium", true);

            ShadowDisplay.ResumeThread();
        }

        public override void AddGoal()
        {
            base.AddGoal();
            // Positioned at (510, 593.3), the first light-layout cinematic point; the first
            // boolean is the inverse of the dark-world flag.
            goal = new Goal(this, new Vector2(510f, 593.3f), 0, 0.0801f, LevelManager.GetNextLevel(this.levelTitle), ImageType.Doorway, !GameWorld.EnableDarkWorlds, false);
            this.LevelObjects.Add(goal);
        }

        public override void AddNonStaticBlocks()
        {
            base.AddNonStaticBlocks();
            // The ball is assigned inside the Add call so the field can be used later by Reset.
            // Its position in each layout matches that layout's cinematic ball point.
            DynamicBodies.Add(ball = new DeathBall(this, 0.501f, GameWorld.EnableDarkWorlds ? new Vector2(146.9827f, 294.9862f) : new Vector2(178, 384.9797f), 0, GameWorld.EnableDarkWorlds ? GravityPlane.PlaneB : GravityPlane.Normal));
            if (GameWorld.EnableDarkWorlds) ball.drawOffset = -PerspectiveFinder.GetOffsetVector() * 0.25f;

            if (GameWorld.EnableDarkWorlds)
            {
                ball.UseBlueOverlay = true;

                // Uses the same -UnitX vector the base constructor receives in the dark layout,
                // applied to GravityPlane.PlaneB.
                this.LevelObjects.Add(new GravityPlaneController(this, Vector2.UnitX * -1, GravityPlane.PlaneB, null));

                this.LevelObjects.Add(new RaindropManager(this, 0.05f, GravityPlane.PlaneB, 1.0f, true));

                Vortex vortex;
                // The vortex sits at the first dark cinematic point. The key is placed half a grid
                // step further along (1.75 vs 1.25), and the chain anchor is at 0.25 with a +35 y
                // shift.
                this.LevelObjects.Add(vortex = new Vortex(this, BoxStatic.FromGridPosition(3.5f, 1.25f) + new Vector2(-33f, 0), 135));

                DynamicBodies.Add(key = new Key(this, 0.501f, goal, BoxStatic.FromGridPosition(3.5f, 1.75f) + new Vector2(-33f, 0), 0, GravityPlane.Normal));
                this.LevelObjects.Add(chain = new Chain(this, key, BoxStatic.FromGridPosition(3.5f, 0.25f) + new Vector2(-33f, 35f)));
                // Links the chain to the vortex created above; the vortex is a local variable, so
                // this link and the button below are the only references to it kept here.
                chain.vortex = vortex;

                // The button's action list holds a single FieldEnablingDelegate that targets the
                // vortex. It sits at (135, 878), the second dark cinematic point.
                this.LevelObjects.Add(button = new Button(this, 0.0801f, new LevelActionDelegates.ILevelActionDelegate[] { new LevelActionDelegates.FieldEnablingDelegate(vortex) }, new Vector2(135f, 878f), 0, ImageType.ButtonFront, ImageType.ButtonBack, ImageType.ButtonMiddle, 0.88f));
            }
        }

        public override void AddStaticPlatforms()
        {
            base.AddStaticPlatforms();

            // Every platform uses the same image vertices with depth 0.085, except one at 0.12
            // shifted -6 in x. All but one are placed by grid position; the other uses raw
            // coordinates (389, 178).
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(3f, 0f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(4.5f, 0f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(4f, 0f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(0f, 1f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(1f, 1f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(2f, 1f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, new Vector2(389f, 178f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(4.5f, 1f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(0, 2), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(4.5f, 2), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(0f, 3f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.12f, BoxStatic.FromGridPosition(1f, 3f) + new Vector2(-6f, 0f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(4.5f, 3f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(4.5f, 3.5f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(0, 4), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(0, 4.5f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(3, 4.5f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(3.5f, 4.5f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(0, 5.5f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(1, 5.5f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(2, 5.5f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(3, 5.5f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));
            PhysicalBodies.Add(new Platform(this, 0.085f, BoxStatic.FromGridPosition(4.5f, 4.5f), 0, ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide), true, false));

            if (GameWorld.EnableDarkWorlds)
            {
                // Two extra platforms exist only in the dark layout. One is tilted 0.35 rad; the
                // other is at 5.83318567 rad, about 2π − 0.45, so -0.45 rad. Reset makes the
                // button ignore both.
                PhysicalBodies.Add(nmHackSlopeRight = new Platform(this, 0.085f, new Vector2(319, 1005), 0.349999994f, BoxStatic.Get(BoxType.box2by1), true, true));
                PhysicalBodies.Add(nmHackSlopeLeft = new Platform(this, 0.085f, new Vector2(60, 1018), 5.83318567f, BoxStatic.Get(BoxType.box2by1), true, true));
            }
        }

        public override void AddAdditionalLevelObjects()
        {
            base.AddAdditionalLevelObjects();
            // Nine overlay images use depths 0.9 to 0.908, one per image, and two background
            // images sit at 0.08 and 0.1, all at the same scale.
            this.LevelObjects.Add(new SingleImageScenery(this, 0.9f, ImageType.W1L6Overlay1, new Vector2(-355.75f, -291f), 0, 0.7142857f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.901f, ImageType.W1L6Overlay2, new Vector2(573f, -291f), 0, 0.7142857f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.902f, ImageType.W1L6Overlay3, new Vector2(1349f, -291f), 0, 0.7142857f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.903f, ImageType.W1L6Overlay4, new Vector2(1349f, 623f), 0, 0.7142857f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.904f, ImageType.W1L6Overlay5, new Vector2(554f, 623f), 0, 0.7142857f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.905f, ImageType.W1L6Overlay6, new Vector2(-375f, 623f), 0, 0.7142857f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.906f, ImageType.W1L6Overlay7, new Vector2(-375f, 1529), 0, 0.7142857f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.907f, ImageType.W1L6Overlay8, new Vector2(521.5f, 1529f), 0, 0.7142857f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.908f, ImageType.W1L6Overlay9, new Vector2(1317f, 1529f), 0, 0.7142857f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.080f, ImageType.W1L6Background1, new Vector2(440f, 533f), 0, 0.7142857f));
            this.LevelObjects.Add(new SingleImageScenery(this, 0.100f, ImageType.W1L6Background2, new Vector2(191.75f, 454.75f), 0, 0.7142857f));
            // One empty list instance is shared as both list arguments by every trigger region
            // below.
            List<PhysicalBody> placeholder = new List<PhysicalBody>();
            // These three regions take the extra true argument and leave DoNotApplyToPlayer unset.
            // Their depths, 0.09, 0.09 and 0.5, are the two player LayerDepth values Reset
            // assigns.
            this.LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(385, 356), placeholder, placeholder, 0.09f, true));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(350, 534), placeholder, placeholder, 0.09f, true));
            this.LevelObjects.Add(new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(207, 356), placeholder, placeholder, 0.5f, true));
            if (GameWorld.EnableDarkWorlds)
            {
                EscherianTriggerRegion etp;
                // Dark copies of the three regions above, shifted by (16, 35), (0, 35) and (16,
                // 35), with the same depths. DoNotApplyToPlayer excludes the player from them.
                this.LevelObjects.Add(etp = new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(401, 391), placeholder, placeholder, 0.09f));
                etp.DoNotApplyToPlayer = true;
                this.LevelObjects.Add(etp = new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(350, 569), placeholder, placeholder, 0.09f));
                etp.DoNotApplyToPlayer = true;
                this.LevelObjects.Add(etp = new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(223, 391), placeholder, placeholder, 0.5f));
                etp.DoNotApplyToPlayer = true;
            }
            else
            {
                EscherianTriggerRegion etp;
                // Light copies of the three regions, each shifted +9 in x with the same depths,
                // also excluded from the player.
                this.LevelObjects.Add(etp = new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(394, 356), placeholder, placeholder, 0.09f));
                etp.DoNotApplyToPlayer = true;
                this.LevelObjects.Add(etp = new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(359, 534), placeholder, placeholder, 0.09f));
                etp.DoNotApplyToPlayer = true;
                this.LevelObjects.Add(etp = new EscherianTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(216, 356), placeholder, placeholder, 0.5f));
                etp.DoNotApplyToPlayer = true;
            }
            // A 15-by-15 trigger box at grid (4, 4) wraps a 1-by-1 ShadowIgnoreRegion at (346,
            // 480).
            this.LevelObjects.Add(new ShadowIgnoreTriggerRegion(this, BoxStatic.Get(BoxType.box15by15), BoxStatic.FromGridPosition(4f, 4f), new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(346f, 480f))));
        }

        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();
            if (GameWorld.EnableDarkWorlds)
            {
                // Matches the dark cinematic's spawn keyframe; the rotation is close to π/2.
                PlayerStartPosition = new Vector2(155.7845f, 395.9215f);
                PlayerStartRotation = 1.570086f;
            }
            else
            {
                // Matches the last light-layout keyframe before the closing frame.
                PlayerStartPosition = new Vector2(178.0085f, 823.2145f);
                PlayerStartRotation = 0f;
            }
        }

        public override void Reset()
        {
            // Paired with ResumeThread at the end of this method; it is also reached from the
            // constructor while the thread is already stopped there.
            ShadowDisplay.StopThread();
            base.Reset();

            // These collision exclusions are reapplied after base.Reset on every reset, not only
            // once at construction. The ball ignores the player in both layouts.
            ball.IgnoreCollisionWith(GameWorld.player.body);
            if (GameWorld.EnableDarkWorlds)
            {
                // key, button and the slopes are non-null only in the dark layout, so these calls
                // must stay inside this branch.
                key.IgnoreCollisionWith(GameWorld.player.body);
                key.IgnoreCollisionWith(ball.body);
                button.IgnoreCollisionWith(nmHackSlopeRight.body);
                button.IgnoreCollisionWith(nmHackSlopeLeft.body);
                // Sets 0.5 in the dark layout and 0.09 otherwise, the same depths used by the
                // trigger regions.
                GameWorld.player.LayerDepth = 0.5f;
            }
            else GameWorld.player.LayerDepth = 0.09f;

            ShadowDisplay.ResumeThread();
        }

        public override void Update()
        {
            // Adds no per-frame logic of its own beyond the base update.
            base.Update();
        }
    }
}
