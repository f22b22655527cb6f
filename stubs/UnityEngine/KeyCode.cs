// Stands in for UnityEngine.KeyCode (Unity engine, not available here): the keys the game asks Input about.
// Each value is that of the same key in XNA's Keys, so a KeyCode casts to its Keys.
namespace UnityEngine
{
	internal enum KeyCode
	{
		Escape = 27
	}
}
