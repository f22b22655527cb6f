/*
 * Runs the veil gravity region of a level. The constructor builds one orb transitioner per target
 * and registers a NegativeRegionEffect with the effect bank. Each Update records or replays
 * backtrack state, reacts to the static ContainsPlayer flag (entry camera move, sounds, orb
 * targets), then clears that flag, so something must set it again before every Update for the
 * player to count as inside. UpdateOffsetVectors rebuilds physics gravity slots 1 to 4 from slot 0
 * and the current slot 5. Draw renders the orbs and a screen overlay whose scale follows the fade
 * value that Update advances.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Audio;
using TheBridge.Audio.Enums;
using TheBridge.Cameras;
using TheBridge.Clock;
using TheBridge.Effects;
using TheBridge.GameElements;
using TheBridge.Levels;
using TheBridge.Levels.Enums;
using TheBridge.Levels.Hub;
using TheBridge.LevelObjects;
using TheBridge.LevelObjects.Mechanics.Enums;
using TheBridge.LevelObjects.PhysicalObjects;
using TheBridge.LevelObjects.SceneryObjects;
using TheBridge.Mathematics;
using TheBridge.Rendering;

namespace TheBridge.LevelObjects.Gravity
{
	internal class GravityPlaneController : LevelObject
	{
        #region Global Variables

        /// <summary>
        /// Static and cleared at the end of every Update, so it is true for an update only if set
        /// since the last one.
        /// </summary>
        public static bool ContainsPlayer;
        /// <summary>
        /// Holds the most recently constructed controller, and again the one most recently Reset.
        /// </summary>
        public static GravityPlaneController Instance;
        private readonly Vector2 initialOffsetVector;
        public GravityPlane CameraAlignmentPlane;
        public bool DoNotUpdateEffect;
        public bool IsOn;

        private float drawnIndicatorOffset;

        public NegativeRegionEffect effect;
        private SoundEffectInstance fieldSound;
        private bool hasGottenTextureFromDraw;

        public SingleImageScenery imageToFadeOutWhenEffectFadesOut;
        private long nextSoundPlayTime;

        public List<VeilOrbTransitioner> orbTransitioners;
        private bool postReset;
        public GravityControllerBacktrackStateManager previousStates;
        public VeilEffectBacktrackStateManager previousEffectStates;
        public bool previouslyContainsPlayer;

        #endregion

        #region Constructors

        /// <summary>
        /// initialOffsetVector is normalized before it is stored, so only its direction matters;
        /// orbTargets may be null, which leaves no orb transitioners.
        /// </summary>
        public GravityPlaneController(Level level, Vector2 initialOffsetVector, GravityPlane cameraAlignmentPlane,
            DynamicBody[] orbTargets)
            : base(level, 0f)
        {
            Instance = this;
            CameraAlignmentPlane = cameraAlignmentPlane;
            postReset = false;
            DoNotUpdateEffect = false;
            initialOffsetVector.Normalize();
            this.initialOffsetVector = initialOffsetVector;
            imageToFadeOutWhenEffectFadesOut = null;
            previousStates = new GravityControllerBacktrackStateManager(this);
            hasGottenTextureFromDraw = false;

            orbTransitioners = new List<VeilOrbTransitioner>();
            if (orbTargets != null)
            {
                for (int i = 0; i < orbTargets.Length; i++)
                {
                    orbTransitioners.Add(new VeilOrbTransitioner(level, orbTargets[i]));
                }
            }

            effect = new NegativeRegionEffect(level is HubWorld);
            previousEffectStates = new VeilEffectBacktrackStateManager(effect);
            // Putting the effect in the shared bank lets it be processed outside this class; this
            // object only changes its factors.
            EffectManager.EffectBank.Add(effect);
        }

        #endregion

        #region Updating

        public override void Reset()
        {
            base.Reset();
            Instance = this;
            ContainsPlayer = false;
            previouslyContainsPlayer = false;
            IsOn = true;
            postReset = true;
            // GameClock values share units with TimeSpan.Ticks (see TryPlaySound), so the first
            // field sound waits one second after a reset.
            nextSoundPlayTime = GameClock.Now + 10000000L;
            previousStates.Clear();
            previousEffectStates.Clear();


            for (int i = 0; i < orbTransitioners.Count; i++)
            {
                orbTransitioners[i].Reset();
            }

            // Mutes and disposes the playing field sound so it does not carry over the reset;
            // TryPlaySound creates a new one.
            if (fieldSound != null &&
                !fieldSound.IsDisposed)
            {
                fieldSound.Volume = 0f;
                fieldSound.Dispose();
            }
            fieldSound = null;
            // Slot 5 starts from the base gravity in slot 0 and is copied again on the first
            // Update after the reset (postReset).
            level.physicsSimulator.Gravity[5] = level.physicsSimulator.Gravity[0];
            UpdateOffsetVectors();
        }

        public override void Update()
        {
            base.Update();
            // While not rewinding, each update pushes a snapshot of controller and effect state;
            // while rewinding, it pops and applies one instead.
            if (TimeBacktracker.HasInitiallized)
            {
                if (!TimeBacktracker.IsActive())
                {
                    previousStates.Push();
                    previousEffectStates.Push();
                }
                else
                {
                    previousStates.PopAndSet();
                    previousEffectStates.PopAndSet();
                }
            }
            if (postReset)
            {
                postReset = false;
                level.physicsSimulator.Gravity[5] = level.physicsSimulator.Gravity[0];
            }

            effect.AllFactor = effect.AllFactor*0.98f - 0.01f;
            effect.AllFactor = Math.Max(0f, effect.AllFactor);

            if (ContainsPlayer)
            {
                for (int i = 0; i < orbTransitioners.Count; i++)
                {
                    VeilOrbTransitioner t = orbTransitioners[i];
                    // A Key orb whose body is disabled is marked dead and is not retargeted.
                    if (t.orbTarget is Key &&
                        !((Key) (t.orbTarget)).body.Enabled)
                    {
                        t.isDead = true;
                        continue;
                    }

                    t.CurrentTarget = t.orbTarget;
                }

                drawnIndicatorOffset += 0.04f*TimeBacktracker.GetBacktrackSpeed();
                // Fires once, on the first update the player is inside after being outside, not
                // while rewinding, with at least one orb, and not while the player is being drawn;
                // the camera follows the first orb.
                if (!TimeBacktracker.IsActive() &&
                    orbTransitioners.Count > 0 &&
                    !previouslyContainsPlayer &&
					GameWorld.player.state != PlayerState.BeingDrawn &&
                    GameWorld.player.state != PlayerState.WaitingToBeDrawn)
                {
                    VeilCameraOverride.Start(level, orbTransitioners[0]);
                    effect.AllFactor = 1f;
					GameWorld.controller.Rumble(0.2f, 0.2f, 2500000L);
					GameWorld.audioManager.PlaySound(false, SoundType.EnterVeil, 0.3f, 0.5f, 0f);
                }
            }
            else
            {
                for (int i = 0; i < orbTransitioners.Count; i++)
                {
                    orbTransitioners[i].CurrentTarget = GameWorld.player;
                }

                // Outside the veil, every orb is sent back to the player and the indicator fades
                // down at the same rate it rose.
                drawnIndicatorOffset -= 0.04f*TimeBacktracker.GetBacktrackSpeed();
                if (!TimeBacktracker.IsActive() &&
                    previouslyContainsPlayer &&
					GameWorld.player.state != PlayerState.BeingDrawn &&
					GameWorld.player.state != PlayerState.WaitingToBeDrawn)
                {
					GameWorld.audioManager.PlaySound(false, SoundType.ExitVeil, 0.15f, -0.4f, 0f);
                }
            }
            previouslyContainsPlayer = ContainsPlayer;
            TryPlaySound();
            drawnIndicatorOffset = MathHelper.Clamp(drawnIndicatorOffset, 0f, 1f);
            // Cleared after previouslyContainsPlayer has taken its value, so the next Update can
            // tell entry and exit apart.
            ContainsPlayer = false;
            UpdateOffsetVectors();

            if (!DoNotUpdateEffect &&
                !TimeBacktracker.IsActive())
            {
                if (IsOn)
                {
                    effect.Factor = Math.Min((effect.Factor + 0.01f)*1.1f, 1f);
                }
                else
                {
                    effect.Factor = Math.Max(effect.Factor*0.90909094f - 0.01f, 0f);
                }
            }
            
            if (imageToFadeOutWhenEffectFadesOut != null)
            {
                imageToFadeOutWhenEffectFadesOut.Transparency = effect.Factor;
            }

            for (int i = 0; i < orbTransitioners.Count; i++)
            {
                orbTransitioners[i].Update();
            }
        }

        /// <summary>
        /// Finds the signed angle from the (possibly negated) initial offset direction to the
        /// current gravity in slot 5, rotates base gravity (slot 0) by it, and derives slots 1 to 4
        /// at the same strength as slot 0.
        /// </summary>
        private void UpdateOffsetVectors()
        {
            Vector2 currentGravity = level.physicsSimulator.Gravity[5];
            currentGravity.Normalize();
            float num;
            Vector2 vector2 = initialOffsetVector * (float)(level.levelTitle == LevelTitle.HubWorldConfigurationAfterWorld4 ? -1 : 1);
            Vector2.Dot(ref vector2, ref currentGravity, out num);
            // Unit vectors can give a dot product a hair past plus or minus 1 after rounding,
            // which would make Acos return NaN.
            num = MathHelper.Clamp(num, -1f, 1f);
            num = (float) Math.Acos(num);
            // The sign of the 2D cross product picks the turning direction; when the vectors
            // match, num is 0, so the -1 chosen there does no harm.
            float num2 = (vector2.X*currentGravity.Y - vector2.Y*currentGravity.X) > 0f ? 1f : -1f;
            Vector2 vector3 = RotationHelper.AngleToVector2(num2*num + RotationHelper.Vector2ToAngle(level.physicsSimulator.Gravity[0].X, level.physicsSimulator.Gravity[0].Y));
            float num3 = level.physicsSimulator.Gravity[0].Length();
            float num4 = RotationHelper.Vector2ToAngle(vector3.X, vector3.Y);
            // 4.712389 is 3π/2 and 3.6651917 is 7π/6; for example, if slot 5 points along the
            // offset vector, num is 0, vector3 points along slot 0, and slot 3 then points exactly
            // opposite slot 0.
            level.physicsSimulator.Gravity[1] = num3*RotationHelper.AngleToVector2(num4 + 4.712389f);
            level.physicsSimulator.Gravity[2] = -level.physicsSimulator.Gravity[1];
            level.physicsSimulator.Gravity[3] = num3*RotationHelper.AngleToVector2(num4 + MathHelper.Pi);
            level.physicsSimulator.Gravity[4] = num3*RotationHelper.AngleToVector2(num4 + 3.6651917f);
        }

        /// <summary>
        /// The field sound volume is half the indicator offset, so it stays silent at 0 and peaks
        /// at 0.5.
        /// </summary>
        private void TryPlaySound()
        {
            float value = 0.5f*MathHelper.Clamp(drawnIndicatorOffset, 0f, 1f);
            if (GameClock.Now >= nextSoundPlayTime &&
			    value > 0f)
            {
                AudioManager.SoundInformation? info = GameWorld.audioManager.PlaySound(true, SoundType.InVeil, value, 0f,
				                                                                       0f);
                if (info != null)
                {
                    // The next play is scheduled at 95% of the clip length, so a new instance
                    // starts shortly before the previous one ends.
                    nextSoundPlayTime = GameClock.Now + (long) (0.95f*info.Value.SoundEffect.Duration.Ticks);
                    fieldSound = info.Value.SoundEffectInstance;
                }
                else
                {
                    // When PlaySound returns nothing, it tries again one second later.
                    nextSoundPlayTime = GameClock.Now + 10000000L;
                }
            }

		    // Only the most recently started instance gets its volume updated each update.
		    if (fieldSound != null && !fieldSound.IsDisposed)
		    {
		        fieldSound.Volume = value;
            }
        }

		#endregion

		#region Drawing

		public void DrawEdgeOverlay()
        {
            if (drawnIndicatorOffset != 0f)
            {
                // Drawn at the camera position and turned by the negative camera angle; the scale
                // goes from 2.46 toward 2.06 as drawnIndicatorOffset rises toward 1, and dividing
                // by camera.Scale keeps the on-screen size independent of zoom.
                Drawer.Draw(TextureStatic.Get(ImageType.VeilScreenOverlay), level.camera.Position, 
				            TextureStatic.GetClipRectangle(ImageType.VeilScreenOverlay, 0), Color.White, 
				            -level.camera.angle, TextureStatic.GetOrigin(ImageType.VeilScreenOverlay, 0),
				            (2.06f + (0.4f*(1-drawnIndicatorOffset)))/level.camera.Scale, SpriteEffects.None, 0.999f);
            }
        }

        public override void Draw()
        {
            base.Draw();
            // Requests the overlay texture once, on the first Draw, and discards the result.
            if (!hasGottenTextureFromDraw)
            {
                TextureStatic.Get(ImageType.VeilScreenOverlay);
                hasGottenTextureFromDraw = true;
            }

            for (int i = 0; i < orbTransitioners.Count; i++)
            {
                orbTransitioners[i].Draw();
            }

            DrawEdgeOverlay();
        }
        #endregion
	}
}
