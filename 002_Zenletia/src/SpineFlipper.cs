/*
 * Once a sibling SkeletonAnimation's state exists, checked every frame, sets its skeleton's flip
 * flags from flipX and flipY, also in edit mode.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

[ExecuteInEditMode]
public class SpineFlipper : MonoBehaviour {

	

	public bool flipX;
	public bool flipY;

	
	IEnumerator Start () {
	    SkeletonAnimation spine = GetComponent<SkeletonAnimation>();
	    if (spine)
	    {
	        while (spine.state == null)
	        {
	            yield return null;
	        }

	        spine.skeleton.FlipX = flipX;
	        spine.skeleton.FlipY = flipY;
	    }
	}
}
