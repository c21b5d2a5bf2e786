/*
 * Reveals the intro in stages. Awake hides the background, effect and logo, and ShowBackground
 * turns them on one at a time, waiting at each stage until OnFinishAnimation1 clears waiting. When
 * skipped, all of them appear at once.
 */
using UnityEngine;
using System.Collections;

public class IntroBackground : MonoBehaviour {

	public GameObject backgroundLayer;
	public GameObject effectObject;
	public GameObject logoObject;

	public AudioClip[] soundEffects;
	
	public void OnFinishAnimation1()
	{
		waiting = false;
	}
	
	public void OnFinishAnimation2()
	{
		var ts = GetComponent<TweenScale>();

		ts.method = UITweener.Method.BounceIn;
		// Replays the attached TweenScale forward with a bounce-in curve.
		ts.PlayForward();
	}

	private void Awake()
	{
		backgroundLayer.SetActive(false);
		effectObject.SetActive(false);
		logoObject.SetActive(false);
	}

	private bool waiting = true;
	public IEnumerator ShowBackground(bool skipped)
	{
		if(skipped == false)
		{
			backgroundLayer.SetActive(false);
			logoObject.SetActive(false);

			base.gameObject.SetActive(true);
			effectObject.SetActive(true);

			// Reset before each wait so that an OnFinishAnimation1 call from an earlier stage
			// cannot end this stage early.
			waiting = true;
			while (waiting)
			{
				yield return null;
			}
			backgroundLayer.SetActive(true);

			waiting = true;

			while (waiting)
			{
				yield return null;
			}
			logoObject.SetActive(true);
		}
		else
		{
			base.gameObject.SetActive(true);
			backgroundLayer.SetActive(true);
			logoObject.SetActive(true);
		}

		yield break;
	}
}
