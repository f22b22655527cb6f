/*
 * Screen bulge that starts at full strength when Start is called and fades linearly over duration
 * backtrack ticks. While time runs forward, Update advances the fade and pushes a snapshot to a
 * BulgEffectBacktrackStateManager built for this effect. While TimeBacktracker is active, Update
 * restores from that manager instead, so the bulge rewinds with the world. SetPreRenderState maps
 * the world position through the camera into the shader's 0..1 screen space.
 */
using Microsoft.Xna.Framework;
using TheBridge.Cameras;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Rendering;

namespace TheBridge.Effects
{
    internal class BulgEffect : CustomEffect
    {
        private readonly GameCamera camera;
        private readonly float duration;
        private readonly BulgEffectBacktrackStateManager previousStates;
        public Vector2 position;
        public float radiusFactor;
        /// <summary>
        /// long.MaxValue marks a bulge that was never started, which keeps Update from fading it.
        /// </summary>
        public long startTime = long.MaxValue;

        public BulgEffect(GameCamera camera, float radiusFactor, float duration)
            : base(EffectType.Bulg)
        {
            this.camera = camera;
            this.radiusFactor = radiusFactor;
            this.duration = duration;
            position = new Vector2(0f, 0f);
            previousStates = new BulgEffectBacktrackStateManager(this);
        }

        public void Start()
        {
            Factor = 1;
            startTime = GameClock.BacktrackNow;
        }

        public void SetPosition(Vector2 position)
        {
            this.position = position;
        }

        public override bool IsActive()
        {
            return Factor != 0;
        }

        public override void Update()
        {
            // A GameClock.Now of 0 is treated as a fresh start, so the recorded history is
            // dropped.
            if (GameClock.Now == 0)
            {
                previousStates.Clear();
            }

            base.Update();
            if (!TimeBacktracker.IsActive())
            {
                // Example: with duration 5,000,000, the factor is 0.5 at 2,500,000 ticks after
                // Start, and the shader gets 0.25 because fCoeff is squared below.
                if (Factor > 0 && startTime != long.MaxValue)
                    Factor = MathHelper.Clamp(1 - (GameClock.BacktrackNow - startTime)/duration, 0, 1);
                previousStates.Push();
            }
            else
            {
                previousStates.PopAndSet();
            }

            // When the game is not running smoothly and the frame rate is below 36, the bulge is
            // switched off outright.
            if (!GameWorld.IsRunningSmoothly() && GameWorld.frameRate < 36f) Factor = 0;
        }

        public override void SetPreRenderState()
        {
            base.SetPreRenderState();

            if (GameWorld.player.level == null)
                return;

            if (GameWorld.player.level.camera == null)
                return;

            var addx = 0f;
            var addy = 0f;
            int w = GameWorld.graphics.PresentationParameters.BackBufferWidth;
            int h = GameWorld.graphics.PresentationParameters.BackBufferHeight;
            // Same 16:9 letterbox correction as BlackHoleEffect.SetValues, followed by division by
            // the back buffer size with Y flipped.
            if (w*0.5625f > h)
            {
                addx = w*0.5f - h*0.5f*16/9;
            }
            else if (w*0.5625f < h)
            {
                addy = h*0.5f - w*0.5f*9/16;
            }
            Vector2 vec = camera.GetTransformedPosition(ref position);
            float f = w;
            float ff = h;
            vec.X = (vec.X + addx)/f;
            vec.Y = 1 - (vec.Y + addy)/ff;
            ActiveEffect.Parameters["fCoeff"].SetValue(Factor*Factor);
            ActiveEffect.Parameters["position"].SetValue(vec);
            ActiveEffect.Parameters["radiusFactor"]
                .SetValue(GameWorld.player.level.camera.GetTransformedScale(radiusFactor));
            ActiveEffect.Parameters["screenRatio"]
                .SetValue((float)GameWorld.graphics.PresentationParameters.BackBufferWidth/GameWorld.graphics.PresentationParameters.BackBufferHeight);
        }
    }
}
