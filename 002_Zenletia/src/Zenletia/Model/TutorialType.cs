/*
 * Tutorial kinds. NONE is -1 so that REPLAY can use 0; the first group runs 0 to 15, and a second
 * group starts at 100000, so a value's range alone tells which group it falls in.
 */
namespace Zenletia.Model
{
	public enum TutorialType
	{
		NONE = -1,
		REPLAY = 0,
		NORMAL = 1,
		ACTIVE_ITEM = 2,
		EQUIP_ITEM = 3,
		BOSS = 4,
		PET = 5,
		KEY_BLOCK = 6,
		QUESTION_BLOCK = 7,
		STONE_TRAP = 8,
		NUMBER_BLOCK = 9,
		BLINKING_BLOCK = 10,
		OCTOPUS_BLOCK = 11,
		DESTINY_BLOCK = 12,
		MINIMON_MISSION = 13,
		STEW_POT_MISSION = 14,
		THREE_SEQ_STAGE  = 15,

		// 아래는 월드 입장 시 매칭 스테이지 수 필요 처리안되는 튜토리얼
		FOCUSING = 100000,
		PET_SHOP = 100001,
		PET_EXPLORER = 100002,
		TREASURE = 100003,
		BONUS_STAGE = 100004,
		ITEM_GACHA = 100005,
		CONWORLD = 100006,
        COLLECT_BLOCK_ALPHABET = 100007,
        COLLECT_BLOCK_PUZZLE = 100008,
        COLLECT_BLOCK_PIECE = 100009,
		COLLECT_POWER = 100010,
    }
}
