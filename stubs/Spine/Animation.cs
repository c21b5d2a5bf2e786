// Stand-in for Spine (spine-csharp): Animation, SkeletonData, AnimationStateData (no skeleton data is read: animations are made by name on first use).
namespace Spine {
	public class Animation {
		/// <summary>Length given to every animation, as no skeleton data exists.</summary>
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

		/// <summary>The animation of that name; made (with no timelines) the first time it is asked for.</summary>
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
