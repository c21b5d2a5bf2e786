// Stand-in for Spine (spine-csharp): AnimationState and TrackEntry. Keeps the animation on each track and raises Start, Complete, End (and the events a WaitForSpineEvent asks for) as time passes; poses nothing.
using System.Collections.Generic;

namespace Spine {
	public class TrackEntry {
		public Animation Animation { get; internal set; }
		public bool Loop { get; set; }
		public float Time { get; set; }
		public float TimeScale { get; set; }
		internal float delay;
		internal TrackEntry next;
		internal System.Action done;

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
		readonly List<string> wantedEvents = new List<string>();

		public AnimationState (AnimationStateData data) { this.data = data; }

		public TrackEntry GetCurrent (int trackIndex) {
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation (int trackIndex, string animationName, bool loop) {
			return SetAnimation(trackIndex, data.SkeletonData.FindAnimation(animationName), loop);
		}

		public TrackEntry SetAnimation (int trackIndex, Animation animation, bool loop) {
			var entry = new TrackEntry(animation, loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		/// <summary>Queues after the track's last entry; a delay of 0 or less counts from that entry's end.</summary>
		public TrackEntry AddAnimation (int trackIndex, string animationName, bool loop, float delay) {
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

		/// <summary>Raises a named event on the next Update (used by WaitForSpineEvent, as no animation data holds events).</summary>
		internal void RaiseOnNextUpdate (string eventName) { wantedEvents.Add(eventName); }

		public void Update (float delta) {
			RaiseWantedEvents();
			for (int i = 0; i < tracks.Count; i++) {
				var entry = tracks[i];
				if (entry == null) continue;
				float lastTime = entry.Time;
				entry.Time += delta * entry.TimeScale;
				float duration = entry.Animation.Duration;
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

		void RaiseWantedEvents () {
			if (wantedEvents.Count == 0) return;
			int trackIndex = tracks.FindIndex(t => t != null);
			if (trackIndex < 0) return;
			var names = wantedEvents.ToArray();
			wantedEvents.Clear();
			foreach (var name in names)
				if (Event != null) Event(this, trackIndex, new Event(tracks[trackIndex].Time, new EventData(name)));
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
			if (End != null) End(this, trackIndex);
		}
	}
}
