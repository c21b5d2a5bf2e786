/*
 * Plays a staged entrance animation with NGUI tweens. Top and bottom objects move into place,
 * squash, settle and stretch, while center objects pop in with a bouncing scale after 0.6 seconds.
 * Start builds the tweens once by adding components to every listed object. OnEnable rewinds and
 * re-enables every UITweener on those objects so that the tweens play again whenever the component
 * is re-enabled. Each step's start time is the previous step's delay plus its duration, so the
 * chain plays in order.
 */
using UnityEngine;
using System.Linq;
using com.ootii.Messages;
using Zenletia.Messages;

public class BounceLayerAnimation : MonoBehaviour
{
	public GameObject[] topObjects;
	public GameObject[] centerObjects;
	public GameObject[] bottomObjects;

    private enum ObjectPosition
    {
        TOP,
        BOTTOM
    }

    /// <summary>
    /// Y positions for the top group: start, first landing, then settle point. The top group goes
    /// 300 to -613, then to -560.
    /// </summary>
    private float[] topBasePosition = { 300.0f, -613.0f, -560.0f };
    /// <summary>
    /// Same layout for the bottom group: -1200 to -627, then to -700.
    /// </summary>
    private float[] bottomBasePosition = { -1200.0f, -627.0f, -700.0f };

    void Awake()
    {}
    
	// Use this for initialization
	void Start ()
	{
        // Only TweenPosition components on this object itself are removed. The listed objects keep
        // any tweens they already have, and the new ones are added alongside them.
        foreach ( TweenPosition t in this.gameObject.GetComponents<TweenPosition>())
            GameObject.Destroy(t);
        
        AddShrinkAnimation(topObjects, ObjectPosition.TOP);
        AddCenterAnimation(centerObjects);
        AddShrinkAnimation(bottomObjects, ObjectPosition.BOTTOM);
    }
    
    /// <summary>
    /// Unity calls OnEnable before Start, so on the first activation the tweens added in Start do
    /// not exist yet. The rewind only reaches tweens already present on the objects.
    /// </summary>
    void OnEnable()
    {
        if ( topObjects != null)
        {
	        foreach (GameObject go in topObjects)
	        {
		        foreach (UITweener twn in go.GetComponents<UITweener>())
		        {
			        twn.ResetToBeginning();
			        twn.enabled = true;
		        }
	        }
        }

        if (bottomObjects != null)
        {
	        foreach (GameObject go in bottomObjects)
	        {
		        foreach (UITweener twn in go.GetComponents<UITweener>())
		        {
			        twn.ResetToBeginning();
			        twn.enabled = true;
		        }
	        }
		}

        if (centerObjects != null)
        {
	        foreach (GameObject go in centerObjects)
	        {
		        foreach (UITweener twn in go.GetComponents<UITweener>())
		        {
			        twn.ResetToBeginning();
			        twn.enabled = true;
		        }
	        } 
		}
       
    }

	void AddCenterAnimation(GameObject[] gameObjects)
	{
		// A null or empty array adds nothing.
		if (gameObjects == null || gameObjects.Length <= 0) return;

		foreach (GameObject go in gameObjects)
		{
			TweenScale t = go.AddComponent<TweenScale>();
            // Scale is zeroed at once so the object stays hidden through the 0.6 s delay before
            // the bounce runs to full size at 1.1 s.
            go.transform.localScale = Vector3.zero;
            t.delay = 0.6f;
            t.duration = 0.5f;
			t.from = new Vector3(0, 0, 0);
			t.to = new Vector3(1, 1, 1);
            t.method = UITweener.Method.BounceIn;
        }
	}

    void AddShrinkAnimation(GameObject[] gameObjects, ObjectPosition objectPosition)
    {
        if (gameObjects == null || gameObjects.Length <= 0) return;

        float[] position;

        // ObjectPosition has only two members, so the default branch only catches a value cast
        // from outside the enum, and it adds no tweens.
        switch(objectPosition)
        {
        case ObjectPosition.TOP:
            position = topBasePosition;
            break;
        case ObjectPosition.BOTTOM:
            position = bottomBasePosition;
            break;
        default:
            return;
        }

        foreach (GameObject go in gameObjects)
        {
            // Each object gets four chained tweens: move from 0 to 0.3 s, squash from 0.3 to 0.5
            // s, move from 0.5 to 0.6 s, and stretch from 0.6 to 0.8 s. X is held at 0 throughout.
            TweenPosition tp1 = go.AddComponent<TweenPosition>();
            tp1.duration = 0.3f;
            // The start out-tangent is tan 20° (about 0.36) and the end in-tangent is tan 70°
            // (about 2.75), so the move starts slowly and arrives fast.
            tp1.animationCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, Mathf.Tan(20.0f * Mathf.Deg2Rad)), new Keyframe(1.0f, 1.0f, Mathf.Tan(70.0f * Mathf.Deg2Rad), 0.0f));
            tp1.from = new Vector3(0.0f, position[0], 0.0f);
            tp1.to = new Vector3(0.0f, position[1], 0.0f);

            TweenScale t1 = go.AddComponent<TweenScale>();
            t1.duration = 0.2f;
            t1.delay = tp1.duration;
            t1.from = new Vector3(1, 1, 1);
            t1.to = new Vector3(1, 0.8f, 1);
            // The curve goes 0, then 1 at the halfway point, then back to 0. The y scale dips to
            // 0.8 at 0.4 s and returns to 1.
            t1.animationCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 0.0f), new Keyframe(0.5f, 1.0f, 0.0f, 0.0f), new Keyframe(1.0f, 0.0f, 0.0f, 0.0f));

            TweenPosition tp = go.AddComponent<TweenPosition>();
            tp.delay = t1.delay + t1.duration;
            tp.duration = 0.1f;
            // Starts from exactly where the first move ended, so there is no jump between the two
            // position tweens.
            tp.from = tp1.to;
            tp.to = new Vector3(0.0f, position[2], 0.0f);

            TweenScale t = go.AddComponent<TweenScale> ();
            t.delay = tp.delay + tp.duration;
            t.duration = 0.2f;
            t.from = new Vector3(1, 1, 1);
            t.to = new Vector3(1, 1.1f, 1);

            // The curve peaks at 1 (y scale 1.1) a third of the way through, dips to -0.3 (about
            // 0.97) and ends at 0, leaving the scale back at 1.
            t.animationCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 0.0f), new Keyframe(0.33f, 1.0f, 0.0f, 0.0f), new Keyframe(0.66f, -0.3f, 0.0f, 0.0f), new Keyframe(1.0f, 0.0f, 0.0f, 0.0f));
        }
    }
}
