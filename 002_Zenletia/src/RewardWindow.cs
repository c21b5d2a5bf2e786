/*
 * Queues reward presentations and plays them one at a time inside a window. Callers pass a source
 * and a reward to InitializeWindow. ProcessReward then builds a source prefab and a reward prefab
 * for each new entry, and may append follow-up entries. Show runs cShow, which dequeues entries
 * and plays their animations. Each Ok click in OnClickCloseReward moves the sequence on: it first
 * reveals the current reward object, then the next queued entry, then closes. For pet shop rewards
 * the retry button is set up to reopen a pet spin purchase.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

using I2.Loc;
using ZenleTia.Extensions;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;

public class RewardWindow : WindowBase
{
	/// <summary>
	/// One queued presentation holds the source kind and its data, the reward data, the prefab
	/// instances built for them, and whether the reward object has already been played.
	/// </summary>
	public class RewardDisplayInfo
	{
		public RewardFrom from;
		public object rewardFrom;
		public object reward;
		public RewardType rewardType;
		public IRewardFrom rewardFromInstance;
		public IRewardObject rewardObjectInstance;
		/// <summary>
		/// Set once the reward object's Show has started. cShow and OnClickCloseReward use it to
		/// decide whether to reveal the reward or move on to the next entry.
		/// </summary>
		public bool shownReward;

		public RewardDisplayInfo(RewardFrom from, object rewardFrom, object reward)
		{
			this.from = from;
			this.rewardFrom = rewardFrom;
			this.reward = reward;
		}
	}

	/// <summary>
	/// Maps a source kind to its prefab in the WORLD_REWARD bundle. Sources not listed here, such
	/// as StarShop or PetShop, get no source animation.
	/// </summary>
	Dictionary<RewardFrom, string> rewardFrom_PrefabNames = new Dictionary<RewardFrom, string>
	{
		// 획득 경로
		{RewardFrom.TreasureBox, 	"RewardFrom_TreasureBox"},
		{RewardFrom.TreasureUnlock,		"RewardFrom_TreasureUnlock"},
		{RewardFrom.TreasureUpgrade,	"RewardFrom_TreasureUpgrade"},
		{RewardFrom.ArriveStage,	"RewardFrom_StageArrive"},
		{RewardFrom.StageRank,		"RewardFrom_StageRank"},
		{RewardFrom.Box,			"RewardFrom_Box"},
	};
	
	/// <summary>
	/// Maps the kind chosen by InitializeReward to its prefab. RewardType.None has no entry, so a
	/// reward that is not recognized gets no reward object.
	/// </summary>
	Dictionary<RewardType, string> rewardObject_PrefabNames = new Dictionary<RewardType, string>
	{
		// 보상 연출
		{RewardType.Coupon,	"Reward_Coupon"},
		{RewardType.Goods,	"Reward_Item"},
		{RewardType.Friend,	"Reward_Friend"},
	};

	/// <summary>
	/// These are flags, so ShowButtons can show several buttons at once; for example, Ok |
	/// RetryPetSpin is 3.
	/// </summary>
	[Flags]
	public enum RewardWindowButton
	{
		None = 0,
		Ok = 1,
		RetryPetSpin = 2,
	}

	public enum RewardFrom
	{
		None = 0,						// 없음
		TreasureBox = 1,				// 커플 정보 획득 보드
		ArriveStage = 2,				// 단계 도착 보드
		StageRank = 3,					// 단계 랭킹 보상
		StarShop = 4,					// 별 상점
		SpecialShop = 5,				// 스페셜 상점
		PetShop = 6,					// 펫 상점
		Box = 7,						// 상자 3성 ~ 5성 보너스
		TreasureUnlock = 8,				// 신규 커플 정보 획득
		TreasureUpgrade = 9,			// 커플 정보 등급 업
		ItemGacha = 10,					// 상자(아이템) 뽑기
		BlockCollectEvent = 11,			//조각수집온 보드판게임(Special Gacha 띄워줌.)
	}

	public enum RewardType
	{
		None = 0,
		Coupon = 1,			// 쿠폰
		Goods = 2,			// 쥬얼, 코인
		Friend = 3,			// 캐릭터
	}

	public enum BoxType
	{
		None = 0,

		ExplorerBronze = 1,
		ExplorerSilver = 2,
		ExplorerGold = 3,

		QuestBronze = 4,
		QuestSilver = 5,
		QuestGold = 6,

		Popup = 7,
		ANNIVERSARY = 8,
		EVENT = 9,
		ATTENDANCE = 10,
	}
	


	/// <summary>
	/// GetRefObject fills this with the Ok and RetryPetSpin objects. Closeable and ShowButtons read
	/// it, so GetRefObject must have run first.
	/// </summary>
	private Dictionary<RewardWindowButton, GameObject> buttons = new Dictionary<RewardWindowButton, GameObject>();

	/// <summary>
	/// Queues a new entry and prepares its prefabs at once. Nothing is shown until Show starts
	/// cShow.
	/// </summary>
	public void InitializeWindow(RewardFrom from, object rewardFrom, object reward)
	{
		currentRewardInfo = new RewardDisplayInfo(from, rewardFrom, reward);
		rewards.Add(currentRewardInfo);
		ProcessReward();
	}

	public override void Initialize(params object[] param)
	{
		base.Initialize(param);
		Show(null, false);
	}

	protected override void GetRefObject()
	{
		base.GetRefObject();
		touch = transform.FindChild("touch").gameObject;
		// Adding or overwriting lets a repeated GetRefObject call rebind to the current children
		// instead of throwing on a duplicate key.
		if (!buttons.ContainsKey(RewardWindowButton.Ok))
		{
			buttons.Add(RewardWindowButton.Ok, transform.FindChild("buttons/ok").gameObject);
		}
		else
		{
			buttons[RewardWindowButton.Ok] = transform.FindChild("buttons/ok").gameObject;
		}
		if (!buttons.ContainsKey(RewardWindowButton.RetryPetSpin))
		{
			buttons.Add(RewardWindowButton.RetryPetSpin, transform.FindChild("buttons/retry").gameObject);
		}
		else
		{
			buttons[RewardWindowButton.RetryPetSpin] = transform.FindChild("buttons/retry").gameObject;
		}
	}
	
	public void Show()
	{
		StartCoroutine(cShow());
	}

	public void HidePrevReward()
	{
		// Destroys the previous entry's source object but only hides its reward object, which
		// stays referenced in prevRewardInfo.
		if (prevRewardInfo != null && prevRewardInfo.rewardFromInstance != null)
		{
			prevRewardInfo.rewardFromInstance.Destroy();
			prevRewardInfo.rewardFromInstance = null;
		}

		if (prevRewardInfo != null && prevRewardInfo.rewardObjectInstance != null)
		{
			prevRewardInfo.rewardObjectInstance.Hide();
		}
	}

	public RewardDisplayInfo CurrentInfo
	{
		get { return currentRewardInfo; }
	}

	/// <summary>
	/// Starts at the newest entry and re-reads rewards.Count on every pass, so entries appended
	/// inside the loop are prepared too. For example, a TreasurePieceResult that both opens the box
	/// and upgrades appends two entries: the count goes from 1 to 3, and indices 1 and 2 are
	/// prepared in the same call. Those follow-ups carry a friend or goods reward, so they append
	/// nothing further.
	/// </summary>
	private void ProcessReward()
	{
		for (int i = rewards.Count - 1; i < rewards.Count; i++)
		{
			RewardDisplayInfo rd = rewards[i];
			if (rd.from != RewardFrom.None)
			{
				InitizlieRewardFrom(rd);
			}
			if (rd.reward != null)
			{
				InitializeReward(rd);
			}

			// Initialize may return another instance or null, so its result replaces the stored
			// reference. A null result leaves the entry without that part.
			if (rd.rewardFromInstance != null)
			{
				rd.rewardFromInstance = rd.rewardFromInstance.Initialize(this, rd.rewardFrom);
			}
			if (rd.rewardObjectInstance != null)
			{
				rd.rewardObjectInstance = rd.rewardObjectInstance.Initialize(this, rd.reward);
			}
			if (rd.reward != null && rd.reward is TreasurePieceResult)
			{
				var piece = rd.reward as TreasurePieceResult;
				if (piece.openTreasureBox)
				{
					// The follow-up reward is the friend when it has a non-empty id and the goods
					// otherwise, which matches how InitializeReward classifies them.
					rewards.Add(new RewardDisplayInfo(RewardFrom.TreasureUnlock, piece, (piece.rewardFriend != null && !string.IsNullOrEmpty(piece.rewardFriend.id)) ? (object)piece.rewardFriend : (object)piece.rewardGood));
				}
				if (piece.levelUpgrade)
				{
					rewards.Add(new RewardDisplayInfo(RewardFrom.TreasureUpgrade, piece, (piece.rewardFriend != null && !string.IsNullOrEmpty(piece.rewardFriend.id)) ? (object)piece.rewardFriend : (object)piece.rewardGood));
				}
			}

			// Only pet shop entries whose source data is a product id string set up the retry
			// button.
			if (rd.from == RewardFrom.PetShop && rd.rewardFrom is string)
			{
				petSpinProductId = rd.rewardFrom as string;
				SetPetShopRetryButton();
			}
		}
	}

	/// <summary>
	/// Takes the oldest queued entry. If the current one was already revealed, its source object is
	/// destroyed and it becomes prevRewardInfo. The new entry plays its source animation if it has
	/// one, leaving its reward object for a later Ok click. Otherwise it plays the reward object
	/// directly. An empty queue closes the window.
	/// </summary>
	IEnumerator cShow()
	{
		if (rewards.Count > 0)
		{
			if (currentRewardInfo != null && currentRewardInfo.shownReward)
			{
				if (currentRewardInfo.rewardFromInstance != null)
				{
					currentRewardInfo.rewardFromInstance.Destroy();
					currentRewardInfo.rewardFromInstance = null;
				}
				prevRewardInfo = currentRewardInfo;
			}
			currentRewardInfo = rewards[0];
			rewards.RemoveAt(0);

			if (currentRewardInfo.rewardFromInstance != null)
			{
				yield return StartCoroutine(currentRewardInfo.rewardFromInstance.Show());
			}
			else if (currentRewardInfo.rewardObjectInstance != null)
			{
				currentRewardInfo.shownReward = true;
				yield return StartCoroutine(currentRewardInfo.rewardObjectInstance.Show());
			}
		}
		else
		{
			Close();
		}
	}

	/// <summary>
	/// When onCloseFunc is set, its result decides whether the layer is hidden, and false keeps the
	/// window open. onClose is handed to HideLayer either way.
	/// </summary>
	private void Close()
	{
		if (onCloseFunc != null)
		{
			if (onCloseFunc())
			{
				SceneManager.instance.HideLayer(onClose);
			}
		}
		else
		{
			SceneManager.instance.HideLayer(onClose);
		}
	}

	#region OnClickTouch

	public delegate void OnClickTouchDelegate();		// 터치 시 카드 뒤집히게 하는 함수
	public OnClickTouchDelegate OnClickTouch;
	/// <summary>
	/// Passes a touch to OnClickTouch only while the touch area is active in the hierarchy, and
	/// plays a select sound first.
	/// </summary>
	private void OnClickBox()
	{
		if (touch.activeInHierarchy && OnClickTouch != null)
		{
			AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_select_button");
			OnClickTouch();
		}
	}

	#endregion

	#region OnClickCloseReward

	public override bool Closeable
	{
		// Closing is allowed only while the Ok button is active and UI events are not globally
		// ignored.
		get { return !UICamera.ignoreAllEvents && buttons[RewardWindowButton.Ok].activeSelf; }
	}

	public override void CloseByButton()
	{
		OnClickCloseReward();
	}

	private GameObject touch;
	private List<RewardDisplayInfo> rewards = new List<RewardDisplayInfo>();
	private RewardDisplayInfo prevRewardInfo = null;
	private RewardDisplayInfo currentRewardInfo = null;

	/// <summary>
	/// Blocks a second click from being handled until ShowButtons resets it along with the next set
	/// of buttons.
	/// </summary>
	private bool buttonClicked = false;

	public Action onClose = null;
	public Func<bool> onCloseFunc = null;

	private string petSpinProductId = null;
	
	public void ShowTouch(bool visible = true)
	{
		touch.SetActive(visible);
	}

	public void SetButtonPosition(float y)
	{
		Transform _buttons = transform.FindChild("buttons");
		if (_buttons)
		{
			_buttons.SetLocalpositionY(y);
		}
	}

	/// <summary>
	/// Each known button is active exactly when its flag is set in btns. For example, Ok alone
	/// activates buttons/ok and deactivates buttons/retry. None hides the whole container; any
	/// other value repositions the grid and recenters it.
	/// </summary>
	public void ShowButtons(RewardWindowButton btns)
	{
		RewardWindowButton[] btypes = (RewardWindowButton[])Enum.GetValues(typeof(RewardWindowButton));
		foreach (var btype in btypes)
		{
			if (buttons.ContainsKey(btype))
			{
				buttons[btype].SetActive((btns & btype) == btype);
			}
		}
		Transform _buttons = transform.FindChild("buttons");
		if (btns == RewardWindowButton.None)
		{
			_buttons.gameObject.SetActive(false);
		}
		else
		{
			_buttons.GetComponent<UIGrid>().Reposition();
			_buttons.GetComponent<CenterAlign>().RecenterOnUpdate = true;
			_buttons.gameObject.SetActive(true);
		}
		buttonClicked = false;
	}

	/// <summary>
	/// Each click moves one step. If the current reward object has not played, it hides the source
	/// and reveals the reward. Otherwise it shows the next queued entry, and with an empty queue it
	/// closes. Buttons are hidden while animating; Reward_Coupon.Show, for instance, shows Ok
	/// again.
	/// </summary>
	private void OnClickCloseReward()
	{
		if (buttonClicked) return;
		buttonClicked = true;

		if (currentRewardInfo.rewardObjectInstance != null && !currentRewardInfo.shownReward)
		{
			if (currentRewardInfo.rewardFromInstance != null)
			{
				currentRewardInfo.rewardFromInstance.Hide();
			}
			ShowButtons(RewardWindowButton.None);
			StartCoroutine(currentRewardInfo.rewardObjectInstance.Show());
			currentRewardInfo.shownReward = true;
		}
		else if (rewards.Count > 0)
		{
			ShowButtons(RewardWindowButton.None);
			StartCoroutine(cShow());
		}
		else
		{
			Close();
		}
	}

	/// <summary>
	/// Rebuilds the spin purchase from petSpinProductId. TP001 and TP004 count as premium and retry
	/// with TP004; any other id retries with TP003. The window closes before either follow-up
	/// screen appears.
	/// </summary>
	private void OnClickRetry()
	{
		User user = LineGameManager.instance.GetUser();
		if (user == null || string.IsNullOrEmpty(petSpinProductId))
		{
			return;
		}
		bool premium = petSpinProductId == "TP001" || petSpinProductId == "TP004";
		bool hasCoupon = user.GetOwnItemCount(premium ? ItemsType.PREMIUM_FRIEND_SPIN_COUPON : ItemsType.NORMAL_FRIEND_SPIN_COUPON) > 0;

		string pid = premium ? "TP004" : "TP003";
		Product product = AlwaysOnMonoBehaviour<SharedData>.instance.products.ContainsKey(pid) ? AlwaysOnMonoBehaviour<SharedData>.instance.products[pid] : null;
		if (product == null)
		{
			return;
		}
		int price = (int)product.salePrice;

		Close();
		// With no spin coupon owned, a price above the user's coin or diamond balance for that
		// purchase method shows a shortage confirmation, which opens the matching shop group.
		if (!hasCoupon && (product.purchaseMethod == PurchaseMethod.COIN && user.totalCoin < price || product.purchaseMethod == PurchaseMethod.DIAMOND && user.totalDiamond < price))
		{
			SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE
				, product.purchaseMethod == PurchaseMethod.COIN ? ScriptLocalization.Get("Text.CoinLack") : ScriptLocalization.Get("Text.DiamondLack"), UIWidget.Pivot.Center,
				delegate ()
				{
					SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.NONE, product.purchaseMethod == PurchaseMethod.COIN ? ProductGroup.COIN : ProductGroup.DIAMOND);
				}, null);
		}
		else
		{
			// Otherwise this opens FriendsMaxLayer with the product id and whether every pet of
			// that tier is at max level. If a pet shop layer is open, its gacha callback is wired
			// to it.
			bool allMaxLevel = ZenleTiaUtils.IsUserOwnedAllPetMaxiumLevel(premium ? "premiumPetNums" : "normalPetNums");
			FriendsMaxLayer friendMaxLayer = (FriendsMaxLayer)SceneManager.instance.ShowLayer("FriendsMaxLayer", SceneManager.HidePrevLayerType.NONE, pid, allMaxLevel);
			Zenletia.World.PetShopLayer petShopLayer = SceneManager.instance.GetWindowBase<Zenletia.World.PetShopLayer>();
			if (petShopLayer)
			{
				friendMaxLayer.onGacahCallback = new Action(petShopLayer.OnGachaCallback);
			}
		}
	}

	#endregion

	public void HideRewardFrom()
	{
		if (currentRewardInfo != null && currentRewardInfo.rewardFromInstance != null)
		{
			currentRewardInfo.rewardFromInstance.Hide();
		}
	}

	public void ShowReward(bool visible = true)
	{
		if (currentRewardInfo != null && currentRewardInfo.rewardObjectInstance != null)
		{
			currentRewardInfo.shownReward = true;
			StartCoroutine(currentRewardInfo.rewardObjectInstance.Show());
		}
	}

	/// <summary>
	/// Instantiates the source prefab under this window and keeps it inactive until its Show runs.
	/// An unmapped source leaves rewardFromInstance null.
	/// </summary>
	private void InitizlieRewardFrom(RewardDisplayInfo rd)
	{
		if (rewardFrom_PrefabNames.ContainsKey(rd.from))
		{
			GameObject go = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.WORLD_REWARD, rewardFrom_PrefabNames[rd.from], gameObject);
			if (go)
			{
				rd.rewardFromInstance = go.GetComponent<IRewardFrom>();
				go.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Classifies the reward by its runtime type. A TreasurePieceResult is Coupon, Goods whose
	/// goodsType is not NONE is Goods, and a FriendModel with an id or a non-empty string is
	/// Friend. Anything else stays None and gets no prefab. rewardType is set only when
	/// instantiation succeeds.
	/// </summary>
	private void InitializeReward(RewardDisplayInfo rd)
	{
		RewardType type = RewardType.None;

		if (rd.reward == null)
		{
			return;
		}

		if (rd.reward is TreasurePieceResult)
		{
			type = RewardType.Coupon;
		}
		else if (rd.reward is Goods && ((Goods)rd.reward).goodsType != GoodsType.NONE)
		{
			type = RewardType.Goods;
		}
		else if (rd.reward is FriendModel && !string.IsNullOrEmpty(((FriendModel)rd.reward).id))
		{
			type = RewardType.Friend;
		}
		else if (rd.reward is string && !string.IsNullOrEmpty((string)rd.reward))
		{
			type = RewardType.Friend;
		}

		if (rewardObject_PrefabNames.ContainsKey(type))
		{
			GameObject go = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.WORLD_REWARD, rewardObject_PrefabNames[type], gameObject);
			if (go)
			{
				rd.rewardType = type;
				rd.rewardObjectInstance = go.GetComponent<IRewardObject>();
				go.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Without a user or product id, every retry child is hidden. Otherwise only the Premium or
	/// Normal child for the tier stays active. It shows the coupon when the user owns a spin coupon
	/// and the cost otherwise.
	/// </summary>
	private void SetPetShopRetryButton()
	{
		User user = LineGameManager.instance.GetUser();
		Transform _retry = transform.FindChild("buttons/retry");
		if (user == null || string.IsNullOrEmpty(petSpinProductId))
		{
			foreach (Transform tr in _retry)
			{
				tr.gameObject.SetActive(false);
			}
			return;
		}
		bool premium = petSpinProductId == "TP001" || petSpinProductId == "TP004";
		bool hasCoupon = user.GetOwnItemCount(premium ? ItemsType.PREMIUM_FRIEND_SPIN_COUPON : ItemsType.NORMAL_FRIEND_SPIN_COUPON) > 0;
		string pid = premium ? "TP004" : "TP003";
		Product product = AlwaysOnMonoBehaviour<SharedData>.instance.products.ContainsKey(pid) ? AlwaysOnMonoBehaviour<SharedData>.instance.products[pid] : null;
		if (product == null)
		{
			return;
		}
		Transform current = _retry.FindChild(premium ? "Premium" : "Normal");
		foreach (Transform tr in _retry)
		{
			tr.gameObject.SetActive(tr == current);
		}
		Transform _coupon = current.FindChild("Coupon");
		Transform _cost = current.FindChild("Cost");
		_coupon.gameObject.SetActive(hasCoupon);
		_cost.gameObject.SetActive(!hasCoupon);
		if (!hasCoupon)
		{
			int price = (int)product.salePrice;
			Transform _price = _cost.FindChild("Price");
			_price.GetComponent<UILabel>().text = price.ToString();
			_cost.GetComponent<CenterAlign>().RecenterOnUpdate = true;
			// A positive discountRate shows the original price next to the sale price and turns on
			// the Events/Sale badge; a rate of 20, for example, is shown as "20%".
			bool sale = product.discountRate > 0;
			Transform _priceSale = _cost.FindChild("PriceSale");
			if (_priceSale)
			{
				_priceSale.GetComponent<UILabel>().text = product.originalPrice.ToString();
				_priceSale.FindChild("Sale").GetComponent<UILabel>().text = price.ToString();
				_priceSale.gameObject.SetActive(sale);
				_price.gameObject.SetActive(!sale);
			}
			current.FindChild("Events/Sale").gameObject.SetActive(sale);
			current.FindChild("Events/Sale/Rate").GetComponent<UILabel>().text = product.discountRate.ToString() + "%";
		}
	}
}
