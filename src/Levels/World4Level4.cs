#region Using Statements

using Microsoft.Xna.Framework;

using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Platforms.Death;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.LevelObjects.Gravity;
using TheBridge.Levels.Enums;
using TheBridge.Rendering;
using TheBridge.Cameras;

using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Common;

using TheBridge.Mathematics;
#endregion

namespace TheBridge.Levels
{
    class World4Level4 : LevelBase
    {
        #region Fields
        readonly GameElements.TwoPlayerHelper twoPlayerHelper;


        Goal goal, goal2;
        Key leftKey, rightKey;
        DeathBall topBall, rightBall;
        #endregion

        #region Constructors
        public World4Level4() : base(LevelTitle.World4Level4, 0.0075f,
#if WINDOWS_PHONE
        GameElements.GameWorld.EnableDarkWorlds ? new Vector2(0, 1) : new Vector2(0, -1))
#else
 GameElements.GameWorld.EnableDarkWorlds ? new Vector2(0, 1) : new Vector2(0, -1))
#endif
        {
            ShadowDisplay.StopThread();

            Settings.MakeBasicPhysics();
            GameElements.Loader.LoadWhite();

            camera = new GameCamera(new Vector2(96f, -8f), 1068f);

            if (!GameElements.GameWorld.EnableDarkWorlds)
            {
                camera.cinematics.Add(new Vector2(92.75769f, -359.8f), MathHelper.Pi, 2.5f, 0f);
                camera.cinematics.Add(new Vector2(92.75769f, -359.8f), MathHelper.Pi, 2.5f, 1f);
                camera.cinematics.Add(new Vector2(266.3789f, 627.0854f), MathHelper.Pi, 2.5f, 0.95f);
                camera.cinematics.Add(new Vector2(266.3789f, 627.0854f), MathHelper.Pi, 2.5f, 1.25f);
                camera.cinematics.Add(new Vector2(-249.4356f, -78.48309f), MathHelper.Pi, 2.5f, 0.95f);
                camera.cinematics.Add(new Vector2(-249.4356f, -78.48309f), MathHelper.Pi, 2.5f, 1.15f);
                camera.cinematics.Add(new Vector2(-193f, 165f), MathHelper.Pi, 2.5f, 0.8f);
                camera.cinematics.Add(new Vector2(-193f, 165f), MathHelper.Pi, 2.5f, 0.25f);
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
                camera.cinematics.Add(new Vector2(-193f, 165f), MathHelper.Pi, 2.5f, 0.25f);
                camera.cinematics.Add(new Vector2(299.7677f, -622.3698f), MathHelper.Pi, 2.5f, 1f);
                camera.cinematics.Add(new Vector2(96f, -8f), MathHelper.Pi, 0.6741574f, 2f);
            }
            else
            {
                camera.cinematics.Add(new Vector2(148.2634f, -632.8996f), 0f, 2.5f, 0f);
                camera.cinematics.Add(new Vector2(148.2634f, -632.8996f), 0f, 2.5f, 1.2f);
                camera.cinematics.Add(new Vector2(617.4206f, -12.91433f), 0f, 2.5f, 1f);
                camera.cinematics.Add(new Vector2(617.4206f, -12.91433f), 0f, 2.5f, 0.8f);
                camera.cinematics.Add(new Vector2(359.54f, 183.82f), 0f, 2.5f, 0.9f);
                camera.cinematics.Add(new Vector2(359.54f, 183.82f), 0f, 2.5f, 0.4f);
                camera.cinematics.DoorUnlockFrame = camera.cinematics.Count;
                camera.cinematics.SecondDoorUnlockFrameDifference = 5;
                camera.cinematics.Add(new Vector2(359.54f, 183.82f), 0f, 2.5f, 0.4f);
                camera.cinematics.Add(new Vector2(-314.2476f, 347.0996f), 0f, 2.5f, 1.2f);
                camera.cinematics.Add(new Vector2(-314.2476f, 347.0996f), 0f, 2.5f, 1.1f);
                camera.cinematics.Add(new Vector2(-591.6f, -140.64f), 0f, 2.5f, 0.9f);
                camera.cinematics.Add(new Vector2(-591.6f, -140.64f), 0f, 2.5f, 0.6f);
                camera.cinematics.Add(new Vector2(-591.6f, -140.64f), 0f, 2.5f, 0.4f);
                camera.cinematics.Add(new Vector2(310.0399f, 613.2253f), 0f, 2.5f, 1.2f);
                camera.cinematics.Add(new Vector2(310.0399f, 613.2253f), 0f, 2.5f, 4f);
                camera.cinematics.Add(new Vector2(148.2634f, -369.7352f), 0f, 2.5f, 1.4f);
                camera.cinematics.Add(new Vector2(148.2634f, -369.7352f), 0f, 2.5f, 0.6f);
                camera.cinematics.Add(new Vector2(96f, -8f), 0f, 0.6741574f, 2f);
            }

            camera.cinematics.Run();

            background = new Rendering.BackgroundManager(this, ImageType.BackgroundSea);

            if (GameElements.GameWorld.EnableDarkWorlds)
                this.twoPlayerHelper = new TheBridge.GameElements.TwoPlayerHelper(this, 0.77f, true);

            AddGoal();
            SetPlayerSpawnPoint();
            AddStaticPlatforms();
            AddNonStaticBlocks();
            AddAdditionalLevelObjects();

            Reset();

            GameElements.GameWorld.audioManager.LoadSong("Water Prelude", "Music\\Water Prelude");
            GameElements.GameWorld.audioManager.SongPlay("Water Prelude", loop: true);

            ShadowDisplay.ResumeThread();
        }
        #endregion

        #region Methods
        public override void AddGoal()
        {
            base.AddGoal();

            if (!GameElements.GameWorld.EnableDarkWorlds)
                LevelObjects.Add(goal = new Goal(this, new Vector2(-193f, 165f), 4.19f, 0.1001f, LevelManager.GetNextLevel(levelTitle), ImageType.DoorwayInverted, false, true));
            else
            {
                LevelObjects.Add(goal = new Goal(this, new Vector2(359.54f, 183.82f), 2.095183f, 0.1001f, LevelTitle.Null, ImageType.DoorwayInverted, false, true));
                goal.PlayEnterDoorNoiseIfLevelIsNull = false;
                LevelObjects.Add(goal2 = new Goal(this, new Vector2(-591.6f, -140.64f), -4.176176f, 0.1001f, LevelTitle.Null, ImageType.DoorwayInverted, false, true));
                goal2.PlayEnterDoorNoiseIfLevelIsNull = false;

                twoPlayerHelper.goals.Add(goal);
                twoPlayerHelper.goals.Add(goal2);
            }

            
        }

        public override void AddNonStaticBlocks()
        {
            base.AddNonStaticBlocks();

            if (!GameElements.GameWorld.EnableDarkWorlds)
            {
                DynamicBodies.Add(leftKey = new Key(this, 0.16f, goal, new Vector2(-350f, 165f), 2.089596f, GravityPlane.Normal));
                LevelObjects.Add(new Chain(this, leftKey, new Vector2(-120, 105)));

                DynamicBodies.Add(rightBall = new DeathBall(this, 0.12511f, new Vector2(266.3789f, 627.0854f), 14.99211f, GravityPlane.PlaneC));
                rightBall.UseBlueOverlay = true;

                DynamicBodies.Add(topBall = new DeathBall(this, 0.27511f, new Vector2(92.75769f, -359.8f), 19.35693f, GravityPlane.PlaneC));
                topBall.UseBlueOverlay = true;
            }
        }

        public override void AddStaticPlatforms()
        {
            base.AddStaticPlatforms();

            PhysicalBodies.Add(new Platform(this, 0.21f, new Vector2(261.4f, -625f), 0f,
                                    new Vertices(new Vector2(-19.21808f, -361.7465f),
                                                 new Vector2(20.78192f, -339.7465f),
                                                 new Vector2(37.78192f, -329.7465f),
                                                 new Vector2(42.78192f, -326.7465f),
                                                 new Vector2(44.78192f, -325.7465f),
                                                 new Vector2(44.78192f, -134.7465f),
                                                 new Vector2(44.78192f, -102.7465f),
                                                 new Vector2(44.78192f, -90.74649f),
                                                 new Vector2(44.78192f, -84.74649f),
                                                 new Vector2(44.78192f, -80.74649f),
                                                 new Vector2(44.78192f, -77.74649f),
                                                 new Vector2(44.78192f, -75.74649f),
                                                 new Vector2(44.78192f, -73.74649f),
                                                 new Vector2(44.78192f, -71.74649f),
                                                 new Vector2(-127.2181f, -71.74649f),
                                                 new Vector2(-170.2181f, -71.74649f),
                                                 new Vector2(-196.2181f, -68.74649f),
                                                 new Vector2(-220.2181f, -62.74649f),
                                                 new Vector2(-245.2181f, -52.74649f),
                                                 new Vector2(-463.2181f, 72.25351f),
                                                 new Vector2(-560.2181f, 128.2535f),
                                                 new Vector2(-596.2181f, 149.2535f),
                                                 new Vector2(-615.2181f, 160.2535f),
                                                 new Vector2(-624.2181f, 165.2535f),
                                                 new Vector2(-631.2181f, 169.2535f),
                                                 new Vector2(-636.2181f, 172.2535f),
                                                 new Vector2(-639.2181f, 174.2535f),
                                                 new Vector2(-641.2181f, 175.2535f),
                                                 new Vector2(-643.2181f, 176.2535f),
                                                 new Vector2(-645.2181f, 178.2535f),
                                                 new Vector2(-647.2181f, 179.2535f),
                                                 new Vector2(-649.2181f, 180.2535f),
                                                 new Vector2(-648.2181f, 185.2535f),
                                                 new Vector2(-592.2181f, 282.2535f),
                                                 new Vector2(-581.2181f, 301.2535f),
                                                 new Vector2(-577.2181f, 308.2535f),
                                                 new Vector2(-574.2181f, 313.2535f),
                                                 new Vector2(-573.2181f, 315.2535f),
                                                 new Vector2(-98.21808f, 316.2535f),
                                                 new Vector2(139.7819f, 316.2535f),
                                                 new Vector2(228.7819f, 316.2535f),
                                                 new Vector2(273.7819f, 316.2535f),
                                                 new Vector2(299.7819f, 316.2535f),
                                                 new Vector2(316.7819f, 316.2535f),
                                                 new Vector2(328.7819f, 316.2535f),
                                                 new Vector2(336.7819f, 316.2535f),
                                                 new Vector2(343.7819f, 316.2535f),
                                                 new Vector2(348.7819f, 316.2535f),
                                                 new Vector2(352.7819f, 316.2535f),
                                                 new Vector2(356.7819f, 316.2535f),
                                                 new Vector2(359.7819f, 316.2535f),
                                                 new Vector2(362.7819f, 316.2535f),
                                                 new Vector2(364.7819f, 316.2535f),
                                                 new Vector2(366.7819f, 316.2535f),
                                                 new Vector2(368.7819f, 316.2535f),
                                                 new Vector2(370.7819f, 316.2535f),
                                                 new Vector2(372.7819f, 316.2535f),
                                                 new Vector2(374.7819f, 316.2535f),
                                                 new Vector2(375.7819f, 206.2535f),
                                                 new Vector2(375.7819f, 123.2535f),
                                                 new Vector2(375.7819f, 108.2535f),
                                                 new Vector2(373.7819f, 91.25351f),
                                                 new Vector2(368.7819f, 69.25351f),
                                                 new Vector2(360.7819f, 46.25351f),
                                                 new Vector2(350.7819f, 26.25351f),
                                                 new Vector2(337.7819f, 6.25351f),
                                                 new Vector2(328.7819f, -4.74649f),
                                                 new Vector2(310.7819f, -22.74649f),
                                                 new Vector2(297.7819f, -33.74649f),
                                                 new Vector2(277.7819f, -46.74649f),
                                                 new Vector2(257.7819f, -56.74649f),
                                                 new Vector2(234.7819f, -64.74649f),
                                                 new Vector2(212.7819f, -69.74649f),
                                                 new Vector2(195.7819f, -71.74649f),
                                                 new Vector2(89.78192f, -71.74649f),
                                                 new Vector2(71.78192f, -71.74649f),
                                                 new Vector2(64.78192f, -71.74649f),
                                                 new Vector2(60.78192f, -71.74649f),
                                                 new Vector2(58.78192f, -71.74649f),
                                                 new Vector2(56.78192f, -71.74649f),
                                                 new Vector2(55.78192f, -194.7465f),
                                                 new Vector2(55.78192f, -256.7465f),
                                                 new Vector2(55.78192f, -279.7465f),
                                                 new Vector2(55.78192f, -290.7465f),
                                                 new Vector2(55.78192f, -297.7465f),
                                                 new Vector2(55.78192f, -301.7465f),
                                                 new Vector2(55.78192f, -304.7465f),
                                                 new Vector2(55.78192f, -307.7465f),
                                                 new Vector2(55.78192f, -309.7465f),
                                                 new Vector2(55.78192f, -311.7465f),
                                                 new Vector2(55.78192f, -313.7465f),
                                                 new Vector2(55.78192f, -315.7465f),
                                                 new Vector2(55.78192f, -317.7465f),
                                                 new Vector2(72.78192f, -309.7465f),
                                                 new Vector2(490.7819f, -68.74649f),
                                                 new Vector2(535.7819f, -42.74649f),
                                                 new Vector2(547.7819f, -35.74649f),
                                                 new Vector2(554.7819f, -31.74649f),
                                                 new Vector2(559.7819f, -24.74649f),
                                                 new Vector2(573.7819f, 7.25351f),
                                                 new Vector2(576.7819f, 14.25351f),
                                                 new Vector2(576.7819f, 263.2535f),
                                                 new Vector2(576.7819f, 305.2535f),
                                                 new Vector2(576.7819f, 321.2535f),
                                                 new Vector2(576.7819f, 329.2535f),
                                                 new Vector2(576.7819f, 334.2535f),
                                                 new Vector2(576.7819f, 337.2535f),
                                                 new Vector2(576.7819f, 340.2535f),
                                                 new Vector2(576.7819f, 342.2535f),
                                                 new Vector2(576.7819f, 344.2535f),
                                                 new Vector2(576.7819f, 346.2535f),
                                                 new Vector2(-297.2181f, 346.2535f),
                                                 new Vector2(-443.2181f, 346.2535f),
                                                 new Vector2(-498.2181f, 346.2535f),
                                                 new Vector2(-526.2181f, 346.2535f),
                                                 new Vector2(-543.2181f, 346.2535f),
                                                 new Vector2(-554.2181f, 346.2535f),
                                                 new Vector2(-562.2181f, 346.2535f),
                                                 new Vector2(-568.2181f, 346.2535f),
                                                 new Vector2(-572.2181f, 346.2535f),
                                                 new Vector2(-576.2181f, 346.2535f),
                                                 new Vector2(-579.2181f, 346.2535f),
                                                 new Vector2(-582.2181f, 346.2535f),
                                                 new Vector2(-584.2181f, 346.2535f),
                                                 new Vector2(-586.2181f, 346.2535f),
                                                 new Vector2(-722.2181f, 112.2535f),
                                                 new Vector2(-741.2181f, 79.25351f),
                                                 new Vector2(-746.2181f, 70.25351f),
                                                 new Vector2(-748.2181f, 66.25351f),
                                                 new Vector2(-750.2181f, 63.25351f),
                                                 new Vector2(-751.2181f, 61.25351f),
                                                 new Vector2(-321.2181f, -187.7465f))
    
                                   , true));

            PhysicalBodies.Add(new Platform(this, 0.155f, new Vector2(-506.6f, 146f), 0f,
                                    new Vertices(new Vector2(31.2179f, -711.9482f),
                                                 new Vector2(46.2179f, -688.9482f),
                                                 new Vector2(352.2179f, -158.9482f),
                                                 new Vector2(446.2179f, 4.051819f),
                                                 new Vector2(494.2179f, 87.05182f),
                                                 new Vector2(520.2179f, 132.0518f),
                                                 new Vector2(535.2179f, 158.0518f),
                                                 new Vector2(546.2179f, 177.0518f),
                                                 new Vector2(554.2179f, 191.0518f),
                                                 new Vector2(561.2179f, 203.0518f),
                                                 new Vector2(566.2179f, 212.0518f),
                                                 new Vector2(570.2179f, 219.0518f),
                                                 new Vector2(573.2179f, 224.0518f),
                                                 new Vector2(576.2179f, 229.0518f),
                                                 new Vector2(579.2179f, 235.0518f),
                                                 new Vector2(581.2179f, 238.0518f),
                                                 new Vector2(583.2179f, 242.0518f),
                                                 new Vector2(585.2179f, 245.0518f),
                                                 new Vector2(587.2179f, 248.0518f),
                                                 new Vector2(588.2179f, 250.0518f),
                                                 new Vector2(589.2179f, 252.0518f),
                                                 new Vector2(590.2179f, 254.0518f),
                                                 new Vector2(513.2179f, 389.0518f),
                                                 new Vector2(461.2179f, 479.0518f),
                                                 new Vector2(442.2179f, 512.0518f),
                                                 new Vector2(431.2179f, 531.0518f),
                                                 new Vector2(422.2179f, 546.0518f),
                                                 new Vector2(417.2179f, 555.0518f),
                                                 new Vector2(413.2179f, 562.0518f),
                                                 new Vector2(410.2179f, 567.0518f),
                                                 new Vector2(407.2179f, 571.0518f),
                                                 new Vector2(406.2179f, 574.0518f),
                                                 new Vector2(405.2179f, 576.0518f),
                                                 new Vector2(403.2179f, 579.0518f),
                                                 new Vector2(402.2179f, 581.0518f),
                                                 new Vector2(401.2179f, 583.0518f),
                                                 new Vector2(399.2179f, 585.0518f),
                                                 new Vector2(398.2179f, 587.0518f),
                                                 new Vector2(397.2179f, 589.0518f),
                                                 new Vector2(-64.7821f, 323.0518f),
                                                 new Vector2(-225.7821f, 230.0518f),
                                                 new Vector2(-270.7821f, 204.0518f),
                                                 new Vector2(-289.7821f, 193.0518f),
                                                 new Vector2(-299.7821f, 187.0518f),
                                                 new Vector2(-303.7821f, 185.0518f),
                                                 new Vector2(-312.7821f, 170.0518f),
                                                 new Vector2(-323.7821f, 147.0518f),
                                                 new Vector2(-323.7821f, 99.05182f),
                                                 new Vector2(-323.7821f, 90.05182f),
                                                 new Vector2(-323.7821f, 86.05182f),
                                                 new Vector2(-227.7821f, 29.05182f),
                                                 new Vector2(-149.7821f, -15.94818f),
                                                 new Vector2(-116.7821f, -34.94818f),
                                                 new Vector2(-102.7821f, -42.94818f),
                                                 new Vector2(-93.7821f, -47.94818f),
                                                 new Vector2(-88.7821f, -50.94818f),
                                                 new Vector2(-85.7821f, -52.94818f),
                                                 new Vector2(-81.7821f, -54.94818f),
                                                 new Vector2(-78.7821f, -56.94818f),
                                                 new Vector2(-76.7821f, -57.94818f),
                                                 new Vector2(-74.7821f, -58.94818f),
                                                 new Vector2(-72.7821f, -59.94818f),
                                                 new Vector2(15.2179f, 92.05182f),
                                                 new Vector2(28.2179f, 112.0518f),
                                                 new Vector2(40.2179f, 127.0518f),
                                                 new Vector2(56.2179f, 143.0518f),
                                                 new Vector2(78.2179f, 160.0518f),
                                                 new Vector2(429.2179f, 363.0518f),
                                                 new Vector2(455.2179f, 378.0518f),
                                                 new Vector2(466.2179f, 384.0518f),
                                                 new Vector2(471.2179f, 387.0518f),
                                                 new Vector2(474.2179f, 389.0518f),
                                                 new Vector2(476.2179f, 390.0518f),
                                                 new Vector2(478.2179f, 391.0518f),
                                                 new Vector2(481.2179f, 391.0518f),
                                                 new Vector2(532.2179f, 304.0518f),
                                                 new Vector2(551.2179f, 271.0518f),
                                                 new Vector2(555.2179f, 264.0518f),
                                                 new Vector2(557.2179f, 260.0518f),
                                                 new Vector2(559.2179f, 257.0518f),
                                                 new Vector2(308.2179f, -178.9482f),
                                                 new Vector2(200.2179f, -365.9482f),
                                                 new Vector2(159.2179f, -436.9482f),
                                                 new Vector2(140.2179f, -469.9482f),
                                                 new Vector2(126.2179f, -493.9482f),
                                                 new Vector2(118.2179f, -507.9482f),
                                                 new Vector2(111.2179f, -519.9482f),
                                                 new Vector2(107.2179f, -526.9482f),
                                                 new Vector2(103.2179f, -533.9482f),
                                                 new Vector2(100.2179f, -538.9482f),
                                                 new Vector2(97.2179f, -542.9482f),
                                                 new Vector2(96.2179f, -545.9482f),
                                                 new Vector2(94.2179f, -548.9482f),
                                                 new Vector2(93.2179f, -550.9482f),
                                                 new Vector2(92.2179f, -552.9482f),
                                                 new Vector2(90.2179f, -554.9482f),
                                                 new Vector2(89.2179f, -556.9482f),
                                                 new Vector2(88.2179f, -558.9482f),
                                                 new Vector2(87.2179f, -560.9482f),
                                                 new Vector2(86.2179f, -562.9482f),
                                                 new Vector2(84.2179f, -564.9482f),
                                                 new Vector2(-66.7821f, -477.9482f),
                                                 new Vector2(-92.7821f, -462.9482f),
                                                 new Vector2(-112.7821f, -447.9482f),
                                                 new Vector2(-131.7821f, -428.9482f),
                                                 new Vector2(-143.7821f, -414.9482f),
                                                 new Vector2(-153.7821f, -399.9482f),
                                                 new Vector2(-165.7821f, -375.9482f),
                                                 new Vector2(-171.7821f, -359.9482f),
                                                 new Vector2(-177.7821f, -336.9482f),
                                                 new Vector2(-180.7821f, -311.9482f),
                                                 new Vector2(-180.7821f, -289.9482f),
                                                 new Vector2(-179.7821f, -273.9482f),
                                                 new Vector2(-175.7821f, -252.9482f),
                                                 new Vector2(-168.7821f, -230.9482f),
                                                 new Vector2(-160.7821f, -212.9482f),
                                                 new Vector2(-91.7821f, -94.94818f),
                                                 new Vector2(-81.7821f, -76.94818f),
                                                 new Vector2(-79.7821f, -73.94818f),
                                                 new Vector2(-78.7821f, -71.94818f),
                                                 new Vector2(-77.7821f, -69.94818f),
                                                 new Vector2(-306.7821f, 63.05182f),
                                                 new Vector2(-319.7821f, 70.05182f),
                                                 new Vector2(-322.7821f, 72.05182f),
                                                 new Vector2(-323.7821f, -218.9482f),
                                                 new Vector2(-323.7821f, -364.9482f),
                                                 new Vector2(-323.7821f, -419.9482f),
                                                 new Vector2(-323.7821f, -447.9482f),
                                                 new Vector2(-323.7821f, -463.9482f),
                                                 new Vector2(-323.7821f, -474.9482f),
                                                 new Vector2(-323.7821f, -481.9482f),
                                                 new Vector2(-323.7821f, -487.9482f),
                                                 new Vector2(-323.7821f, -492.9482f),
                                                 new Vector2(-323.7821f, -496.9482f),
                                                 new Vector2(-323.7821f, -499.9482f),
                                                 new Vector2(-323.7821f, -502.9482f),
                                                 new Vector2(-323.7821f, -504.9482f),
                                                 new Vector2(-323.7821f, -506.9482f),
                                                 new Vector2(-62.7821f, -657.9482f))

                                   , true));

            PhysicalBodies.Add(new Platform(this, 0.105f, new Vector2(506.4f, 418f), 0f, new Vertices(new Vector2(-40.57611f, -710.352f),
                                                                  new Vector2(240.4239f, -710.352f),
                                                                  new Vector2(287.4239f, -710.352f),
                                                                  new Vector2(305.4239f, -710.352f),
                                                                  new Vector2(314.4239f, -710.352f),
                                                                  new Vector2(319.4239f, -710.352f),
                                                                  new Vector2(323.4239f, -710.352f),
                                                                  new Vector2(326.4239f, -710.352f),
                                                                  new Vector2(328.4239f, -710.352f),
                                                                  new Vector2(330.4239f, -710.352f),
                                                                  new Vector2(332.4239f, -710.352f),
                                                                  new Vector2(333.4239f, -578.352f),
                                                                  new Vector2(333.4239f, -511.352f),
                                                                  new Vector2(333.4239f, -486.352f),
                                                                  new Vector2(333.4239f, -473.352f),
                                                                  new Vector2(333.4239f, -466.352f),
                                                                  new Vector2(333.4239f, -461.352f),
                                                                  new Vector2(333.4239f, -457.352f),
                                                                  new Vector2(333.4239f, -454.352f),
                                                                  new Vector2(333.4239f, -452.352f),
                                                                  new Vector2(333.4239f, -450.352f),
                                                                  new Vector2(333.4239f, -448.352f),
                                                                  new Vector2(333.4239f, -446.352f),
                                                                  new Vector2(182.4239f, -446.352f),
                                                                  new Vector2(156.4239f, -446.352f),
                                                                  new Vector2(146.4239f, -446.352f),
                                                                  new Vector2(141.4239f, -446.352f),
                                                                  new Vector2(138.4239f, -446.352f),
                                                                  new Vector2(136.4239f, -446.352f),
                                                                  new Vector2(134.4239f, -446.352f),
                                                                  new Vector2(132.4239f, -446.352f),
                                                                  new Vector2(132.4239f, -621.352f),
                                                                  new Vector2(132.4239f, -651.352f),
                                                                  new Vector2(132.4239f, -662.352f),
                                                                  new Vector2(132.4239f, -668.352f),
                                                                  new Vector2(132.4239f, -672.352f),
                                                                  new Vector2(132.4239f, -675.352f),
                                                                  new Vector2(132.4239f, -677.352f),
                                                                  new Vector2(131.4239f, -679.352f),
                                                                  new Vector2(13.42389f, -679.352f),
                                                                  new Vector2(-7.576111f, -679.352f),
                                                                  new Vector2(-15.57611f, -679.352f),
                                                                  new Vector2(-19.57611f, -679.352f),
                                                                  new Vector2(-22.57611f, -679.352f),
                                                                  new Vector2(-24.57611f, -679.352f),
                                                                  new Vector2(-239.5761f, -308.352f),
                                                                  new Vector2(-359.5761f, -100.352f),
                                                                  new Vector2(-407.5761f, -17.35199f),
                                                                  new Vector2(-433.5761f, 27.64801f),
                                                                  new Vector2(-448.5761f, 53.64801f),
                                                                  new Vector2(-460.5761f, 74.64801f),
                                                                  new Vector2(-467.5761f, 86.64801f),
                                                                  new Vector2(-472.5761f, 95.64801f),
                                                                  new Vector2(-476.5761f, 102.648f),
                                                                  new Vector2(-479.5761f, 107.648f),
                                                                  new Vector2(-482.5761f, 112.648f),
                                                                  new Vector2(-484.5761f, 116.648f),
                                                                  new Vector2(-486.5761f, 119.648f),
                                                                  new Vector2(-488.5761f, 123.648f),
                                                                  new Vector2(-490.5761f, 126.648f),
                                                                  new Vector2(-491.5761f, 128.648f),
                                                                  new Vector2(-492.5761f, 130.648f),
                                                                  new Vector2(-493.5761f, 132.648f),
                                                                  new Vector2(-494.5761f, 134.648f),
                                                                  new Vector2(-495.5761f, 136.648f),
                                                                  new Vector2(-497.5761f, 138.648f),
                                                                  new Vector2(-498.5761f, 140.648f),
                                                                  new Vector2(-498.5761f, 142.648f),
                                                                  new Vector2(-321.5761f, 245.648f),
                                                                  new Vector2(-292.5761f, 257.648f),
                                                                  new Vector2(-273.5761f, 262.648f),
                                                                  new Vector2(-254.5761f, 265.648f),
                                                                  new Vector2(-236.5761f, 266.648f),
                                                                  new Vector2(-204.5761f, 264.648f),
                                                                  new Vector2(-172.5761f, 256.648f),
                                                                  new Vector2(-154.5761f, 249.648f),
                                                                  new Vector2(-135.5761f, 239.648f),
                                                                  new Vector2(-117.5761f, 227.648f),
                                                                  new Vector2(-103.5761f, 215.648f),
                                                                  new Vector2(-90.57611f, 202.648f),
                                                                  new Vector2(-72.57611f, 180.648f),
                                                                  new Vector2(98.42389f, -115.352f),
                                                                  new Vector2(109.4239f, -134.352f),
                                                                  new Vector2(121.4239f, -161.352f),
                                                                  new Vector2(128.4239f, -187.352f),
                                                                  new Vector2(132.4239f, -224.352f),
                                                                  new Vector2(131.4239f, -409.352f),
                                                                  new Vector2(132.4239f, -431.352f),
                                                                  new Vector2(132.4239f, -434.352f),
                                                                  new Vector2(233.4239f, -435.352f),
                                                                  new Vector2(284.4239f, -435.352f),
                                                                  new Vector2(303.4239f, -435.352f),
                                                                  new Vector2(313.4239f, -435.352f),
                                                                  new Vector2(319.4239f, -435.352f),
                                                                  new Vector2(323.4239f, -435.352f),
                                                                  new Vector2(326.4239f, -435.352f),
                                                                  new Vector2(328.4239f, -435.352f),
                                                                  new Vector2(330.4239f, -435.352f),
                                                                  new Vector2(332.4239f, -435.352f),
                                                                  new Vector2(333.4239f, -118.352f),
                                                                  new Vector2(333.4239f, 41.64801f),
                                                                  new Vector2(333.4239f, 101.648f),
                                                                  new Vector2(333.4239f, 131.648f),
                                                                  new Vector2(333.4239f, 149.648f),
                                                                  new Vector2(333.4239f, 161.648f),
                                                                  new Vector2(333.4239f, 169.648f),
                                                                  new Vector2(333.4239f, 175.648f),
                                                                  new Vector2(333.4239f, 180.648f),
                                                                  new Vector2(333.4239f, 184.648f),
                                                                  new Vector2(333.4239f, 187.648f),
                                                                  new Vector2(333.4239f, 190.648f),
                                                                  new Vector2(333.4239f, 193.648f),
                                                                  new Vector2(333.4239f, 195.648f),
                                                                  new Vector2(333.4239f, 197.648f),
                                                                  new Vector2(26.42389f, 375.648f),
                                                                  new Vector2(-129.5761f, 465.648f),
                                                                  new Vector2(-174.5761f, 491.648f),
                                                                  new Vector2(-200.5761f, 506.648f),
                                                                  new Vector2(-212.5761f, 513.648f),
                                                                  new Vector2(-221.5761f, 518.648f),
                                                                  new Vector2(-228.5761f, 522.648f),
                                                                  new Vector2(-233.5761f, 525.648f),
                                                                  new Vector2(-237.5761f, 527.648f),
                                                                  new Vector2(-240.5761f, 529.648f),
                                                                  new Vector2(-243.5761f, 530.648f),
                                                                  new Vector2(-245.5761f, 531.648f),
                                                                  new Vector2(-540.5761f, 361.648f),
                                                                  new Vector2(-592.5761f, 331.648f),
                                                                  new Vector2(-609.5761f, 321.648f),
                                                                  new Vector2(-616.5761f, 317.648f),
                                                                  new Vector2(-621.5761f, 314.648f),
                                                                  new Vector2(-623.5761f, 313.648f),
                                                                  new Vector2(-625.5761f, 311.648f),
                                                                  new Vector2(-627.5761f, 310.648f),
                                                                  new Vector2(-629.5761f, 309.648f),
                                                                  new Vector2(-213.5761f, -411.352f)

                                   ), true));

            PhysicalBodies.Add(new Platform(this, 0.11f, new Vector2(727.85f, -16.05f), 0f, BoxStatic.Get(BoxType.box1by1), true));
            PhysicalBodies.Add(new Platform(this, 0.21f, new Vector2(296f, -740.9f), 0f, BoxStatic.Get(BoxType.box3byp5), true));
            PhysicalBodies.Add(new Platform(this, 0.16f, new Vector2(-632f, 170.75f), MathHelper.Pi / 3, BoxStatic.Get(BoxType.box3by1), true));
            PhysicalBodies.Add(new Platform(this, 0.21f, new Vector2(-78.6f, 83f), (float)(4.1887903f), BoxStatic.Get(BoxType.box3byp5), true));
            PhysicalBodies.Add(new Platform(this, 0.21f, new Vector2(-372.6f, 390f), (float)(6.8067846f), BoxStatic.Get(BoxType.box3byp5), true));
        }

        public override void AddAdditionalLevelObjects()
        {
            base.AddAdditionalLevelObjects();

            Vector2 halfSizeOfCanvas = new Vector2(38f, 30f);

            LevelObjects.Add(new SingleImageScenery(this, 0.8f, ImageType.W4L7Overlay1, new Vector2(-409f, -544f) + halfSizeOfCanvas));
            LevelObjects.Add(new SingleImageScenery(this, 0.801f, ImageType.W4L7Overlay2, new Vector2(533f, -544f) + halfSizeOfCanvas));
            LevelObjects.Add(new SingleImageScenery(this, 0.802f, ImageType.W4L7Overlay3, new Vector2(533f, 475f) + halfSizeOfCanvas));
            LevelObjects.Add(new SingleImageScenery(this, 0.803f, ImageType.W4L7Overlay4, new Vector2(-409f, 475f) + halfSizeOfCanvas));

            LevelObjects.Add(new SingleImageScenery(this, 0.2f, ImageType.W4L7Background1, new Vector2(66f, -350f) + halfSizeOfCanvas));
            LevelObjects.Add(new SingleImageScenery(this, 0.201f, ImageType.W4L7Background2, new Vector2(587f, -439f) + halfSizeOfCanvas));
            LevelObjects.Add(new SingleImageScenery(this, 0.15f, ImageType.W4L7Background3, new Vector2(-351f, 229f) + halfSizeOfCanvas));
            LevelObjects.Add(new SingleImageScenery(this, 0.1f, ImageType.W4L7Background4, new Vector2(314f, 236f) + halfSizeOfCanvas));

            if (!GameElements.GameWorld.EnableDarkWorlds)
            {
                LevelObjects.Add(new SingleImageScenery(this, 0.1002f, ImageType.LinkBase, new Vector2(-119f, 119f), -2.09439516f, 0.25f));
                LevelObjects.Add(new SingleImageScenery(this, 0.8055f, ImageType.W4L7Blue, new Vector2(428f, 360f), 2.09439516f, 0.25f));
            }

            Vertices verticesForBodiesAtLeft = new Vertices(new Vector2[]
            {
                BoxStatic.FromGridPosition(-1, -0.16f),
                BoxStatic.FromGridPosition(1, -0.16f),
                BoxStatic.FromGridPosition(1, 0.16f),
                BoxStatic.FromGridPosition(-1, 0.16f)
            });

            AngleRange angleRange_worldLeft = new AngleRange();
            angleRange_worldLeft.Add(-0.04188794f, 1.089085603f);
            angleRange_worldLeft.Add(3.099704742f, 4.23067808f);



            GravityInverterRegion temp;
            Vertices verticesForLeftInverter = new Vertices(new Vector2[] { verticesForBodiesAtLeft[0], verticesForBodiesAtLeft[1], verticesForBodiesAtLeft[2], verticesForBodiesAtLeft[3] });
            verticesForLeftInverter.Rotate(MathHelper.Pi / 6);
            LevelObjects.Add(temp = new GravityInverterRegion(this, verticesForLeftInverter, new Vector2(51f, 532f), new Vector2(20, 503f), 0.175f, 0.125f, angleRange_worldLeft, new Vector2(17, 511f), 0.805f, new Vector2(108, 562), 0.805f, 0.28f));
            temp.DrawHelperUI = false;

            if (GameElements.GameWorld.EnableDarkWorlds)
                twoPlayerHelper.girs.Add(temp);

            AngleRange angleRange_worldRight = new AngleRange();
            angleRange_worldRight.Add(5.194096569f, 6.325074252f);
            angleRange_worldRight.Add(2.052507177f, 3.183480399f);

            Vertices verticesForRightInverter = new Vertices(new Vector2[] { verticesForBodiesAtLeft[0], verticesForBodiesAtLeft[1], verticesForBodiesAtLeft[2], verticesForBodiesAtLeft[3] });
            verticesForRightInverter.Rotate(5 * MathHelper.Pi / 6);
            LevelObjects.Add(temp = new GravityInverterRegion(this, verticesForRightInverter,
                new Vector2(-338f, -297), new Vector2(-330, -300), 0.175f, 0.275f, angleRange_worldRight, new Vector2(-289, -323), 0.801f, new Vector2(-379, -269), 0.801f, 0.28f));
            temp.ForcedInversionOutputSpot = new Vector2(-260.8582f, -370.2155f);
            temp.DrawHelperUI = false;

            if (GameElements.GameWorld.EnableDarkWorlds)
                twoPlayerHelper.girs.Add(temp);

            AngleRange angleRange_worldTop = new AngleRange();
            angleRange_worldTop.Add(1.005309559f, 2.136283007f);
            angleRange_worldTop.Add(4.146901946f, 5.277875394f);

            Vertices verticesForTopInverter = new Vertices(new Vector2[] { verticesForBodiesAtLeft[0], verticesForBodiesAtLeft[1], verticesForBodiesAtLeft[2], verticesForBodiesAtLeft[3] });
            verticesForTopInverter.Rotate(-MathHelper.PiOver2);
            LevelObjects.Add(temp = new GravityInverterRegion(this, verticesForTopInverter, new Vector2(578f, -222f), new Vector2(577, -278), 0.275f, 0.125f, angleRange_worldTop, new Vector2(575, -279), 0.802f, new Vector2(578, -174), 0.802f, 0.28f));
            temp.DrawHelperUI = false;

            if (GameElements.GameWorld.EnableDarkWorlds)
                twoPlayerHelper.girs.Add(temp);

            LevelObjects.Add(new PlayerRetentionRegion(this, BoxStatic.Get(BoxType.box3by3), new Vector2(716f, -777f), new Vector2(450, -511), 1000000f, 1000000f));

            Vertices verticesForBodiesAtRight = new Vertices(BoxStatic.Get(BoxType.box3by3).ToArray());
            verticesForBodiesAtRight.Rotate(2 * MathHelper.Pi / 3f);
            LevelObjects.Add(new PlayerRetentionRegion(this, verticesForBodiesAtRight, new Vector2(365f, 850f), new Vector2(269, 488), 1000000f, 1000000f));

            Vertices verticesForBodiesAtTop = new Vertices(BoxStatic.Get(BoxType.box3by3).ToArray());
            verticesForBodiesAtTop.Rotate(4 * MathHelper.Pi / 3f);
            LevelObjects.Add(new PlayerRetentionRegion(this, verticesForBodiesAtTop, new Vector2(-852f, -263f), new Vector2(-490, -165), 1000000f, 1000000f));

            if (!GameElements.GameWorld.EnableDarkWorlds)
            {

                /* Gravity plane controlling */
                Vertices verticesForControlBox = new Vertices(new Vector2[] {
            new Vector2(-267f, -110f),
            new Vector2(-267f, 110f),
            new Vector2(267f, 110f),
            new Vector2(267f, -110f),
                });
                verticesForControlBox.Rotate(MathHelper.Pi / 6);

                LevelObjects.Add(new GravityPlaneController(this, new Vector2(0, -1), GravityPlane.PlaneC, new TheBridge.LevelObjects.PhysicalObjects.DynamicBody[] { rightBall, topBall }));

                LevelObjects.Add(new GravityPlaneControlRegion(this, verticesForControlBox, new Vector2(389f, 336f)));

                /* RAIN LOGIC */
                RaindropManager rdm;
                LevelObjects.Add(rdm = new RaindropManager(this, 0.9f, GravityPlane.PlaneC, 1.5f, false, new TheBridge.Mathematics.AreaRegions.ContainingArea(new TheBridge.Mathematics.AreaRegions.CircleArea(new Vector2(96, -8), 1068))));
                rdm.ForceLowLDIfInThisDirection = -Rendering.PerspectiveFinder.GetOffsetVector();

                for (int i = 0; i < PhysicalBodies.Count; i++)
                {
                    PhysicalBody physicalBody = PhysicalBodies[i];

                    if (physicalBody.body.IsStatic)
                        rdm.AddBodyForRainCollision(physicalBody.body);
                }
            }
            else
            {
                DynamicBodies.Add(topBall = new DeathBall(this, 0.275f, new Vector2(148.2634f, -632.8996f), 0f, GravityPlane.Normal, true));
                twoPlayerHelper.balls.Add(topBall);
                twoPlayerHelper.CreateMirroredPlayer(this, 0.125f, 0.005262605f, new Vector2(300.8669f, 615.8545f));

                DynamicBodies.Add(rightKey = new Key(this, 0.1225f, goal, new Vector2(449, 137), 2.089596f, GravityPlane.Normal, true));
                rightKey.drawOffset = Vector2.Zero;
                LevelObjects.Add(new Chain(this, rightKey, new Vector2(621, 137)));
                LevelObjects.Add(new SingleImageScenery(this, 0.1010f, ImageType.LinkBaseWhite, new Vector2(619, 149), -MathHelper.PiOver2, 0.25f));

                DynamicBodies.Add(leftKey = new Key(this, 0.16f, goal2, new Vector2(-311f, 140f), 2.089596f, GravityPlane.Normal, false));
                leftKey.drawOffset = Vector2.Zero;
                LevelObjects.Add(new Chain(this, leftKey, new Vector2(-413, 293)));
                LevelObjects.Add(new SingleImageScenery(this, 0.1501f, ImageType.LinkBase, new Vector2(-404, 299), 0.5236f, 0.25f));

                twoPlayerHelper.keys.Add(leftKey);
                twoPlayerHelper.keys.Add(rightKey);
            }

            LevelObjects.Add(new ShadowIgnoreTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(145.83f, 500.58f), new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(55.83f, 489.58f))));
            LevelObjects.Add(new ShadowIgnoreTriggerRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(550, -199), new ShadowIgnoreRegion(this, BoxStatic.Get(BoxType.box1by1), new Vector2(554, -320))));
        }

        public override void SetPlayerSpawnPoint()
        {
            base.SetPlayerSpawnPoint();

            if (!GameElements.GameWorld.EnableDarkWorlds)
            {
                PlayerStartPosition = new Vector2(299.7677f, -622.3698f);
                PlayerStartRotation = -MathHelper.Pi;
            }
            else
            {
                PlayerStartPosition = new Vector2(148.2634f, -369.7352f);
                PlayerStartRotation = -6.277921f;
            }
        }

        public override void Reset()
        {
            ShadowDisplay.StopThread();

            base.Reset();

            GameElements.GameWorld.player.LayerDepth = 0.275f;

            topBall.IgnoreCollisionWith(GameElements.GameWorld.player.body);
            leftKey.IgnoreCollisionWith(GameElements.GameWorld.player.body);

            if (!GameElements.GameWorld.EnableDarkWorlds)
                rightBall.IgnoreCollisionWith(GameElements.GameWorld.player.body);
            else
            {
                twoPlayerHelper.Reset(this);

                rightKey.IgnoreCollisionWith(GameElements.GameWorld.player.body);
                rightKey.IgnoreCollisionWith(twoPlayerHelper.mirroredPlayer.body);
                leftKey.IgnoreCollisionWith(twoPlayerHelper.mirroredPlayer.body);
                leftKey.IgnoreCollisionWith(topBall.body);
            }

            ShadowDisplay.ResumeThread();
        }

        public override void Update()
        {
            if (GameElements.GameWorld.EnableDarkWorlds)
            {
                leftKey.shadow.TemporarilyDrawSync();
                rightKey.shadow.TemporarilyDrawSync();
            }

            bool wasPlayerInverted = GameElements.GameWorld.player.body.Inverted;

            base.Update();

            if (GameElements.GameWorld.EnableDarkWorlds)
            {
                twoPlayerHelper.Update(this, wasPlayerInverted);
            }
        }
        #endregion
    }
}
