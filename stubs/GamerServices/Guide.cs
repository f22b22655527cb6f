// Stands in for XNA's store licence check (Microsoft.Xna.Framework.GamerServices.Guide, not in MonoGame).
// There is no store here, so the game is never bought: it is in trial. Only a test's own call may set
// SimulateTrialMode to false, to play as if the full game were bought.
namespace Microsoft.Xna.Framework.GamerServices
{
	internal static class Guide
	{
		/// <summary>
		/// Starts true here, unlike XNA's, which starts false.
		/// </summary>
		public static bool SimulateTrialMode = true;

		public static bool IsTrialMode
		{
			get { return SimulateTrialMode; }
		}
	}
}
