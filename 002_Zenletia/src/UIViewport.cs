/*
 * In each LateUpdate, fits this camera's viewport to the screen rectangle between two world-space
 * markers as seen by sourceCamera. Orthographic size is scaled by the rect's height, and the
 * camera is disabled while topLeft is inactive.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/Viewport Camera")]
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = GetComponent<Camera>();
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			if (topLeft.gameObject.activeInHierarchy)
			{
				Vector3 v0 = sourceCamera.WorldToScreenPoint(topLeft.position);
				Vector3 v1 = sourceCamera.WorldToScreenPoint(bottomRight.position);

				// Screen y grows upward, so the bottom marker gives the rect's y. For
				// v0=(100,600), v1=(500,200) on a 1000x800 screen, the rect is x 0.1, y 0.25, w
				// 0.4, h 0.5, and size = fullSize*0.5.
				Rect rect = new Rect(v0.x / Screen.width, v1.y / Screen.height,
					(v1.x - v0.x) / Screen.width, (v0.y - v1.y) / Screen.height);

				float size = fullSize * rect.height;

				// The camera is only assigned when a value differs.
				if (rect != mCam.rect) mCam.rect = rect;
				if (mCam.orthographicSize != size) mCam.orthographicSize = size;
				mCam.enabled = true;
			}
			else
			{
				mCam.enabled = false;
			}
		}
	}
}
