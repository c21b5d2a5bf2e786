/*
 * Plays the hint character's appearance animation and then loops its idle animation each time the
 * object is enabled, and clears the animation tracks when it is disabled.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

public class HintCon : MonoBehaviour {
	private SkeletonAnimation spine;

	private void OnEnable()
	{
		GetObjectReference();

		if (spine) {
			StartCoroutine (EnableSpineAnimation ());
		}
	}

	private IEnumerator EnableSpineAnimation ()
	{
		// Waits frame by frame until the Spine state exists before queuing animations.
		while (spine.state == null) { yield return null;}
		spine.state.SetAnimation (0, "01_appearance", false);
		spine.state.AddAnimation (0, "02_idle", true, 0f);
	}

	private void OnDisable()
	{
		spine.state.ClearTracks ();
	}

	private void GetObjectReference()
	{
		// Looks up the child only once; later enables reuse the cached reference.
		if (spine == false) spine = transform.FindChild ("spine").GetComponent<SkeletonAnimation> ();
	}
}
