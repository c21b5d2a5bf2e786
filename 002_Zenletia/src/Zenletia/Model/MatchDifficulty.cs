/*
 * Difficulty runs 1 to 3; the default value 0 matches no member.
 */
namespace Zenletia.Model { 
public enum MatchDifficulty
{
	EASY = 1,
	NORMAL = 2,
	HARD = 3,
}
}
