// Stand-in for Spine (spine-unity): WaitForSpineAnimationComplete, WaitForSpineEvent (yield instructions that end when the AnimationState stand-in reports).
using System.Collections;

namespace Spine.Unity {
	public class WaitForSpineAnimationComplete : IEnumerator {
		bool done;

		/// <summary>Ends when the entry completes, or when it leaves its track first.</summary>
		public WaitForSpineAnimationComplete (TrackEntry trackEntry) {
			trackEntry.done += () => done = true;
		}

		public bool MoveNext () { return !done; }
		public void Reset () { }
		public object Current { get { return null; } }
	}

	public class WaitForSpineEvent : IEnumerator {
		bool done;

		public WaitForSpineEvent (AnimationState state, string eventName, bool unsubscribeAfterFiring) {
			AnimationState.EventDelegate handler = null;
			handler = (s, trackIndex, e) => {
				if (e.Data.Name != eventName) return;
				done = true;
				if (unsubscribeAfterFiring) state.Event -= handler;
			};
			state.Event += handler;
		}

		public bool MoveNext () { return !done; }
		public void Reset () { }
		public object Current { get { return null; } }
	}
}
