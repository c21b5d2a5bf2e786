/*
 * Sources a friend can be acquired from, zero meaning none.
 */
namespace Zenletia.Model { 
public enum FRIEND_ACQUSITION
{
	NONE = 0,

	ALL = 1,
	SPIN = 2,
	QUEST_WORLD = 3,
	INVITE_FRIEND = 4,
	ADMIN = 5,
	NEW_USER_CUMULATIVE_LOGIN = 6,
	TREASURE = 7,
}
}
