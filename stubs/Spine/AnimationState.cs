// Stand-in for Spine (spine-csharp): AnimationState and TrackEntry. Keeps the animation on each track and raises Start, the animation's events, Complete and End as time passes; poses nothing.
using System.Collections.Generic;

namespace Spine {
	public class TrackEntry {
		public Animation Animation { get; internal set; }
		public bool Loop { get; set; }
		public float Time { get; set; }
		public float TimeScale { get; set; }
		internal float delay;
		internal bool begun;
		internal TrackEntry next;
		internal System.Action done;

		/// <summary>
		/// Only End is raised on each entry here; Spine's TrackEntry also raises its own Start,
		/// Complete and Event, which this stub lacks.
		/// </summary>
		public event AnimationState.StartEndDelegate End;

		internal void Ended (AnimationState state, int trackIndex) {
			if (End != null) End(state, trackIndex);
		}

		internal TrackEntry (Animation animation, bool loop) {
			Animation = animation;
			Loop = loop;
			TimeScale = 1f;
		}
	}

	public class AnimationState {
		public delegate void StartEndDelegate (AnimationState state, int trackIndex);
		public delegate void CompleteDelegate (AnimationState state, int trackIndex, int loopCount);
		public delegate void EventDelegate (AnimationState state, int trackIndex, Event e);

		public event StartEndDelegate Start;
		public event StartEndDelegate End;
		public event CompleteDelegate Complete;
		public event EventDelegate Event;

		readonly AnimationStateData data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public AnimationState (AnimationStateData data) { this.data = data; }

		public TrackEntry GetCurrent (int trackIndex) {
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation (int trackIndex, string animationName, bool loop) {
			// Spine throws for a name the skeleton lacks, but here FindAnimation makes a keyless
			// animation of that name, so it plays for its default length.
			return SetAnimation(trackIndex, data.SkeletonData.FindAnimation(animationName), loop);
		}

		public TrackEntry SetAnimation (int trackIndex, Animation animation, bool loop) {
			var entry = new TrackEntry(animation, loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		/// <summary>Queues after the track's last entry; a delay of 0 or less counts from that entry's end.</summary>
		public TrackEntry AddAnimation (int trackIndex, string animationName, bool loop, float delay) {
			// Same as SetAnimation: a name the skeleton lacks gives a keyless animation here
			// instead of Spine's exception.
			var entry = new TrackEntry(data.SkeletonData.FindAnimation(animationName), loop);
			var last = GetCurrent(trackIndex);
			if (last == null) {
				SetCurrent(trackIndex, entry);
				return entry;
			}
			while (last.next != null) last = last.next;
			last.next = entry;
			entry.delay = delay <= 0 ? last.Animation.Duration + delay : delay;
			return entry;
		}

		public void ClearTracks () {
			for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
		}

		public void ClearTrack (int trackIndex) {
			var current = GetCurrent(trackIndex);
			if (current == null) return;
			tracks[trackIndex] = null;
			Ended(trackIndex, current);
		}

		public void Update (float delta) {
			for (int i = 0; i < tracks.Count; i++) {
				var entry = tracks[i];
				if (entry == null) continue;
				float lastTime = entry.Time;
				entry.Time += delta * entry.TimeScale;
				float duration = entry.Animation.Duration;
				// The animation's events and Complete fire here, inside Update. Spine raises them
				// when the state is applied to a skeleton, and this stub has no Apply.
				RaiseEvents(i, entry, entry.begun ? lastTime : -1f);
				entry.begun = true;
				if (GetCurrent(i) != entry) continue;
				bool completed = entry.Loop ? (int)(entry.Time / duration) > (int)(lastTime / duration)
					: lastTime < duration && entry.Time >= duration;
				if (completed) {
					int loopCount = (int)(entry.Time / duration);
					if (entry.done != null) entry.done();
					if (Complete != null) Complete(this, i, loopCount);
					if (GetCurrent(i) != entry) continue;
				}
				var next = entry.next;
				if (next != null) {
					if (entry.Time >= next.delay) {
						next.Time = entry.Time - next.delay;
						SetCurrent(i, next);
					}
				} else if (!entry.Loop && lastTime >= duration) {
					ClearTrack(i);
				}
			}
		}

		// The events whose time the entry passed since "from" (again on each loop; a non-looping entry's only up to its end).
		void RaiseEvents (int trackIndex, TrackEntry entry, float from) {
			float duration = entry.Animation.Duration;
			int loops = entry.Loop ? (int)(entry.Time / duration) : 0;
			for (int n = from < 0 ? 0 : entry.Loop ? (int)(from / duration) : 0; n <= loops; n++)
				foreach (var timeline in entry.Animation.Timelines)
					if (timeline is EventTimeline)
						foreach (var e in ((EventTimeline)timeline).Events) {
							float at = n * duration + e.Time;
							if (at <= from || at > entry.Time) continue;
							if (Event != null) Event(this, trackIndex, e);
							if (GetCurrent(trackIndex) != entry) return;
						}
		}

		void SetCurrent (int trackIndex, TrackEntry entry) {
			while (tracks.Count <= trackIndex) tracks.Add(null);
			var old = tracks[trackIndex];
			tracks[trackIndex] = entry;
			if (old != null) Ended(trackIndex, old);
			if (Start != null) Start(this, trackIndex);
		}

		void Ended (int trackIndex, TrackEntry entry) {
			if (entry.done != null) entry.done();
			entry.Ended(this, trackIndex);
			if (End != null) End(this, trackIndex);
		}
	}
}
