/*
 * Forwards animation events to ancestor objects with SendMessageUpwards; DontRequireReceiver
 * avoids errors when no ancestor handles them.
 */
using UnityEngine;

public class IntroCutScene : MonoBehaviour {

	public int cutNo;

	public void OnAnimationComplete() {
		SendMessageUpwards("OnIntroCutSceneComplete", cutNo, SendMessageOptions.DontRequireReceiver);
	}

	public void OnPlaySound (int index) {
		SendMessageUpwards ("OnPlayAnimationSound", index, SendMessageOptions.DontRequireReceiver);
	}

	public void OnPlayBGM () {
		SendMessageUpwards ("PlayBackgroundMusic", SendMessageOptions.DontRequireReceiver);
	}
}
