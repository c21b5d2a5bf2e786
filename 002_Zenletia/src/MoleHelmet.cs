/*
 * Shows or hides the helmet drawn on a mole's head: it is visible only for HELMET and CON_HELMET,
 * and TakeOff plays a hit sound and hides it.
 */
using UnityEngine;

public class MoleHelmet : MonoBehaviour
{
	private UISprite helmetSprite;

	public void SetHelmet(MoleType type)
	{
		if (helmetSprite == null) {
			helmetSprite = gameObject.GetComponent<UISprite> ();
		}

		switch (type) {
		case MoleType.HELMET:
			gameObject.SetActive (true);
			break;
		case MoleType.CON_HELMET:
			gameObject.SetActive (true);
			break;
		default:
			gameObject.SetActive (false);
			break;
		}

	}

	public void TakeOff()
	{
		if (helmetSprite == null) {
			helmetSprite = gameObject.GetComponent<UISprite> ();
		}
		AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_helmet_hit");
		gameObject.SetActive (false);
	}
}
