/*
 * Friend skill kinds: stage skills use 1 to 11, PvP skills start at 100, keeping both ranges
 * apart.
 */
namespace Zenletia.Model { 
public enum FRIEND_SKILL_TYPE
{
	NONE = 0,

	HINT = 1,
	SCORE = 2,
	COIN = 3,
	TIME = 4,
	DESTROY = 5,
	CREATE_HAMMER = 6,
	CREATE_HINT = 7,
	CREATE_SHUFFLE = 8,
	BOSS_ATTACK = 9,
	TREASURE = 10,
	BLINKING_BLOCK = 11,

	PVP_EXP = 100,
	PVP_COMBO = 101,
	PVP_CREATE_HINT = 102,
	PVP_BOMB_ATTACK = 103,
	PVP_NPC_ATTACK = 104,
	PVP_TUTU_BLOCK = 105,

}
}
