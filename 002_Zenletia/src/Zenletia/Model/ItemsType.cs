/*
 * Item kinds numbered 1 to 22 without gaps; these values differ from GoodsType, for example HINT
 * is 2 here while HINT_ITEM is 4 there, so a cast between the two enums mismatches items.
 */
namespace Zenletia.Model { 
public enum ItemsType
{
	NONE						= 0,	
	HAMMER						= 1,
	HINT						= 2,
	SHUFFLE						= 3,
	BLIND						= 4,
	EASY						= 5,
	MISSILE						= 6,
	HEART_FREE_PASS				= 7,
	HEART_EXTENDER				= 8,
	GAME_FREEZER				= 9,
	TIME_EXTENDER_10_COUPON		= 10,
	TIME_EXTENDER_20_COUPON		= 11,
	NORMAL_FRIEND_SPIN_COUPON	= 12,
	PREMIUM_FRIEND_SPIN_COUPON	= 13,
	RANDOMBOX_ITEM				= 14,
	PLUS_3_SEC					= 15,
	LIGHTNING					= 16,
	FRIEND_SLOT_2				= 17,
	FRIEND_SLOT_3				= 18,
	TREASURE_SLOT_2				= 19,
	TREASURE_SLOT_3				= 20,
	GACHA_COUPON				= 21,
	AUTO_HINT					= 22,
}
}
