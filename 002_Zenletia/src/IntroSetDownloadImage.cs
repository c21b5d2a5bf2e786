/*
 * Finds the nested Background UITexture when the object wakes and calls SetImage, whose body is
 * empty.
 */
using UnityEngine;

public class IntroSetDownloadImage : MonoBehaviour
{
	private UITexture background;

	private void Awake()
	{
		background = base.transform.Find("Background/Background").GetComponent<UITexture>();
		SetImage();
	}

	private void SetImage()
	{
	}
}
