/*
 * Shows either the good or the bad child set, then activates the object; the first TweenAlpha
 * found, inactive children included, fires a one-shot callback that destroys the object one second
 * after the fade ends.
 */
using UnityEngine;

public class BlockDestinyDestroyEffect : MonoBehaviour {
	public GameObject[] good;
	public GameObject[] bad;

	public void ShowAnimation (bool isGood)
	{
		for (int i = 0; i < good.Length; i++) {
			good[i].SetActive(isGood);
		}

		for (int i = 0; i < bad.Length; i++) {
			bad[i].SetActive(!isGood);
		}

		TweenAlpha[] tweens = this.gameObject.GetComponentsInChildren<TweenAlpha> (true);
		if (0 < tweens.Length) {
			EventDelegate.Add (tweens [0].onFinished, OnFinishTweenAlpha, true);
		}

        this.gameObject.SetActive(true);
    }


    void OnFinishTweenAlpha ()
	{
		Invoke ("DestroyGameobject", 1.0f);
	}


	void DestroyGameobject ()
	{
		Destroy(this.gameObject);
	}
}
