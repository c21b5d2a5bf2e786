/*
 * Options for how a Spine path constraint spaces its bones along the path.
 */
namespace Spine {
	public enum SpacingMode {
		Length, Fixed, Percent
	}
}
