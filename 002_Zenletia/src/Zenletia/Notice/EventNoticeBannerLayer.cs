/*
 * Shows a popup of event banners. Notices from SharedData are sorted by orderId, and each needs a
 * title image and a contents image. Cached images are counted; missing ones are requested over
 * HTTP and stored in the shared noticeImage cache, keyed by texture name. The banner items are
 * built only when the loaded count reaches the expected total. Clicks then route back through
 * ChangeBannerStatus, so at most one banner stays open.
 */
using UnityEngine;
using System;
using Zenletia.Model;
using BestHTTP;
using Zenletia.Support;
using System.Collections.Generic;
using Zentazo;
using Zenletia.World;

namespace Zenletia.Notice
{
	public class EventNoticeBannerLayer : WorldPopupLayer
	{
		public enum CloseType
		{
			Show = 0,
			DontShow,
		}

		private enum BannerType
		{
			Title = 0,
			Contents,
		}

		private List<EventNoticeBannerItem> bannerNoticeItemList = new List<EventNoticeBannerItem>();
		private GameObject loading;
		public UITable bannerTable;

		private List<EventNoticeBanner> bannerNotices = null;
		/// <summary>
		/// Two images are expected per notice. For example, three notices with four images already
		/// cached give a total of 6 and a loaded count of 4, and two requests go out; each response
		/// then raises the loaded count or lowers the total.
		/// </summary>
		private int noticeTotalCount = 0;
		private int noticeLoadedCount = 0;

		#region Life Cycle

		public override void Initialize(params object[] param)
		{
			base.Initialize(param);

			Show();
		}

		#endregion
		protected override void GetRefObject()
		{
			loading = transform.Find("Loading").gameObject;
		}

		// 배너 보여줌
		private void Show()
		{
			base.Show();

			// 이벤트 리스트 가져옴
			GetEventList();
		}

		// 이벤트 가져옴
		private void GetEventList()
		{
			if (AlwaysOnMonoBehaviour<SharedData>.instance.bannerNotices != null)
			{
				// This is the shared list object, so sorting it in place also reorders
				// SharedData's copy. Notices with equal orderId may end up in any order.
				bannerNotices = AlwaysOnMonoBehaviour<SharedData>.instance.bannerNotices;

				//배너 순서로 정렬
				bannerNotices.Sort(
					delegate(EventNoticeBanner item1, EventNoticeBanner item2)
					{
						if (item1.orderId < item2.orderId)
							return -1;
						else if (item1.orderId == item2.orderId)
							return 0;
						else
							return 1;
					});
			}

			// With no notices, both counts stay 0, so the items are attached at once and only the
			// loading indicator is hidden.
			CheckHasBanner();
		}

		private void CheckHasBanner()
		{
			if (bannerNotices != null)
			{
				noticeTotalCount = bannerNotices.Count * 2;
				for (int i = 0; i < bannerNotices.Count; i++)
				{
					if (AlwaysOnMonoBehaviour<SharedData>.instance.noticeImage.ContainsKey(bannerNotices[i].titleTextureName))
					{
						noticeLoadedCount++;
					}
					else
					{
						LoadWebImage(bannerNotices [i].titleTextureName, BannerType.Title);
					}

					if (AlwaysOnMonoBehaviour<SharedData>.instance.noticeImage.ContainsKey(bannerNotices[i].contentTextureName))
					{
						noticeLoadedCount++;
					}
					else
					{
						LoadWebImage(bannerNotices[i].contentTextureName, BannerType.Contents);
				}
			}
			}

			// This passes only when every image was already cached; otherwise the last HTTP
			// callback makes the call.
			if (noticeLoadedCount == noticeTotalCount)
			{
				AttachEventNoticeBannerItem();
			}
		}

		private void AttachEventNoticeBannerItem()
		{
			if (bannerNotices != null && bannerNotices.Count > 0)
			{
				GameObject prefabBanner = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>("Notice", "EventNoticeBannerItem");
				GameObject banner = null;

				for (int i = 0; i < bannerNotices.Count; i++)
				{
					// A notice appears only if both of its images are cached. Its index is its
					// place in the list of banners shown.
					if (AlwaysOnMonoBehaviour<SharedData>.instance.noticeImage.ContainsKey(bannerNotices[i].titleTextureName) &&
						AlwaysOnMonoBehaviour<SharedData>.instance.noticeImage.ContainsKey(bannerNotices[i].contentTextureName))
					{
						banner = NGUITools.AddChild(this.bannerTable.gameObject, prefabBanner);
						EventNoticeBannerItem item = banner.GetComponent<EventNoticeBannerItem>();
						item.Init
						(
							bannerNoticeItemList.Count,
							AlwaysOnMonoBehaviour<SharedData>.instance.noticeImage[bannerNotices[i].titleTextureName] as Texture2D,
							AlwaysOnMonoBehaviour<SharedData>.instance.noticeImage[bannerNotices[i].contentTextureName] as Texture2D,
							this
						);

						bannerNoticeItemList.Add(item);
					}
				}

				// A default banner is added after the notice banners, but only when the default
				// title texture is cached. The contents default is read without a key check, so
				// the two are expected to be cached together.
				if (AlwaysOnMonoBehaviour<SharedData>.instance.noticeImage.ContainsKey("event_banner_title_default"))
				{
					banner = NGUITools.AddChild(this.bannerTable.gameObject, prefabBanner);
					EventNoticeBannerItem item = banner.GetComponent<EventNoticeBannerItem>();
					item.Init
					(
						bannerNoticeItemList.Count,
						AlwaysOnMonoBehaviour<SharedData>.instance.noticeImage["event_banner_title_default"] as Texture2D,
						AlwaysOnMonoBehaviour<SharedData>.instance.noticeImage["event_banner_contents_default"] as Texture2D,
						this
					);

					bannerNoticeItemList.Add(item);
				}

				if(bannerNoticeItemList.Count > 0)
				{
					// 로딩후 배너가 하나도 없을경우 NGUI에서 Null Exception 일어나지 않도록 확인
					bannerNoticeItemList[0].ShowLargeBanner();
				}

				this.bannerTable.Reposition();
			}

			// The indicator is hidden even when no banners were built.
			loading.SetActive(false);
		}

		private void LoadWebImage(string noticeName, BannerType bannerType)
		{
			HTTPRequest request = new HTTPRequest(new Uri(ZenleTiaUtils.GetLocalizeTextureName(noticeName)), HTTPMethods.Get, false, false, (req, resp) =>
			{
				if (resp != null)
				{
					Logger.LogWarning(string.Format("--- EventNoticeBannerLayer LoadWebImage : {0}, {1}", noticeName, resp.Data != null ? resp.Data.Length : 0));

					if (resp.IsSuccess)
					{
						// LoadImage resizes the 0×0 texture to the decoded image's size.
						Texture2D texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
						texture.LoadImage(resp.Data);
						SetNoticeTexture(noticeName, texture);
					}
					else
					{
						// A failed status still caches a texture under the notice's own name: the
						// bundled default that matches the image role. That notice therefore still
						// shows.
						string defaultName = bannerType == BannerType.Title ? "event_banner_title_default" : "event_banner_contents_default";
						Texture2D defaultTexture = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<Texture2D>("Notice", ZenleTiaUtils.GetLocalizeTextureName(defaultName));
						SetNoticeTexture(noticeName, defaultTexture);
					}

					noticeLoadedCount++;
				}
				else
				{
					// A null response lowers the expected total so the wait can finish. Its image
					// is not cached, so that notice is skipped when items are built.
					noticeTotalCount--;
				}

				Logger.LogWarning("-----LoadNoticeIMage > " + noticeLoadedCount + "/" + noticeTotalCount);

				// banner가 모두 로드됨
				if (noticeLoadedCount == noticeTotalCount)
				{
					AttachEventNoticeBannerItem();
				}
			});
			request.Send();
		}

		// 노티스 이미지 텍스쳐 캐쉬
		private void SetNoticeTexture(string noticeName, Texture2D texture)
		{
			// The first texture stored for a name is kept; later ones are dropped.
			if (!AlwaysOnMonoBehaviour<SharedData>.instance.noticeImage.ContainsKey(noticeName))
			{
				AlwaysOnMonoBehaviour<SharedData>.instance.noticeImage.Add(noticeName, texture);
			}
		}

		/// <summary>
		/// The index is the item's position in bannerNoticeItemList, as assigned when the items
		/// were built. The clicked banner toggles and every other banner collapses; HideLargeBanner
		/// does nothing on banners that are already closed.
		/// </summary>
		public void ChangeBannerStatus(int index)
		{
			for (int i = 0; i < bannerNoticeItemList.Count; i++)
			{
				EventNoticeBannerItem bannerItem = bannerNoticeItemList[i];
				if (bannerItem.gameObject != null)
				{
					if (index == i)
					{
						if (bannerItem.bannerActive)
						{
							bannerItem.HideLargeBanner();
						}
						else
						{
							bannerItem.ShowLargeBanner();
						}
					}
					else
					{
						bannerItem.HideLargeBanner();
					}
				}
			}
		}

		private void BannerClose()
		{
			// Clearing the shared notices and the whole image cache means the next opening
			// downloads everything again.
			AlwaysOnMonoBehaviour<SharedData>.instance.bannerNotices = null;
			if (AlwaysOnMonoBehaviour<SharedData>.instance.noticeImage != null)
			{
				AlwaysOnMonoBehaviour<SharedData>.instance.noticeImage.Clear();
			}

			Close();
		}
	}
}
