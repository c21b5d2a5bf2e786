/*
 * Shows a full-screen popup for a single reward: an item amount, a treasure piece or a friend
 * card, with a title chosen by where the reward came from and, for some sources, a closed box the
 * player taps first. Initialize reads the reward either from the pending last-week rank reward in
 * SharedData or from the param array, picks box sprite names, then Show fills the matching panel
 * and opens the window. For box presentations, OnClickBox runs PlayOpenEffect to swap the box for
 * the reward panel. For friend rewards, PlayFriendAnimation starts a Spine animation whose events,
 * handled in Spine_Event, reveal labels and buttons and pace the upgrade sequence through the
 * shared characterMoving flag. Close clears the shared rank-reward state and hides the layer, and
 * Retry closes the popup and reopens the friend summon flow after a currency check.
 */
using Zentazo;
using I2.Loc;
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Schema;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;
using ZenleTia.Extensions;
using UnityEngine;

/// <summary>
/// 아이템 획득 보상 레이어
/// </summary>
public class CommonRewardFullLayer : WindowBase
{
	/// <summary>
	/// Selects which title is shown and, through HasBoxEffect, whether a tap-to-open box comes
	/// first; only FriendsGacha sets up the retry button.
	/// </summary>
	public enum ShowType
	{
		Default,
		// 퀘스트 연출용 UI
		QuestWorld,
		// 펫상점 연출용 UI
		FriendsGacha,
		// 스테이지 탐험 연출용 UI
		ExploreReward,
		// 랜덤 박스
		RandomBox,
		// 랭킹 보상 연출용 UI
		LastRank,
		// 보물 파편 보상 연출용 UI
		RewardTreasure,
		// 도착 스테이지 보상 연출용 UI
		ArriveStage,
		// 특별 상점 결제 보상 연출용 UI
		SpecialShop,
		// 스타 교환   상점 보상 연출용 UI
		StarShop,
	}

	/// <summary>
	/// Picks which of the three reward panels Show fills, and what type Initialize expects in
	/// param[2].
	/// </summary>
	public enum ShowRewardType
	{
		Item,
		Treasure,
		Friend,
	}

	GameObject titleLastRank;
	GameObject titleQuestWorld;
	GameObject titleExplore;

	GameObject btn;
	GameObject btnNormal;

	GameObject rewardFriends;
	GameObject rewardRandomBox;
	GameObject rewardItem;
	GameObject rewardTreasure;

	GameObject commentLastRank; 

	GameObject effect;

	UISprite friendsGrade;
	UILabel friendsName;
	GameObject friendMain;
	UILabel friendsLevel;
	GameObject friendUpgrade;
	UILabel friendLevelUpgrade;

	UISprite itemIcon;
	UILabel itemName;
	UILabel itemAmount;
	GameObject itemAmountStatic;

	// 보물 정보
	UITexture treasureTexture;
	UISprite treasureGrade;
	UILabel treasureName;
	GameObject treasureCountStatic;
	UILabel treasureCount;
	UILabel treasureNextInfo;

	// 보물 상자 연출시에만 필요
	UISprite randomBoxClose;
	UISprite randomBoxOpen;
	BoxCollider randomBoxCollider;
	/// <summary>
	/// Empty means no override; Show replaces the box sprites only when SetQuestWorldBoxSpriteName
	/// or SetExploreBoxSpriteName has set a name.
	/// </summary>
	string boxCloseSpriteName = string.Empty;
	string boxOpenSpriteName = string.Empty;

	GameObject effectBackLight;
	GameObject effectCoverLight;
	GameObject effectFrontParticle;

	string friendsId;
	Goods goods;
	TreasurePieceResult treasureResult;

	ShowType showType;
	ShowRewardType showRewardType;
	Transform petShopRetryButton;

	public Action onClose;
	public Func<bool> onCloseFunc;
	string petSpinProductId;
	GameObject skillTotalObj;
	GameObject skillObj;

	/// <summary>
	/// Four skill rows, built and filled in SetFriendSkill.
	/// </summary>
	FriendSkillInfo[] skillInfoList = new FriendSkillInfo[4];
	Friend friendObject;
	/// <summary>
	/// Set to true by the "character_moving" Spine event; PlayFriendAnimation resets it to false
	/// and spins until it flips, so each wait ends at the next such event.
	/// </summary>
	bool characterMoving;

	/// <summary>
	/// Animation time of the "loop_start" event; the "loop_end" event rewinds the track to this
	/// time.
	/// </summary>
	float loopStart;
	readonly int skillCountMax = 3;

	public override void Initialize(params object[] param)
	{
		base.Initialize(param);

		// A pending last-week rank reward takes priority: the params are ignored and the reward is
		// shown as an item with the LastRank title.
		if (SharedData.instance.displayLastWeekStarRanking && SharedData.instance.lastWeekStageRankReward != null)
		{
			showType = ShowType.LastRank;
			showRewardType = ShowRewardType.Item;
			goods = SharedData.instance.lastWeekStageRankReward;
		}
		else
		{
			// Expected params: [0] ShowType, [1] ShowRewardType, [2] the reward (string id or
			// FriendModel for Friend, TreasurePieceResult for Treasure, Goods otherwise), [3] an
			// optional product id string for friends, or an int for QuestWorld and ExploreReward.
			showType = (ShowType)param[0];
			showRewardType = (ShowRewardType)param[1];

			if (showRewardType == ShowRewardType.Friend)
			{
				if (param[2] is string)
				{
					friendsId = (string)param[2];
				}
				else if (param[2] is FriendModel)
				{
					FriendModel model = param[2] as FriendModel;
					if (model != null)
						friendsId = model.id;
				}

				if (param.Length > 3 && param[3] is string)
				{
					petSpinProductId = param[3] as string;
				}

				// Closes and returns before Show, so no friend panel is built without an id.
				if (string.IsNullOrEmpty(friendsId))//잘못된 아이템 항목을 받았다.
				{
					Close();
					return;
				}
			}
			else if (showRewardType == ShowRewardType.Treasure)
			{
				treasureResult = (TreasurePieceResult)param[2];
			}
			else
			{
				goods = (Goods)param[2];
			}

			if (showType == ShowType.QuestWorld)
			{
				// param[3] is unboxed as int and then converted to the reward-type enum that picks
				// the box sprites.
				QuestRewardType rewardType = (QuestRewardType)(int)param[3];
				SetQuestWorldBoxSpriteName(rewardType);
			}
			else if (showType == ShowType.ExploreReward)
			{
				FriendSlot slotId = (FriendSlot)(int)param[3];
				SetExploreBoxSpriteName(slotId);
			}
		}

		// Non-box presentations hide the box here; Show turns it back on for box presentations.
		if (!HasBoxEffect(showType, showRewardType))
			rewardRandomBox.SetActive(false);

		Show();
	}

	/// <summary>
	/// Caches child objects by hierarchy path, so these paths must match the prefab; a missing path
	/// makes Find return null and the .gameObject access throws.
	/// </summary>
	protected override void GetRefObject()
	{
		// title
		titleLastRank = transform.Find("Title/LastRank").gameObject;
		titleQuestWorld = transform.Find("Title/QuestWorld").gameObject;
		titleExplore = transform.Find("Title/Explore").gameObject;

		// button
		btn = transform.Find("Button").gameObject;
		btnNormal = btn.transform.Find("Normal").gameObject;

		rewardFriends = transform.Find("Reward/Product/Friends").gameObject;
		rewardRandomBox = transform.Find("Reward/Product/RandomBox").gameObject;
		rewardItem = transform.Find("Reward/Product/Item").gameObject;
		rewardTreasure = transform.Find("Reward/Product/Treasure").gameObject;

		commentLastRank = transform.Find("Reward/Product/RandomBox/Child/LastRank").gameObject;

		// effect
		effect = transform.Find("Reward/Effect").gameObject;

		// card(friends)
		friendsGrade = rewardFriends.transform.Find("Grade").GetComponent<UISprite>();
		friendsName = rewardFriends.transform.Find("Name").GetComponent<UILabel>();
		friendMain = rewardFriends.transform.Find("mainFriend/p").gameObject;
		friendsLevel = rewardFriends.transform.Find("mainFriend/Level").GetComponent<UILabel>();
		friendUpgrade = rewardFriends.transform.Find("upgradeFriend/p").gameObject;
		friendLevelUpgrade = rewardFriends.transform.Find("upgradeFriend/Level").GetComponent<UILabel>();

		// item
		itemIcon = rewardItem.transform.Find("Icon").GetComponent<UISprite>();
		itemName = rewardItem.transform.Find("ItemInfo/Name").GetComponent<UILabel>();
		itemAmount = rewardItem.transform.Find("ItemInfo/Amount").GetComponent<UILabel>();
		itemAmountStatic = rewardItem.transform.Find("ItemInfo/x").gameObject;

		// treasure
		treasureTexture = rewardTreasure.transform.Find("Coupon/Treasure").GetComponent<UITexture>();
		treasureGrade = rewardTreasure.transform.Find("Coupon/Grade").GetComponent<UISprite>();
		treasureName = rewardTreasure.transform.Find("ItemInfo/Name").GetComponent<UILabel>();
		treasureCountStatic = rewardTreasure.transform.Find("ItemInfo/x").gameObject;
		treasureCount = rewardTreasure.transform.Find("ItemInfo/Amount").GetComponent<UILabel>();
		treasureNextInfo = rewardTreasure.transform.Find("Desc").GetComponent<UILabel>();

		// middle
		randomBoxCollider = rewardRandomBox.transform.Find("Child/Box").GetComponent<BoxCollider>();
		randomBoxClose = rewardRandomBox.transform.Find("Child/Box/ClosedBox").GetComponent<UISprite>();
		randomBoxOpen = rewardRandomBox.transform.Find("Child/Box/OpendBox").GetComponent<UISprite>();

		effectBackLight = transform.Find("Reward/Effect/BackLight").gameObject;
		effectCoverLight = transform.Find("Reward/Effect/CoverLight").gameObject;
		effectFrontParticle = transform.Find("Reward/Effect/Particle").gameObject;
		petShopRetryButton = transform.Find("Button/RetryButton");
	}

	void Show()
	{
		// Title
		titleLastRank.SetActive(showType == ShowType.LastRank);
		titleQuestWorld.SetActive(showType == ShowType.QuestWorld);
		titleExplore.SetActive(showType == ShowType.ExploreReward);

		// Comment
		commentLastRank.SetActive(showType == ShowType.LastRank);

		// Only ExploreReward and QuestWorld load an atlas, and those are the only types that set
		// box sprite names; LastRank keeps the prefab's own box sprites.
		GameObject boundleObject = null;
		if (showType == ShowType.ExploreReward)
		{
			boundleObject = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_PET,
			"WorldPetBox");
		}
		else if (showType == ShowType.QuestWorld)
		{
			boundleObject = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.QUESTWORLD,
				"QuestWorldReward");
		}

		if (boxCloseSpriteName != string.Empty)
		{
			randomBoxClose.atlas = (boundleObject != null) ? boundleObject.GetComponent<UIAtlas>() : null;
			randomBoxClose.spriteName = boxCloseSpriteName;
			randomBoxClose.MakePixelPerfect();
		}

		if (boxOpenSpriteName != string.Empty)
		{
			randomBoxOpen.atlas = (boundleObject != null) ? boundleObject.GetComponent<UIAtlas>() : null;
			randomBoxOpen.spriteName = boxOpenSpriteName;
			randomBoxOpen.MakePixelPerfect();
		}

		if (showRewardType == ShowRewardType.Friend)
		{
			ShowFriend();
		}
		else if (showRewardType == ShowRewardType.Treasure)
		{
			if (treasureResult != null)
			{
				Treasure treasure = TreasureInspector.instance.GetTreasureByID(treasureResult.treasureId);
				treasureTexture.mainTexture = TreasureInspector.instance.GetTextureLarge(treasure.id);
				treasureTexture.MakePixelPerfect();
				// The scale is set after MakePixelPerfect, because MakePixelPerfect resizes the
				// widget to native size; the texture then shows at 75%.
				treasureTexture.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
				treasureGrade.spriteName = TreasureInspector.instance.GetGradeSpriteName(treasure.grade, false);
				treasureGrade.MakePixelPerfect();
				treasureGrade.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
				try
				{
					UISprite sprite = rewardTreasure.transform.Find("Coupon").GetComponent<UISprite>();
					// The frame sprite name comes from the grade, e.g. grade 3 gives
					// "treasure_coupon_03".
					sprite.spriteName = string.Format("treasure_coupon_0{0}", treasure.grade);
				}
				catch
				{
				}

				treasureName.text = TreasureInspector.instance.GetTreasureNameString(treasure.id);
				treasureCount.text = "1";
				// The label's existing text is used as the format template for the remaining-piece
				// count. It is shown only when pieces remain and neither a level-up nor a box
				// opening happened.
				treasureNextInfo.text = string.Format(treasureNextInfo.text, treasureResult.nextRemainPiece);
				treasureNextInfo.gameObject.SetActive(treasureResult.nextRemainPiece > 0 && !treasureResult.levelUpgrade && !treasureResult.openTreasureBox);

				// Passes name, the "x" sign and count, in that order, so they are aligned as one
				// centred group.
				ZenleTiaUtils.SetCenterOrder(new GameObject[]
				{
						treasureName.gameObject,
						treasureCountStatic.gameObject,
						treasureCount.gameObject,
				});

				// Grade 4 and above plays one open sound; lower grades play the other.
				SoundManager.instance.PlaySound(treasure.grade >= 4 ? "se_treasure_open_4" : "se_treasure_open_3");
			}
		}
		else
		{
			if (goods != null)
			{
				itemIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(goods.goodsType);
				// Localization key built from the numeric goods type, e.g. type 5 gives
				// "Text.Item.5.Name".
				itemName.text = ScriptLocalization.Get("Text.Item." + ((int)goods.goodsType).ToString() + ".Name");
				itemAmount.text = goods.amount.ToString();

				ZenleTiaUtils.SetCenterOrder(new GameObject[]
				{
						itemName.gameObject,
						itemAmountStatic.gameObject,
						itemAmount.gameObject,
				});
			}
		}

		// 펫 스핀일 경우
		if (showType == ShowType.FriendsGacha)
		{
			SetPetShopRetryButton();
		}

		// Box path: the box is shown while the OK button and effect stay off until the tap, and
		// PlayOpenEffect reverses this. Otherwise the reward panel is shown at once.
		if (HasBoxEffect(showType, showRewardType))
		{
			rewardRandomBox.SetActive(true);

			btnNormal.SetActive(false);

			effect.SetActive(false);
		}
		else
		{
			rewardItem.SetActive(showRewardType == ShowRewardType.Item);
			rewardTreasure.SetActive(showRewardType == ShowRewardType.Treasure);
			rewardFriends.SetActive(showRewardType == ShowRewardType.Friend);

			effect.SetActive(showRewardType != ShowRewardType.Friend);

			if (showRewardType != ShowRewardType.Friend)
			{
				// Item and treasure panels move the button row down to y = -315.
				btn.transform.SetLocalpositionY(-315f);
			}

			effectBackLight.GetComponent<TweenRotation360>().enabled = true;
		}

		// After the window opens, friend rewards start the animation and keep the button hidden
		// until the "buttons" Spine event; other rewards show it immediately.
		Show(() =>
		{
			if (showRewardType == ShowRewardType.Friend)
			{
				StartCoroutine(PlayFriendAnimation());
			}
			else
			{
				btn.SetActive(true);
			}
		}, false);
	}

	/// <summary>
	/// True for ExploreReward and LastRank whatever the reward, and for QuestWorld only with Item
	/// rewards; e.g. QuestWorld with a Friend reward returns false and shows the panel directly.
	/// </summary>
	bool HasBoxEffect(ShowType showType, ShowRewardType showRewardType)
	{
		switch (showType)
		{
			case ShowType.ExploreReward:
			case ShowType.LastRank:
				{
					return true;
				}
			case ShowType.QuestWorld:
				if (showRewardType == ShowRewardType.Item)
				{
					return true;
				}
				break;
		}

		return false;
	}

	/// <summary>
	/// 퀘스트 월드 상자 스프라이트 이름 정하기
	/// </summary>
	/// <param name="rewardType"></param>
	void SetQuestWorldBoxSpriteName(QuestRewardType rewardType)
	{
		switch (rewardType)
		{
			case QuestRewardType.BRONZE_BOX:
				boxCloseSpriteName = "quest_world_bronze_1";
				boxOpenSpriteName = "quest_world_bronze_2";
				break;

			case QuestRewardType.SILVER_BOX:
				boxCloseSpriteName = "quest_world_box_silver_1";
				boxOpenSpriteName = "quest_world_box_silver_2";
				break;

			case QuestRewardType.GOLD_BOX:
				boxCloseSpriteName = "quest_world_box_gold_1";
				boxOpenSpriteName = "quest_world_box_gold_2";
				break;

			// Unknown reward types fall back to the bronze box; SetExploreBoxSpriteName has no
			// default, so unmatched slots leave the names empty and the prefab sprites stay.
			default:
				boxCloseSpriteName = "quest_world_bronze_1";
				boxOpenSpriteName = "quest_world_bronze_2";
				break;
		}
	}

	/// <summary>
	/// 탐험 상자 스프라이트 이름 정하기
	/// </summary>
	/// <param name="slot"></param>
	void SetExploreBoxSpriteName(FriendSlot slot)
	{
		switch (slot)
		{
			case FriendSlot.EXPLORE_BRONZE:
				boxCloseSpriteName = "character_equip_box_bronze_01";
				boxOpenSpriteName = "character_equip_box_bronze_02";
				break;

			case FriendSlot.EXPLORE_SILVER:
				boxCloseSpriteName = "character_equip_box_silver_01";
				boxOpenSpriteName = "character_equip_box_silver_02";
				break;

			case FriendSlot.EXPLORE_GOLD:
				boxCloseSpriteName = "character_equip_box_gold_01";
				boxOpenSpriteName = "character_equip_box_gold_02";
				break;
		}
	}

	void OnGacha()
	{
		Close();
	}

	void Ok()
	{
		Close();
	}

	/// <summary>
	/// Clearing the shared flags stops a later Initialize from showing the rank reward again.
	/// </summary>
	void Close()
	{
		if (SharedData.instance.displayLastWeekStarRanking)
			SharedData.instance.displayLastWeekStarRanking = false;

		if (SharedData.instance.lastWeekStageRankReward != null)
			SharedData.instance.lastWeekStageRankReward = null;

		SceneManager.instance.onPlayAnim = false;

		// When onCloseFunc returns false the layer stays open.
		if (onCloseFunc != null)
		{
			if (onCloseFunc())
			{
				SceneManager.instance.HideLayer(onClose);
			}
			else
			{
				Debug.LogError("cc");
			}
		}
		else
		{
			SceneManager.instance.HideLayer(onClose);
		}
	}

	void OnClickBox()
	{
		// The collider is turned off first, so a second tap cannot start another open coroutine.
		randomBoxCollider.enabled = false;

		StartCoroutine(PlayOpenEffect());
	}

	IEnumerator PlayOpenEffect()
	{
		SoundManager.instance.PlaySound("se_random_box");

		effectFrontParticle.SetActive(true);
		effect.SetActive(true);
		effectBackLight.GetComponent<TweenRotation360>().enabled = true;

		// The 0.3 s delay lets the light and particles start before the box is replaced by the
		// reward panel.
		yield return new WaitForSeconds(0.3f);

		rewardRandomBox.SetActive(false);
		rewardFriends.SetActive(false);
		rewardItem.SetActive(showRewardType == ShowRewardType.Item);
		rewardTreasure.SetActive(showRewardType == ShowRewardType.Treasure);

		btnNormal.SetActive(true);
	}

	/// <summary>
	/// Clones the skill template four times, 40 units apart (y = 60, 20, -20, -60), then fills each
	/// row. A slot with a real skill gets it, the first empty slot gets the product skill, and any
	/// later empty slots are hidden. E.g. a pet with two skills gives rows 0 and 1 as skills, row 2
	/// as product and row 3 hidden.
	/// </summary>
	void SetFriendSkill()
	{
		Pet pet = PetInspector.instance.GetPetInfo(friendsId, true);

		if (pet == null)
		{
			return;
		}

		skillTotalObj = transform.Find("Reward/Product/Friends/FriendSkill").gameObject;
		skillObj = transform.Find("Reward/Product/Friends/FriendSkill/SkillObj").gameObject;

		for (int i = 0; i < skillInfoList.Length; i++)
		{
			FriendSkillInfo skillInfo = Instantiate(skillObj).AddComponent<FriendSkillInfo>();
			skillInfo.name = "Skill" + i;
			skillInfo.gameObject.transform.parent = skillObj.transform.parent;
			skillInfo.gameObject.transform.localScale = Vector3.one;
			skillInfo.gameObject.transform.localPosition = new Vector3(0, 60 - (i * 40), 0);
			skillInfoList[i] = skillInfo;
		}

		// The template is destroyed after cloning, so this method builds the rows only once.
		Destroy(skillObj);

		bool productCheck = false;
		for (int i = 0; i < skillInfoList.Length; i++)
		{
			// The length check covers pets with fewer than four skill entries.
			if (i < pet.petSkills.Length && pet.petSkills[i].skillType != FRIEND_SKILL_TYPE.NONE)
			{
				skillInfoList[i].InitNormalSkill(pet.friendId, i, pet.petSkills[i], -1);
			}
			else
			{
				if (productCheck == false)
				{
					skillInfoList[i].InitProductSkill(pet.friendId, null);
					productCheck = true;

				}
				else
				{
					skillInfoList[i].gameObject.SetActive(false);
				}
			}
		}

	}

	void ShowFriend()
	{
		// The level is read as already including this reward: the upgrade copy later shows level
		// minus one, and the main card ends on the current level.
		bool isNew = !PetInspector.instance.HasPet(friendsId) || PetInspector.instance.GetLevel(friendsId) <= 1;

		// The model is built under friendMain, which is hidden until PlayFriendAnimation activates
		// it.
		friendObject = Friend.Create(friendsId, friendMain, null);
		if (friendObject)
		{
			friendObject.SetSortingLayer(SortingLayerName);
			// The main model sorts one step above the upgrade copy (+5 against +4), so it draws in
			// front when they overlap.
			friendObject.SetSortingOrder(SortingOrderMax + 5);
			friendObject.ChangePivotPoint(false);

			friendMain.SetActive(false);
		}

		SetFriendSkill();

		Pet p = PetInspector.instance.GetPetInfo(friendsId, true);
		// Starts at LV.1; for upgrades PlayFriendAnimation later writes the current level.
		friendsLevel.text = "LV.1";
		friendsName.text = p.name;
		friendsGrade.spriteName = PetInspector.instance.GetGradeSpriteName(friendsId, true);
		friendsGrade.MakePixelPerfect();

		if (!isNew)
		{
			Friend upgrade = Friend.Create(friendsId, friendUpgrade, null);
			if (upgrade)
			{
				upgrade.SetSortingLayer(SortingLayerName);
				upgrade.SetSortingOrder(SortingOrderMax + 4);
				upgrade.ChangePivotPoint(false);

				friendUpgrade.SetActive(false);

				friendLevelUpgrade.text = "LV." + (PetInspector.instance.GetLevel(friendsId) - 1);
			}
		}

		btn.SetActive(false);
	}

	/// <summary>
	/// Recomputes isNew with the same rule as ShowFriend, so the Spine clip ("new" or "upgrade")
	/// matches the objects ShowFriend built.
	/// </summary>
	IEnumerator PlayFriendAnimation()
	{
		bool isNew = !PetInspector.instance.HasPet(friendsId) || PetInspector.instance.GetLevel(friendsId) <= 1;

		SkeletonAnimation spine = rewardFriends.transform.FindChild("spine").GetComponent<SkeletonAnimation>();

		// Waits frame by frame until the Spine state exists before subscribing to it.
		while (spine.state == null)
		{
			yield return null;
		}

		// Subscribes before SetAnimation so events from the clip's start are not missed.
		spine.state.Event += Spine_Event;
		spine.state.SetAnimation(0, isNew ? "new" : "upgrade", false);

		friendMain.SetActive(true);
		friendMain.GetComponent<TweenScale>().Play(true);

		yield return null;

		// Upgrade sequence, paced by three "character_moving" events: split the old and new copies
		// to x = ±140, start the position tweens, then remove the right copy and switch the level
		// label.
		if (!isNew)
		{
			SoundManager.instance.PlaySound("se_friends_upgrade");
			characterMoving = false;
			while (!characterMoving)
			{
				yield return null;
			}

			GameObject left = friendMain.transform.parent.gameObject;
			GameObject right = friendUpgrade.transform.parent.gameObject;
			friendUpgrade.SetActive(true);
			friendLevelUpgrade.gameObject.SetActive(true);

			SpringPosition s1 = SpringPosition.Begin(left, new Vector3(-140, 0, 0), 18);
			SpringPosition s2 = SpringPosition.Begin(right, new Vector3(140, 0, 0), 18);

			characterMoving = false;
			while (!characterMoving)
			{
				yield return null;
			}

			// The springs are destroyed so they do not keep pulling against the TweenPosition that
			// plays next.
			Destroy(s1);
			Destroy(s2);

			left.GetComponent<TweenPosition>().Play(true);
			right.GetComponent<TweenPosition>().Play(true);

			yield return new WaitForSeconds(0.4f);

			characterMoving = false;
			while (!characterMoving)
			{
				yield return null;
			}

			Destroy(right);

			// The label is hidden while it changes to the new level; the
			// "sfx_upgrade_badge/levelup" event shows it again.
			friendsLevel.gameObject.SetActive(false);
			friendsLevel.text = "LV." + PetInspector.instance.GetLevel(friendsId);

			yield return new WaitForSeconds(0.2f);

			rewardFriends.transform.FindChild("particle_upgrade").gameObject.SetActive(true);

			friendMain.GetComponent<TweenPosition>().Play(true);
		}
	}

	/// <summary>
	/// Maps Spine event names from the friend animation to UI steps; names must match the
	/// skeleton's events exactly.
	/// </summary>
	void Spine_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		Debug.LogError(e.Data.Name);
		switch (e.Data.Name)
		{
			case "loop_start":
				rewardFriends.transform.FindChild("particle_new").gameObject.SetActive(true);
				loopStart = e.Time;
				break;

			case "loop_end":
				// Rewinding to loopStart repeats the section between the two events for as long as
				// this animation plays.
				state.GetCurrent(trackIndex).Time = loopStart;
				break;

			case "buttons":
				btn.SetActive(true);
				break;

			case "sfx_new_badge":
				if (friendObject)
					friendObject.DoAction(0f);
				break;

			case "friends_ expand":
				friendsName.gameObject.SetActive(true);
				friendsGrade.gameObject.SetActive(true);
				friendsLevel.gameObject.SetActive(true);
				skillTotalObj.SetActive(true);
				break;

			case "character_moving":
				characterMoving = true;
				break;

			case "sfx_upgrade_badge/levelup":
				rewardFriends.transform.FindChild("particle").GetComponent<ParticleSystem>().Play();
				friendMain.transform.parent.FindChild("spine_level").gameObject.SetActive(true);
				friendsLevel.gameObject.SetActive(true);
				break;
		}
	}

	/// <summary>
	/// Sets up the retry button: the current product id decides the premium or normal variant, the
	/// matching product must exist in SharedData.products, and the button then shows either a
	/// coupon label or the price with sale and rate-up badges.
	/// </summary>
	void SetPetShopRetryButton()
	{
		User user = LineGameManager.instance.GetUser();

		if (user == null || string.IsNullOrEmpty(petSpinProductId))
			return;

		Zentazo.Logger.LogError(petSpinProductId);

		// Premium when the current id is either of two ids; the retry always uses one fixed id for
		// each variant.
		bool premium = petSpinProductId == "TP001" || petSpinProductId == "TP004";
		bool hasCoupon = user.GetOwnItemCount(premium ? ItemsType.PREMIUM_FRIEND_SPIN_COUPON : ItemsType.NORMAL_FRIEND_SPIN_COUPON) > 0;
		string productId = premium ? "TP004" : "TP003";
		Zenletia.Model.Product product = SharedData.instance.products.ContainsKey(productId) ? SharedData.instance.products[productId] : null;
		if (product == null)
			return;
		Transform button = petShopRetryButton.FindChild(premium ? "Premium" : "Normal");
		foreach (Transform child in petShopRetryButton)
		{
			child.gameObject.SetActive(child == button);
		}

		Transform coupon = button.FindChild("Coupon");
		Transform cost = button.FindChild("Cost");

		coupon.gameObject.SetActive(hasCoupon);
		cost.gameObject.SetActive(!hasCoupon);

		if (hasCoupon)
		{
			coupon.FindChild("Text").GetComponent<UILabel>().text = string.Format(ScriptLocalization.Get("Text.Button.UseCoupon"), 1);
		}
		else
		{
			int changeCost = (int)product.salePrice;
			cost.FindChild("Price").GetComponent<UILabel>().text = "x" + changeCost;

			bool hasSale = product.discountRate > 0;
			button.FindChild("Events/Sale").gameObject.SetActive(hasSale);
			button.FindChild("Events/Sale/Rate").GetComponent<UILabel>().text = product.discountRate + "%";
			// The rate-up badge needs a premium retry plus an event object that exists, has time
			// left, is active and reports IsOK.
			bool showPremiumSummonEvent = premium && SharedData.instance.premiumFriendSummonEvent != null && SharedData.instance.premiumFriendSummonEvent.remainSeconds > 0 && SharedData.instance.premiumFriendSummonEvent.active && SharedData.instance.premiumFriendSummonEvent.IsOK;
			button.FindChild("Events/RateUp").gameObject.SetActive(showPremiumSummonEvent);
		}

		petShopRetryButton.gameObject.SetActive(true);
		// The grid is repositioned and recentered because the retry button changes the button row.
		btn.GetComponent<UIGrid>().Reposition();
		btn.GetComponent<CenterAlign>().RecenterOnUpdate = true;
	}

	/// <summary>
	/// Repeats the checks of SetPetShopRetryButton. Close runs before the currency check, so a
	/// shortfall leaves this popup closed and shows a confirm popup that opens the shop.
	/// </summary>
	void Retry()
	{
		User user = LineGameManager.instance.GetUser();

		if (user == null || string.IsNullOrEmpty(petSpinProductId))
			return;

		bool premium = petSpinProductId == "TP001" || petSpinProductId == "TP004";
		bool hasCoupon = user.GetOwnItemCount(premium ? ItemsType.PREMIUM_FRIEND_SPIN_COUPON : ItemsType.NORMAL_FRIEND_SPIN_COUPON) > 0;
		string productId = premium ? "TP004" : "TP003";
		Zenletia.Model.Product product = SharedData.instance.products.ContainsKey(productId) ? SharedData.instance.products[productId] : null;
		if (product == null)
			return;
		int changeCost = (int)product.salePrice;

		Close();

		switch (product.purchaseMethod)
		{
			case PurchaseMethod.COIN:
				// A coupon skips the cost check; e.g. cost 300, 250 coins and no coupon shows the
				// shortage popup. Purchase methods other than COIN and DIAMOND skip the check.
				if (!hasCoupon && user.totalCoin < changeCost)
				{
					// 코인 부족.
					SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, ScriptLocalization.Get("Text.CoinLack"), UIWidget.Pivot.Center,
						() =>
						{
							SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.NONE, ProductGroup.COIN);
						}, null);
					return;
				}
				break;
			case PurchaseMethod.DIAMOND:
				if (!hasCoupon && user.totalDiamond < changeCost)
				{
					// 보석 부족.
					SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, ScriptLocalization.Get("Text.DiamondLack"), UIWidget.Pivot.Center,
						() =>
						{
							SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.NONE, ProductGroup.DIAMOND);
						}, null);
					return;
				}
				break;
		}

		// Tells FriendsMaxLayer whether every pet in the chosen pool is already at maximum level.
		bool petCollection = ZenleTiaUtils.IsUserOwnedAllPetMaxiumLevel(premium ? "premiumPetNums" : "normalPetNums");
		FriendsMaxLayer layer = (FriendsMaxLayer)SceneManager.instance.ShowLayer("FriendsMaxLayer", SceneManager.HidePrevLayerType.NONE, productId, petCollection);
		PetShopLayer petShopLayer = SceneManager.instance.GetWindowBase<PetShopLayer>();
		if (petShopLayer)
		{
			// Forwards the gacha result to the pet shop only if that layer is open.
			layer.onGacahCallback = petShopLayer.OnGachaCallback;
		}
	}
}
