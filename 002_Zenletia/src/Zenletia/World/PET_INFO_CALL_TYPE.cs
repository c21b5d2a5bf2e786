/*
 * Which screen or context asked to show pet info.
 */
namespace Zenletia.World { 
    public enum PET_INFO_CALL_TYPE
    {
        PET_SHOP,
        PET_SELECT,
        PET_EXPLORE,
		LINE_FRIEND,
		BUY_FRIEND
    }
}
