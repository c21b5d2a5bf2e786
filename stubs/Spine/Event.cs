// Stand-in for Spine (spine-csharp): Event, EventData, EventTimeline.
namespace Spine {
	public class EventData {
		internal string name;
		public string Name { get { return name; } }

		public EventData (string name) { this.name = name; }
	}

	public class Event {
		public EventData Data { get; private set; }
		public float Time { get; private set; }

		public Event (float time, EventData data) {
			Time = time;
			Data = data;
		}
	}

	public class EventTimeline : Timeline {
		public Event[] Events { get; private set; }

		public EventTimeline (Event[] events) { Events = events; }

		/// <summary>
		/// Unlike Spine, a loop wrap (lastTime above time) adds no events here.
		/// </summary>
		public void Apply (Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha) {
			foreach (var e in Events)
				if (e.Time > lastTime && e.Time <= time) events.Add(e);
		}
	}
}
