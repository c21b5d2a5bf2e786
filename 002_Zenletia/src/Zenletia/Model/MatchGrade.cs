/*
 * Ranks numbered 1 to 12 in declared order, with NONE as zero.
 */
namespace Zenletia.Model { 
public enum MatchGrade
{
	NONE = 0,

	ROOKIE = 1,
	BRONZE = 2,
	SILVER = 3,
	GOLD = 4,
	PLATINUM = 5,
	DIAMOND = 6,
	ACE = 7,
	CHALLENGER = 8,
	MASTER = 9,
	CHAMPION = 10,
	HERO = 11,	
	GOD = 12,
}
}
