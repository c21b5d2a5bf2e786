/*
 * Product promotion kinds; BONUS and DISCOUNT are numbered opposite to PromotionType.
 */
namespace Zenletia.Model { 
public enum PRODUCT_PROMOTION_TYPE
{
	NONE = 0,

	BONUS = 1, 
	DISCOUNT = 2, 
	BUNDLE_ITEM = 3,
	PAYBACK = 4,
}
}
