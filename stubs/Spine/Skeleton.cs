// Stand-in for Spine (spine-csharp): Skeleton, Slot, Bone, Attachment, RegionAttachment, AtlasPage (values kept, nothing posed or drawn).
using UnityEngine;

namespace Spine {
	public class Skeleton {
		public float A = 1f;
		public bool FlipX, FlipY;
		public string SkinName { get; private set; }

		public void SetSkin (string skinName) { SkinName = skinName; }
		public void SetToSetupPose () { }
		/// <summary>
		/// Any name gives a fresh Slot here, just as FindBone gives a fresh Bone. Spine gives null
		/// for a name the skeleton lacks.
		/// </summary>
		public Slot FindSlot (string slotName) { return new Slot(slotName); }
		public Bone FindBone (string boneName) { return new Bone(boneName); }
	}

	public class Slot {
		public string Name { get; private set; }
		public Attachment Attachment { get; set; }

		public Slot (string name) {
			Name = name;
			Attachment = new RegionAttachment(name);
		}
	}

	public class Bone {
		public string Name { get; private set; }

		public Bone (string name) { Name = name; }

		/// <summary>The bone sits at the skeleton's origin.</summary>
		public Vector3 GetWorldPosition (Transform parentTransform) { return parentTransform.position; }
	}

	public abstract class Attachment {
		public string Name { get; private set; }

		protected Attachment (string name) { Name = name; }
	}

	public class RegionAttachment : Attachment {
		public RegionAttachment (string name) : base(name) { }
	}

	public class AtlasPage { }
}
