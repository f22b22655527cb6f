/*
 * Draws a block's shadow that slides and fades as the block moves from its base toward its top.
 * Draw divides the block's distance from its base by the base-to-top distance, moves the shadow
 * between its two positions by that fraction, and uses the square of the remaining fraction as
 * alpha. Once the fraction reaches 1, the shadow is not drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TheBridge.Levels;
using TheBridge.Rendering;

namespace TheBridge.LevelObjects.Platforms.Standard
{
	internal class BlockShadow : LevelObject
	{
		public BlockShadow(Level level, float layerDepth, Block block, Vector2 blockBasePosition, Vector2 blockTopPosition, Vector2 shadowPositionWhenBlockAtBase, Vector2 shadowPositionWhenBlockAtTop, ImageType imageType) : base(level, layerDepth)
		{
			this.Block = block;
			this.BlockBasePosition = blockBasePosition;
			this.BlockTopPosition = blockTopPosition;
			this.ShadowPositionWhenBlockAtBase = shadowPositionWhenBlockAtBase;
			this.ShadowPositionWhenBlockAtTop = shadowPositionWhenBlockAtTop;
			this.ImageType = imageType;
			// Shortened by 0.5% so the fraction reaches 1, and the shadow vanishes, slightly
			// before the exact top; a 100-unit span becomes 99.5.
			this.distanceBetweenBaseAndTop = (this.BlockBasePosition - this.BlockTopPosition).Length() * 0.995f;
		}

		public override void Draw()
		{
			// Straight-line distance from the base, whatever the direction. For example, a
			// fraction of 0.5 draws the shadow halfway between its positions with alpha 0.25.
			float progress = (this.Block.body.Position - this.BlockBasePosition).Length() / this.distanceBetweenBaseAndTop;
			if (progress < 1f)
			{
				Vector2 position;
				Vector2.Lerp(ref this.ShadowPositionWhenBlockAtBase, ref this.ShadowPositionWhenBlockAtTop, progress, out position);
				float alpha = 1f - progress;
				alpha *= alpha;
				Drawer.Draw(TextureStatic.Get(this.ImageType, 0), position, TextureStatic.GetClipRectangle(this.ImageType, 0), Color.White * alpha, 0f, TextureStatic.GetOrigin(this.ImageType, 0), 1f, SpriteEffects.None, this.LayerDepth);
			}
		}

		private readonly float distanceBetweenBaseAndTop;

		public Block Block;

		public Vector2 BlockBasePosition;

		public Vector2 BlockTopPosition;

		public ImageType ImageType;

		public Vector2 ShadowPositionWhenBlockAtBase;

		public Vector2 ShadowPositionWhenBlockAtTop;
	}
}
