/*
 * Shop product groups 1 to 18; their numbering is independent of GoodsType and ItemsType.
 */
namespace Zenletia.Model { 
public enum ProductGroup
{
	NONE = 0,

	DIAMOND = 1,
	COIN = 2,
	HEART = 3,
	HINT = 4,
	HAMMER = 5,
	SHUFFLE = 6,
	GIFT = 7,
	SPECIAL = 8,
	WORLD_OPEN = 9,
	PET_SPIN = 10,
	TIME_EXTENDER = 11,
	LIMITED = 12,
	SPADE = 13,
	PET_SLOT = 14,
	BLIND = 15,
	TREASURE_SLOT = 16,
	EASY = 17,
	MISSILE = 18,
}
}
