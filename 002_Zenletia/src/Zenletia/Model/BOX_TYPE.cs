/*
 * Kinds of reward box, with NONE as the zero default.
 */
namespace Zenletia.Model { 
public enum BOX_TYPE
{
	NONE = 0,

	LUCKY = 1,
	MYSTERY = 2,
	STAR_RANKING = 3
}
}
