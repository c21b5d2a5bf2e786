/*
 * Treasure categories: two magic kinds and one reward kind, numbered 0 to 2.
 */
namespace Zenletia.Model
{
	public enum TreasureType
	{
		MAGIC_STAGE = 0,
		MAGIC_MATCH = 1,
		REWARD = 2
	}
}
