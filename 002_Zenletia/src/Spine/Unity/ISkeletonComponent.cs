using Spine;

namespace Spine.Unity {
	/// <summary>Interface for any Spine component that has an underlying Spine.Skeleton instance.</summary>
	public interface ISkeletonComponent {
		SkeletonDataAsset SkeletonDataAsset { get; }
		/// <summary>
		/// Same name and type as on ISkeletonAnimation, so one property serves both.
		/// </summary>
		Skeleton Skeleton { get; }
	}
}
