/*
 * Runs the end-of-game sequence in the hub world, with all of its geometry placed around
 * GlobalOffset. The constructor builds the end-of-bridge platforms, ground, scenery and effects,
 * then calls Reset, which puts every stage flag back to false and every scheduled time back to
 * long.MaxValue. Each frame, Update calls NonEndedUpdate or EndedUpdate and Draw picks its
 * matching branch, both keyed on hasEnded. NonEndedUpdate moves through these stages: walking the
 * bridge, the crash trigger, the explosion, the fall, landing and waking, the colour fade and the
 * apple frames. End then switches to the fade-out that resets the hub. GameWorld.EnableDarkWorlds
 * chooses between the normal and mirrored variant at almost every step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Particle = TheBridge.Particles.Particle;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Audio;
using TheBridge.Backgrounds;
using TheBridge.Cameras;
using TheBridge.Clock;
using TheBridge.Effects;
using TheBridge.GameElements;
using TheBridge.Input;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Mechanics;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.Platforms.Standard;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Mathematics;
using TheBridge.Mathematics.AreaRegions;
using TheBridge.Particles;
using TheBridge.Rendering;
using TheBridge.Screens;

namespace TheBridge.Levels.Hub
{
    /// <summary>
    /// Holds all finale state for one HubWorld. The platforms and scenery it adds to that world
    /// stay there for the world's lifetime, while the private lists, effects and fake tree pieces
    /// are drawn and updated only through this class.
    /// </summary>
    class Finale
    {

        /// <summary>
        /// Shared, mutable offset added to nearly every finale position. Changing it after
        /// construction leaves the already created platforms and scenery at their old positions,
        /// while per-frame checks that read it would move.
        /// </summary>
        public static Vector2 GlobalOffset = new Vector2(60000, 0);
        /// <summary>
        /// Added to GlobalOffset to form the base point gI for the circle platforms and
        /// appleFallOffset; YOffset also scales the push force near the planet point in
        /// NonEndedUpdate.
        /// </summary>
        public const float XOffset = 4450f;
        public const float YOffset = 3000f;
        readonly Vector2 theBridge2Position;
        readonly List<SingleImageScenery> floatingStuff;
        /// <summary>
        /// Base X for each floatingStuff entry, by index, so the five values pair with the five
        /// items added in AddAdditionalLevelObjects. NonEndedUpdate overwrites each item's X from
        /// these every frame, so the X given at creation only lasts until the first update.
        /// </summary>
        readonly static int[] floatingStuffXOffsets = new int[] { 58190, 58950, 59480, 60630, 60920, };

        readonly Vector2 endCharactersDrawSpot;
        readonly ParticleContainer dust;
        readonly Vector2 appleFallOffset;
        readonly Vector2 targetUnderTree;
        /// <summary>
        /// Added to targetUnderTree.X to give the X that the falling player is steered toward,
        /// 60000 + 1528 = 61528 with the current offsets.
        /// </summary>
        const float playerXFallOffset = 1528;
        /// <summary>
        /// X at which the crash starts, and the centre of the 400-unit vertical window for that
        /// check; bridgeDodgingPosition for the distortion effect is 200 left of it.
        /// </summary>
        Vector2 playerTrigger;
        /// <summary>
        /// Bridge tile sprites hidden when the explosion happens and made visible again by Reset;
        /// the two start tiles are not in this list and stay drawn.
        /// </summary>
        readonly List<SingleImageScenery> endOfTheBridePieces;
        /// <summary>
        /// The 36 bridge platforms that Expload makes the player pass through and Reset makes solid
        /// again.
        /// </summary>
        readonly List<Platform> endOfBridgeToIgnoreCollisionWith;
        readonly StarBackground starBackground;
        readonly ColorFadeEffect colorEffect;
        readonly DistortionEffect distortionEffect;
        List<LevelObject> normalBridgeOverlayText;
        List<LevelObject> mirroredBridgeOverlayText;
        DarkLevelsUnlocker endOfBridgeHypercube;

        /// <summary>
        /// Parallax factor for floatingStuff: 0.05 world units of sideways drift per unit the
        /// player moves. It is also used as the layer depth of one HubPiece1Color piece.
        /// </summary>
        const float parallax = 0.05f;


        /// <summary>
        /// Rectangle the dust is scattered over, 1600 by 552 units. The same width and height are
        /// the wrap-around period in GetParticleDistanceSq.
        /// </summary>
        const float explosionParticlesLeftEdge = 60788f, explosionParticlesWidth = 64f * 25f;
        const float explosionParticlesTopEdge = -350, explosionParticlesHeight = 552;

        /// <summary>
        /// Next DTNow at which appleFallFrame advances; long.MaxValue means no advance is
        /// scheduled. The field is public, so it can also be set from outside this class.
        /// </summary>
        public long appleDropTime;
        /// <summary>
        /// Apple animation frame. At 5 the normal-mode snoring stops, at 9 the normal mode ends,
        /// and at 22 the physics apple is dropped.
        /// </summary>
        int appleFallFrame;

        public AppleTree appleTree;
        /// <summary>
        /// Multiplier on the pre-waking camera scale; it moves toward 1.15 once colorFadeTime is
        /// reached.
        /// </summary>
        tfloat cinematicScaleOverride;
        /// <summary>
        /// DTNow at which the colour fade and gravity control phase begins. It is set once,
        /// 70000000 after the player first enters the hover band under the tree.
        /// </summary>
        long colorFadeTime;
        /// <summary>
        /// Alpha of the full-screen white flash. It is set to 1 by Expload and decays in
        /// NonEndedUpdate.
        /// </summary>
        float whiteFlashTransparency;
        /// <summary>
        /// Position of the debris sprite that flies at the player. Expload runs when this value
        /// stops transitioning after the crash has started.
        /// </summary>
        tVector2 crashDebrisPosition;
        /// <summary>
        /// disposeTime and fadeOutTime are both long.MaxValue until End schedules them.
        /// </summary>
        long disposeTime;
        bool hasClearedBacktrackStates;
        long explosionOverTime;
        long fadeOutTime;
        SingleImageScenery fakeTreeBottom;
        SingleImageScenery fakeTreeCover;
        SingleImageScenery fakeTreeTop;
        public bool hasEnded;
        public bool hasExploaded;
        bool hasPlayedMusic;
        bool hasReachedTreeBottom;
        bool hasStartedCrashing;
        /// <summary>
        /// Last GameClock.Now at which the fall-direction flip ran; it limits the flip to once per
        /// 10000000 of those units.
        /// </summary>
        long lastVerticalFlipTime;
        long nextTreeRustleNoise;
        long nextWakeFrameChange;
        /// <summary>
        /// The camera values saved each frame before waking. After waking, Draw uses them to keep
        /// the sky gradient at the position it had at that moment.
        /// </summary>
        float previousScaledCameraScale;
        float previousScaledCameraYDiff;
        tfloat rumble;
        tfloat scale;
        tfloat transparency;
        tfloat transparency2;
        /// <summary>
        /// Frame of the waking sprite. It counts down from 26 to -1 after landing, and at -1 normal
        /// player drawing can resume.
        /// </summary>
        int wakingFrame;
        bool startPlayingNatureMusic;
        readonly HubWorld hubWorld;

        /// <summary>
        /// Order matters here. The lists must exist before AddStaticPlatforms and
        /// AddAdditionalLevelObjects fill them, and both effects are registered in
        /// EffectManager.EffectBank so that they get processed.
        /// </summary>
        public Finale(HubWorld hubWorld)
        {
            this.hubWorld = hubWorld;

            lastVerticalFlipTime = 0;

            theBridge2Position = new Vector2(-34.5f, -149f);

            floatingStuff = new List<SingleImageScenery>();

            endCharactersDrawSpot = new Vector2(1880, -155.7859f) + GlobalOffset;
            dust = new ParticleContainer(50);

            appleFallOffset = new Vector2(XOffset, 3001f) + GlobalOffset;
            targetUnderTree = new Vector2(0, 3260f) + GlobalOffset;
            // Grid column 8, row 0, pulled 76 units left, then shifted into finale space.
            playerTrigger = BoxStatic.FromGridPosition(8, 0) - new Vector2(76, 0) + GlobalOffset;

            endOfTheBridePieces = new List<SingleImageScenery>();
            endOfBridgeToIgnoreCollisionWith = new List<Platform>();

            starBackground = new StarBackground();

            AddStaticPlatforms();
            AddAdditionalLevelObjects();

            colorEffect = new ColorFadeEffect();
            EffectManager.EffectBank.Add(colorEffect);

            distortionEffect = new DistortionEffect();
            EffectManager.EffectBank.Add(distortionEffect);


            // Reset reads normalBridgeOverlayText, mirroredBridgeOverlayText, endOfBridgeHypercube
            // and both effects. It must run after they are created, or it throws a
            // NullReferenceException.
            Reset();
        }

        /// <summary>
        /// Returns the finale to its pre-crash state so it can be replayed. Only the overlay-text
        /// list for the current EnableDarkWorlds mode is reset.
        /// </summary>
        public void Reset()
        {
            if (!GameWorld.EnableDarkWorlds)
            {
                for (int i = 0; i < normalBridgeOverlayText.Count; i++)
                {
                    normalBridgeOverlayText[i].Reset();
                }
            }
            else
            {
                for (int i = 0; i < mirroredBridgeOverlayText.Count; i++)
                {
                    mirroredBridgeOverlayText[i].Reset();
                }
            }

            hasClearedBacktrackStates = false;
            lastVerticalFlipTime = 0;

            starBackground.Reset();

            hasEnded = false;
            scale = new tfloat(0.8f);
            transparency = new tfloat(1);
            transparency2 = new tfloat(1);
            // long.MaxValue is the "not scheduled" marker: a GameClock.DTNow >= long.MaxValue
            // check can never pass, so none of these stages can fire until something sets a real
            // time.
            fadeOutTime = long.MaxValue;
            disposeTime = long.MaxValue;
            cinematicScaleOverride = new tfloat(1);
            rumble = new tfloat(0);
            appleDropTime = long.MaxValue;
            colorFadeTime = long.MaxValue;
            nextWakeFrameChange = long.MaxValue;
            // With one step per 1000000 DTNow, counting from 26 down to -1 takes 27 steps.
            wakingFrame = 26;
            appleFallFrame = 0;
            hasReachedTreeBottom = false;
            hasExploaded = false;
            explosionOverTime = long.MaxValue;
            hasStartedCrashing = false;
            nextTreeRustleNoise = 0;

            hasPlayedMusic = false;
            // Debris starts 1068 units above the finale origin and is sent toward the player when
            // the crash begins.
            crashDebrisPosition = new tVector2(0 + Finale.GlobalOffset.X, -1068f + Finale.GlobalOffset.Y);

            colorEffect.ResetFactor();
            whiteFlashTransparency = 0;

            distortionEffect.ResetFactor();

            endOfBridgeHypercube.Reset();

            startPlayingNatureMusic = false;

            for (int i = 0; i < endOfTheBridePieces.Count; i++)
            {
                endOfTheBridePieces[i].Transparency = 1;
            }

            // Undoes the IgnoreCollisionWith calls made in Expload, so a replay finds the bridge
            // solid again.
            for (int i = 0; i < endOfBridgeToIgnoreCollisionWith.Count; i++)
            {
                GameWorld.player.ResetCollisionWith(endOfBridgeToIgnoreCollisionWith[i].body);
            }

            // Dust is re-scattered on every reset, so its layout differs between runs.
            CreatedDust();
        }

        /// <summary>
        /// Scatters 20 dust particles using best-candidate sampling. For each particle, up to 31
        /// random points in the explosion rectangle are tried, and the one whose nearest existing
        /// particle is farthest away (by wrap-around distance) is kept. This spreads the dust more
        /// evenly than pure random placement.
        /// </summary>
        void CreatedDust()
        {
            dust.Reset();

            // One DustAction instance is shared by all 20 particles.
            DustAction da = new DustAction(0.97f);
            for (int i = 0; i < 20; i++)
            {
                Vector2 randomPosition;
                int q = 0;
                Vector2 optimalPosition = Vector2.Zero;
                // float.MinValue ensures that the first candidate's distance always beats it, so
                // optimalPosition is always set.
                float bestClosestParticle = float.MinValue;
                do
                {
                    randomPosition = new Vector2(
                        explosionParticlesLeftEdge + (float)hubWorld.random.NextDouble() * explosionParticlesWidth,
                        explosionParticlesTopEdge + (float)hubWorld.random.NextDouble() * explosionParticlesHeight);
                    // The first particle has nothing to compare against, so it takes the first
                    // random point and leaves the loop at once.
                    if (dust.Particles.Count > 0)
                    {
                        float closestParticle = float.MaxValue;
                        Vector2 bestBottomLeftShot = randomPosition;
                        for (int j = 0; j < dust.Particles.Count; j++)
                        {
                            var particle = dust.Particles[j];
                            var testRandomPlacement = GetParticleDistanceSq(ref particle.Position, ref randomPosition);
                            if (testRandomPlacement < closestParticle)
                            {
                                closestParticle = testRandomPlacement;
                                bestBottomLeftShot = randomPosition;
                            }
                        }

                        if (closestParticle > bestClosestParticle)
                        {
                            bestClosestParticle = closestParticle;
                            optimalPosition = bestBottomLeftShot;
                        }
                    }
                    else
                    {
                        optimalPosition = randomPosition;
                        break;
                    }
                } while (q++ < 30);

                // Zero velocity and a white colour, then a random angle in [0, 2π) and a random
                // value in [-0.05, 0.05).
                dust.Add(
                    optimalPosition.X,
                    optimalPosition.Y,
                    0, 0, Color.White,
                    4f,
                    (float)(hubWorld.random.NextDouble() * MathHelper.TwoPi),
                    (float)(hubWorld.random.NextDouble() * .1f - .05f), 0, 0, da);
            }
        }

        /// <summary>
        /// Returns the smallest squared distance between the two points over the rectangle and its
        /// eight shifted copies (wrap-around). Two points near opposite edges therefore count as
        /// close. For example, x = 60790 and x = 62386 are 1596 apart directly, but the +1600 shift
        /// gives 60790 - 62386 + 1600 = 4, so with equal Y the result is 16.
        /// </summary>
        float GetParticleDistanceSq(ref Vector2 particlePosition, ref Vector2 position)
        {
            float best = (particlePosition - position).LengthSquared();
            best = Math.Min(best, (particlePosition - position + new Vector2(-explosionParticlesWidth, -explosionParticlesHeight)).LengthSquared());
            best = Math.Min(best, (particlePosition - position + new Vector2(0, -explosionParticlesHeight)).LengthSquared());
            best = Math.Min(best, (particlePosition - position + new Vector2(explosionParticlesWidth, -explosionParticlesHeight)).LengthSquared());

            best = Math.Min(best, (particlePosition - position + new Vector2(-explosionParticlesWidth, 0)).LengthSquared());
            best = Math.Min(best, (particlePosition - position + new Vector2(explosionParticlesWidth, 0)).LengthSquared());

            best = Math.Min(best, (particlePosition - position + new Vector2(-explosionParticlesWidth, explosionParticlesHeight)).LengthSquared());
            best = Math.Min(best, (particlePosition - position + new Vector2(0, explosionParticlesHeight)).LengthSquared());
            best = Math.Min(best, (particlePosition - position + new Vector2(explosionParticlesWidth, explosionParticlesHeight)).LengthSquared());
            return best;
        }

        /// <summary>
        /// Adds 36 bridge platforms at grid columns 15 down to -20 and keeps them in
        /// endOfBridgeToIgnoreCollisionWith for Expload and Reset. It then adds the circle
        /// platforms around gI, the ground pieces built from image vertex data, and copies of two
        /// pieces for the second-floor warp. All of them go into hubWorld.PhysicalBodies.
        /// </summary>
        public void AddStaticPlatforms()
        {
            for (int i = 15; i >= -20; i--)
            {
                Platform tempPlatform;
                hubWorld.PhysicalBodies.Add(tempPlatform = new Platform(hubWorld, 0.1121f,
                    BoxStatic.FromGridPosition(i, 0) + GlobalOffset,
                    0,
                    ObjectStatic.GetVertices(ImageType.Platform_178_178_HorzCollide),
                    TextureStatic.GetOrigin(ImageType.Platform_178_178_HorzCollide, 0),
                    0.5f, true, true));
                endOfBridgeToIgnoreCollisionWith.Add(tempPlatform);
            }

            // gI = (4450, 3000) + (60000, 0) = (64450, 3000), so the first circle below is centred
            // at (66085, 3899).
            Vector2 gI = new Vector2(XOffset, YOffset) + GlobalOffset;
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.3f, new Vector2(1635, 899) + gI, 0, new CircleShape(300, 1), 0.5f, true, false));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.24f, new Vector2(-1898, 926) + gI, 0, new CircleShape(300, 1), 0.5f, true, false));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.24f, new Vector2(-2315, 907) + gI, 0, new CircleShape(300, 1), 0.5f, true, false));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.23f, new Vector2(-975, 870) + gI, 0, new CircleShape(300, 1), 0.5f, true, false));

            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.29f, new Vector2(-5342, 824) + gI, 0, new CircleShape(300, 1), 0.5f, true, false));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.29f, new Vector2(-5204, 841) + gI, 0, new CircleShape(300, 1), 0.5f, true, false));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.29f, new Vector2(-5461, 798) + gI, 0, new CircleShape(300, 1), 0.5f, true, false));

            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.29f, new Vector2(-4895, 889) + gI, 0, new CircleShape(300, 1), 0.5f, true, false));

            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.26f, new Vector2(-3548, 901) + gI, 0, new CircleShape(300, 1), 0.5f, true, false));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.27f, new Vector2(-4259, 880) + gI, 0, new CircleShape(300, 1), 0.5f, true, false));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.27f, new Vector2(-3937, 881) + gI, 0, new CircleShape(300, 1), 0.5f, true, false));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.27f, new Vector2(-3796, 1574) + gI, 0, new CircleShape(1000, 1), 0.5f, true, false));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.27f, new Vector2(-4066, 2583) + gI, 0, new CircleShape(2000, 1), 0.5f, true, false));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.27f, new Vector2(-4691, 2592) + gI, 0, new CircleShape(2000, 1), 0.5f, true, false));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.27f, new Vector2(-1967, 2633) + gI, 0, new CircleShape(2000, 1), 0.5f, true, false));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.27f, new Vector2(-1732, 2673) + gI, 0, new CircleShape(2000, 1), 0.5f, true, false));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.27f, new Vector2(-1349, 1185) + gI, 0, new CircleShape(500, 1), 0.5f, true, false));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.27f, new Vector2(-1662, 1164) + gI, 0, new CircleShape(500, 1), 0.5f, true, false));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.27f, new Vector2(-795, 1077) + gI, 0, new CircleShape(500, 1), 0.5f, true, false));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.0f, new Vector2(-468, 1356) + gI, 0, new CircleShape(825, 1), 0.5f, true, false));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.22f, new Vector2(3999, 3568) + GlobalOffset, 0, ObjectStatic.GetVertices(ImageType.HubWorldGround1), TextureStatic.GetOrigin(ImageType.HubWorldGround1, 0), 0.5f, true, true));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.23f, new Vector2(3068.35f, 3639.3f) + GlobalOffset, 0, ObjectStatic.GetVertices(ImageType.HubWorldGround2), TextureStatic.GetOrigin(ImageType.HubWorldGround2, 0), 0.5f, true, true));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.24f, new Vector2(2168, 3599) + GlobalOffset, 0, ObjectStatic.GetVertices(ImageType.HubWorldGround3), TextureStatic.GetOrigin(ImageType.HubWorldGround3, 0), 0.5f, true, true));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.25f, new Vector2(1343, 3589.7f) + GlobalOffset, 0, ObjectStatic.GetVertices(ImageType.HubWorldGround4), TextureStatic.GetOrigin(ImageType.HubWorldGround4, 0), 0.5f, true, true));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.26f, new Vector2(582.6001f, 3599.65f) + GlobalOffset, 0, ObjectStatic.GetVertices(ImageType.HubWorldGround5), TextureStatic.GetOrigin(ImageType.HubWorldGround5, 0), 0.5f, true, true));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.27f, new Vector2(-111.25098f, 3595.35f) + GlobalOffset, 0, ObjectStatic.GetVertices(ImageType.HubWorldGround6), TextureStatic.GetOrigin(ImageType.HubWorldGround6, 0), 0.5f, true, true));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.28f, new Vector2(-634.3452f, 3570.55f) + GlobalOffset, 0, ObjectStatic.GetVertices(ImageType.HubWorldGround7), TextureStatic.GetOrigin(ImageType.HubWorldGround7, 0), 0.5f, true, true));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.29f, new Vector2(-1272, 3497) + GlobalOffset, 0, ObjectStatic.GetVertices(ImageType.HubWorldGround3), TextureStatic.GetOrigin(ImageType.HubWorldGround3, 0), 0.5f, true, true));

            // Five copies of the same collision shape, 360 apart up to 5730; the last one sits
            // only 22 further on, at 5752.
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.31f, new Vector2(4650, 3600) + GlobalOffset, 0, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide), TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Collide, 0), 0.5f, true, true));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.309f, new Vector2(5010, 3600) + GlobalOffset, 0, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide), TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Collide, 0), 0.5f, true, true));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.308f, new Vector2(5370, 3600) + GlobalOffset, 0, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide), TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Collide, 0), 0.5f, true, true));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.307f, new Vector2(5730, 3600) + GlobalOffset, 0, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide), TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Collide, 0), 0.5f, true, true));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.307f, new Vector2(5752, 3600) + GlobalOffset, 0, ObjectStatic.GetVertices(ImageType.PlatformHorzCust1Collide), TextureStatic.GetOrigin(ImageType.PlatformHorzCust1Collide, 0), 0.5f, true, true));

            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.3f, new Vector2(6023, 3606) + GlobalOffset, 0, ObjectStatic.GetVertices(ImageType.HubWorldGround8), TextureStatic.GetOrigin(ImageType.HubWorldGround8, 0), 0.5f, true, true));
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.3f, new Vector2(6554f, 3653) + GlobalOffset, 0, ObjectStatic.GetVertices(ImageType.HubWorldGround3), TextureStatic.GetOrigin(ImageType.HubWorldGround3, 0), 0.5f, true, true));

            // Second Floor Warp collisions
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.27f, new Vector2(-111.25098f, 3595.35f) - HubWorld.Warp2Offset + GlobalOffset, 0, ObjectStatic.GetVertices(ImageType.HubWorldGround6), TextureStatic.GetOrigin(ImageType.HubWorldGround6, 0), 0.5f, true, true));
            // Same shapes and positions as the HubWorldGround6 and HubWorldGround7 pieces above,
            // shifted by subtracting HubWorld.Warp2Offset.
            hubWorld.PhysicalBodies.Add(new Platform(hubWorld, 0.28f, new Vector2(-634.3452f, 3570.55f) - HubWorld.Warp2Offset + GlobalOffset, 0, ObjectStatic.GetVertices(ImageType.HubWorldGround7), TextureStatic.GetOrigin(ImageType.HubWorldGround7, 0), 0.5f, true, true));

        }

        /// <summary>
        /// Per-frame entry. Before the end it runs the sequence with text overlay effects enabled.
        /// After the end it keeps the clock unpaused and the camera updating while EndedUpdate
        /// fades out. Rumble and the backtrack lock apply in both states.
        /// </summary>
        public void Update()
        {
            if (!hasEnded)
            {
                TextOverlayScreen.DrawWithEffect = true;
                NonEndedUpdate();
            }
            else
            {
                GameClock.Unpause();
                hubWorld.camera.Update();
                EndedUpdate();
            }

            rumble.Update();
            // The same rumble value goes to both motors, so rumble.GoTo(0, 3) in Expload produces
            // a fading shake.
            GameWorld.controller.Rumble(rumble.Value, rumble.Value, 1000000);

            // Once the crash starts, time backtracking is forced off every frame. Stored backtrack
            // states on all dynamic bodies are cleared once per reset, guarded by
            // hasClearedBacktrackStates.
            if (hasExploaded || hasStartedCrashing)
            {
                TimeBacktracker.ForcedDisabled();
                if (!hasClearedBacktrackStates)
                {
                    hasClearedBacktrackStates = true;
                    for (int i = 0; i < hubWorld.DynamicBodies.Count; i++)
                        hubWorld.DynamicBodies[i].ClearPreviousBacktrackStates(false);
                }
            }
        }

        /// <summary>
        /// Switches the finale to its ended state. It blocks pausing, records the win, clears
        /// screen mirroring and sets gravity plane 0 to (0, 500). It also stops the player's
        /// motion, resets camera rotation, and starts scale moving to 1.1. fadeOutTime is DTNow +
        /// 60000000, and disposeTime comes 70000000 after that. DTNow is offset by
        /// SoundEffect.Duration.Ticks elsewhere in this class, which makes these 6 s and 7 s in
        /// TimeSpan ticks.
        /// </summary>
        void End()
        {
            KonamiCodeHelper.Reset();
            GameWorld.screens.AllowPause = false;
            GameWorld.HasWonGame = true;
            Drawer.MirrorScreen = false;
            scale.GoTo(1.1f, 27, true);

            hubWorld.camera.Scale = 1;
            hubWorld.physicsSimulator.Gravity[0] = new Vector2(0, 1000 / 2);

            GameWorld.player.body.ResetDynamics();
            GameWorld.player.body.LinearVelocity = Vector2.Zero;
            GameWorld.player.body.AngularVelocity = 0;

            fadeOutTime = GameClock.DTNow + 60000000;
            disposeTime = fadeOutTime + 70000000;

            hasEnded = true;
            OverlayDisplay.Transparency = 1f;

            hubWorld.camera.Rotation.X = -1;
            hubWorld.camera.Rotation.Y = 0;
            hubWorld.camera.ComputeAngle();
            hubWorld.camera.Update();
            hubWorld.camera.CalculateMatrix();
        }

        /// <summary>
        /// Runs the fade-out after End. Once fadeOutTime passes, both transparencies start falling
        /// to 0. The checks for not already transitioning and still above 0 keep GoTo from
        /// restarting every frame. At disposeTime it records the win, puts the hub back into its
        /// intro configuration and resets the hub.
        /// </summary>
        void EndedUpdate()
        {
            OverlayDisplay.Transparency = 0;
            scale.Update();
            transparency.Update();
            transparency2.Update();

            if (GameClock.DTNow >= fadeOutTime &&
                !transparency.IsTransitioning &&
                transparency.Value > 0)
            {
                transparency.GoTo(0, 3.5f, true, TransitionType.Cubic);
                // transparency2 takes 6 rather than 3.5, so TheBridge2 fades out more slowly than
                // TheBridge.
                transparency2.GoTo(0, 6f, true, TransitionType.Cubic);
            }

            if (GameClock.DTNow >= disposeTime)
            {
                OverlayDisplay.Transparency = 1;
                // Both EnableDarkWorlds checks must come before the flag is cleared below;
                // otherwise the credits and the achievement would never trigger.
                if (GameWorld.EnableDarkWorlds)
                {
                    GameWorld.screens.Play(new CreditsScreen(true));
                }

                if (GameWorld.EnableDarkWorlds)
                    LevelManager.UnlockVisionaryAchievement = true;

                GameWorld.EnableDarkWorlds = false;

                LevelManager.RecordWinLevel(Enums.LevelTitle.HubWorldConfigurationAfterWorld4);
                GameWorld.HasWonGame = true;
                hubWorld.levelTitle = Enums.LevelTitle.HubWorldConfigurationIntro;
                hubWorld.ProcessingFromFinishingFinale = true;
                StartScreen.HasStartedGame = false;
                LevelManager.UnlockBridgeWalkerAchievement = true;

                TextOverlayManager.Reset();

                // Resetting the hub comes last, after all the flags it may read have been set.
                hubWorld.Reset();
            }
        }

        /// <summary>
        /// Runs on a WorkQueue task. It loads the song and then raises startPlayingNatureMusic, so
        /// that NonEndedUpdate starts playback on the update thread. Any exception is swallowed,
        /// which leaves the flag false so that no music plays.
        /// </summary>
        private void LoadMusicThread()
        {
            try
            {
                GameWorld.audioManager.LoadSong("Nature", @"Music\Nature");
                startPlayingNatureMusic = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs the pre-end sequence once per frame. It handles music start, overlay text,
        /// parallax, dust, distortion and camera tracking. It then runs the colour fade phase
        /// (gravity control and apple frames), the crash trigger, the explosion, and the fall,
        /// landing and waking. It finishes with the apple object and the saved camera values.
        /// </summary>
        void NonEndedUpdate()
        {
            // The flag is cleared before playback so that SongPlay runs only once per successful
            // load.
            if (startPlayingNatureMusic)
            {
                startPlayingNatureMusic = false;
                GameWorld.audioManager.PauseMusicVolumeBackup = 1;
                GameWorld.audioManager.SongPlay("Nature", true);
            }

            if (!GameWorld.EnableDarkWorlds)
            {
                for (int i = 0; i < normalBridgeOverlayText.Count; i++)
                {
                    normalBridgeOverlayText[i].Update();
                }
            }
            else
            {
                for (int i = 0; i < mirroredBridgeOverlayText.Count; i++)
                {
                    mirroredBridgeOverlayText[i].Update();
                }
            }

            if (!GameWorld.EnableDarkWorlds)
                endOfBridgeHypercube.Update();


            // Cleared every frame and set again below only when the player actually rotates
            // gravity in this frame.
            hubWorld.IsGravityRotating = false;

            // posX is the player's X relative to the finale origin. Items 0, 2 and 3 drift against
            // the player and items 1 and 4 drift with them. For example, with the player at 61000,
            // posX = 1000, so item 0 sits at 58190 - 50 = 58140 and item 1 at 58950 + 50 = 59000.
            float posX = GameWorld.player.body.Position.X - GlobalOffset.X;

            for (int i = 0; i < floatingStuff.Count; i++)
                floatingStuff[i].Position.X = floatingStuffXOffsets[i] +
                    posX * (i == 0 || i == 2 || i == 3 ? -parallax : parallax);

            if (hasExploaded)
            {
                dust.Update();
                // Decays by 5% per frame, minus a tiny constant, so the flash reaches exactly 0
                // instead of only approaching it; the Max clamps it at 0.
                whiteFlashTransparency = Math.Max(0, whiteFlashTransparency * 0.95f - 0.00001f);
            }

            if (hasStartedCrashing)
            {
                distortionEffect.SetFactor(0);
            }
            else
            {
                // Distortion peaks at 0.5 at bridgeDodgingPosition. To the left it falls linearly
                // to 0 at x = 58000; to the right it falls to 0 over 170 units. For example, 85
                // units to the right gives 1 - 85/170 = 0.5, so the factor is 0.25. Once the crash
                // starts, the distortion is held at 0.
                float bridgeDodgingPosition = playerTrigger.X - 200;
                if (GameWorld.player.body.Position.X <= bridgeDodgingPosition)
                {
                    distortionEffect.SetFactor(0.5f * MathHelper.Clamp(1 - (bridgeDodgingPosition - GameWorld.player.body.Position.X) / (bridgeDodgingPosition - 58000), 0, 1));
                }
                else
                {
                    distortionEffect.SetFactor(0.5f * MathHelper.Clamp(1 - (GameWorld.player.body.Position.X - bridgeDodgingPosition) / 170, 0, 1));
                }
            }

            crashDebrisPosition.Update();

            if (!HasWokeUp())
            {
                hubWorld.camera.HubCamera = true;

                // Before the explosion the camera Y is held at -133.5. After it, the camera blends
                // from a track that follows the player toward its own previous Y. For example, at
                // player Y = -155, (3466.65 + 155) / 3621.65 = 1, so offsetFactor is 0 and the
                // camera uses 0.9414091 * Y - 7.8218837 outright. At Y = 3466.65, offsetFactor is
                // sqrt(0.9975) ≈ 0.99875, so the camera barely moves.
                const float minCameraY = -133.5f;
                float newCameraYPosition = minCameraY;
                if (hasExploaded)
                {
                    var offsetFactor = (float)
                        Math.Sqrt(MathHelper.Lerp(0, 0.9975f,
                        1 - MathHelper.Clamp((3466.65f - GameWorld.player.body.Position.Y) /
                        3621.65f, 0, 1)));

                    newCameraYPosition = offsetFactor * hubWorld.camera.Position.Y +
                        (1 - offsetFactor) *
                        (0.9414091f * GameWorld.player.body.Position.Y - 7.8218837f);
                }

                hubWorld.camera.ForcePosition(GameWorld.player.body.Position.X, newCameraYPosition);
                // Left of x = 59000 the zoom is fixed at 1.7. Otherwise it is linear in player Y,
                // clamped to [1.4, 1.7]: Y = -133.5 gives about 1.700 and Y = 3000 gives about
                // 1.425, before the cinematic multiplier is applied.
                if (GameWorld.player.body.Position.X < -1000 + Finale.GlobalOffset.X)
                {
                    hubWorld.camera.Scale = 1.7f;
                }
                else
                {
                    hubWorld.camera.Scale = MathHelper.Clamp(-0.00008788633f * GameWorld.player.body.Position.Y + 1.6882672f, 1.4f, 1.7f) * cinematicScaleOverride.Value;
                }
            }
            else if (!hasPlayedMusic)
            {
                // HasWokeUp is true only in dark-world mode, so the Nature song is only ever
                // loaded there, and hasPlayedMusic limits it to one request per reset.
                WorkQueue.CreateAsyncTask(() =>
                    {
                        LoadMusicThread();

                    }, false); // Load music
                hasPlayedMusic = true;
            }

            // The colour fade phase starts here and lasts until End. While it runs, the camera
            // zooms in, the colour effect starts, gravity may be rotated by the player, and the
            // apple frames advance.
            if (GameClock.DTNow >= colorFadeTime)
            {
                if (!cinematicScaleOverride.IsTransitioning)
                {
                    cinematicScaleOverride.GoTo(1.15f, 36, true);
                }
                cinematicScaleOverride.Update();

                colorEffect.Start();

                // Gravity control is allowed unless an apple drop is scheduled while the player is
                // waking up or sleeping; in that case gravity is forced down instead.
                if (appleDropTime == long.MaxValue ||
                   (appleDropTime != long.MaxValue &&
                    GameWorld.player.state != LevelObjects.Mechanics.Enums.PlayerState.WakingUp &&
                    GameWorld.player.state != LevelObjects.Mechanics.Enums.PlayerState.Sleeping))
                {
                    bool applyGravityRotation = true;
                    if (!HasWokeUp())
                    {
                        // Before waking, the gravity angle is clamped to [4.5642, 4.8606] radians,
                        // which is 3π/2 (about 4.7124) plus or minus 0.1482. A rotation that
                        // pushes it past either edge is replaced by a forced gravity at that edge
                        // for this frame.
                        float currentGravityAngle = RotationHelper.Vector2ToAngle(hubWorld.physicsSimulator.Gravity[(int)GameWorld.player.body.gravityPlane].X,
                        hubWorld.physicsSimulator.Gravity[(int)GameWorld.player.body.gravityPlane].Y);

                        const float maxRotationForPlayerToRest = 4.8606f;
                        if (currentGravityAngle > maxRotationForPlayerToRest)
                        {
                            applyGravityRotation = false;
                            RotationHelper.ForceGravity(RotationHelper.AngleToVector2(maxRotationForPlayerToRest));
                        }

                        const float minRotationForPlayerToRest = 4.5642f;
                        if (currentGravityAngle < minRotationForPlayerToRest)
                        {
                            applyGravityRotation = false;
                            RotationHelper.ForceGravity(RotationHelper.AngleToVector2(minRotationForPlayerToRest));
                        }
                    }

                    if (applyGravityRotation)
                    {
                        // Trigger input: the left trigger magnitude minus the right. Gravity turns
                        // by 0.01 radians per unit of that difference per frame. Before waking,
                        // free rotation stops at 4.8106 and 4.6142, each 0.05 inside the hard
                        // clamp above.
                        float rotateFactor =
                            Math.Abs(GameWorld.controller.Contains(Input.Enums.ActionType.LeftTrigger)) -
                            Math.Abs(GameWorld.controller.Contains(Input.Enums.ActionType.RightTrigger));
                        if (rotateFactor > 0)
                        {
                            if (HasWokeUp() ||
                                RotationHelper.Vector2ToAngle(hubWorld.physicsSimulator.Gravity[(int)GameWorld.player.body.gravityPlane].X,
                                    hubWorld.physicsSimulator.Gravity[(int)GameWorld.player.body.gravityPlane].Y) < 4.8106f)
                            {
                                hubWorld.physicsSimulator.RotateGravity(0.01f * rotateFactor, GameWorld.player.body.gravityPlane);
                                hubWorld.IsGravityRotating = true;
                            }
                        }

                        if (rotateFactor < 0)
                        {
                            if (HasWokeUp() ||
                                RotationHelper.Vector2ToAngle(hubWorld.physicsSimulator.Gravity[(int)GameWorld.player.body.gravityPlane].X,
                                    hubWorld.physicsSimulator.Gravity[(int)GameWorld.player.body.gravityPlane].Y) > 4.6142f)
                            {
                                hubWorld.physicsSimulator.RotateGravity(0.01f * rotateFactor, GameWorld.player.body.gravityPlane);
                                hubWorld.IsGravityRotating = true;
                            }
                        }
                    }
                }
                else
                {
                    RotationHelper.ForceGravityDown();
                }

                // Each time DTNow reaches appleDropTime, the frame advances by one and the next
                // advance is scheduled 600000 later. The snap sound plays only when leaving frame
                // 0.
                if (GameClock.DTNow >= appleDropTime)
                {
                    if (appleFallFrame == 0)
                    {
                        GameWorld.audioManager.PlaySound(false, Audio.Enums.SoundType.AppleSnap, 1f);
                    }

                    appleFallFrame++;
                    appleDropTime = GameClock.DTNow + 600000;
                }

                // In normal mode, frame 5 ends snoring once (AllowSnoring is cleared) and plays
                // the end noise.
                if (!GameWorld.EnableDarkWorlds && appleFallFrame >= 5)
                {
                    if (GameWorld.player.AllowSnoring)
                    {
                        GameWorld.player.AllowSnoring = false;
                        GameWorld.audioManager.StopAllSounds();
                        GameWorld.audioManager.PlaySound(false, Audio.Enums.SoundType.EndNoise);
                    }
                }

                // In normal mode, frame 9 ends the finale. The frame is held at 8, and the return
                // skips the rest of this update, since hasEnded is now true. This is also why
                // normal mode never reaches frame 22.
                if (!GameWorld.EnableDarkWorlds && appleFallFrame >= 9)
                {
                    appleFallFrame = 8;
                    End();
                    return;
                }
            }
            else
            {
                // Before the colour fade time, gravity is pulled back down, with 0.4 passed as the
                // argument.
                RotationHelper.ForceGravityDown(0.4f);
            }

            if (!hasStartedCrashing)
            {
                // The crash starts when the player crosses playerTrigger.X within 400 units of its
                // Y. The debris then travels linearly from its start to 267 units right of the
                // player over 0.8.
                if (GameWorld.player.body.Position.X >= playerTrigger.X &&
                    Math.Abs(GameWorld.player.body.Position.Y - playerTrigger.Y) < 400)
                {
                    StartScreen.HasStartedGame = false;
                    hasStartedCrashing = true;
                    crashDebrisPosition.GoTo(GameWorld.player.body.Position.X + 267,
                        GameWorld.player.body.Position.Y, 0.8f, true, TransitionType.Linear);
                }
            }

            // Expload runs once: hasExploaded blocks repeats, and it waits until the debris has
            // finished moving.
            if (hasStartedCrashing && !hasExploaded && !crashDebrisPosition.IsTransitioning)
            {
                Expload();
            }


            // After explosionOverTime, the player, hidden by Expload, fades back in at 0.01 per
            // frame, which takes about 100 frames to reach 1.
            if (hasExploaded && explosionOverTime <= GameClock.Now)
            {
                GameWorld.player.Transparency += 0.01f;
                GameWorld.player.Transparency = Math.Min(1f, GameWorld.player.Transparency);

                if (!HasWokeUp())
                {
                    GameWorld.player.FacingRight = true;
                }
                else
                {
                    // After waking, above Y = 2200, and at most once per 10000000 GameClock.Now
                    // units, a fall direction in the lower half of the circle is mirrored.
                    // Rotation + 1.5π is reduced modulo 2π. Adding 2000π first keeps the dividend
                    // positive, because C# % keeps the dividend's sign. For example, rotation π
                    // gives 0.5π, which is below π, so it becomes -0.5π and the new rotation is 0.
                    // Gravity is then pointed along rotation + 1.5π (plus π when inverted),
                    // keeping its magnitude.
                    if (GameWorld.player.body.Position.Y < 2200f)
                    {
                        if (lastVerticalFlipTime + 10000000 < GameClock.Now)
                        {
                            lastVerticalFlipTime = GameClock.Now;
                            var currentAngleOfFall = GameWorld.player.body.Rotation;
                            currentAngleOfFall = (currentAngleOfFall + 1.5f * (float)Math.PI + 2000 * (float)Math.PI) %
                                                 ((float)Math.PI * 2);
                            if (currentAngleOfFall < Math.PI)
                            {
                                currentAngleOfFall *= -1;
                                GameWorld.player.body.Rotation = (currentAngleOfFall + (float)Math.PI / 2 + 2000 * (float)Math.PI) %
                                            ((float)Math.PI * 2);
                                float gravityMagnitude = hubWorld.physicsSimulator.Gravity[0].Length();
                                hubWorld.physicsSimulator.Gravity[0] = RotationHelper.AngleToVector2(GameWorld.player.body.Rotation + (float)Math.PI * 1.5f + (GameWorld.player.body.Inverted ? (float)Math.PI : 0)) * gravityMagnitude;
                            }
                        }
                    }

                    // When the player is within 300 units of (65125, 3190), the same point as a
                    // DarkLevelsUnlocker added in AddAdditionalLevelObjects, and their offset from
                    // it points more than 90° away from gravity, a force against gravity is
                    // applied. The multiplier runs from 3 at the centre to 1 at the edge; at 150
                    // units it is 2 * 0.5 + 1 = 2. It is then scaled by YOffset.
                    const float planetX = 65125, planetY = 3190;
                    Vector2 difference = GameWorld.player.body.Position - new Vector2(planetX, planetY);
                    float distanceSq = difference.LengthSquared();
                    if (distanceSq < 300 * 300 && RotationHelper.AngleDifference(difference, hubWorld.physicsSimulator.Gravity[0]) > MathHelper.PiOver2)
                    {
                        float multiplier = 2.0f * (1 - (float)Math.Sqrt(distanceSq) / 300.0f) + 1.0f;
                        GameWorld.player.body.ApplyForce(-hubWorld.physicsSimulator.Gravity[0] * multiplier * YOffset);
                    }
                }

                if (!hasReachedTreeBottom)
                {
                    // Until the player lands, their state is forced to Falling every frame,
                    // overriding whatever the player code chose.
                    GameWorld.player.state = LevelObjects.Mechanics.Enums.PlayerState.Falling;
                }
                else
                {
                    if (wakingFrame > -1)
                    {
                        // The first frame after landing (SkipDrawing still false) schedules the
                        // first frame step and plays both landing sounds once. Setting SkipDrawing
                        // makes Draw show the waking sprite instead of the normal player.
                        if (!Player.SkipDrawing)
                        {
                            nextWakeFrameChange = GameClock.DTNow + 1000000;
                            GameWorld.audioManager.PlaySound(true, Audio.Enums.SoundType.BigFallLand, 1.0f);
                            GameWorld.audioManager.PlaySound(true, Audio.Enums.SoundType.SitDown, 1.0f);
                        }

                        Player.SkipDrawing = true;

                        if (GameClock.DTNow >= nextWakeFrameChange)
                        {
                            nextWakeFrameChange = GameClock.DTNow + 1000000;
                            wakingFrame--;
                        }
                    }

                    // When the countdown is finished and the apple has not reached frame 5, normal
                    // drawing is restored and the player is put to sleep.
                    if (wakingFrame <= -1 && appleFallFrame < 5)
                    {
                        Player.SkipDrawing = false;
                        GameWorld.player.state = LevelObjects.Mechanics.Enums.PlayerState.Sleeping;
                    }
                }

                if (!HasWokeUp())
                {
                    // Before waking, the player's X is moved toward targetUnderTree.X + 1528 by at
                    // most 1.5 units per frame. For example, from 61000 the gap is 528, so the
                    // player moves 1.5.
                    GameWorld.player.body.Position =
                        new Vector2(GameWorld.player.body.Position.X +
                        MathHelper.Clamp(targetUnderTree.X - GameWorld.player.body.Position.X + playerXFallOffset, -1.5f, 1.5f),
                         GameWorld.player.body.Position.Y);

                    if (GameWorld.player.body.Position.Y > 3150)
                    {
                        // The rustle sound plays while Y is in (3150, 3310]. The next rustle is
                        // scheduled after 90% of the clip's length, or after 2000000 when
                        // PlaySound returns no clip.
                        if (GameWorld.player.body.Position.Y <= 3310 &&
                            GameClock.DTNow >= nextTreeRustleNoise)
                        {
                            var soundPlayResult = GameWorld.audioManager.PlaySound(true, Audio.Enums.SoundType.TreeRustle, 0.8f, -0.25f, 0f);
                            if (soundPlayResult != null &&
                                soundPlayResult.Value.SoundEffect != null)
                                nextTreeRustleNoise = GameClock.DTNow + (long)(soundPlayResult.Value.SoundEffect.Duration.Ticks * 0.9f);
                            else
                                nextTreeRustleNoise = GameClock.DTNow + 2000000;
                        }
                    }
                }

                // Below Y = 3310 (before waking), physics is frozen and the player is lowered by
                // at most 2.9 per frame, never past 3477.65. For example, Y = 3476 moves by 1.65
                // to end exactly at 3477.65. The landing flag is set once Y exceeds 3440.
                if (GameWorld.player.body.Position.Y > 3310 && !HasWokeUp())
                {
                    GameWorld.player.body.IgnoreGravity = true;

                    GameWorld.player.body.LinearVelocity = Vector2.Zero;
                    GameWorld.player.body.Force = Vector2.Zero;
                    GameWorld.player.body.AngularVelocity = 0;
                    GameWorld.player.body.Torque = 0;

                    GameWorld.player.body.Position = new Vector2(GameWorld.player.body.Position.X,
                         GameWorld.player.body.Position.Y + Math.Min(2.9f, 3477.65f - GameWorld.player.body.Position.Y));

                    if (!hasReachedTreeBottom)
                    {
                        if (GameWorld.player.body.Position.Y > 3440)
                        {
                            hasReachedTreeBottom = true;
                        }
                    }
                }
                else if (GameWorld.player.body.Position.Y > targetUnderTree.Y - 280 &&
                    !HasWokeUp())
                {
                    GameWorld.player.body.ApplyForce(new Vector2(0, -0.2f *
                        (GameWorld.player.body.Position.Y - targetUnderTree.Y)));
                    GameWorld.player.body.IgnoreGravity = true;

                    if (colorFadeTime == long.MaxValue)
                    {
                        colorFadeTime = GameClock.DTNow + 70000000;
                        appleDropTime = long.MaxValue;
                    }
                }
                else
                {
                    // Outside both bands, or after waking, normal gravity applies to the player
                    // again.
                    GameWorld.player.body.IgnoreGravity = false;
                }

                // Below frame 22, the physics apple is created once, at its frame-22 location. It
                // is then parked at the current frame's location, hidden and disabled, while Draw
                // shows the frame sprite. On the first frame at 22 or above, it becomes visible,
                // is dropped, and pausing is allowed again.
                if (appleFallFrame < 22)
                {
                    Vector2 appleLocation = new Vector2();
                    Vector2 appleOrigin = new Vector2();
                    if (hubWorld.fallingApple == null)
                    {
                        hubWorld.GetFallingAppleLocationAndOrigin(ref appleLocation, ref appleOrigin, 22, true);

                        hubWorld.fallingApple = new Apple(hubWorld, 0.6519f, 0, 14, HubWorld.AppleFallPosition + appleFallOffset + appleLocation,
                            FarseerPhysics.Dynamics.GravityPlane.Normal, Apple.AppleThatFallsOnHeadDrawOffset, appleOrigin, true);
                    }


                    hubWorld.GetFallingAppleLocationAndOrigin(ref appleLocation, ref appleOrigin, appleFallFrame, true);
                    hubWorld.fallingApple.body.Position = HubWorld.AppleFallPosition + appleFallOffset + appleLocation;
                    hubWorld.fallingApple.DrawMe = false;
                    hubWorld.fallingApple.body.Enabled = false;
                }
                else if (!hubWorld.fallingApple.DrawMe)
                {
                    GameWorld.screens.AllowPause = true;
                    hubWorld.fallingApple.DrawMe = true;
                    hubWorld.fallingApple.Drop();
                }
            }

            // These camera values are saved every frame up to the moment of waking and then stay
            // fixed. previousScaledCameraYDiff is 0.453347 times the camera Y.
            if (!HasWokeUp())
            {
                previousScaledCameraYDiff = hubWorld.camera.Position.Y - 0.546653f * hubWorld.camera.Position.Y;
                previousScaledCameraScale = hubWorld.camera.Scale;
                HubCameraOverride.target.Set(hubWorld.camera.Position.X, hubWorld.camera.Position.Y);
            }

            starBackground.Update();
        }

        /// <summary>
        /// True only in dark-world mode, before the end, once appleFallFrame is above 5 and the
        /// player is neither sleeping nor waking up. In normal mode it is always false, so the
        /// camera tracking and the fall handling gated on it stay active until End.
        /// </summary>
        public bool HasWokeUp()
        {
            return GameWorld.EnableDarkWorlds &&
                !hasEnded &&
                appleFallFrame > 5 &&
                GameWorld.player.state != LevelObjects.Mechanics.Enums.PlayerState.Sleeping &&
                GameWorld.player.state != LevelObjects.Mechanics.Enums.PlayerState.WakingUp;
        }

        /// <summary>
        /// Starts the explosion, which can happen only once per reset. It silences the finale
        /// music, hides the player and blocks pausing, plays the explosion with camera shake and a
        /// rumble fading from 1 to 0 over 3, and restarts the dust. It also flashes white, lets the
        /// player fall through the bridge platforms, and hides the bridge tiles. Reset reverses the
        /// collision and tile changes.
        /// </summary>
        void Expload()
        {
            appleTree.ResetDrawOffsets();
            if (HubWorld.finaleMusic != null)
                HubWorld.finaleMusic.Volume = 0;

            GameWorld.audioManager.IsInBridgeMusicMode = false;
            GameWorld.player.Transparency = 0;
            GameWorld.screens.AllowPause = false;
            GameWorld.player.LayerDepth = 0.5f;
            GameWorld.audioManager.PlaySound(false, Audio.Enums.SoundType.Explosion, 1f);
            CameraShaker.Launch();
            colorEffect.HasBeenActivated = true;
            rumble.Set(1);
            rumble.GoTo(0, 3);
            hasExploaded = true;
            // Delays the player's fade-in in NonEndedUpdate by 1000000 GameClock.Now units.
            explosionOverTime = GameClock.Now + 1000000;
            GameWorld.player.state = LevelObjects.Mechanics.Enums.PlayerState.BracingForImpact;
            dust.SetAllCreationTimesToNow();
            whiteFlashTransparency = 1;

            for (int i = 0; i < endOfBridgeToIgnoreCollisionWith.Count; i++)
            {
                GameWorld.player.IgnoreCollisionWith(endOfBridgeToIgnoreCollisionWith[i].body);
            }

            for (int i = 0; i < endOfTheBridePieces.Count; i++)
            {
                endOfTheBridePieces[i].Transparency = 0;
            }
        }

        /// <summary>
        /// Adds the finale scenery to hubWorld.LevelObjects, which the hub itself handles. Some
        /// objects are kept only in fields and drawn by this class's Draw instead: floatingStuff,
        /// the fake tree pieces, both overlay-text lists and endOfBridgeHypercube. It also creates
        /// the AppleTree with its activation area.
        /// </summary>
        public void AddAdditionalLevelObjects()
        {
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.0513f, ImageType.BasementBackground3, new Vector2(1157, 1312.5f) + HubWorld.Warp3Offset, 0));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.0514f, ImageType.BasementBackground4, new Vector2(2084.75f, 1311.75f) + HubWorld.Warp3Offset, 0));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.0515f, ImageType.BasementBackground5, new Vector2(2683, 1442.75f) + HubWorld.Warp3Offset, 0));

            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.951f, ImageType.BasementOverlay0, new Vector2(2097, 1554f) + HubWorld.Warp3Offset, 0, 1));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.9512f, ImageType.BasementOverlay1, new Vector2(2710, 1486.25f) + HubWorld.Warp3Offset, 0, 1));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.9513f, ImageType.BasementOverlay2, new Vector2(2099.5f, 851.75f) + HubWorld.Warp3Offset, 0, 1));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.9514f, ImageType.BasementOverlay3, new Vector2(1127.25f, 1613.25f) + HubWorld.Warp3Offset, 0, 1));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.9518f, ImageType.BasementOverlay7, new Vector2(-13, 749.5f) + HubWorld.Warp3Offset, 0, 1));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.9519f, ImageType.BasementOverlay8, new Vector2(1125f, 916.75f) + HubWorld.Warp3Offset, 0, 1));

            // Bridge tiles are spaced 700 apart, starting 525 right of the start tiles. For
            // example, i = 3 is placed at x = 58482.05 + 525 + 2100 = 61107.05. Each step adds
            // 0.0001 to the layer depth so that every tile has its own draw order. The loop fills
            // endOfTheBridePieces with 20 sprites.
            Vector2 endOfBridgeDrawOffset = new Vector2(58482.05f, -95);
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.0516f, ImageType.BridgeTileBackgroundStart, endOfBridgeDrawOffset + new Vector2(0, 0.5f), 0, 0.25f));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.952f, ImageType.BridgeTileOverlayStart, endOfBridgeDrawOffset, 0, 0.5f));
            for (int i = 0; i < 10; i++)
            {
                SingleImageScenery bridgePiece;
                hubWorld.LevelObjects.Add(bridgePiece = new SingleImageScenery(hubWorld, 0.0517f + 0.0001f * i, ImageType.BridgeTileBackground, endOfBridgeDrawOffset + new Vector2(525 + 700 * i, 50.5f), 0, 0.25f));
                endOfTheBridePieces.Add(bridgePiece);
                hubWorld.LevelObjects.Add(bridgePiece = new SingleImageScenery(hubWorld, 0.9521f + 0.0001f * i, ImageType.BridgeTileOverlay, endOfBridgeDrawOffset + new Vector2(525 + 700 * i, 50), 0, 0.5f));
                endOfTheBridePieces.Add(bridgePiece);
            }

            // These five are never added to LevelObjects: Draw shows them only before the
            // explosion, and NonEndedUpdate sets their X every frame.
            floatingStuff.Add(new SingleImageScenery(hubWorld, 0.045f, ImageType.ImpossibleDebris4, new Vector2(-2010, -320) + GlobalOffset, 0, .625f));
            floatingStuff.Add(new SingleImageScenery(hubWorld, 0.964501f, ImageType.ImpossibleDebris5, new Vector2(-1250, -160) + GlobalOffset, 0, .625f));
            floatingStuff.Add(new SingleImageScenery(hubWorld, 0.04502f, ImageType.ImpossibleDebris1, new Vector2(-720, -300) + GlobalOffset, 0, .625f));
            floatingStuff.Add(new SingleImageScenery(hubWorld, 0.04503f, ImageType.ImpossibleDebris3, new Vector2(430, -285) + GlobalOffset, 0, .625f));
            floatingStuff.Add(new SingleImageScenery(hubWorld, 0.964504f, ImageType.ImpossibleDebris2, new Vector2(720, -130) + GlobalOffset, 0, .625f));

            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.11f, ImageType.HubPiece7Color, new Vector2(5131.4f, 3878f) + GlobalOffset, 0, 1));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.06f, ImageType.HubPiece4Color, new Vector2(2157.25f, 3833.8f) - HubWorld.Warp1Offset - HubWorld.Warp2Offset + GlobalOffset, 0, 1));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, parallax, ImageType.HubPiece1Color, new Vector2(-642, 3890) - HubWorld.Warp2Offset + GlobalOffset, 0, 1));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.12f, ImageType.HubPiece6Color, new Vector2(3808, 3885) + GlobalOffset, 0, 1));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.13f, ImageType.HubPiece5Color, new Vector2(3057, 3843) + GlobalOffset, 0, 1));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.14f, ImageType.HubPiece4Color, new Vector2(2157.25f, 3833.8f) + GlobalOffset, 0, 1));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.15f, ImageType.HubPiece3Color, new Vector2(1330.2f, 3820.65f) + GlobalOffset, 0, 1));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.16f, ImageType.HubPiece2Color, new Vector2(565.30005f, 3845.95f) + GlobalOffset, 0, 1));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.17f, ImageType.HubPiece1BColor, new Vector2(-123, 3931.5f) + GlobalOffset, 0, 1));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.1700005f, ImageType.HubPiece1Color, new Vector2(-642, 3890) + GlobalOffset, 0, 1));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.19f, ImageType.HubPiece4Color, new Vector2(2157.25f, 3833.8f) - HubWorld.Warp1Offset + GlobalOffset, 0, 1));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.2f, ImageType.HubPiece3Color, new Vector2(1330.2f, 3820.65f) - HubWorld.Warp1Offset + GlobalOffset, 0, 1));
            // The house pieces use absolute coordinates rather than GlobalOffset.
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.3f, ImageType.HouseBackgroundColor, new Vector2(65088, 3451), 0));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.6f, ImageType.HouseForegroundColor, new Vector2(65193, 3458), 0));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.52f, ImageType.HubStoneColor, new Vector2(2966, 3683) + GlobalOffset, 0));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.52f, ImageType.HubFenceColor, new Vector2(4063, 3531) + GlobalOffset, 0, 1));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.82f, ImageType.HubBrokenBridgeColor, new Vector2(137, 3706) + GlobalOffset, 0, 1));

            Vector2 treeDrawOffset = new Vector2(43, -17) + GlobalOffset;
            // treeActivationPos = (1450, 3280) + (43, -17) + (60000, 0) - (-3000, 280) = (64493,
            // 2983). The first circle below is therefore centred at (61731, 3246) with radius 70.
            // The area is the union of four circles and one rectangle.
            Vector2 treeActivationPos = new Vector2(1450, 3280) + treeDrawOffset - new Vector2(-3000, 280);
            ContainingArea treeActivationArea = new ContainingArea();
            treeActivationArea.Add(new CircleArea(new Vector2(-2762, 263) + treeActivationPos, 70));
            treeActivationArea.Add(new CircleArea(new Vector2(-3027.5f, 120) + treeActivationPos, 140));
            treeActivationArea.Add(new CircleArea(new Vector2(-3255, 117) + treeActivationPos, 110));
            treeActivationArea.Add(new CircleArea(new Vector2(-2850, 200) + treeActivationPos, 70));
            treeActivationArea.Add(new RectangleArea(-3350 + treeActivationPos.X, 100 + treeActivationPos.Y, 500, 100));
            hubWorld.LevelObjects.Add(appleTree = new AppleTree(hubWorld, 0.1511f, ImageType.Tree2TopColor, ImageType.Tree2BaseColor, new Vector2(1450, 3280) + treeDrawOffset, 12000000, treeActivationArea, false));
            hubWorld.LevelObjects.Add(new SingleImageScenery(hubWorld, 0.9f, ImageType.Tree2LeafCoverColor, new Vector2(1450, 3280) + treeDrawOffset, 0, 0.5f));

            // Fake tree pieces placed 3440 left of the real tree. Draw shows them only after
            // waking, when enableFakeTree is set and the camera is left of x = 59450.
            fakeTreeTop = new SingleImageScenery(hubWorld, 0.3001f, ImageType.Tree2TopColor, new Vector2(-1990, 3178) + treeDrawOffset, 0, 0.5f);
            fakeTreeBottom = new SingleImageScenery(hubWorld, 0.3000f, ImageType.Tree2BaseColor, new Vector2(-1990, 3178) + treeDrawOffset, 0, 0.5f);
            fakeTreeCover = new SingleImageScenery(hubWorld, 0.9f, ImageType.Tree2LeafCoverColor, new Vector2(-1990, 3178) + treeDrawOffset, 0, 0.5f);

            normalBridgeOverlayText = new List<LevelObject>();
            mirroredBridgeOverlayText = new List<LevelObject>();

            // Nine text lines for normal mode. Mirrored mode has a single line, at the same
            // position as the ninth.
            normalBridgeOverlayText.Add(new BridgeTextOverlay(hubWorld, new Vector2(-306, -78), Phrase.BridgeLine1, -686, -360));
            normalBridgeOverlayText.Add(new BridgeTextOverlay(hubWorld, new Vector2(134, 7), Phrase.BridgeLine2, -616, -150));
            normalBridgeOverlayText.Add(new BridgeTextOverlay(hubWorld, new Vector2(206, 542f), Phrase.BridgeLine3, 146, 400));
            normalBridgeOverlayText.Add(new BridgeTextOverlay(hubWorld, new Vector2(526, 622f), Phrase.BridgeLine4, 200, 450));
            normalBridgeOverlayText.Add(new BridgeTextOverlay(hubWorld, new Vector2(826, 702f), Phrase.BridgeLine5, 254, 500));

            normalBridgeOverlayText.Add(new BridgeTextOverlay(hubWorld, new Vector2(850, 22f), Phrase.BridgeLine6, 760, 1050));
            normalBridgeOverlayText.Add(new BridgeTextOverlay(hubWorld, new Vector2(1300, 107f), Phrase.BridgeLine7, 910, 1050));
            normalBridgeOverlayText.Add(new BridgeTextOverlay(hubWorld, new Vector2(1468, 552), Phrase.BridgeLine8, 1400, 1830));

            normalBridgeOverlayText.Add(new BridgeTextOverlay(hubWorld, new Vector2(1940, 632), Phrase.BridgeLine9, 1680, 2050));
            mirroredBridgeOverlayText.Add(new BridgeTextOverlay(hubWorld, new Vector2(1940, 632), Phrase.OnlyEverything, 1680, 2050));
            // One unlocker is added to the hub at the planet point used for the push force. The
            // second is held here and is updated and drawn by this class only in normal mode
            // before the explosion.
            hubWorld.LevelObjects.Add(new DarkLevelsUnlocker(hubWorld, .6f, new Vector2(65125, 3190)));
            endOfBridgeHypercube = new DarkLevelsUnlocker(hubWorld, .6f, endCharactersDrawSpot);

            // Three birds, each with its own layer depth; the third argument grows by 15000000 per
            // bird plus a random amount under 10000000.
            for (int i = 0; i < 3; i++)
            {
                hubWorld.LevelObjects.Add(new Bird(hubWorld, 0.95f + i * 0.00001f, i * 15000000 + hubWorld.random.Next(10000000)));
            }
        }

        /// <summary>
        /// Public route into End that also stops the song and all sounds before playing the end
        /// noise.
        /// </summary>
        public void MirroredVersionEnd()
        {
            End();
            GameWorld.audioManager.StopSong();
            GameWorld.audioManager.StopAllSounds();
            GameWorld.audioManager.PlaySound(false, Audio.Enums.SoundType.EndNoise);
        }

        /// <summary>
        /// Draws nothing once the hub is disposed. Before the end it draws the overlay text, waking
        /// and apple sprites, sky, dust, flash, backgrounds, debris, end-of-bridge objects and fake
        /// tree, depending on the stage flags. After the end it draws the fade screen and the two
        /// title images.
        /// </summary>
        public void Draw()
        {
            if (hubWorld.Disposed)
                return;

            if (!hasEnded)
            {
                if (!GameWorld.EnableDarkWorlds)
                {
                    for (int i = 0; i < normalBridgeOverlayText.Count; i++)
                    {
                        normalBridgeOverlayText[i].Draw();
                    }
                }
                else
                {
                    for (int i = 0; i < mirroredBridgeOverlayText.Count; i++)
                    {
                        mirroredBridgeOverlayText[i].Draw();
                    }
                }


                // The waking and apple sprites are drawn only once the player is below Y = 1500,
                // which is the area under the bridge.
                if (GameWorld.player.body.Position.Y > 1500)
                {
                    if (Player.SkipDrawing)
                    {
                        Drawer.Draw(TextureStatic.Get(ImageType.PlayerWakingColor, wakingFrame),
                            GameWorld.player.body.Position, TextureStatic.GetClipRectangle(ImageType.PlayerWakingColor, wakingFrame),
                            Color.White, 0, TextureStatic.GetOrigin(ImageType.PlayerWakingColor, wakingFrame), 0.5f, SpriteEffects.None, GameWorld.player.LayerDepth);
                    }

                    // The frame index is clamped to 0..22, and the sprite is drawn through frame
                    // 22, the frame at which the physics apple is also made visible.
                    if (appleFallFrame < 23)
                    {
                        //Draw the actual apple
                        int appleFrame = (int)MathHelper.Clamp(appleFallFrame, 0, 22);
                        Drawer.Draw(TextureStatic.Get(ImageType.AppleFallColor, appleFrame),
                            HubWorld.AppleFallPosition + appleFallOffset + HubWorld.GetAppleFallDrawOffset(appleFallFrame), TextureStatic.GetClipRectangle(ImageType.AppleFallColor, appleFrame),
                            Color.White, 0, TextureStatic.GetOrigin(ImageType.AppleFallColor, appleFrame), .4f, SpriteEffects.None, .86f);
                    }
                }

                if (hasExploaded)
                {

                    // Before waking, the sky sits at 0.546653 * camera Y + 600 / scale. After
                    // waking, it uses camera Y + 600 / scale - savedDiff / scale * savedScale.
                    // Since savedDiff is 0.453347 * Y, both formulas agree at the moment of
                    // waking. The alpha runs from 0 at camera Y = -133.5 to 1 at Y = 1000.
                    Drawer.Draw(TextureStatic.Get(ImageType.SkyGradientColor),
                        new Vector2(hubWorld.camera.Position.X,
                            HasWokeUp() ? hubWorld.camera.Position.Y + 600.0f / hubWorld.camera.Scale - previousScaledCameraYDiff / hubWorld.camera.Scale * previousScaledCameraScale : 0.546653f * hubWorld.camera.Position.Y + 600 / hubWorld.camera.Scale),
                        TextureStatic.GetClipRectangle(ImageType.SkyGradientColor, 0),
                        Color.White * (MathHelper.Clamp(0.0008822232f * hubWorld.camera.Position.Y + 0.117776796f, 0, 1)), 0, TextureStatic.GetOrigin(ImageType.SkyGradientColor, 0), 3.5f / hubWorld.camera.Scale * 2, SpriteEffects.None, 0.000007f);
                    dust.Draw();

                    // The flash is a white square centred on the camera and scaled by 120, drawn
                    // at layer depth 1.
                    if (whiteFlashTransparency > 0)
                        Drawer.Draw(TextureStatic.Get(ImageType.BlankWhite), hubWorld.camera.Position, null,
                            Color.White * whiteFlashTransparency, 0, TextureStatic.GetOrigin(ImageType.BlankWhite, 0), 120, SpriteEffects.None, 1);
                }

                // Drawn every pre-end frame at layer depth 0.000006, just under the sky gradient's
                // 0.000007.
                Drawer.Draw(TextureStatic.Get(ImageType.TowerBackground),
                    hubWorld.camera.Position,
                    TextureStatic.GetClipRectangle(ImageType.TowerBackground, 0),
                    Color.White, 0, TextureStatic.GetOrigin(ImageType.TowerBackground, 0), 3.0f, SpriteEffects.None, 0.000006f);

                starBackground.Draw();

                // The debris sprite is visible only while it is flying toward the player.
                if (hasStartedCrashing && crashDebrisPosition.IsTransitioning)
                {
                    Drawer.Draw(TextureStatic.Get(ImageType.ImpossibleDebris5),
                        crashDebrisPosition.Value,
                        TextureStatic.GetClipRectangle(ImageType.ImpossibleDebris5, 0),
                        Color.White, 0, TextureStatic.GetOrigin(ImageType.ImpossibleDebris5, 0), 1, SpriteEffects.None, 0.03f);
                }

                if (!hasExploaded)
                {
                    if (GameWorld.EnableDarkWorlds)
                    {
                        // The frame index comes from elapsed clock time, one step per 800000
                        // GameClock.Now units.
                        int frame = (int)(GameClock.Now / 800000);
                        Drawer.Draw(TextureStatic.Get(ImageType.EndCharacters, frame), endCharactersDrawSpot,
                            TextureStatic.GetClipRectangle(ImageType.EndCharacters, frame), Color.White, 0, TextureStatic.GetOrigin(ImageType.EndCharacters, frame), .5f,
                            SpriteEffects.None, .8f);
                    }
                    else
                    {
                        endOfBridgeHypercube.Draw();
                    }

                    for (int i = 0; i < floatingStuff.Count; i++)
                        floatingStuff[i].Draw();
                }

                if (HasWokeUp())
                {
                    if (hubWorld.enableFakeTree &&
                        hubWorld.camera.Position.X < -550 + Finale.GlobalOffset.X)
                    {
                        fakeTreeBottom.Draw();
                        fakeTreeTop.Draw();
                        fakeTreeCover.Draw();
                    }
                }
            }
            else
            {
                // Camera rotation is reset every frame during the end screen, matching what End
                // did, so the fade is drawn unrotated.
                hubWorld.camera.Rotation.X = -1;
                hubWorld.camera.Rotation.Y = 0;
                hubWorld.camera.ComputeAngle();
                hubWorld.camera.CalculateMatrix();
                // Black overlay at alpha 1 - transparency; when transparency is 0.25, for example,
                // the black is at 0.75.
                Drawer.Draw(TextureStatic.Get(ImageType.BlankWhite), hubWorld.camera.Position, TextureStatic.GetClipRectangle(ImageType.BlankWhite, 0),
                     Color.Black * (1 - transparency.Value), 0, TextureStatic.GetOrigin(ImageType.BlankWhite, 0), 200, SpriteEffects.None, .99995f);
                Drawer.Draw(TextureStatic.Get(ImageType.EndBackground), hubWorld.camera.Position, TextureStatic.GetClipRectangle(ImageType.EndBackground, 0),
                     Color.DarkGray, 0, TextureStatic.GetOrigin(ImageType.EndBackground, 0), 5.504f, SpriteEffects.None, .95994f);

                // Drawn at twice scale.Value: 1.6 right after Reset, growing to 2.2 as scale
                // reaches 1.1.
                Drawer.Draw(TextureStatic.Get(ImageType.TheBridge), hubWorld.camera.Position,
                     TextureStatic.GetClipRectangle(ImageType.TheBridge, 0),
                   Color.White * (transparency.Value), 0, TextureStatic.GetOrigin(ImageType.TheBridge, 0), scale.Value * 2, SpriteEffects.None, .99996f);
                // The offset is multiplied by scale.Value so that TheBridge2 stays aligned with
                // TheBridge as both grow.
                Drawer.Draw(TextureStatic.Get(ImageType.TheBridge2), hubWorld.camera.Position + theBridge2Position * scale.Value,
                    TextureStatic.GetClipRectangle(ImageType.TheBridge2, 0),
                         Color.White * (transparency2.Value), 0, TextureStatic.GetOrigin(ImageType.TheBridge2, 0), scale.Value * 2, SpriteEffects.None, .99997f);
            }
        }
    }
}
