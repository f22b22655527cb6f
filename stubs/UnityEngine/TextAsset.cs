// Stands in for UnityEngine.TextAsset (Unity engine, not available here): the raw bytes of a file that
// Resources.Load read.
namespace UnityEngine
{
	internal class TextAsset
	{
		public readonly byte[] bytes;

		public TextAsset(byte[] bytes)
		{
			this.bytes = bytes;
		}
	}
}
