// Stands in for UnityEngine.Resources (Unity engine, not available here): Load reads a file shipped in the
// game's folder.
using System;
using System.IO;

namespace UnityEngine
{
	internal static class Resources
	{
		/// <summary>
		/// Reads the file at path (relative to the game's folder, no extension, e.g. "Content/Strings/English")
		/// as a TextAsset, the only asset type asked for; null if there is no such file, as in Unity.
		/// </summary>
		public static TextAsset Load(string path, Type systemTypeInstance)
		{
			string file = Path.Combine(AppContext.BaseDirectory, path);
			if (!File.Exists(file))
			{
				return null;
			}
			return new TextAsset(File.ReadAllBytes(file));
		}
	}
}
