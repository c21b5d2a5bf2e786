/*
 * Shows the time-over offer: one or two time-extension products with a ten-second countdown, after
 * which the game ends. Initialize reads the boss flag, fetches child references, loads products
 * keyed by goods type, fills in prices, coupons, bundles or boss health, builds the special-icon
 * row and starts the timer. Update advances the gauge and the digits. Expiry or a failed step
 * calls Close, whose closing sequence ends in BoardController.GameOver. A purchase goes through
 * SelectItem, an API request and SuccessCallback, which resumes the board. actionFired lets only
 * the first action win over later taps and over timer expiry.
 */
using UnityEngine;
using System.Collections;
using Zenletia.Support;
using Zenletia.Model;
using System.Collections.Generic;
using Zenletia.Common;

namespace Zenletia.Game {
	public class TimeOverLayer : WindowBase {
		/// <summary>
		/// Countdown length in seconds. SuccessCallback also uses it as the seconds a 10-type
		/// extension adds.
		/// </summary>
		private const int TimeLimit = 10;

		public UISprite timeGauge;
		public UILabel myGem;
		public GameObject[] timeExtendItem1;
		public GameObject[] timeExtendItem2;
		public UILabel[] itemNormalPrice;
		public UILabel[] itemSalePrice;
		public UILabel[] itemSaleOriginalPrice;
		public UILabel[] itemSaleRate;
		public UISprite[] bundleItemIcon;
		public UILabel[] bundleItemAmount;
		
		private bool isPressedItem1 = false;
		private bool isPressedItem2 = false;
		private bool isPressedClose = false;
		
		private bool timerEnabled = false;
		/// <summary>
		/// Index of the digit sprite currently shown; it alternates between the two entries of
		/// timers.
		/// </summary>
		private int timerIndex = 0;
		private float timePassed = 0;
		private UISprite[] timers;
		private TweenAlpha effect = null;
		
		/// <summary>
		/// Set by the first Close or SelectItem. It blocks later selections and unforced closes.
		/// </summary>
		private bool actionFired = false;
		/// <summary>
		/// True when no first-chance extender has been used yet. It chooses between the
		/// first-chance and second-chance product families.
		/// </summary>
		private bool firstChance = false;

		/// <summary>
		/// Roots of Item1 and Item2; on boss stages only index 0 is filled.
		/// </summary>
		private GameObject[] items = new GameObject[2];
		private Dictionary<GoodsType, Product> products = new Dictionary<GoodsType,Product>();
		private List<Transform> buttons = new List<Transform>();

		// 보스관련
		private bool isBossStage = false;
		private Spine.Unity.SkeletonAnimation spine;
		private List<IngameSpecialIcon.SpecialIconType> specialIcons;
		private GameObject specialIconsObject;
		private UISprite specialIconsBackground;
		private GameObject specialIcon;

		private void Update() {
			if (timerEnabled) {
				// prevTime lets the step below notice when a whole second has passed.
				float prevTime = timePassed;
				
				timePassed += Time.deltaTime;

				// The gauge fills from 0 to 1 over TimeLimit seconds, for example 2.5 s gives
				// 0.25.
				timeGauge.fillAmount = timePassed / TimeLimit;
							
				if (timePassed >= TimeLimit) {
					PauseTimer();
					Close(true);
				}
				else {
					// A new digit appears only when the whole-second part changes. Trace:
					// StartTimer shows 9; crossing 1.0 gives timeInt 9 and shows 8; crossing 9.0
					// shows 0; reaching 10 closes. If one frame skips two seconds, only the later
					// digit is shown.
					if (Mathf.FloorToInt(prevTime) != Mathf.FloorToInt(timePassed)) {
						int timeInt = TimeLimit - Mathf.FloorToInt(timePassed);
						ShowNextNumber(timeInt - 1);
					}
				}
			}
		}
		
		private void ShowNextNumber(int t, bool first = false) {
			// The outgoing sprite drops to depth 69 and the incoming one rises to 70, so the new
			// digit draws on top while both are visible.
			timers[timerIndex].depth = 69;
			timerIndex = (timerIndex + 1) % timers.Length;
			timers[timerIndex].gameObject.SetActive(true);
			timers[timerIndex].depth = 70;
			// Sprite names are built from the digit, for example 8 gives "t_score_8".
			timers[timerIndex].spriteName = "t_score_" + (t);
			timers[timerIndex].MakePixelPerfect();
			
			TweenScale ts = timers[timerIndex].GetComponent<TweenScale>();
			// The scale tween and the alpha flash restart from the beginning on every tick.
			ts.ResetToBeginning();
			ts.Play(true);
			
			effect.ResetToBeginning();
			effect.Play(true);

			SoundManager.instance.PlaySound("se_time_extension");
		}
		
		/// <summary>
		/// Step order matters: SetProducts fills products and firstChance, which ShowInfo reads,
		/// and SetSpecialItems needs the icon references fetched during initialization.
		/// </summary>
		public override void Initialize(params object[] param) {
			// GetRefObject branches on this flag, so it is set before base.Initialize.
			isBossStage = MapData.instance.StageDetailType == StageDetailType.BOSS;

			base.Initialize(param);

			transform.localPosition = new Vector3(0, 300, 0);

			// TimeExtend가 기각된 경우 바로 종료
			if (!SingletonGameobject<BoardController>.instance.CanUseTimeExtend) {
				actionFired = false;
				// A forced Close plays the closing sequence, which ends the game without showing
				// any offer.
				Close(true);
				return;
			}

			// 상품을 읽는다.
			SetProducts();			
			
			// 값셋팅
			ShowInfo();

			// 스페셜아이템 표시
			SetSpecialItems();
			
			// 타이머 시작
			StartTimer();
		}

		protected override void GetRefObject() {
			base.GetRefObject();
			// Item1 is always looked up; Item2, the spine and the special icons only on non-boss
			// stages.
			items[0] = transform.Find("anchor/Body/Item1").gameObject;

			

			// On boss stages spine, items[1] and specialIconsObject stay null; CloseWithAnimation
			// and SetSpecialItems check spine and specialIconsObject before using them.
			if(isBossStage == false)
			{
				spine = this.transform.FindChild("anchor/Body/spine").GetComponent<Spine.Unity.SkeletonAnimation>();
				items[1] = transform.Find("anchor/Body/Item2").gameObject;
				specialIconsObject = transform.FindChild("anchor/Body/SpecialIcons").gameObject;
				specialIconsBackground = specialIconsObject.transform.FindChild("bg").GetComponent<UISprite>();
				specialIcon = specialIconsObject.transform.FindChild("icon").gameObject;
			}

			// Two digit sprites, hidden here until ShowNextNumber activates them.
			timers = new UISprite[] {
				transform.FindChild("anchor/Body/Clock/Time1").GetComponent<UISprite>(),
				transform.FindChild("anchor/Body/Clock/Time2").GetComponent<UISprite>()
			};

			foreach(UISprite sprite in timers) {
				sprite.gameObject.SetActive(false);
			}
			
			effect = transform.FindChild("anchor/Body/Clock/effect2").GetComponent<TweenAlpha>();
		}

		private void SetProducts() {
			// The first chance applies while the used count of the 10 and 20 first-chance
			// extenders is zero or less.
			firstChance = (SingletonGameobject<BoardController>.instance.GetItemAmountUsed(GoodsType.ADHOC_TIME_EXTENDER_10, GoodsType.ADHOC_TIME_EXTENDER_20) <= 0);
			foreach(Product prd in SharedData.instance.timeExtendProducts) {
				// Products are keyed by goodsType, so a later product with the same type replaces
				// an earlier one.
				products[prd.goodsType] = prd;
			}
		}

		private void UpdateTotalDiamons() {
			User user = LineGameManager.instance.GetUser();
			// "N0" adds group separators for the current culture and drops decimals, for example
			// 1234567 becomes "1,234,567" in en-US.
			myGem.text = user.totalDiamond.ToString("N0");
		}

		void OnEnable() {
			// The subscription is held only while the layer is enabled, so the diamond label
			// refreshes after purchases. The null check skips subscribing when no CoinManager
			// exists.
			if (CoinManager.instance != null)
				CoinManager.instance.OnUpdateUser += OnCompleteCoinManager;
		}
		void OnDisable() {
			if (CoinManager.instance != null)
				CoinManager.instance.OnUpdateUser -= OnCompleteCoinManager;
		}
		
		void OnCompleteCoinManager(List<PurchaseResult> result) {
			UpdateTotalDiamons();
		}

		private void ShowInfo() {
			User user = LineGameManager.instance.GetUser();
			myGem.text = user.totalDiamond.ToString("N0");

			bool useCoupon = false;
			bool useDiscount = false;
			Product product1, product2;
			try {
				// A missing product key throws KeyNotFoundException, which the catch below turns
				// into a forced close.
				product1 = products[firstChance ? GoodsType.ADHOC_TIME_EXTENDER_10 : GoodsType.ADHOC_TIME_EXTENDER_2_10];
				product2 = products[firstChance ? GoodsType.ADHOC_TIME_EXTENDER_20 : GoodsType.ADHOC_TIME_EXTENDER_2_20];
			}
			catch (System.Collections.Generic.KeyNotFoundException) {
				Close(true);
				return;
			}
			// Each row has three variants: index 2 coupon, 1 discount, 0 normal. Exactly one is
			// active, and a coupon beats a discount. On boss stages the row-1 coupon is never
			// shown.
			timeExtendItem1[2].SetActive(useCoupon = isBossStage == false && user.GetOwnItemCount(ItemsType.TIME_EXTENDER_10_COUPON) > 0);
			timeExtendItem1[1].SetActive(useDiscount = !useCoupon && product1.discountRate > 0);
			timeExtendItem1[0].SetActive(!useCoupon && !useDiscount);

			if(isBossStage == false)
			{
				// Row 2 is set only off boss stages; its coupon check is not gated by the boss
				// flag because the whole block already is.
				timeExtendItem2[2].SetActive(useCoupon = user.GetOwnItemCount(ItemsType.TIME_EXTENDER_20_COUPON) > 0);
				timeExtendItem2[1].SetActive(useDiscount = !useCoupon && product2.discountRate > 0);
				timeExtendItem2[0].SetActive(!useCoupon && !useDiscount);
			}

			// Runs once on boss stages (product1 only) and twice otherwise.
			for(int i = (isBossStage ? 1 : 2), n = 0; n < i; n++) {
				Product product = n == 0 ? product1 : product2;

				// A discounted product fills the sale labels; otherwise only the normal price
				// label is set. Each label is null-checked, so unassigned ones are skipped.
				if (product.discountRate > 0) {
					if (itemSaleOriginalPrice[n]) itemSaleOriginalPrice[n].text = product.originalPrice.ToString();
					if (itemSalePrice[n]) itemSalePrice[n].text = product.salePrice.ToString();
					if (itemSaleRate[n]) itemSaleRate[n].text = string.Format("{0}%", product.discountRate.ToString());
				}
				else {
					if (itemNormalPrice[n]) itemNormalPrice[n].text = product.salePrice.ToString();
				}

				if(isBossStage == false)
				{
					// A product with no bundle hides its display/item child; otherwise the bundle
					// amount and icon are shown.
					if (product.bundleGoodsType == GoodsType.NONE) {
						if (items[n]) items[n].transform.Find("display/item").gameObject.SetActive(false);
					}
					else {
						if (bundleItemAmount[n]) bundleItemAmount[n].text = product.bundleGoodsAmount.ToString();
						if (bundleItemIcon[n]) bundleItemIcon[n].spriteName = ZenleTiaUtils.GetGoodsNormalIconName(product.bundleGoodsType);
					}

					items[n].transform.Find("display").GetComponent<CenterAlign>().RecenterOnUpdate = true;

				}
				//보스스테이지일경우
				else
				{
					// Because the loop runs once on boss stages, this branch fills the boss health
					// bar and type texture a single time.
					IngameBoss ingameBoss = SingletonGameobject<BossController>.instance.IngameBoss;
					
					UIProgressBar health_bar = transform.FindChild("anchor/Body/health").GetComponent<UIProgressBar>();
					UIProgressBar health_bar_alert = transform.FindChild("anchor/Body/health_alert").GetComponent<UIProgressBar>();
					UILabel health_title = transform.FindChild("anchor/Body/health/title").GetComponent<UILabel>();

					UITexture TypeTexture = transform.FindChild("anchor/Body/texture").GetComponent<UITexture>();

					health_bar.value = ingameBoss.HPRatio;
					health_bar_alert.value = ingameBoss.HPRatio;
					// The alert bar shows at or below 25%. The title rounds up, for example 0.123
					// gives 13%, so any positive ratio shows at least 1%.
					health_bar_alert.gameObject.SetActive(ingameBoss.HPRatio <= .25f);

					// 보스 체력 레벨 체크
					health_title.text = string.Format("{0}%", Mathf.CeilToInt(ingameBoss.HPRatio * 100.0f));

					// 보스타입별 텍스처 체크
					BossStageInfo bossStageInfo = MapData.instance.BossStageInfo;
					// The texture is replaced only when a boss type is set and its texture is
					// found; otherwise the scene's texture stays.
					if(bossStageInfo != null && !string.IsNullOrEmpty(bossStageInfo.bossType))
					{
						Texture2D bossTypeTexture = BossController.GetBossTexture(bossStageInfo.bossType);

						if(bossTypeTexture != null)
						{
							TypeTexture.mainTexture = bossTypeTexture;
							TypeTexture.MakePixelPerfect();
						}
					}
				}
			}

			// Both Buy buttons are hidden now and popped in one second later. Item2/Buy may be
			// absent, hence the null checks.
			buttons.Add(transform.FindChild("anchor/Body/Item1/Buy"));
			buttons.Add(transform.FindChild("anchor/Body/Item2/Buy"));
			
			foreach(Transform bt in buttons) {
				if (bt) bt.gameObject.SetActive(false);
			}
			
			// Invoke calls ShowButtons by name after one second.
			Invoke("ShowButtons", 1);
			
			Show();
		}

		private void ShowButtons() {
			foreach(Transform bt in buttons) {
				if (bt) {
					// Each button gets a new TweenScale from zero to full size over 0.5 s. The
					// tween destroys itself when finished, so each showing starts with a fresh
					// one.
					TweenScale ts = bt.gameObject.AddComponent<TweenScale>();
					ts.duration = 0.5f;
					ts.from = Vector3.zero;
					ts.to = Vector3.one;
					ts.method = UITweener.Method.EaseInOut;
					ts.AddOnFinished(() => {
						Destroy(ts);
					});
					bt.gameObject.SetActive(true);
				}
			}
			
			// The list is emptied so the next ShowInfo starts with only the buttons it adds.
			buttons.Clear();
		}

		private void StartTimer() {
			// 9 is the first digit; Update then shows 8 down to 0.
			ShowNextNumber(9, true);
			timerEnabled = true;
		}
		
		private void PauseTimer() {
			timerEnabled = false;
		}
		
		private void ResumeTimer() {
			timerEnabled = true;
		}

		private void CloseWindow() {
			Close(false);
		}
		
		private void Close(bool force = false) {
			// Once any action has fired, unforced closes do nothing; forced closes always proceed.
			if (actionFired && !force) {
				return;
			}

			actionFired = true;
			PauseTimer();

			// 종료 연출 추가
			StartCoroutine(CloseWithAnimation());			
		}

		private void SelectItem(GoodsType type) {
			// The first selection wins; repeated taps and taps after a close are ignored.
			if (actionFired) {
				return;
			}

			actionFired = true;
			PauseTimer();

			Product prd;
			try {
				prd = products[type];
			}
			catch (System.Collections.Generic.KeyNotFoundException) {
				Close(true);
				return;
			}
			// Owning the item skips payment; otherwise isAvailableDiamond is asked about the price
			// as a negative amount. Its callback resumes the timer and clears actionFired. Until
			// that callback runs, the timer stays paused and selection stays blocked.
			int count = LineGameManager.instance.GetUser().GetOwnItemCount(type);
			if(count > 0 || CoinManager.instance.isAvailableDiamond(-System.Convert.ToInt32(prd.salePrice), () => {
				ResumeTimer();
				actionFired = false;
			})) {
				// 가진 아이템을 사용하거나 결제를 한다.
				Hashtable message = new Hashtable();
				message.Add("stageNum", SharedData.instance.stage);
				ApiRequest request;
				// First-chance types map to ExtendTime10 or ExtendTime20 and second-chance types
				// to ExtendSecondTime10 or 20; any type that is not the 10 variant takes the 20
				// request.
				if (firstChance) {
					request = type == GoodsType.ADHOC_TIME_EXTENDER_10 ? ApiRequest.ExtendTime10(message) : ApiRequest.ExtendTime20(message);
				}
				else {
					request = type == GoodsType.ADHOC_TIME_EXTENDER_2_10 ? ApiRequest.ExtendSecondTime10(message) : ApiRequest.ExtendSecondTime20(message);
				}

				// On success a confirmation popup appears, and both of its callbacks run
				// SuccessCallback. On an API error the window force-closes, which ends the game.
				request.Call((result) => {
					SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.ONE, isBossStage ? "보스전 이어하기 준비 완료!" : "시간연장 찬스 준비완료!", UIWidget.Pivot.Center, () => {
						SuccessCallback(prd);
					}, () => {
						SuccessCallback(prd);
					});
				}, (ApiErrorType errorType) => {
					Close(true);
				});
			}
		}

		/// <summary>
		/// Both helpers choose the product of the current family, first-chance or second-chance.
		/// </summary>
		private void SelectItem1() {
			SelectItem(firstChance ? GoodsType.ADHOC_TIME_EXTENDER_10 : GoodsType.ADHOC_TIME_EXTENDER_2_10);
		}
		
		private void SelectItem2() {
			SelectItem(firstChance ? GoodsType.ADHOC_TIME_EXTENDER_20 : GoodsType.ADHOC_TIME_EXTENDER_2_20);
		}

		private void SuccessCallback(Product product) {

			int timeAdd = 0;
			// The 10 variants add TimeLimit (10) and the 20 variants add 20. Any other type leaves
			// 0, and the window closes instead of resuming.
			if(product.goodsType == GoodsType.ADHOC_TIME_EXTENDER_10 || product.goodsType == GoodsType.ADHOC_TIME_EXTENDER_2_10) {
				timeAdd = TimeLimit;
			}else if(product.goodsType == GoodsType.ADHOC_TIME_EXTENDER_20 || product.goodsType == GoodsType.ADHOC_TIME_EXTENDER_2_20) {
				timeAdd = 20;
			}
			if (product.bundleGoodsType != GoodsType.NONE && product.bundleGoodsAmount > 0) {
				// Bundle goods are added to the board before play resumes.
				SingletonGameobject<BoardController>.instance.AddItem(product.bundleGoodsType, product.bundleGoodsAmount);
			}
			if (timeAdd > 0) {
				// This layer is hidden first, then the board resumes with the purchased goods
				// type.
				SceneManager.instance.HideLayer(() => {
					SingletonGameobject<BoardController>.instance.Resume(product.goodsType);
				});
			}
			else {
				Close(true);
			}
		}

		private IEnumerator CloseWithAnimation()
		{
			// Touch stays disabled through the whole closing sequence; nothing in this method
			// turns it back on.
			SceneManager.instance.SetTouchActivate(value:false);

			if(spine)
			{
				// Plays the close animation once, without looping, on track 0.
				Spine.TrackEntry tracker = spine.state.SetAnimation(0, "time_ext_close", false);
			}
			
			//스타패킷이나 보물상자를 액션이 있을 경우
			if(specialIconsObject && specialIcons != null && specialIcons.Count > 0)
			{
				// Stops the pop-in scale tween and pins the scale at 1, so the exit tweens start
				// from full size.
				specialIconsObject.GetComponent<TweenScale>().enabled = false;
				specialIconsObject.transform.localScale = Vector3.one;

				// Plays the background tweeners forward, then every tweener under each icon,
				// inactive ones included.
				UITweener[] ts = specialIconsBackground.GetComponents<UITweener>();
				
				foreach(var t in ts)
				{
					t.Play(true);
				}

				foreach(Transform child in specialIconsObject.transform)
				{
					if(child == specialIconsBackground.transform)
						continue;

					GameObject go = child.gameObject;

					UITweener[] tweeners = go.GetComponentsInChildren<UITweener>(true);

					foreach(var tw in tweeners)
					{
						tw.Play(true);
					}
				}
				
				// Waits 0.7 s for the tweens, then swaps each icon's root/p sprite for its
				// root/particle object.
				yield return new WaitForSeconds(0.7f);
				SoundManager.instance.PlaySound("se_retry_disappear");

				foreach(Transform child in specialIconsObject.transform)
				{
					if(child == specialIconsBackground.transform)
						continue;

					Transform starPouchTransform = child.FindChild("root/p");
					
					if(starPouchTransform)			
						starPouchTransform.gameObject.SetActive(false);
					
					starPouchTransform = child.FindChild("root/particle");
					
					if(starPouchTransform)			
					{
						starPouchTransform.gameObject.SetActive(true);
					}
				}
			}

			// Waits a further second (about 1.7 s in total with icons, 1 s without), then hides
			// the layer and calls GameOver.
			yield return new WaitForSeconds(1.0f);

			SceneManager.instance.HideLayer(() =>
			{
				SingletonGameobject<BoardController>.instance.GameOver();
			});
		}
	
		private void SetSpecialItems()
		{
			// Icons are added in this order: star pouch, box, puzzle, so there are at most three.
			specialIcons = new List<IngameSpecialIcon.SpecialIconType>();

			// 스타팩
			if(MapData.instance.HasStarPouch)
				specialIcons.Add(IngameSpecialIcon.SpecialIconType.StarPouch);
						
			// 보물 상자
			switch(SharedData.instance.ingameTreasureBoxType)
			{
				case TreasureBoxType.GOLD:
					specialIcons.Add(IngameSpecialIcon.SpecialIconType.GoldBox);
				break;

				case TreasureBoxType.SILVER:
					specialIcons.Add(IngameSpecialIcon.SpecialIconType.SilverBox);
				break;

				case TreasureBoxType.BRONZE:
					specialIcons.Add(IngameSpecialIcon.SpecialIconType.BronzeBox);
				break;
			}
			
			//퍼즐획득 여부
			if(SharedData.instance.gameStartResult != null &&
				SharedData.instance.gameStartResult.puzzleType != PuzzleType.NONE &&
				PuzzleEvent.EventIsHolding &&
				SharedData.instance.gameStartResult.puzzleIndex >= 0)
			{
				switch(SharedData.instance.gameStartResult.puzzleType)
				{
					case PuzzleType.ALPHABET:
						specialIcons.Add(IngameSpecialIcon.SpecialIconType.PuzzleABC);
					break;

					case PuzzleType.JIGSAW:
						specialIcons.Add(IngameSpecialIcon.SpecialIconType.PuzzleJigsaw);
					break;

					case PuzzleType.SPECIAL_DAY:
						specialIcons.Add(IngameSpecialIcon.SpecialIconType.PuzzleSimple);
					break;	
				}
			}
			
			// specialIconsObject is null on boss stages, so the list is built but no icons are
			// created there.
			if(specialIconsObject)
			{
				if(specialIcons != null && specialIcons.Count > 0)
				{
					// The background is 120 wide for one icon and 190 for two or three.
					specialIconsBackground.width = specialIcons.Count == 1 ? 120 : 190;
					
					for(int i = 0; i < specialIcons.Count; i++)
					{
						// The first icon reuses the scene template; later ones are clones added
						// under specialIconsObject.
						GameObject focusIcon = i == 0 ? specialIcon : NGUITools.AddChild(specialIconsObject, specialIcon);

						// x is -(10 + 70·i), giving -10, -80 and -150 for the three slots; y is
						// 20.
						focusIcon.transform.localPosition = new Vector3(-(10 + (i * 70)), 20, 0);
						SpriteRenderer renderer = focusIcon.transform.FindChild("root/p").GetComponent<SpriteRenderer>();

						// Puzzle types get a null sprite; their image is handed to
						// Block_Collectable.GetBlockInstance below, along with the renderer's
						// object and the puzzle type and index.
						renderer.sprite = specialIcons[i] == IngameSpecialIcon.SpecialIconType.StarPouch ? UnitySpriteColleciton.GetSprite("item_starpack")
										: specialIcons[i] == IngameSpecialIcon.SpecialIconType.GoldBox ? UnitySpriteColleciton.GetSprite("treasurebox_gold")
										: specialIcons[i] == IngameSpecialIcon.SpecialIconType.SilverBox ? UnitySpriteColleciton.GetSprite("treasurebox_silver")
										: specialIcons[i] == IngameSpecialIcon.SpecialIconType.BronzeBox ? UnitySpriteColleciton.GetSprite("treasurebox_bronze") : null;
						
						if(specialIcons[i] == IngameSpecialIcon.SpecialIconType.PuzzleABC ||
							specialIcons[i] == IngameSpecialIcon.SpecialIconType.PuzzleJigsaw ||
							specialIcons[i] == IngameSpecialIcon.SpecialIconType.PuzzleSimple)
						{
							GameObject block = Block_Collectable.GetBlockInstance(
								renderer.gameObject,
								SharedData.instance.gameStartResult.puzzleType,
								SharedData.instance.gameStartResult.puzzleIndex,
								this);
						}
					}

					// Enables the pop-in scale tween; CloseWithAnimation disables it again.
					specialIconsObject.GetComponent<TweenScale>().enabled = true;
				}
				else
				{
					// With no icons the whole row is hidden.
					specialIconsObject.SetActive(false);
				}
			}
		}
	}
}
