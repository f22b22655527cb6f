/*
 * Screen shader that swirls the image around a point. The field center and radius are given in
 * world units. RefreshPositionAfterWindowResize turns them into screen coordinates through the
 * player's level camera, and SetValues normalises those to the shader's 0..1 space with Y flipped.
 * The newest instance is kept in the static Instance.
 */
using System;
using Microsoft.Xna.Framework;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Rendering;

namespace TheBridge.Effects
{
    internal class BlackHoleEffect : CustomEffect
    {
        public static BlackHoleEffect Instance;
        public Vector2 fieldCenter;
        public float fieldRadius;
        private Vector2 position;
        private float radius;

        public BlackHoleEffect(Vector2 centerOfField, float radiusOfField)
            : base(EffectType.BlackHole)
        {
            Instance = this;
            fieldCenter = centerOfField;
            fieldRadius = radiusOfField;
            position = new Vector2(0.5f, 0.5f);
            radius = 1;
        }

        public void SetValues(float x, float y, float radius)
        {
            float addx = 0f;
            float addy = 0f;
            int w = GameWorld.graphics.PresentationParameters.BackBufferWidth;
            int h = GameWorld.graphics.PresentationParameters.BackBufferHeight;
            // Corrects for a back buffer that is not 16:9. For 1920x1000, 1920*0.5625 = 1080 >
            // 1000, so addx = 960 - 500*16/9, about 71.1, is added before dividing by the width.
            // Narrower buffers get a vertical addy instead.
            if (w*0.5625f > h)
            {
                addx = w*0.5f - h*0.5f*16/9;
            }
            else if (w*0.5625f < h)
            {
                addy = h*0.5f - w*0.5f*9/16;
            }
            float f = w;
            float ff = h;
            position.X = (x + addx)/f;
            position.Y = 1 - (y + addy)/ff;
            this.radius = radius/f;
        }

        public void RefreshPositionAfterWindowResize()
        {
            if (GameWorld.player != null && GameWorld.player.level != null &&
                GameWorld.player.level.camera != null)
            {
                Vector2 pos = GameWorld.player.level.camera.GetTransformedPosition(ref fieldCenter);
                // The swirl radius passed on is 90% of the field radius, scaled by the camera.
                SetValues(pos.X, pos.Y,
                    GameWorld.player.level.camera.GetTransformedScale(fieldRadius*0.9f));
            }
        }

        public override void SetPreRenderState()
        {
            base.SetPreRenderState();
            // t counts one unit per 10,000,000 backtrack ticks. The cosine of a sine scaled by
            // 0.85 stays between about 0.66 and 1, so the angle swings between about 3.66 and 6
            // times Factor.
            float t = GameClock.BacktrackNow/(10000000f);
            ActiveEffect.Parameters["fAngle"].SetValue(
                (float)((4 + Math.Cos(Math.Sin(2.6798742f*t)*0.85258) + Math.Cos(0.5233263426*t))
                *Factor));
            ActiveEffect.Parameters["fDistance"].SetValue(radius);
            ActiveEffect.Parameters["fDistanceInv"].SetValue(1/radius);
            ActiveEffect.Parameters["fDistanceSq"].SetValue(radius*radius);
            ActiveEffect.Parameters["positionX"].SetValue(position.X);
            ActiveEffect.Parameters["positionY"].SetValue(position.Y);
            float sr = (float) GameWorld.graphics.PresentationParameters.BackBufferWidth/
                       GameWorld.graphics.PresentationParameters.BackBufferHeight;
            ActiveEffect.Parameters["screenRatio"].SetValue(sr);
            ActiveEffect.Parameters["screenRatioInv"].SetValue(1/sr);
        }
    }
}
