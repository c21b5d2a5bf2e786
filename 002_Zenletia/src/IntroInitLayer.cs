/*
 * Shows a loading label localized by index, for example key "Text.Loading.Initializing2" for index
 * 2, and hides the layer again.
 */
using UnityEngine;

public class IntroInitLayer : MonoBehaviour {

	public void Show(int index) {
		gameObject.SetActive (true);

		transform.Find ("Text").GetComponent<UILabel> ().text = I2.Loc.ScriptLocalization.Get ("Text.Loading.Initializing" + index);
	}

	public void Hide() {
		gameObject.SetActive (false);
	}
}
