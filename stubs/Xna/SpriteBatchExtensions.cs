// Stands in for SpriteBatch.AddEffect(Effect, float), which the Unity port's XNA layer had and MonoGame lacks.
// There it queued a full-screen pass of the effect into the recorded sprites (render targets were not real).
// On MonoGame, Drawer.PostDraw already draws each render target through the effect it passes to
// SpriteBatch.Begin, and the mirror pass draws with SpriteEffects.FlipHorizontally, so the picture is
// already right: a further pass would apply the effect twice.
namespace Microsoft.Xna.Framework.Graphics
{
	internal static class SpriteBatchExtensions
	{
		extension(SpriteBatch spriteBatch)
		{
			public void AddEffect(Effect effect, float layerDepth)
			{
			}
		}
	}
}
