/*
 * Anything that poses a skeleton between two times, collecting fired events, weighted by alpha.
 */
namespace Spine {
	public interface Timeline {
		void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha);
	}
}
