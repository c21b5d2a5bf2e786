using Spine;

namespace Spine.Unity {
	/// <summary>Interface for any Skeleton that is animated by a Spine AnimationState. It requires also implementing the ISkeletonComponent to provide access to the Skeleton.</summary>
	public interface ISkeletonAnimation {
		/// <summary>
		/// Run in LateUpdate: UpdateLocal before world transforms, UpdateWorld after,
		/// UpdateComplete last.
		/// </summary>
		event UpdateBonesDelegate UpdateLocal;
		event UpdateBonesDelegate UpdateWorld;
		event UpdateBonesDelegate UpdateComplete;
		void LateUpdate();
		Skeleton Skeleton { get; }
	}

	public delegate void UpdateBonesDelegate (ISkeletonAnimation animatedSkeletonComponent);
}
