/*
 * A collectible that fades and is picked up by proximity. Update fades Transparency in while
 * uncollected and out once collected, clamped to 0..1. While IsOn it calls PickUp when the
 * player's body comes close, which records the pickup through WispManager. Draw shows a frame
 * chosen from the backtrack clock, tinted by Transparency and turned with world gravity unless a
 * rotation is forced.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Clock;
using TheBridge.GameElements;
using TheBridge.Levels;
using TheBridge.LevelObjects;
using TheBridge.Mathematics;
using TheBridge.Rendering;

namespace TheBridge.WispManagement
{
    internal class Wisp : LevelObject
    {
        private readonly float initialLayerDepth;
        private readonly WispType wispType;

        public Vector2 Position;
        public bool IsOn;
        public float Transparency;
        public float ForcedRotation;
        public bool pickedUp;

        public Wisp(Level level, float layerDepth, Vector2 position, WispType wispType)
            : base(level, layerDepth)
        {
            initialLayerDepth = layerDepth;
            this.wispType = wispType;
            pickedUp = false;
            IsOn = true;
            Position = position;
            // float.MinValue marks that no rotation is forced, so Draw follows gravity.
            ForcedRotation = float.MinValue;
        }

        public override void Reset()
        {
            base.Reset();

            LayerDepth = initialLayerDepth;
            Transparency = pickedUp ? 1 : 0;
        }

        private void PickUp()
        {
            if (!IsOn)
            {
                return;
            }
            pickedUp = true;
            WispManager.SetWispPickUp(wispType);
        }

        public override void Update()
        {
            if (pickedUp)
            {
                // From 1 the fade-out gives 0.97, then about 0.94, until the clamp stops at 0; the
                // fade-in from 0 gives about 0.0102, then about 0.0206.
                Transparency *= .98f;
                Transparency -= .01f;
            }
            else
            {
                Transparency += .01f;
                Transparency /= .98f;
            }
            Transparency = MathHelper.Clamp(Transparency, 0, 1);

            if (!IsOn)
            {
                return;
            }

            if (!pickedUp)
            {
                // Compares squared distance; 3500 is about 59.2 units.
                if ((GameWorld.player.body.Position - Position).LengthSquared() < 3500)
                {
                    PickUp();
                }
            }
        }

        private int GetFrame()
        {
            // Advances one frame per 800000 clock units and wraps over the frame count; a negative
            // clock yields a non-positive frame, and Draw skips negatives.
            return (int) (GameClock.BacktrackNow/800000) % TextureStatic.GetFrames(ImageType.Wisp);
        }

        public override void Draw()
        {
            if (!IsOn)
            {
                return;
            }

            var frame = GetFrame();
            if (frame < 0)
            {
                return;
            }

            float rotation = ForcedRotation == float.MinValue ? RotationHelper.Vector2ToAngle(level.physicsSimulator.Gravity[0].X, level.physicsSimulator.Gravity[0].Y) + MathHelper.PiOver2 : ForcedRotation;

            Drawer.Draw(TextureStatic.Get(ImageType.Wisp, frame), Position, TextureStatic.GetClipRectangle(ImageType.Wisp, frame), Color.White * Transparency, rotation, TextureStatic.GetOrigin(ImageType.Wisp, frame) + new Vector2(0, 80), .5f, SpriteEffects.None, LayerDepth + .0001f);
        }
    }
}
