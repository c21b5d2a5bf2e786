/*
 * Mirrors this object's sprite horizontally and back every `delay` seconds, or destroys the object
 * when it has no `UISprite`.
 */
using UnityEngine;

public class LoopFlipper : MonoBehaviour {
	public float delay = 0.3f;
	float time = 0;

	UISprite sprite;

	void Awake() {
		sprite = GetComponent<UISprite>();
		if(!sprite) {
			Zentazo.Logger.Log("No sprite. byebye.");
			Destroy(gameObject);
		}
	}

	void Update() {
		// With `time` starting at 0, the first flip happens on the first frame.
		if (Time.time > time) {
			time = Time.time + delay;
			sprite.flip = (sprite.flip == UIBasicSprite.Flip.Horizontally) ? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Horizontally;
		}
	}
}
