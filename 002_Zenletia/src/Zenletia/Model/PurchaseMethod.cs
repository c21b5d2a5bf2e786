/*
 * Ways a purchase is paid, with NONE as the zero default.
 */
namespace Zenletia.Model {
public enum PurchaseMethod
{
	NONE		= 0,

	IAP			= 1,
	DIAMOND	= 2,
	COIN		= 3,
}
}
