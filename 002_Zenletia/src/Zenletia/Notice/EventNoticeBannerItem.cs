/*
 * Holds one event banner: a small texture that is always shown, and a large texture that opens and
 * closes with scale and colour tweens. A click is passed to the owning layer, which decides which
 * banner opens. bannerActive keeps Show and Hide from running twice in a row. Hide deactivates the
 * large texture once the reverse tween finishes.
 */
using UnityEngine;

namespace Zenletia.Notice
{
	public class EventNoticeBannerItem : MonoBehaviour
	{
		public UITexture smallBanner = null;
		public UITexture largeBanner = null;

		public GameObject tween = null;
		public TweenScale tweenScale = null;
		public TweenColor tweenColor = null;

		public bool bannerActive = false;
		private string largeBannerStr = null;

		private int index = 0;
		private EventNoticeBannerLayer eventNoticeLayer = null;

		public void Init(int index, Texture2D smallBannerTexture, Texture2D largeBannerTexture, EventNoticeBannerLayer eventNoticeLayer)
		{
			this.index = index;
			this.eventNoticeLayer = eventNoticeLayer;

			largeBannerStr = largeBannerStr;
			bannerActive = false;

			smallBanner.mainTexture = smallBannerTexture;
			// Puts the tween object on the small banner's bottom edge; a height of 100 gives y =
			// -50.
			tween.transform.localPosition = new Vector3(0f, -(smallBanner.height / 2f), 0f);

			largeBanner.mainTexture = largeBannerTexture;

			largeBanner.pivot = UIWidget.Pivot.Top;
		}

		public void ChangeBannerStatus()
		{
			eventNoticeLayer.ChangeBannerStatus(index);
		}

		public void ShowLargeBanner()
		{
			if (!bannerActive)
			{
				bannerActive = true;

				largeBanner.gameObject.SetActive(true);
				tweenScale.PlayForward();
				tweenColor.PlayForward();

				// Drops any pending hide callback, so a reverse tween still queued from an earlier
				// Hide does not deactivate the banner that was just reopened.
				tweenScale.onFinished.Clear();
			}
		}

		public void HideLargeBanner()
		{
			if (bannerActive)
			{
				bannerActive = false;

				tweenScale.PlayReverse();
				tweenColor.PlayReverse();
				tweenScale.onFinished.Add(new EventDelegate(this, "OnFinished"));
			}
		}

		private void OnFinished()
		{
			largeBanner.gameObject.SetActive(false);
		}
	}
}
