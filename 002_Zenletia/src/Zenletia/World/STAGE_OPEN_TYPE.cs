/*
 * Display states of a stage, numbered implicitly from OPEN at zero.
 */
namespace Zenletia.World
{
    public enum STAGE_OPEN_TYPE
    {
        OPEN,
        CLEARED,
        CLOSED,
        NOT_DRAW,
    }
}
