/*
 * Moves this transform sideways so that the combined bounds of its child widgets are centered on
 * the parent's x origin. It runs on enable, through Recenter, or once when the RecenterOnUpdate
 * flag is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CenterAlign : MonoBehaviour
{
	public bool RecenterOnUpdate;

	public void Recenter()
	{
			Center ();
	}

	void OnEnable()
	{
		Center ();
	}

		void Update()
		{
				if (RecenterOnUpdate) {
					RecenterOnUpdate = false;
					Center ();
				}
		}

	void Center()
	{
		var bounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
		// Negating the bounds center cancels the horizontal offset. Y is kept and z is forced to
		// 0.
		transform.localPosition = new Vector3 ( -bounds.center.x , transform.localPosition.y, 0);
	}
}
