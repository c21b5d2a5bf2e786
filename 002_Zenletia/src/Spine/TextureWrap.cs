/*
 * Texture wrap modes an atlas page can request along each axis.
 */
namespace Spine {
	public enum TextureWrap {
		MirroredRepeat, ClampToEdge, Repeat
	}
}
