/*
 * Promotion kinds: DISCOUNT is 1 and BONUS 2, the reverse of PRODUCT_PROMOTION_TYPE.
 */
namespace Zenletia.Model { 
public enum PromotionType
{
	NONE = 0,

	DISCOUNT= 1,
	BONUS = 2,
}
}
