/*
 * Declares an empty class that has only a default constructor and holds no state.
 */
using I2.Loc;
using UnityEngine;

namespace AssemblyCSharp
{
	public class PetInfoPoupUpLayer
	{
		public PetInfoPoupUpLayer ()
		{
		}
	}
}
