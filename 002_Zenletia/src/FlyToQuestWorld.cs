/*
 * Plays an airplane transition animation and then switches to the QuestWorld scene. Fly turns off
 * touch input, caches child objects under "a" and "dim", activates this object and starts
 * FlyAnimation. FlyAnimation waits for the airplane skeleton to be ready, plays its animation once
 * with a sound, and changes scene only when the animation finishes.
 */
using UnityEngine;
using Zenletia.Support;
using Spine.Unity;

public class FlyToQuestWorld : MonoBehaviour {
    private SkeletonAnimation spine;
    private SkeletonAnimation spineButton;

    private GameObject ani;
    private SpriteMask mask;
    private SpriteRenderer coverSprite;

	public void Fly ()
	{
	    // Nothing in this class turns touch back on, so input stays off until the scene change.
	    SceneManager.instance.SetTouchActivate(false);
	   
	    ani = transform.FindChild("a").gameObject;
	    spineButton = transform.FindChild("a/spine").GetComponent<SkeletonAnimation>();

	    spine = transform.FindChild("a/spine_airplane").GetComponent<SkeletonAnimation>();
	    
	    mask = transform.FindChild("dim/mask").GetComponent<SpriteMask>();
	    coverSprite = transform.FindChild("dim/mask/sprite").GetComponent<SpriteRenderer>();

        // The object must be active before StartCoroutine, because Unity cannot start a coroutine
        // on an inactive GameObject.
        gameObject.SetActive(true);

	    StartCoroutine(FlyAnimation());
	}
	
	System.Collections.IEnumerator FlyAnimation ()
	{
	    // Showing "a" lets the airplane skeleton initialize; its state can still be null at first,
	    // so the loop below waits frame by frame.
	    ani.SetActive(true);

	    while (spine.state == null) yield return null;

        // Track 0 with loop false, so the animation completes exactly once and the returned entry
        // is what the wait watches.
        var tracker = spine.state.SetAnimation(0, "animation", false);
	    AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound ("se_questworld_move");

        yield return new WaitForSpineAnimationComplete(tracker);

        SceneManager.instance.GoToScene("QuestWorld");
    }

	System.Collections.IEnumerator ShrinkMask ()
	{
	    var duration = 1.2f;
        var x = mask.size.x;
	    var speed = x/duration;
	    var size = mask.size.x;
		
		yield return new WaitForSeconds(0.3f);

		while (size >= 0)
		{
			size -= Time.deltaTime*speed;
			var maskSize = new Vector2(size, size);
			mask.size = maskSize;
			yield return null;
		}
		mask.size = Vector2.zero;

		AlwaysOnMonoBehaviour<SharedData>.instance.waitLoadScene = false;
	}
}
