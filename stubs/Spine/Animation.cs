// Stand-in for Spine (spine-csharp): Animation, SkeletonData (read from a skeleton JSON's events and animations, or empty), AnimationStateData.
using System.Linq;
using System.Text.Json;

namespace Spine {
	public class Animation {
		/// <summary>Length of an animation with no keys (one made by name, or one whose file gives no times).</summary>
		public const float DefaultDuration = 1f;

		public string Name { get; private set; }
		public float Duration { get; set; }
		public ExposedList<Timeline> Timelines { get; private set; }

		public Animation (string name, ExposedList<Timeline> timelines, float duration) {
			Name = name;
			Timelines = timelines;
			Duration = duration;
		}
	}

	public class SkeletonData {
		public ExposedList<Animation> Animations { get; private set; }

		public SkeletonData () { Animations = new ExposedList<Animation>(); }

		/// <summary>The animations of a skeleton JSON file, each with its event timeline; one lasts until its last key.</summary>
		internal SkeletonData (string file) : this() {
			var root = JsonDocument.Parse(System.IO.File.ReadAllText(file)).RootElement;
			JsonElement animations;
			if (!root.TryGetProperty("animations", out animations)) return;
			foreach (var a in animations.EnumerateObject()) {
				var timelines = new ExposedList<Timeline>();
				JsonElement events;
				if (a.Value.TryGetProperty("events", out events))
					timelines.Add(new EventTimeline(events.EnumerateArray().Select(e => new Event(e.GetProperty("time").GetSingle(), new EventData(e.GetProperty("name").GetString()))).OrderBy(e => e.Time).ToArray()));
				float last = LastKey(a.Value);
				Animations.Add(new Animation(a.Name, timelines, last > 0 ? last : Animation.DefaultDuration));
			}
		}

		static float LastKey (JsonElement e) {
			if (e.ValueKind == JsonValueKind.Array) return e.EnumerateArray().Select(LastKey).DefaultIfEmpty(0).Max();
			if (e.ValueKind != JsonValueKind.Object) return 0;
			return e.EnumerateObject().Select(p => p.Name == "time" && p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetSingle() : LastKey(p.Value)).DefaultIfEmpty(0).Max();
		}

		/// <summary>The animation of that name; made (with no timelines) the first time it is asked for, as the art holds none.</summary>
		public Animation FindAnimation (string name) {
			foreach (var a in Animations)
				if (a.Name == name) return a;
			var made = new Animation(name, new ExposedList<Timeline>(), Animation.DefaultDuration);
			Animations.Add(made);
			return made;
		}
	}

	public class AnimationStateData {
		public SkeletonData SkeletonData { get; private set; }

		public AnimationStateData (SkeletonData skeletonData) { SkeletonData = skeletonData; }
	}
}
