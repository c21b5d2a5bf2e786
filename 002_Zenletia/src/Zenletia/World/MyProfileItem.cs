/*
 * Shows the current user's profile photo and animates a frame scaling in or out.
 */
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.World
{
	public class MyProfileItem : MonoBehaviour
	{
		public GameObject pic;
		public TweenScale frame;

		public void Init()
		{
			gameObject.transform.localPosition = new Vector3(0, 0, 0);

			// Loads the photo only when the user has a non-empty picture URL; otherwise the
			// texture keeps what it had.
			if (!string.IsNullOrEmpty(Zenletia.Support.LineGameManager.instance.GetUser().pictureUrl))
				Zenletia.Support.ProfilePhotoManager.instance.LoadPhoto(Zenletia.Support.LineGameManager.instance.GetUser().pictureUrl, pic.GetComponent<UITexture>());
		}
		
		private void ShowMyProfile()
		{
			SceneManager.instance.ShowLayer("WorldMapProfileLayer", SceneManager.HidePrevLayerType.ONE, null);
		}
		
		/// <summary>
		/// Resets the tween before setting from and to, then plays. Opening scales x and y from 0
		/// to 1, closing from 1 to 0. z stays 1 in both cases.
		/// </summary>
		public void ShowEffect(bool isIn)
		{
			frame.ResetToBeginning();
			
			frame.from = isIn ? new Vector3(0, 0, 1) : new Vector3(1, 1, 1);
			frame.to = isIn ? new Vector3(1, 1, 1) : new Vector3(0, 0, 1);
			
			frame.PlayForward();
		}
	}
}
