/*
 * Two modes of the friend layer: requesting hearts or sending gifts.
 */
namespace Zenletia.World
{
    public enum GAMEFRIENDLAYER_TYPE
    {
        REQUEST_HEART = 0,
        SEND_GIFT = 1,
    }
}
