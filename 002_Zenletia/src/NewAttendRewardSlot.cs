/*
 * One reward cell in the attendance grid. Awake caches the child widgets. Init shows either a pet
 * preview or an item icon, each with a localized name. SetFocus colors the name for the
 * highlighted day. ShowStamp plays the stamp tween and then shakes whichever reward visual is
 * active. Pet slots render the pet through their own camera into a render texture, which a UI
 * texture displays.
 */
using UnityEngine;

using ZenleTia.Extensions;

using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;

public class NewAttendRewardSlot : GridItemBase
{
	private UISprite attend;
	private UILabel rewardName;

	private GameObject friendsInfo;
	private GameObject itemInfo;

	private UISprite friendGrade;

	private UISprite itemIcon;
	private UISprite itemShadow;

	//// For Friends
	private Friend friend;
	private Camera friendRenderCamera;
	private UITexture friendRenderedTexture;

	private void Awake()
	{
		attend = transform.Find("Attend").GetComponent<UISprite>();
		rewardName = transform.Find("Name").GetComponent<UILabel>();
		friendsInfo = transform.Find("Friends").gameObject;
		itemInfo = transform.Find("Item").gameObject;

		friendGrade = friendsInfo.transform.Find("Grade").GetComponent<UISprite>();

		itemIcon = itemInfo.transform.Find("Icon").GetComponent<UISprite>();
		itemShadow = itemIcon.transform.FindChild("Shadow").GetComponent<UISprite>();

		friendRenderCamera = friendsInfo.transform.Find("FriendRenderCamera").GetComponent<Camera>();
		friendRenderedTexture = friendsInfo.transform.Find("FriendRenderTexture").GetComponent<UITexture>();
	}

	public void SetFocus(bool focus)
	{
		// Focused names use the blue color and all others the dark brown; only the label color
		// changes.
		rewardName.color = (focus) ? (new Color(0.0f, 0.5882353f, 0.78431374f)) : (new Color(0.3019608f, 0.1764706f, 0.1764706f));
	}

	// 데이터 정보 올리기.
	public void Init(EventReward reward)
	{
		// A reward counts as a pet when friendId is non-empty and is not the NONE type name; the
		// attendance layer uses the same test.
		bool isFriends = (reward.friendId != string.Empty && reward.friendId != FRIEND_TYPE.NONE.ToString());
		friendsInfo.SetActive(isFriends);
		itemInfo.SetActive(!isFriends);

		if (isFriends)
		{
			// For Pet
			if (friendRenderCamera != null && friendRenderedTexture != null)
			{
				// Each call creates a new 256x256 texture with a 24-bit depth buffer and binds it
				// both as the camera's output and as the UI texture's image.
				RenderTexture RT = new RenderTexture(256, 256, 24);
				RenderTexture.active = RT;
				friendRenderCamera.targetTexture = RT;
				friendRenderedTexture.mainTexture = RT;
			}

			// The pet is created once per slot, and later Init calls reuse it.
			if (friend == null)
			{
				friend = Friend.Create(reward.friendId, friendsInfo, null);
			}

			if (friend != null)
			{
				NGUITools.SetChildLayer(friend.transform, Constant.SPINE_WITH_NGUI_LAYER);
				friend.Scale = 0.7f;
				friend.transform.localPosition = new Vector3(0, -115, 0);

				// Set Sorting Layer of SPINE
				WindowBase parent = GetComponentInParent<WindowBase>();
				if (parent)
				{
					friend.SetSortingLayer(parent.SortingLayerName);
					// Setting the order 30 above the parent window's highest order draws the pet's
					// Spine renderer over that window's panels.
					friend.SetSortingOrder(parent.SortingOrderMax + 30);
				}
			}

			// Set UIs
			rewardName.text = I2.Loc.ScriptLocalization.Get("Text.Pet." + reward.friendId + ".Name");
			rewardName.transform.localPosition = new Vector3(0, -100, 0);
			friendGrade.spriteName = PetInspector.instance.GetGradeSpriteName(reward.friendId, false);
			friendGrade.MakePixelPerfect();
		}
		else
		{
			// Item rewards show only the first goods entry.
			Goods goods = reward.goodsList[0];

			// For Item
			rewardName.text = I2.Loc.ScriptLocalization.Get("Text.Item." + ((int)goods.goodsType).ToString() + ".Name") + " x" + goods.amount;
			rewardName.transform.localPosition = new Vector3(0, -80, 0);

			// Icon
			itemIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(goods.goodsType);
			itemIcon.MakePixelPerfect();
			itemIcon.transform.localScale = new Vector3(0.8f, 0.8f, 1);

			// Shadow
			itemShadow.spriteName = ZenleTiaUtils.GetGoodsNormalShadowIconName(goods.goodsType);
		}
	}

	public void ShowStamp()
	{
		TweenScale scale = attend.transform.GetComponent<TweenScale>();
		if (scale != null)
		{
			// The shake waits for the stamp tween to finish; the null and activeSelf checks pick
			// whichever visual Init enabled.
			scale.onFinished.Add(new EventDelegate(() =>
			{
				if (itemIcon != null && itemIcon.gameObject.activeSelf == true)
				{
					FriendsGameController.instance.ShakeGameObject(itemIcon.gameObject);
				}

				if (friend != null && friend.gameObject.activeSelf == true)
				{
					FriendsGameController.instance.ShakeGameObject(friend.gameObject);
				}
			}));
		}

		attend.gameObject.SetActive(true);
		attend.gameObject.ResetPlayTweeners(true);
		SoundManager.instance.PlaySound("se_stamp_event");
	}
}
