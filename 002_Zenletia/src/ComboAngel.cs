/*
 * Shows a combo number sprite at a block's position and destroys itself either when the input is
 * unusable or when its alpha animation ends.
 */
using UnityEngine;

public class ComboAngel : MonoBehaviour {
	public SpriteRenderer numberSprite;

	public ComboAngel() {

	}

	public void Show(IBlock block, int combo) {
		// Anything other than a combo of 2 to 10 on a real block removes the object at once.
		if (block == null || combo < 2 || combo > 10) {
			Destroy (this.gameObject);
			return;
		}

		combo = Mathf.Clamp (combo, 2, 10);
		// For example, a combo of 5 gives "combo05".
		string sprName = string.Format ("combo{0:D2}", combo);
		numberSprite.sprite = UnitySpriteColleciton.GetSprite (sprName);
		transform.position = block.Position;
	}

	// 에디터에서 콜
	public void OnCompleteAlphaAnimation() {
		Destroy (gameObject);
	}
}
