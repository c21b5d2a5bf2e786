/*
 * Relays each Unity animation event reaching AnimationTrigger to all OnAnimationTrigger
 * subscribers, and drops it when there are none.
 */
using UnityEngine;

public class AnimationEventReceiver : MonoBehaviour {

	public delegate void OnAnimationTriggerDelegate(AnimationEvent e);
	public event OnAnimationTriggerDelegate OnAnimationTrigger;

	public void AnimationTrigger(AnimationEvent e) {
		if (OnAnimationTrigger != null) {
			OnAnimationTrigger(e);
		}
	}
}
