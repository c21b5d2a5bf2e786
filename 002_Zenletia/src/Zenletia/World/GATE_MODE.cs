/*
 * Gate states: open, or locked in either a disabled or an enabled form.
 */
namespace Zenletia.World
{
    public enum GATE_MODE
    {
		OPEN,
		LOCK_DISABLE,
		LOCK_ENABLE
    }
}
