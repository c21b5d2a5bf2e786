/*
 * Each grade's value equals its number, listed from FIVE down to ONE.
 */
namespace Zenletia.Model { 
public enum FRIEND_GRADE
{
	NONE = 0,

	FIVE = 5,
	FOUR = 4,
	THREE = 3,
	TWO = 2,
	ONE = 1,
}
}
