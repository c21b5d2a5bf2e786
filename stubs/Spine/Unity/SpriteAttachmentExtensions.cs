// Stand-in for Spine (spine-unity): Spine.Unity.Modules.SpriteAttachmentExtensions.
using UnityEngine;

namespace Spine.Unity.Modules {
	public static class SpriteAttachmentExtensions {
		public static RegionAttachment ToRegionAttachment (this Sprite sprite, string shaderName, bool applyPMA) {
			// Uses only the sprite's name; the shader and PMA flag are ignored.
			return new RegionAttachment(sprite.name);
		}
	}
}
