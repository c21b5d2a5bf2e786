namespace Zenletia.Model { 
public enum FRIEND_GRADE
{
	NONE = 0,

	/// <summary>
	/// Numbering runs opposite to the names: FIVE is 1, ONE is 5.
	/// </summary>
	FIVE = 1,
	FOUR = 2,
	THREE = 3,
	TWO = 4,
	ONE = 5,
}
}
