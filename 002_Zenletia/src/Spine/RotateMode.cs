/*
 * Options for how a Spine path constraint rotates the bones it drives.
 */
namespace Spine {
	public enum RotateMode {
		Tangent, Chain, ChainScale
	}
}
