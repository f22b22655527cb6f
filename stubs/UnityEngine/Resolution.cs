// Stands in for UnityEngine.Resolution (Unity engine, not available here): a display mode's size in pixels.
namespace UnityEngine
{
	internal struct Resolution
	{
		public readonly int width;
		public readonly int height;

		public Resolution(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}
}
