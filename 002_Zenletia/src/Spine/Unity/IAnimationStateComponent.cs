using Spine;

namespace Spine.Unity {
	/// <summary>Interface for a Spine.Unity Component that has an AnimationState.</summary>
	public interface IAnimationStateComponent {
		/// <summary>
		/// Read-only; callers change animations through the returned state, not by replacing it.
		/// </summary>
		AnimationState AnimationState { get; }
	}
}
