/*
 * Reward state for clearing a world, with NONE as the zero default.
 */
namespace Zenletia.Model
{
	public enum WorldClearRewardStatus
	{
        NONE = 0,
		NOT_ACHIEVED = 1,
		REWARD_EXISTS = 2,
		REWARDED = 3
	}
}
