using UnityEngine;

/// <summary>
/// Spins the object one full turn around z over the tween's duration (clockwise); set style to Loop
/// for a steady spin.
/// </summary>
public class TweenRotation360 : UITweener
{
	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(0f, 0f, -360f * factor);
	}
}
