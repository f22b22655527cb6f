// Stands in for UnityEngine.Social (Unity engine, not available here), the Android TV achievements service:
// there is no such service here, so no user is ever signed in and no progress is ever reported.
using System;

namespace UnityEngine
{
	internal static class Social
	{
		public static readonly SocialPlatform Active = new SocialPlatform();

		/// <summary>
		/// Reports an achievement's progress: always fails, as nobody is signed in.
		/// </summary>
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			callback(false);
		}
	}
}
