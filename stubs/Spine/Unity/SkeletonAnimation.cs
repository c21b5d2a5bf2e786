// Stand-in for Spine (spine-unity): SkeletonDataAsset, SkeletonRenderer, SkeletonAnimation. Each component has its own Skeleton and AnimationState; the state advances in Update; nothing is drawn.
using UnityEngine;

namespace Spine.Unity {
	public class SkeletonDataAsset : ScriptableObject {
		AnimationStateData stateData;

		public AnimationStateData GetAnimationStateData () {
			return stateData ?? (stateData = new AnimationStateData(new SkeletonData()));
		}
	}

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
	}

	public class SkeletonAnimation : SkeletonRenderer {
		public float timeScale = 1f;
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

		public void Update () {
			state.Update(Time.deltaTime * timeScale);
		}
	}
}
