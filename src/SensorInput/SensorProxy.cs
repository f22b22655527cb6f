/*
 * Gives a roll reading for sensor input; as shown, GetRoll returns constant zero and construction
 * calls Reset, ignoring any exception.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;


namespace SensorInput
{
	public class SensorProxy
	{
		private const int IterationResetValue = 1000;

		public SensorProxy()
		{
			try
			{
				this.Reset();
			}
			catch 
			{ }
		}

		private void Reset()
		{
			
		}

		public float GetRoll()
		{
			return 0f;
		}
	}
}
