/*
 * Friend kinds; numbering differs from FRIEND_ACQUSITION, so casting between the two mismatches
 * members.
 */
namespace Zenletia.Model { 
public enum FRIEND_TYPE
{
	NONE = 0,

	NORMAL = 1,
	QUEST_WORLDL = 2,
	ADMIN = 3,
	NEW_USER_CUMULATIVE_LOGIN = 4,
	TREASURE = 5,
	CROSS_PROMOTION = 6,
	SUPER_PREMIUM_SPIN = 7,
	STAR_SHOP = 8,
}
}
