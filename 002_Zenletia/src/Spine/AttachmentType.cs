/*
 * Names the kinds of attachment a Spine skeleton slot can hold.
 */
namespace Spine {
	public enum AttachmentType {
		Region, Boundingbox, Mesh, Linkedmesh, Path
	}
}
