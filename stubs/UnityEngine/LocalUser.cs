// Stands in for UnityEngine.SocialPlatforms.ILocalUser (Unity engine, not available here): the player as the
// achievements service knows them; never signed in here.
namespace UnityEngine
{
	internal class LocalUser
	{
		public bool authenticated
		{
			get { return false; }
		}
	}
}
