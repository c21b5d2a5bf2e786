/*
 * Reward kinds a quest can grant; None, at zero, means no reward.
 */
namespace Zenletia.Model { 
public enum QuestRewardType
{
	None = 0,
	FRIEND = 1,
	PREMIUM_PET_SPIN_COUPON = 2,
	GOLD_BOX = 3,
	SILVER_BOX = 4,
	BRONZE_BOX = 5,
	NORMAL_FRIEND_SPIN_COUPON = 6,
	TREASURE = 7,
}
}
