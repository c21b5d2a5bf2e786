/*
 * World kinds, with Unknown at zero so an unset value reads as unknown.
 */
namespace Zenletia.Support
{
	public enum WorldType
	{
		Unknown = 0,
        Normal = 1,
		Quest = 2,
		Con = 3,
        Bonus = 4,
	}
}
