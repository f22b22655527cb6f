/*
 * Holds one shadow point's position, previous position, normal, layer depth, angle and
 * transparency, and its Update only advances the transparency.
 */
using Microsoft.Xna.Framework;
using TheBridge.Mathematics;

namespace TheBridge.LevelObjects.Mechanics
{
	class ShadowPoint
	{
		public Vector2 Position;
		public Vector2 PreviousPosition;
		public Vector2 Normal;
		public float LayerDepth;
		public float Angle;
		public tfloat RelativeTransparency;

		public ShadowPoint()
		{
			Position = new Vector2();
			// Both components start at -1e8, far from any ordinary coordinate.
			PreviousPosition = new Vector2(-1e8f);
			Normal = new Vector2();
			LayerDepth = -1;
			Angle = 0;
			RelativeTransparency = new tfloat(1);
		}

		public void Update()
		{
			RelativeTransparency.Update();
		}
	}
}
