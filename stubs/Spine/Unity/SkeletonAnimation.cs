// Stand-in for Spine (spine-unity): SkeletonDataAsset (a skeleton JSON, or none), SkeletonRenderer, SkeletonAnimation. Each component has its own Skeleton and AnimationState; it plays its AnimationName on Start; the state advances in Update; nothing is drawn.
using UnityEngine;

namespace Spine.Unity {
	public class SkeletonDataAsset : ScriptableObject {
		AnimationStateData stateData;
		internal string skeletonFile;

		public AnimationStateData GetAnimationStateData () {
			return stateData ?? (stateData = new AnimationStateData(skeletonFile == null ? new SkeletonData() : new SkeletonData(skeletonFile)));
		}
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class SkeletonRenderer : MonoBehaviour {
		SkeletonDataAsset dataAsset;
		Skeleton ownSkeleton;
		// The component that made ownSkeleton: a copy made by Instantiate makes its own.
		SkeletonRenderer skeletonOwner;

		public SkeletonDataAsset skeletonDataAsset {
			get { return dataAsset ?? (dataAsset = new SkeletonDataAsset()); }
			set { dataAsset = value; }
		}

		public Skeleton skeleton {
			get {
				if (ownSkeleton == null || skeletonOwner != this) {
					ownSkeleton = new Skeleton();
					skeletonOwner = this;
				}
				return ownSkeleton;
			}
		}

		public Skeleton Skeleton { get { return skeleton; } }

		// The prefab's "skeleton=<file>.json": its SkeletonDataAsset.
		void SetPrefabValue (string key, string file) {
			if (key != "skeleton") throw new System.ArgumentException("SkeletonRenderer takes no " + key);
			skeletonDataAsset = new SkeletonDataAsset { skeletonFile = file, name = System.IO.Path.GetFileNameWithoutExtension(file) };
		}
	}

	public class SkeletonAnimation : SkeletonRenderer {
		public float timeScale = 1f;
		public bool loop;
		public string AnimationName { get; set; }
		AnimationState ownState;
		SkeletonAnimation stateOwner;

		public AnimationState state {
			get {
				if (ownState == null || stateOwner != this) {
					ownState = new AnimationState(skeletonDataAsset.GetAnimationStateData());
					stateOwner = this;
				}
				return ownState;
			}
		}

		public void Start () {
			if (!string.IsNullOrEmpty(AnimationName)) state.SetAnimation(0, AnimationName, loop);
		}

		public void Update () {
			state.Update(Time.deltaTime * timeScale);
		}
	}
}
