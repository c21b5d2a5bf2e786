/*
 * Stage variants, with NORMAL at zero and therefore the default value.
 */
namespace Zenletia.Model
{
	public enum StageDetailType
	{
		NORMAL = 0,
		BOSS = 1,
		MISSION_BLOCK = 2,
		MISSION_MONSTER = 3,
        BONUS = 4,
        COIN = 5,
    }
}
