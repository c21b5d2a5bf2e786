/*
 * Lists the four blend modes a Spine slot can render with.
 */
namespace Spine {
	public enum BlendMode {
		normal, additive, multiply, screen
	}
}
