using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Clock;
using TheBridge.Rendering;

namespace TheBridge.Particles
{
    // One puff of the dust a block (or death ball) raises where it smashes down. The puff's look is worked out
    // from the time since its launch on the backtrack clock, so rewinding takes it back (and hides it before it).
    // It is kept relative to the block's centre and drawn once for each of the block's perspective offsets: the
    // copies toward the viewer (along PerspectiveFinder's offset; the other way when Flip) in front of the block,
    // the others on the floor's layer behind it.
    internal class BlockDustParticle
    {
        private const float Duration = 8000000f;
        private const float Travel = 60f;
        private const float Rise = 20f;
        private const float MaxTransparency = 0.6f;

        private readonly float floorLayerDepth;
        private readonly float startRotation;
        private readonly float spin;

        private Vector2 start;
        private Vector2 direction;
        private Vector2 up;
        private float spread;
        private float smashForce;
        private long launchTime;

        private Vector2 offset;
        private float rotation;
        private float scale;
        private float transparency;

        public bool Flip;
        public float LayerDepth;

        public BlockDustParticle(int index, float floorLayerDepth)
        {
            this.floorLayerDepth = floorLayerDepth;
            LayerDepth = floorLayerDepth;
            startRotation = index * 2.4f;
            spin = (index % 2 == 0 ? 1f : -1f) * (1f + 0.1f * index);
        }

        // position: where the puff starts on the smashed surface; bodyPosition: the block's centre then;
        // spread: how much farther than the innermost puff it travels; direction: along the surface.
        public void Reset(Vector2 position, Vector2 bodyPosition, float spread, Vector2 direction, float smashForce, long launchTime)
        {
            start = position - bodyPosition;
            up = -start;
            if (up != Vector2.Zero)
            {
                up.Normalize();
            }
            this.direction = direction;
            this.spread = spread;
            this.smashForce = smashForce;
            this.launchTime = launchTime;
            Update();
        }

        public void Update()
        {
            float t = (GameClock.BacktrackNow - launchTime) / Duration;
            if (smashForce <= 0f || t < 0f || t >= 1f)
            {
                transparency = 0f;
                return;
            }

            float eased = 1f - (1f - t) * (1f - t);
            offset = start + (direction * Travel * (1f + spread) + up * Rise) * smashForce * eased;
            rotation = startRotation + spin * t;
            scale = 0.1f + 0.25f * eased;
            transparency = MaxTransparency * smashForce * (1f - t);
        }

        public void Draw(float blockTransparency, Vector2 bodyPosition, ref Color color, ref Vector2[] offsets, bool isDeathBall)
        {
            if (transparency <= 0f)
            {
                return;
            }

            Color drawColor = color * (transparency * blockTransparency);
            Vector2 toViewer = PerspectiveFinder.GetOffsetVector();
            for (int i = 0; i < offsets.Length; i++)
            {
                bool inFront = isDeathBall || (Vector2.Dot(offsets[i], toViewer) > 0f) != Flip;
                Drawer.Draw(TextureStatic.Get(ImageType.Smoke), bodyPosition + offset + offsets[i], TextureStatic.GetClipRectangle(ImageType.Smoke, 0), drawColor, rotation, TextureStatic.GetOrigin(ImageType.Smoke, 0), scale, SpriteEffects.None, inFront ? LayerDepth : floorLayerDepth);
            }
        }
    }
}
