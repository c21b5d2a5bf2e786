/*
 * Implementers load an atlas page's texture from a path and later unload that texture object.
 */
namespace Spine {
	public interface TextureLoader {
		void Load (AtlasPage page, string path);
		void Unload (object texture);
	}
}
