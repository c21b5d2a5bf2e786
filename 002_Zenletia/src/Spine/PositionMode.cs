/*
 * Tells whether a Spine path constraint's position is fixed or a percentage.
 */
namespace Spine {
	public enum PositionMode {
		Fixed, Percent
	}
}
