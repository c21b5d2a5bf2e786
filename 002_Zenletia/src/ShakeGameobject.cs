/*
 * Shakes an object sideways: Shake records the starting local x, and LateUpdate moves x through
 * the offset table around that value, at most one step per 0.02 s, ending on offset 0 so the
 * object returns to its start.
 */
using UnityEngine;

public class ShakeGameobject : MonoBehaviour {
	bool isShaking = false;
	int positionIndex;
	float originalCoordinateX;
	float nextShakeTime;
	float[] shakePositions = new float[]{ -10f, 10f, -5f, 5f, -2f, 2f, 0f };
	float shakeDelay = 0.02f;

	public void Shake() {
		if (isShaking) return;

		positionIndex = 0;
		originalCoordinateX = transform.localPosition.x;		
		nextShakeTime = Time.time;			
		isShaking = true;
	}

	void LateUpdate() {
		if (isShaking) {
			if (nextShakeTime <= Time.time) {
				if (positionIndex < shakePositions.Length) {
					Vector3 tmp = transform.localPosition;
					tmp.x = originalCoordinateX + shakePositions[positionIndex];
					transform.localPosition = tmp;
					nextShakeTime = Time.time + shakeDelay;
					positionIndex ++;
				}
				else {
					isShaking = false;
				}
			}
		}	
	}
}
