/*
 * Treasure tabs; Max is 2, the count of the real tabs before it.
 */
namespace Zenletia.Model
{
	public enum TreasureTabType
	{
		Magic = 0,
		Reward = 1,
		Max = 2,
	}
}
