/*
 * Popup that lists notices. Initialize fetches the list from the API and shows the layer. The
 * response clears the new-notice flag and then does one of three things: it closes on a null list,
 * shows the empty placeholder, or clones a hidden template row for each notice. Filling the list
 * and toggling a row only set repositionFlag. FixedUpdate turns that flag into one table
 * reposition, and the reposition callback then sets every row's x back to 0.
 */
using System;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;
using UnityEngine;

public class KakaoNoticeLayer : WorldPopupLayer
{
	private UITable table;
	private UIScrollView scrollview;
	private KakaoNoticeItem noticeItem;
	private bool repositionFlag = false;
	private GameObject noListObject;

	public override void Initialize(params object[] param)
	{
		base.Initialize(param);

		transform.localPosition = new Vector3(0, 500, 0);

		FetchNoticeList();

		Show();
	}

	private void OnDisable()
	{
		table.onReposition -= onRepositionTable;
	}


	protected override void GetRefObject()
	{
		scrollview = transform.Find("Body/DragPanel").GetComponent<UIScrollView>();
		table = transform.Find("Body/DragPanel/NoticeList").GetComponent<UITable>();
		// The template row is hidden here and stays as the source for clones; each clone is
		// activated only after its setup.
		noticeItem = transform.Find("Body/DragPanel/NoticeList/NoticeItem").GetComponent<KakaoNoticeItem>();
		noListObject = transform.Find("Body/NoList").gameObject;

        noticeItem.gameObject.SetActive(false);
        noListObject.SetActive(false);

		// Paired with the unsubscribe in OnDisable.
		table.onReposition += onRepositionTable;
	}

	private void FetchNoticeList()
	{
		ApiRequest.KakaoNoticeList().Call(result =>
		{
			onNoticeList(result);
		},
		type =>
		{
			onApiError(type);
		});
	}

	private void onNoticeList(Result result)
	{
		SharedData.instance.HasNewNotice = false;
		WorldInitializer[] worldInitializer = NGUITools.FindActive<WorldInitializer>();
		if (worldInitializer != null && worldInitializer.Length > 0)
		{
			if (worldInitializer[0].menu)
			{
				worldInitializer[0].menu.ShowNewNotice();
			}
		}

		noListObject.SetActive(false);

		// A null list closes the popup, while an empty list keeps it open with the "no list"
		// placeholder.
		if (result.textNotice == null)
		{
			Close();
			return;
		}

		if (result.textNotice.Count <= 0)
		{
			noListObject.SetActive(true);
			return;
		}

		foreach (var notice in result.textNotice)
		{
			// AddChild copies the inactive template under the table, so each clone stays hidden
			// until the SetActive call below.
			var newItemObject = NGUITools.AddChild(table.gameObject, noticeItem.gameObject);
			var item = newItemObject.GetComponent<KakaoNoticeItem>();
			item.SetItem(notice);
			item.onToggleItem += onToggleItem;
			newItemObject.SetActive(true);
		}

		// The reposition is deferred to the next FixedUpdate, so all rows added above are laid out
		// in a single pass.
		repositionFlag = true;
	}

	private void onToggleItem(KakaoNoticeItem i)
	{
		repositionFlag = true;
	}

	private void FixedUpdate()
	{
		if (repositionFlag)
		{
			repositionFlag = false;
			table.repositionNow = true;
		}
	}

	private void onRepositionTable()
	{
		ResetChildLocalPosition();
	}

	private void ResetChildLocalPosition()
	{
		for (int i = 0; i < table.transform.childCount; i++)
		{
			var child = table.transform.GetChild(i);
			var position = child.transform.localPosition;
			// Only x is zeroed; the y spacing that the table computed is kept.
			position.x = 0;
			child.transform.localPosition = position;
		}
	}

	private void onApiError(ApiErrorType type)
	{
	}

	// 닫기
	private void Close()
	{
		base.Close();
	}

	public class KakaoNotice
	{
		public long id;
		public string title;
		public string content;
		public long startDatetime;

		public DateTime StartDateTime
		{
			get
			{
				// startDatetime is a Java-style timestamp, which the utility helper converts.
				return ZenleTiaUtils.JavaTimeStampToDateTime(startDatetime);
			}
		}
	}
}
