/*
 * Contract for objects whose state is recomputed by a parameterless Update call.
 */
namespace Spine {
	public interface IUpdatable {
		void Update ();
	}
}
