/*
 * Newbie login-reward popup. Initialize reads the user's login day and the shared reward list,
 * then starts the Show coroutine. Show waits for pet metadata, builds one slot per valid day,
 * clamps the target day and shows the panel. Once shown, the popup centers the current day, loops
 * two light animations and stamps today's slot while touch is blocked. The list pages horizontally
 * by drag: a press records x, and the release picks the previous page, the next page or a snap
 * back. MovePage then eases the list toward that page. Accept either moves to tomorrow's page or
 * closes and clears the shared rewards.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using ZenleTia.Extensions;

using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;

public class NewbieAttendanceRewardLayer : WorldPopupLayer
{
	private GameObject titleLightFirst;
	private GameObject titleLightSecond;
	/// <summary>
	/// Eight tweens per light group, filled in GetRefObject from children named "0" to "7".
	/// </summary>
	private TweenScale[] titleLightFirstTween = new TweenScale[8];
	private TweenScale[] titleLightSecondTween = new TweenScale[8];
	private GameObject frameLightFirst;
	private GameObject frameLightSecond;

	private GameObject dateToday;
	private GameObject dateTomorrow;
	private GameObject dateDone;

	private UIPanel bg;
	private UIPanel spineTop;
	private UIPanel spineTopFrame;
	private UIPanel spineTopButton;
	private UILabel tipDesc;

	private GameObject btnAccept;
	private GameObject btnOk;

	private GameObject listPanel;
	private GameObject rewardObj;
	private NewAttendRewardSlot[] rewardList;
	private GameObject rewardStamp;

	/// <summary>
	/// The 1-based day to stamp; Show clamps it into the range 1 to the number of valid days.
	/// </summary>
	private int targetDay = 0;
	private NewUserCumulativeLoginRewards eventInfo;
	/// <summary>
	/// The 1-based page number; MovePage places page p at x = -230*(p-1).
	/// </summary>
	private int currentPage = 1;
	private float prevPagePosX = 0f;
	private int totalPage = 0;

	public override void Initialize(params object[] param)
	{
		base.Initialize(param);

		targetDay = LineGameManager.instance.GetUser().newUserLoginDays;      // 0 ~ 6
		eventInfo = SharedData.instance.newUserCumulativeLoginRewards;

		StartCoroutine(Show());
	}

	protected override void GetRefObject()
	{
		spineTop = transform.Find("SpineTop").GetComponent<UIPanel>();
		spineTopFrame = transform.Find("SpineTop/Frame").GetComponent<UIPanel>();
		spineTopButton = transform.Find("SpineTop/Button").GetComponent<UIPanel>();
		titleLightFirst = transform.Find("SpineTop/LightFirst").gameObject;
		titleLightSecond = transform.Find("SpineTop/LightSecond").gameObject;
		for (int i = 0; i < titleLightFirstTween.Length; i++)
		{
			titleLightFirstTween[i] = titleLightFirst.transform.FindChild($"{i}").GetComponent<TweenScale>();
			titleLightSecondTween[i] = titleLightSecond.transform.FindChild($"{i}").GetComponent<TweenScale>();
		}

		frameLightFirst = transform.Find("SpineTop/Frame/LightFirst").gameObject;
		frameLightSecond = transform.Find("SpineTop/Frame/LightSecond").gameObject;

		dateToday = transform.Find("SpineTop/Date/Today").gameObject;
		dateTomorrow = transform.Find("SpineTop/Date/Tomorrow").gameObject;
		dateDone = transform.Find("SpineTop/Date/Done").gameObject;

		bg = transform.Find("Bg").GetComponent<UIPanel>();
		tipDesc = transform.Find("SpineTop/TipDesc").GetComponent<UILabel>();

		listPanel = transform.Find("Body/ListPanel").gameObject;
		rewardObj = transform.Find("Body/ListPanel/Grid/Reward").gameObject;

		btnAccept = transform.Find("SpineTop/Button/Accept").gameObject;
		btnOk = transform.Find("SpineTop/Button/Ok").gameObject;
	}

	private IEnumerator Show()
	{
		// Pet slots need pet metadata for their grade sprite, so building waits one frame at a
		// time until that metadata is loaded.
		while (PetInspector.instance.petMetas == null)
			yield return null;

		// Make dictionary
		Dictionary<int, NewUserAttendRewardItem> attendReward = new Dictionary<int, NewUserAttendRewardItem>();
		for (int i = 0; i < eventInfo.newUserCumulativeLoginRewards.Count; i++)
		{
			int day = eventInfo.newUserCumulativeLoginRewards[i].day;
			NewUserAttendRewardItem rewardItem = eventInfo.newUserCumulativeLoginRewards[i];

			// Pet 가 아닌 경우 출석 체크에 추가하지 않는다.
			if ((rewardItem.reward.friendId != string.Empty && rewardItem.reward.friendId != FRIEND_TYPE.NONE.ToString()) ||
				(rewardItem.reward.goodsList.Count > 0 && rewardItem.reward.goodsList[0].goodsType != GoodsType.NONE))
			{
				attendReward.Add(day, rewardItem);
			}
		}

		// Wrk 타이밍을 맞추지 못해 적용되지 않는 경우 끝에 아이템으로 표시되는 문제 수정
		if (targetDay > attendReward.Count)
		{
			targetDay = attendReward.Count;
		}
		else if (targetDay < 1)
		{
			targetDay = 1;
		}

		// Total Day
		totalPage = attendReward.Count;

		rewardList = new NewAttendRewardSlot[totalPage];
		for (int i = 0; i < totalPage; i++)
		{
			// Day i+1 fills index i, so a day without an entry leaves its slot null.
			if (!attendReward.ContainsKey(i + 1))
				continue;

			NewAttendRewardSlot rewardItem = Instantiate(rewardObj).AddComponent<NewAttendRewardSlot>();
			rewardItem.transform.parent = rewardObj.transform.parent;
			rewardItem.transform.localScale = Vector3.one;
			rewardItem.name = "Reward" + i;
			rewardItem.OnMouseDown += OnPressItem;
			rewardItem.OnMouseRelease += OnReleaseItem;
			rewardItem.Init(attendReward[i + 1].reward);
			rewardItem.SetFocus(i + 1 == targetDay);
			rewardList[i] = rewardItem;
		}

		// Set Title, TipDesc
		bool isFriends = (attendReward[targetDay].reward.friendId != string.Empty && attendReward[targetDay].reward.friendId != FRIEND_TYPE.NONE.ToString());
		string daystr = I2.Loc.ScriptLocalization.Get((isFriends) ? ("Text.NewUserLoginEvent.Desc.Friends") : ("Text.NewUserLoginEvent.Desc.Item"));
		tipDesc.text = daystr;

		// Remove Reward Obge
		rewardObj.transform.parent = rewardObj.transform.parent.parent;
		Destroy(rewardObj);

		transform.Find("Body/ListPanel/Grid").GetComponent<UIGrid>().Reposition();

		// Set Panel 
		bg.sortingOrder = 0;
		// Colliders stay off until Accept, so the list cannot be dragged before today's reward is
		// taken.
		EnableScroll(false);
		btnAccept.SetActive(true);
		btnOk.SetActive(false);

		currentPage = targetDay;

		// Check Between Parent
		WindowBase parent = base.GetComponentInParent<WindowBase>();
		if (parent)
		{
			spineTop.sortingLayerName = parent.SortingLayerName;
			// The top panels sit 35 and 40 above the parent's highest order, which places them
			// above the pet slots at +30, so the frame and buttons draw over the pets.
			spineTop.sortingOrder = parent.SortingOrderMax + 35;
			spineTopButton.sortingLayerName = spineTopFrame.sortingLayerName = parent.SortingLayerName;
			spineTopButton.sortingOrder = spineTopFrame.sortingOrder = parent.SortingOrderMax + 40;
		}

		// Check Panel
		Show(() =>
		{
			// Snaps the list to today's page before the stamp plays.
			UpdateCurrentPage();

			StartCoroutine(PlayTitleLightRoundAnim());
			StartCoroutine(PlayFrameLightRoundAnim());
			StartCoroutine(PlayStampAnim());
		});

		yield return null;
	}

	private IEnumerator PlayStampAnim()
	{
		// Touch stays disabled through the two one-second waits around the stamp, so nothing can
		// interrupt it.
		SceneManager.instance.DisableTouchScreen();

		// Wait..
		yield return new WaitForSeconds(1.0f);

		// Play..
		rewardList[targetDay - 1].ShowStamp();

		// Wait..
		yield return new WaitForSeconds(1.0f);

		SceneManager.instance.EnableTouchScreen();

		yield return null;
	}

	private void ShowTomorrow()
	{
		dateToday.SetActive(false);
		dateTomorrow.SetActive(true);
		dateTomorrow.GetComponent<TweenScale>().PlayForward();

		spineTopFrame.transform.GetComponent<TweenScale>().enabled = true;
		tipDesc.text = I2.Loc.ScriptLocalization.Get("Text.NewUserLoginEvent.Desc.Tomorrow");
	}

	private IEnumerator PlayTitleLightRoundAnim()
	{
		while (true)
		{
			titleLightFirst.SetActive(true);
			titleLightSecond.SetActive(false);
			for (int i = 0; i < titleLightFirstTween.Length; i++)
			{
				titleLightFirstTween[i].ResetToBeginning();
				titleLightFirstTween[i].PlayForward();
			}
			yield return new WaitForSeconds(2.0f);
			titleLightFirst.SetActive(false);
			titleLightSecond.SetActive(true);
			for (int i = 0; i < titleLightSecondTween.Length; i++)
			{
				titleLightSecondTween[i].ResetToBeginning();
				titleLightSecondTween[i].PlayForward();
			}
			yield return new WaitForSeconds(2.0f);
		}
	}

	private IEnumerator PlayFrameLightRoundAnim()
	{
		while (true)
		{
			frameLightFirst.SetActive(true);
			frameLightSecond.SetActive(false);
			yield return new WaitForSeconds(0.2f);
			frameLightFirst.SetActive(false);
			frameLightSecond.SetActive(true);
			yield return new WaitForSeconds(0.2f);
		}
	}

	private void EnableScroll(bool enable)
	{
		transform.FindChild("Body").GetComponent<BoxCollider>().enabled = enable;
		for (int i = 0; i < rewardList.Length; i++)
		{
			rewardList[i].GetComponent<BoxCollider>().enabled = enable;
		}
	}

	private void UpdateDateText()
	{
		// Pages before today show "done", today's page shows "today", and later pages show
		// "tomorrow".
		dateDone.SetActive(currentPage < targetDay);
		dateToday.SetActive(currentPage == targetDay);
		dateTomorrow.SetActive(currentPage > targetDay);
	}

	private void Accept()
	{
		EnableScroll(true);

		// For example, day 3 of 7 moves to page 4 with the tomorrow tag, while on day 7 the popup
		// closes.
		if (targetDay < totalPage) // 다음날 소스가 있다면
		{
			ShowTomorrow();
			MoveNext();
		}
		else
		{
			Close();
		}
	}

	private void MoveNext()
	{
		currentPage = targetDay + 1;
		StartCoroutine(MovePage(currentPage));

		btnAccept.SetActive(false);
		btnOk.SetActive(true);
	}

	private void OnPressItem(int nIndex)
	{
		StopCoroutine("MovePage");
		// The panel x at press time is the baseline for drag distance and direction on release.
		prevPagePosX = listPanel.transform.localPosition.x;
	}
	private void OnReleaseItem(int nIndex)
	{
		float fPosX = listPanel.transform.localPosition.x;

		bool isDragged = IsDragged(fPosX);
		if (isDragged)
		{
			// A larger x means the panel moved right, toward earlier pages.
			if (prevPagePosX < fPosX)
			{
				OnPrevPage();
			}
			else if (prevPagePosX > fPosX)
			{
				OnNextPage();
			}
		}
		else
		{
			UpdateCurrentPage();
		}
	}

	private void UpdateCurrentPage()
	{
		StartCoroutine(MovePage(currentPage));
	}

	private void OnNextPage()
	{
		// Increments and then clamps, so from page 7 of 7 the page stays at 7.
		if (totalPage <= ++currentPage)
		{
			currentPage = totalPage;
		}
		StartCoroutine(MovePage(-1));
	}

	private void OnPrevPage()
	{
		if (--currentPage < 1)
		{
			currentPage = 1;
		}
		StartCoroutine(MovePage(1));
	}

	private bool IsDragged(float currentX)
	{
		// A drag needs more than 50 units of horizontal travel; anything shorter snaps back to the
		// current page.
		return 50 < Mathf.Abs(currentX - prevPagePosX);
	}

	private IEnumerator MovePage(int direction)
	{
		int pageWidth = 230;
		float fTargetX = -1 * pageWidth * (currentPage - 1);
		float fUptoGoX = listPanel.transform.localPosition.x;

		// The loop runs 14 times, each step closing a third of the remaining gap; from 0 to -230,
		// the first step reaches about -76.7. The final MoveRelative then lands exactly on the
		// target.
		int nCount = 15;
		while (--nCount > 0)
		{
			fUptoGoX += (fTargetX - fUptoGoX) / 3.0f;

			listPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(fUptoGoX - listPanel.transform.localPosition.x, 0, 0));
			yield return new WaitForEndOfFrame();
		}
		listPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(fTargetX - listPanel.transform.localPosition.x, 0, 0));

		// The date tags refresh only after the move has settled.
		UpdateDateText();

		yield return null;
	}

	private void Close()
	{
		base.Close();

		SharedData.instance.newUserCumulativeLoginRewards = null;
	}
}
