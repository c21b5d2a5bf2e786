/*
 * Friend slots; NONE is -1 so that 0 can be the valid NORMAL slot.
 */
namespace Zenletia.Model { 
public enum FriendSlot
{
	NONE = -1,
	NORMAL = 0,
	EXPLORE_BRONZE = 1,
	EXPLORE_SILVER = 2,
	EXPLORE_GOLD = 3,
}
}
