// Stands in for UnityEngine.SocialPlatforms.ISocialPlatform (Unity engine, not available here): the
// achievements service, whose local user is never signed in.
namespace UnityEngine
{
	internal class SocialPlatform
	{
		public readonly LocalUser localUser = new LocalUser();
	}
}
