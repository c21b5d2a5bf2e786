/*
 * Treasure skill kinds 1 to 15; some come in pairs, such as QUESTION and DEL_QUESTION, or per
 * tier, like the three EXPLORE times.
 */
namespace Zenletia.Model
{
	public enum TreasureSkillType
	{
		NONE = 0,

		COIN = 1,
		SCORE = 2,
		EXP = 3,
		TIME = 4,
		HEART = 5,
		SPADE = 6,
		QUESTION = 7,
		BLINKING = 8,
		EXPLORE_GOLD_TIME = 9,
		EXPLORE_SILVER_TIME = 10,
		EXPLORE_BRONZE_TIME = 11,
		HELP_CON = 12,
		RANDOMBOX_STAR = 13,
		DEL_QUESTION = 14,
		DEL_BLINKING = 15,
	}
}
