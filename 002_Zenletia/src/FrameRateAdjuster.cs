using UnityEngine;

public class FrameRateAdjuster : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Requested once at startup; the platform may still cap it lower.
		Application.targetFrameRate = 60;
	}
}
