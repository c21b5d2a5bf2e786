/*
 * Runs the menu bar of the world scenes: the coin, diamond and heart counters at the top and a set
 * of event buttons, most of them timed. Start registers the component in SharedData.instance.menu
 * and finds child objects by path. SetPosition later takes a server Result, turns on the buttons
 * whose events are running and starts a one-second countdown coroutine for each timed one. Most
 * countdowns are started and stopped by name string, so a later call restarts them instead of
 * stacking a second copy. Several countdowns decrement remaining-second fields on models held in
 * SharedData, so other screens read the same ticking values. When a countdown ends, its button is
 * hidden and RepositionGrid asks the parent UIGrid to close the gap.
 */
namespace Zenletia.World
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Zenletia.Model;
	using Zenletia.Support;
	using UnityEngine;
	using Event = Zenletia.Model.Event;

	/// <summary>
	/// Widgets come from the inspector, or from child paths in GetRefObject. Many methods
	/// null-check optional widgets first, but UpdateHeart, UpdateSortingOrder and the limited-shop
	/// methods use their widgets directly, so those widgets must exist in any scene that calls
	/// these methods.
	/// </summary>
	public class Menu : MonoBehaviour
	{
		#region - Properties -

		public GameObject specialShop;
		public GameObject quest;
		public GameObject questLevelLimit;
		public GameObject dailyMission;
		public GameObject dailyMissionNew;
		public GameObject home;
		public GameObject conWorld;
		public UILabel conWorldTimer;
		public GameObject conWorldLevelLimit;
		public UILabel conWorldLevelLimitText;
		public Spine.Unity.SkeletonAnimation conWorldClickSpine;	// con월드 전환 버튼 연출
		public UILabel lbCoin;
		public UILabel lbDiamond;
		public UILabel lbHeart;
		public UILabel lbHeartTime;
		public UILabel lbLimitedShopTime;
		public UILabel lbQuestWorldTime;
		public GameObject heartInfinite;

		/// <summary>
		/// The sale with the fewest remaining seconds above zero. UpdateLimitedShopTimer decrements
		/// its remainSeconds in place, so the entry in the shared list counts down too.
		/// </summary>
		public LimitedSale selectLimitedSale;
		/// <summary>
		/// The same list reference that SetLimitedShop stores in SharedData.instance.limitedSales.
		/// </summary>
		public List<LimitedSale> limitedSales;

		public GameObject noticePop;

		public GameObject LayerObject;
		private GameObject postNew;
		private GameObject limitedShop;
		/// <summary>
		/// Found only when the loaded scene is named "World"; in other scenes it stays null.
		/// </summary>
		private UILabel limitedShopTime;

		// 트레저 버튼
		private GameObject treasureNew;
		private GameObject treasureIcon;
		private GameObject treasureLightTop;
		private GameObject treasureLightBottom;

		private GameObject noticeNew;

		// 스타 이벤트
		public GameObject starShop;
		public GameObject starEvent;
		public UILabel starEventTimer;

		private Event giftShopEvent;

		// 퀘스트 월드 오픈 수정
		private QuestWorld questWorld;

		// 아이템 뽑기 이벤트
		public GameObject itemGacha;
		public Spine.Unity.SkeletonAnimation itemGachaClickSpine;	// 아이템 뽑기 버턴 연출
		public ParticleSystem itemGachaClickParticle;

		// 방방이 이벤트
		public GameObject bungBungTicket;

		// 이벤트
		public GameObject eventReady;
		public UILabel eventReadyTimer;
		public GameObject eventProgress;
		public GameObject eventProgressIconAlphabet;
		public GameObject eventProgressIconPuzzle;
		public GameObject eventProgressIconSpecial;
		public UILabel eventProgressTimer;
		public GameObject eventProgressLimit;

		/// <summary>
		/// Set only through SetWorldInitializer, so it may be null. It is passed on to several
		/// layers and told when the star event ends.
		/// </summary>
		private WorldInitializer worldInitializer;
		/// <summary>
		/// True while the quest level-limit popup is showing. The next tap on the quest button then
		/// hides the popup instead of showing it again.
		/// </summary>
		private bool isShowQuestLimit = false;
		/// <summary>
		/// Same toggle as isShowQuestLimit, for the con world level-limit popup.
		/// </summary>
		private bool isShowConWorldLimit = false;
		private bool isShowNewPost = false;
		/// <summary>
		/// Only UpdateDailyMissionTimer reads and counts it down; the button shows no time label.
		/// </summary>
		private int dailyMissionRemainSeconds = 0;
		
		/// <summary>
		/// Display cap for coins. With an English culture, a total of 120000 shows as "99,999+".
		/// </summary>
		private int MAX_COIN = 99999;
		
		/// <summary>
		/// Display cap for diamonds, used the same way as MAX_COIN.
		/// </summary>
		private int MAX_DIAMOND = 9999;
		
		private int MAX_HEART = 999;

		// 스타 이벤트
		private long starEventRemainSeconds = 0;
		/// <summary>
		/// Copied from the server value in SetConWorldIcon and decremented each second by
		/// PlayConWorldTimer.
		/// </summary>
		private long conWorldRemainSeconds = 0;


		// 이펙트
		public GameObject top;

		#region gift shop promotion
		public GameObject coinBonusEvent;
		public GameObject coinDiscountEvent;
		public UILabel coinBonusAmount;
		public UILabel coinDiscountAmount;
		public GameObject coinEffect;

		public GameObject gemBonusEvent;
		public GameObject gemDiscountEvent;
		public UILabel gemBonusAmount;
		public UILabel gemDiscountAmount;
		public GameObject gemFirstEvent;
		public GameObject gemEffect;

		public GameObject heartBonusEvent;
		public GameObject heartDiscountEvent;
		public UILabel heartBonusAmount;
		public UILabel heartDiscountAmount;
		public GameObject heartEffect;
		#endregion promotion

		/// <summary>
		/// Label found under specialShop in GetRefObject and cleared there.
		/// </summary>
		private UILabel _discountRate;

		/// <summary>
		/// The last event given to InitializeValrinorEventButton. The click handler checks it again
		/// before opening the web view.
		/// </summary>
		private Event valrinorEvent;

		#endregion - Properties -

		#region - Unity Methods -
		/// <summary>
		/// Start is a coroutine, but all of its work happens before the single yield. It registers
		/// the menu and finds child objects. Only in the normal world does it hide the event
		/// buttons, so that SetPosition alone decides which of them appear there. It then adds a
		/// TopEffect to each goods effect object. UpdateSortingOrder and PlayReceiveAnim later
		/// fetch these components with GetComponent, so they depend on Start having run first.
		/// </summary>
		private System.Collections.IEnumerator Start()
		{
			// Other code reaches the menu through this shared reference; OnDestroy clears it
			// again.
			SharedData.instance.menu = this;

			GetRefObject();

			if (ZenleTiaUtils.IsNormalWorld())
			{
				InitMenu();
			}

			if (this.heartEffect != null)
			{
				var effect = this.heartEffect.AddComponent<TopEffect>();
				effect.Init(GoodsType.HEART);
			}

			if (this.gemEffect != null)
			{
				var effect = this.gemEffect.AddComponent<TopEffect>();
				effect.Init(GoodsType.DIAMOND);
			}

			if (this.coinEffect != null)
			{
				var effect = this.coinEffect.AddComponent<TopEffect>();
				effect.Init(GoodsType.COIN);
			}

			yield return null;
		}

		/// <summary>
		/// Clears the shared reference only while the SharedData instance still exists.
		/// </summary>
		public void OnDestroy()
		{
			if ((null != SharedData.instance))
			{
				SharedData.instance.menu = null ;
			}
		}
		#endregion - Unity Methods -

		/// <summary>
		/// Moves the top panel and the heart counter's parent panel, plus the three TopEffect
		/// components, to the given sorting layer. The default depth of -1 leaves panel depths as
		/// they are. A depth of 10 sets the top panel to 10 and the heart panel to 15, so the heart
		/// counters draw above the top panel.
		/// </summary>
		public void UpdateSortingOrder(string layerName, int depth = -1)
		{
			var panel = this.top.GetComponent<UIPanel>();
			
			panel.sortingLayerName = layerName;
			this.lbHeart.parent.GetComponent<UIPanel>().sortingLayerName = layerName;
			this.heartEffect.GetComponent<TopEffect>().UpdateSortingLayer(layerName);
			this.gemEffect.GetComponent<TopEffect>().UpdateSortingLayer(layerName);
			this.coinEffect.GetComponent<TopEffect>().UpdateSortingLayer(layerName);
			
			if (0 <= depth)
			{
				this.top.GetComponent<UIPanel>().depth = depth;
				this.lbHeart.parent.GetComponent<UIPanel>().depth = depth + 5;
			}
		}

		/// <summary>
		/// Finds the child objects used later. A missing path under Post or Treasure throws here,
		/// because .gameObject is read from a null Transform. The notice badge lookup is wrapped in
		/// try so that a missing "Bottom/Setting/New" only leaves noticeNew null. The method ends
		/// by starting the treasure animation loop two seconds later.
		/// </summary>
		private void GetRefObject()
		{
			var menuTrans = transform;

			this.postNew = menuTrans.Find("Bottom/Post/New").gameObject;

			// 트레저 버튼
			this.treasureNew = menuTrans.Find("Bottom/Treasure/New").gameObject;
			this.treasureIcon = menuTrans.Find("Bottom/Treasure/Icon").gameObject;
			this.treasureLightTop = menuTrans.Find("Bottom/Treasure/LightTop").gameObject;
			this.treasureLightBottom = menuTrans.Find("Bottom/Treasure/LightBottom").gameObject;

			if (null != this.specialShop)
			{
				// The special-shop discount label starts empty; nothing else in this class writes
				// it.
				this._discountRate = this.specialShop.transform.Find("DiscountRate").GetComponent<UILabel>();
				this._discountRate.text = string.Empty;
			}

			// The limited shop button and its timer label are only looked up in the "World" scene.
			// Elsewhere they stay null, and RepositionGrid skips the limited shop grid.
			if (Application.loadedLevelName == "World")
			{
                Transform limitedShopTrans = menuTrans.Find("Right/LimitedShop");
				this.limitedShop = limitedShopTrans ? limitedShopTrans.gameObject : null;
				this.limitedShopTime = menuTrans.Find("Right/LimitedShop/LimitTime") ? menuTrans.Find("Right/LimitedShop/LimitTime").GetComponent<UILabel>() : null;
			}

			try
			{
				// 공지사항
				this.noticeNew = transform.Find("Bottom/Setting/New").gameObject;
			}
			catch
			{
				this.noticeNew = null;
			}

			this.Invoke("PlayTreasure", 2f);
		}

		private void PlayTreasure()
		{
			this.StartCoroutine(this.PlayTreasureAnim());
		}
		
		/// <summary>
		/// Restarts the treasure icon's sprite animation, then flashes the lights in this order:
		/// bottom on after 0.3 s, top on after 0.1 s more, top off after 0.3 s more, bottom off
		/// after 0.1 s more. That is 0.8 s in all, and the whole run repeats ten seconds later. If
		/// the icon is missing or inactive when a run would start, nothing is rescheduled and the
		/// loop stops for good unless PlayTreasure is invoked again.
		/// </summary>
		private IEnumerator PlayTreasureAnim()
		{
			if (this.treasureIcon != null && this.treasureIcon.activeSelf)
			{
				this.treasureIcon.GetComponent<UISpriteAnimation>().enabled = true;
				this.treasureIcon.GetComponent<UISpriteAnimation>().ResetToBeginning();
				this.treasureIcon.GetComponent<UISpriteAnimation>().Play();
				yield return new WaitForSeconds(0.3f);
				
				this.treasureLightBottom.SetActive(true);
				yield return new WaitForSeconds(0.1f);
				
				this.treasureLightTop.SetActive(true);
				yield return new WaitForSeconds(0.3f);
				
				this.treasureLightTop.SetActive(false);
				yield return new WaitForSeconds(0.1f);
				
				this.treasureLightBottom.SetActive(false);
				
				// The repeat is scheduled by Invoke on PlayTreasure rather than by looping here,
				// so each run is a new coroutine.
				this.Invoke("PlayTreasure", 10f);
			}
			yield return null;
		}

		private void SetActiveStatus()
		{
		}

		public void SetWorldInitializer(WorldInitializer worldInitializer)
		{
			this.worldInitializer = worldInitializer;
		}

		/// <summary>
		/// Plays the pickup animation on the counter for the given goods type. Any other type is
		/// ignored.
		/// </summary>
		public void PlayReceiveAnim(GoodsType goodsType)
		{
			switch (goodsType)
			{
			case GoodsType.HEART:
				if (this.heartEffect != null)
				{
					this.heartEffect.GetComponent<TopEffect>().PlayReceiveAnim();
				}
				
				break;
			case GoodsType.DIAMOND:
				if (this.gemEffect != null)
				{
					this.gemEffect.GetComponent<TopEffect>().PlayReceiveAnim();
				}
				
				break;
			case GoodsType.COIN:
				if (this.coinEffect != null)
				{
					this.coinEffect.GetComponent<TopEffect>().PlayReceiveAnim();
				}
				break;
			}
		}

		#region - Public Methods -
		/// <summary>
		/// Applies a server Result to the menu. Each section only turns buttons on or starts
		/// timers; a missing section leaves the button as InitMenu left it, hidden. The notice
		/// badge and RepositionGrid come last, so the grid lays out after every button has been
		/// switched on.
		/// </summary>
		public void SetPosition(Result result)
		{
			if (result.specialSales != null && result.specialSales.Count > 0)
			{
				SetSpecialShop(result.specialSales);
			}

			if (result.questWorld != null)
			{
				this.ShowQuestWorld(result.questWorld);
			}

			// The con world button appears only when the server marks it available and gives it a
			// positive remaining time.
			if (null != result.coinWorld)
			{
				bool active = result.coinWorld.available;
				long remainSeconds = result.coinWorld.remainSeconds;
				
				if (active && 0 < remainSeconds)
				{
					this.SetConWorldIcon(remainSeconds);
				}
			}

			if (result.dailymissionEvent != null)
			{
				SetDailyMission(result.dailymissionEvent);
			}

			if (result.limitedSales != null && result.limitedSales.Count > 0)
			{
				SetLimitedShop(result.limitedSales);
			}

			if (null != result.starShopEvent)	this.SetStarShopIcon();

			// The puzzle event is stored in SharedData, where both puzzle timers count it down.
			// With a positive socialPowerRemainSeconds the ready icon shows first. For example,
			// socialPowerRemainSeconds 300 and remainSeconds 3600 show the ready icon for 300 s,
			// after which PlayEventReadyTimer switches to the progress icon.
			if (null != result.puzzleEvent && 0 < result.puzzleEvent.remainSeconds)
			{
				SharedData.instance.puzzleEvent = result.puzzleEvent;

				if (0 < result.puzzleEvent.socialPowerRemainSeconds)
				{
					this.SetEventReadyIcon();
				}
				else
				{
					this.SetEventProgressIcon();
				}
			}

			// Item gacha state comes from SharedData.instance.itemGachaInfo, not from this result.
			this.UpdateItemGacha();

			// A null display hides the ticket button.
			SetBungBungTicket(result.levelItemDisplay);

			this.InitializeValrinorEventButton(result.valrinorWebviewEvent);

			// The star event button needs time left and at least one gift whose stageNum is at or
			// below the user's activeStage. With gifts at stages 30 and 50 and activeStage 40, the
			// stage-30 gift sets the flag and the button shows. Later gifts can never clear the
			// flag once it is set.
			if (result.stageSpecialEventGifts != null && 0 < result.stageSpecialEventGifts.Count)
			{
				if (0 < result.stageSpecialEventGiftsRemainTime)
				{
					bool flag = false;
					for(int i = 0; i < result.stageSpecialEventGifts.Count; i++)
					{
						if(result.stageSpecialEventGifts[i].stageNum <= LineGameManager.instance.GetUser().activeStage)
						{
							flag = true;
						}
					}

					if(flag == true)
					{
						this.SetStarEventIcon(result.stageSpecialEventGiftsRemainTime);
					}
				}
			}
			
			SharedData.instance.HasNewNotice = result.textNoticeNew;
			this.ShowNewNotice();
			
			this.RepositionGrid();
		}

		/// <summary>
		/// Marks the UIGrid above the quest button and the one above the limited shop for
		/// re-layout. Only the limited shop grid animates its movement. A null widget or a missing
		/// UIGrid skips that grid.
		/// </summary>
		private void RepositionGrid()
		{
			UIGrid grid = null;

			if(this.quest != null)
			{
				grid = this.quest.transform.parent.GetComponent<UIGrid>();
			}

			if(grid != null)
			{
				grid.repositionNow = true;
			}

			grid = null;
			
			if(this.limitedShop != null)
			{
				grid = this.limitedShop.transform.parent.GetComponent<UIGrid>();
			}

			if(grid != null)
			{
				grid.animateSmoothly = true;
				grid.repositionNow = true;
			}
		}

		/// <summary>
		/// Hides every optional event button. SetPosition then turns back on only the ones the
		/// server reports.
		/// </summary>
		private void InitMenu()
		{
			if(this.specialShop != null)				this.specialShop.SetActive(false);
			if(this.limitedShop != null)				this.limitedShop.SetActive(false);
			if(this.quest != null)						this.quest.SetActive(false);
			if(this.dailyMission != null)				this.dailyMission.SetActive(false);
			if(this.starEvent != null)					this.starEvent.SetActive(false);
			if(this.starShop != null)					this.starShop.SetActive(false);
			if(this.conWorld != null)					this.conWorld.SetActive(false);
			if(this.eventReady != null)					this.eventReady.SetActive(false);
			if(this.eventProgress != null)				this.eventProgress.SetActive(false);
		}

		/// <summary>
		/// Mirrors SharedData.instance.HasNewNotice onto the settings badge, when that badge
		/// exists.
		/// </summary>
		public void ShowNewNotice()
		{
			if(this.noticeNew != null)
			{
				this.noticeNew.SetActive(SharedData.instance.HasNewNotice);
			}
		}

		/// <summary>
		/// Finds the badge again if it is still null, for example when this runs before Start. The
		/// badge changes only in the normal or quest world; in any other scene it keeps its current
		/// state.
		/// </summary>
		public void ShowNewPost()
		{
			if (this.postNew == null)
			{
				this.postNew = transform.Find("Bottom/Post/New").gameObject;
			}

			if (ZenleTiaUtils.IsNormalWorld() || ZenleTiaUtils.IsQuestWorld())
			{
				if (LineGameManager.instance.GetUser().newPostArrived == true)
				{
					this.postNew.SetActive(true);
				}
				else
				{
					this.postNew.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Same pattern as ShowNewPost, for the treasure badge and the user's newTreasure flag.
		/// </summary>
		public void ShowNewTreasure()
		{
			if (this.treasureNew == null)
			{
				this.treasureNew = transform.Find("Bottom/Treasure/New").gameObject;
			}

			if (ZenleTiaUtils.IsNormalWorld() || ZenleTiaUtils.IsQuestWorld())
			{
				if (LineGameManager.instance.GetUser().newTreasure == true)
				{
					this.treasureNew.SetActive(true);
				}
				else
				{
					this.treasureNew.SetActive(false);
				}
			}
		}


        /// <summary>
        /// Formats the user's total with group separators. Anything above MAX_COIN shows the cap
        /// followed by "+".
        /// </summary>
        public void UpdateCoin()
        {
			string temp = "0";
			int sourceCoin = LineGameManager.instance.GetUser().totalCoin;

			if (sourceCoin > MAX_COIN)
			{
				temp = MAX_COIN.ToString("n0") + "+";
			}
			else
			{
				temp = sourceCoin.ToString("n0");
			}

			this.lbCoin.text = temp;
		}

		private IEnumerator CountingNumber(int from, int to, float time)
		{
			while(from < to)
			{
				yield return new WaitForSeconds(0.1f);
			}
		}

		/// <summary>
		/// Same rule as UpdateCoin: 12345 diamonds show as "9,999+", and 9999 shows as "9,999".
		/// </summary>
		public void UpdateDiamond()
		{
			string temp = "0";
			int sourceDiamond =  LineGameManager.instance.GetUser().totalDiamond;

			if (sourceDiamond > MAX_DIAMOND)
			{
				temp = MAX_DIAMOND.ToString("n0") + "+";
			}
			else
			{
				temp = sourceDiamond.ToString("n0");
			}

			this.lbDiamond.text = temp;
		}

		/// <summary>
		/// Rebuilds both heart labels. Both timers are stopped first, so only one coroutine ever
		/// writes lbHeartTime. The time label is chosen in this order: free-pass minutes, "FULL" at
		/// exactly the maximum, "+extra" above the maximum, and otherwise a regeneration countdown.
		/// The maximum is extendedHeart or basicHeart, depending on the user's heartExtended flag.
		/// </summary>
		public void UpdateHeart()
		{
			int totalHeart = LineGameManager.instance.GetUser().totalHeart;
			int heartGenRemainSeconds = LineGameManager.instance.GetUser().heartGenRemainSeconds;
			int maxHeart = LineGameManager.instance.GetUser().heartExtended ? SharedData.instance.extendedHeart : SharedData.instance.basicHeart;

			int nowTime = Convert.ToInt32(DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalSeconds);
			int heartFreePassRemainSec = LineGameManager.instance.GetUser().heartFreePassRemainSec;
			
			this.StopCoroutine("UpdateHeartFreePassTimer");
			this.StopCoroutine("UpdateHeartTimer");
			
			if (0 < heartFreePassRemainSec)
			{
				// StartCoroutine runs the timer up to its first yield, so lbHeartTime already
				// holds the minute text when the "+" handling below runs.
				this.StartCoroutine("UpdateHeartFreePassTimer", heartFreePassRemainSec);
			}
			else if (totalHeart == maxHeart)
			{
				this.lbHeartTime.text = "FULL";
			}
			else if (totalHeart > maxHeart)
			{
				// With 7 hearts and a maximum of 5, this sets "+2". The heart count label is
				// capped at 5 further down.
				this.lbHeartTime.text = "+" + (totalHeart - maxHeart).ToString();
			}
			else
			{
				// A value of -1 means no regeneration is pending, so the label is cleared. Zero
				// still starts the timer, which shows "00:00" for one second.
				if (-1 < heartGenRemainSeconds)
				{
					this.StartCoroutine("UpdateHeartTimer", heartGenRemainSeconds);
				}
				else
				{
					this.lbHeartTime.text = string.Empty;
				}
			}
			

			// When the layout has a separate "+" child, its visibility carries the sign and the
			// sign is stripped from the text. "+2" then shows as the "+" child beside "2".
			var plusSign = lbHeartTime.transform.FindChild("+");
			if (plusSign != null)
			{
				plusSign.gameObject.SetActive(lbHeartTime.text.StartsWith("+"));
				lbHeartTime.text = lbHeartTime.text.Replace("+", string.Empty);
			}

			// During a free pass the count label is blanked and the infinity icon replaces it.
			if (0 < heartFreePassRemainSec)
			{
				this.heartInfinite.SetActive(true);
				this.lbHeart.text = string.Empty;
			}
			else
			{
				if (totalHeart > maxHeart)
				{
					this.lbHeart.text = maxHeart.ToString();
				}
				else
				{
					this.lbHeart.text = totalHeart.ToString();
				}
				this.heartInfinite.SetActive(false);
			}
		}

		/// <summary>
		/// Shows the remaining minutes rounded up and capped at 60, refreshing every 30 s. From 125
		/// s: 125/60=2 shows "3m", then 95 and 65 show "2m", then 35 and 5 show "1m". At -25 the
		/// loop ends. Any time of 3540 s or more shows "60m".
		/// </summary>
		private IEnumerator UpdateHeartFreePassTimer(int leftTime)
		{
			while (-1 < leftTime)
			{
				int minute = leftTime / 60;

				if (60 <= minute)
				{
					minute = 60;
				}
				else
				{
					minute++;
				}


				this.lbHeartTime.text = minute + "m";

				leftTime -= 30;
				yield return new WaitForSeconds(30);
			}

			// Once the free pass runs out, calls ApiRequest.CreateHeart with no callbacks.
			ApiRequest.CreateHeart().Call(null, null);
		}

		/// <summary>
		/// Counts down one second at a time as mm:ss, so 125 shows "02:05". It includes "00:00"
		/// before the loop ends at -1 and calls ApiRequest.CreateHeart.
		/// </summary>
		private IEnumerator UpdateHeartTimer(int leftTime)
		{
			while(-1 < leftTime)
			{
				int min = leftTime / 60;
				int sec = leftTime % 60;

				this.lbHeartTime.text = string.Format("{0:D2}", min) + ":" + string.Format("{0:D2}", sec);
				leftTime--;

				yield return new WaitForSeconds(1);
			}

			ApiRequest.CreateHeart().Call(null, null);
		}

		/// <summary>
		/// Reads this.selectLimitedSale on every tick. If SetLimitedShop or ChangeLimitedShopTimer
		/// replaces it, the running timer moves to the new sale without a restart. The hour part is
		/// capped at 99 while minutes and seconds stay exact: 370000 s gives 102 h shown as "99",
		/// then 2800 s left over gives 46 min, and 370000 % 60 gives 40 s, so "99:46:40". After
		/// showing "00:00:00" the value reaches -1 and the next sale is chosen.
		/// </summary>
		private IEnumerator UpdateLimitedShopTimer()
		{
			long temp = 0;
			long hourForCompute = 0;

			while(this.selectLimitedSale != null && this.selectLimitedSale.remainSeconds > -1)
			{
				hourForCompute = this.selectLimitedSale.remainSeconds / 3600;
				string hour = string.Format("{0:D2}", (int)Math.Min(99, (this.selectLimitedSale.remainSeconds / 3600)));
				temp = this.selectLimitedSale.remainSeconds - hourForCompute * 3600;
				string min = string.Format("{0:D2}", (temp / 60));
				string sec = string.Format("{0:D2}", (this.selectLimitedSale.remainSeconds % 60));

				this.limitedShopTime.text = hour + ":" + min + ":" + sec;
				this.selectLimitedSale.remainSeconds--;

				yield return new WaitForSeconds(1);
			}

			ChangeLimitedShopTimer();
		}

		/// <summary>
		/// Shows total hours by adding days times 24. 90061 s is 1 day 1:01:01, which shows as
		/// "25:01:01". Every tick copies the remaining time into
		/// SharedData.instance.starEventRemainTime. The loop stops when the button is hidden or the
		/// time reaches zero, without showing zero. It then hides the button and, if a
		/// WorldInitializer is set, calls its CloseStarEvent.
		/// </summary>
		private IEnumerator PlayStarEventTimer()
		{
			while (this.starEvent.activeSelf && this.starEventRemainSeconds > 0)
			{
				TimeSpan span = System.TimeSpan.FromSeconds(this.starEventRemainSeconds);
				this.starEventTimer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", span.Days * 24 + span.Hours, span.Minutes, span.Seconds);
				this.starEventRemainSeconds--;
				SharedData.instance.starEventRemainTime = this.starEventRemainSeconds;
				yield return new WaitForSeconds(1f);
			}

			this.starEvent.SetActive(false);
			if(this.worldInitializer != null)
			{
				this.worldInitializer.CloseStarEvent();
			}
			yield return null;
		}

		/// <summary>
		/// Replays the light tween and the particle, then schedules itself again five seconds
		/// later. FindChild with a missing path throws before the null checks are reached.
		/// </summary>
		private void PlayStarEventEffect()
		{
			TweenAlpha tween;
			ParticleSystem particle;

			tween = this.starEvent.transform.FindChild("Icon/Light").GetComponent<TweenAlpha>();
			particle = this.starEvent.transform.FindChild("Icon/particle").GetComponent<ParticleSystem>();

			if (particle)
			{
				particle.gameObject.SetActive(true);
				particle.Play();
			}

			if (tween)
			{
				tween.gameObject.SetActive(true);
				tween.ResetToBeginning();
				tween.PlayForward();
			}

			this.Invoke("PlayStarEventEffect", 5f);
		}

		/// <summary>
		/// Restarts the star sprite animation and the three twinkle tweens, then repeats every five
		/// seconds the same way as PlayStarEventEffect.
		/// </summary>
		private void PlayStarShopEffect()
		{
			UISpriteAnimation aniST;
			TweenScale tweenTS;
			TweenRotation360 tweenTR;
			TweenAlpha tweenTA;

			aniST = this.starShop.transform.Find("Icon/Star").GetComponent<UISpriteAnimation>();
			tweenTS = this.starShop.transform.Find("Icon/Twinkle").GetComponent<TweenScale>();
			tweenTR = this.starShop.transform.Find("Icon/Twinkle").GetComponent<TweenRotation360>();
			tweenTA = this.starShop.transform.Find("Icon/Twinkle").GetComponent<TweenAlpha>();

			if (aniST)
			{
				aniST.enabled = true;
				aniST.Play();
			}

			if (tweenTS)
			{
				tweenTS.ResetToBeginning();
				tweenTS.PlayForward();
			}

			if (tweenTR)
			{
				tweenTR.ResetToBeginning();
				tweenTR.PlayForward();
			}

			if (tweenTA)
			{
				tweenTA.ResetToBeginning();
				tweenTA.PlayForward();
			}
			this.Invoke("PlayStarShopEffect", 5f);
		}

		/// <summary>
		/// Called when the current sale's time runs out. If another sale still has positive time,
		/// its countdown starts. If none does, the button shrinks over 0.2 s and is hidden by
		/// HideLimitedShop when the tween finishes. EventDelegate.Set replaces any earlier finish
		/// handler on that tween.
		/// </summary>
		private void ChangeLimitedShopTimer()
		{
			this.selectLimitedSale = this.FindLowestRemainSecondLimitedSale();

			if (this.selectLimitedSale != null && this.selectLimitedSale.remainSeconds > 0)
			{
				this.StartCoroutine("UpdateLimitedShopTimer");
			}
			else
			{
				var tweenScale = this.limitedShop.GetComponent<TweenScale>();
				tweenScale.duration = 0.2f;
				tweenScale.PlayReverse();
				EventDelegate.Set(tweenScale.onFinished, () => { this.HideLimitedShop(); });
			}
		}

		/// <summary>
		/// Counts down the QuestWorld object given to ShowQuestWorld, changing its remainSeconds in
		/// place. Hours are the floor of TotalHours capped at 99, so 4000 s shows "01:06:40". After
		/// the count passes zero, the quest button is hidden and the grid closes up.
		/// </summary>
		private IEnumerator UpdateQuestWorldTimer()
		{
			while (questWorld.remainSeconds > -1)
			{
				TimeSpan span = new TimeSpan(0, 0, questWorld.remainSeconds);
				this.lbQuestWorldTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", Mathf.Min(99, Mathf.FloorToInt((float)span.TotalHours)), span.Minutes, span.Seconds);
				questWorld.remainSeconds--;
				yield return new WaitForSeconds(1);
			}
			this.quest.SetActive(false);
			RepositionGrid();
		}

		/// <summary>
		/// Only counts down; the button has no time label. At -1 the finish handler is set before
		/// the reverse tween plays, so the button is hidden once its 0.2 s shrink completes.
		/// </summary>
		private IEnumerator UpdateDailyMissionTimer()
		{
			while (dailyMissionRemainSeconds > -1)
			{
				dailyMissionRemainSeconds--;
				yield return new WaitForSeconds(1);
			}

			var tweenScale = this.dailyMission.GetComponent<TweenScale>();
			EventDelegate.Set(tweenScale.onFinished, () => { this.dailyMission.SetActive(false); });
			tweenScale.duration = 0.2f;
			tweenScale.PlayReverse();
		}

		/// <summary>
		/// Shows the con world button with a fresh remaining time. The named timer is stopped and
		/// started again, so a repeated call never leaves two timers decrementing
		/// conWorldRemainSeconds.
		/// </summary>
		public void SetConWorldIcon(long remainTime)
		{
			this.conWorld.SetActive(true);

			this.conWorldRemainSeconds = remainTime;
			this.StopCoroutine("PlayConWorldTimer");
			this.StartCoroutine("PlayConWorldTimer");
		}

		/// <summary>
		/// Uses the same total-hours format as the star event timer. It ends when the button is
		/// hidden or the time reaches zero, then hides the button and repositions the grid.
		/// </summary>
		private IEnumerator PlayConWorldTimer()
		{
			while (this.conWorld.activeSelf && this.conWorldRemainSeconds > 0)
			{
				TimeSpan span = System.TimeSpan.FromSeconds(this.conWorldRemainSeconds);
				this.conWorldTimer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", span.Days * 24 + span.Hours, span.Minutes, span.Seconds);
				this.conWorldRemainSeconds--;
				yield return new WaitForSeconds(1f);
			}

			this.conWorld.SetActive(false);
			RepositionGrid();
			yield return null;
		}

		/// <summary>
		/// Shows the star shop button. Its five-second effect loop begins one second later.
		/// </summary>
		public void SetStarShopIcon()
		{
			this.starShop.SetActive(true);
			
			this.Invoke("PlayStarShopEffect", 1f);
		}

		/// <summary>
		/// Resets the star event countdown, restarts its timer, and begins the effect loop after
		/// one second.
		/// </summary>
		public void SetStarEventIcon(long remainTime)
		{
			this.starEvent.SetActive(true);
			
			this.starEventRemainSeconds = remainTime;
			this.StopCoroutine("PlayStarEventTimer");
			this.StartCoroutine("PlayStarEventTimer");

			this.Invoke("PlayStarEventEffect", 1f);
		}

		/// <summary>
		/// Stores the list for other screens and shows the button only when the list is not empty.
		/// A null list leaves the button's state unchanged but still repositions the grid.
		/// </summary>
		public void SetSpecialShop(List<LimitedSale> specialSales)
		{
			SharedData.instance.specialSales = specialSales;
			if(specialSales != null)
			{
				if (specialSales.Count > 0)
				{
					this.specialShop.SetActive(true);
				}
				else
				{
					this.specialShop.SetActive(false);
				}
			}
			RepositionGrid();
		}

		/// <summary>
		/// Stores the list in SharedData and in this component, then picks the sale that ends
		/// soonest. If the button is hidden, it pops in with its scale tween and starts the timer.
		/// If it is already showing, the running timer moves over to the new pick.
		/// </summary>
		public void SetLimitedShop(List<LimitedSale> limitedSales)
		{
			SharedData.instance.limitedSales = limitedSales;
			this.limitedSales = limitedSales;

			this.selectLimitedSale = FindLowestRemainSecondLimitedSale();
			if (this.selectLimitedSale != null && this.selectLimitedSale.remainSeconds > 0)
			{
				if (this.limitedShop.activeSelf == false)
				{
					this.limitedShop.SetActive(true);
					this.limitedShop.GetComponent<TweenScale>().ResetToBeginning();
					this.limitedShop.GetComponent<TweenScale>().PlayForward();
					this.StartCoroutine("UpdateLimitedShopTimer");
				}
			}
			else
			{
				this.limitedShop.SetActive(false);
			}
			
			// This second visibility check runs after the sale check and keeps the button hidden
			// when the list is null or no sale has time left.
			if (limitedSales == null)
			{
				this.limitedShop.SetActive(false);
			}
			else
			{
				this.limitedShop.SetActive(this.selectLimitedSale != null);
			}

			RepositionGrid();
		}

		/// <summary>
		/// Returns the sale with the smallest remainSeconds above zero. Because the comparison is
		/// strict, ties keep the earlier entry: for remainSeconds [300, 0, 120, 120] it returns
		/// index 2. It returns null for a null or empty list, or when no entry has time left.
		/// </summary>
		private LimitedSale FindLowestRemainSecondLimitedSale()
		{
			if (this.limitedSales == null || limitedSales.Count <= 0)
			{
				return null;
			}

			LimitedSale takeLimited = null;
			long saveRemainSeconds = long.MaxValue;
			for (int i = 0; i < limitedSales.Count; i++)
			{
				if (saveRemainSeconds > limitedSales[i].remainSeconds && limitedSales[i].remainSeconds > 0)
				{
					takeLimited = limitedSales[i];
					saveRemainSeconds = limitedSales[i].remainSeconds;
				}
			}

			return takeLimited;
		}

		/// <summary>
		/// Also clears SharedData.instance.limitedSales, so other screens stop seeing the sales.
		/// This component's own limitedSales list keeps its reference.
		/// </summary>
		public void HideLimitedShop()
		{
			this.limitedShop.SetActive(false);
			SharedData.instance.limitedSales = null;
			this.StopCoroutine("UpdateLimitedShopTimer");
		}

		public void SetGiftShopEvent(Event giftShop)
		{
			this.giftShopEvent = giftShop;
		}

        /// <summary>
        /// Ignores null or expired data. Otherwise it keeps the object, whose remainSeconds the
        /// timer then decrements, and restarts the countdown.
        /// </summary>
        public void ShowQuestWorld(QuestWorld questWorld)
        {
			if(questWorld != null)
			{
				if(questWorld.remainSeconds > 0)
				{
					this.questWorld = questWorld;
					this.quest.SetActive(true);
					this.StopCoroutine("UpdateQuestWorldTimer");
					this.StartCoroutine("UpdateQuestWorldTimer");
				}
			}
		}

		/// <summary>
		/// Whenever dailyMission exists, dailymissionEvent must be non-null, because its
		/// remainSeconds is read straight away.
		/// </summary>
		public void SetDailyMission(Event dailymissionEvent)
		{
			if (this.dailyMission != null)
			{
				this.dailyMissionRemainSeconds = dailymissionEvent.remainSeconds;
				this.dailyMission.SetActive(true);
				this.StopCoroutine("UpdateDailyMissionTimer");
				this.StartCoroutine("UpdateDailyMissionTimer");
			}
			else if (this.dailyMission != null)
			{
				this.dailyMission.SetActive(false);
			}
		}

		/// <summary>
		/// The one-plus-one offer applies only while SharedData.onePlusOneEvent is set and the
		/// user's iapCount is zero or less. While it applies, the first-purchase badge shows and
		/// diamond promotions are skipped. A rate of 15 shows as "15%". Badges are only switched on
		/// here, so a badge from an earlier call stays visible. At the end the grid above
		/// gemBonusEvent is re-laid out.
		/// </summary>
		public void UpdatePromotionInfo()
		{
			var promotionInfos = SharedData.instance.promotionInfos;
			var onePlusOneEventEnable = SharedData.instance.onePlusOneEvent && !(0 < LineGameManager.instance.GetUser().iapCount);

			if (onePlusOneEventEnable && this.gemFirstEvent)
			{
				this.gemFirstEvent.SetActive(true);
			}

			foreach(var promotionInfo in promotionInfos)
			{
				string temp = null;
				if (promotionInfo.promotionType == PromotionType.BONUS)
				{
					temp =  string.Format("{0}%", promotionInfo.rate);
				}
				else if (promotionInfo.promotionType == PromotionType.DISCOUNT)
				{
					temp = string.Format("{0}%", promotionInfo.rate);
				}

				switch (promotionInfo.productGroup)
				{
				case ProductGroup.DIAMOND:
					if (onePlusOneEventEnable == false)
					{
						if (promotionInfo.promotionType == PromotionType.BONUS)
						{
							this.gemBonusEvent.SetActive(true);
							this.gemBonusAmount.text = temp;
						}
						else if (promotionInfo.promotionType == PromotionType.DISCOUNT)
						{
							this.gemDiscountEvent.SetActive(true);
							this.gemDiscountAmount.text = temp;
						}
					}
					break;
				case ProductGroup.COIN:
					if (promotionInfo.promotionType == PromotionType.BONUS)
					{
						this.coinBonusEvent.SetActive(true);
						this.coinBonusAmount.text = temp;
					}
					else if (promotionInfo.promotionType == PromotionType.DISCOUNT)
					{
						this.coinDiscountEvent.SetActive(true);
						this.coinDiscountAmount.text = temp;
					}
					break;
				case ProductGroup.HEART:
					if (promotionInfo.promotionType == PromotionType.BONUS)
					{
						this.heartBonusEvent.SetActive(true);
						this.heartBonusAmount.text = temp;
					}
					else if (promotionInfo.promotionType == PromotionType.DISCOUNT)
					{
						this.heartDiscountEvent.SetActive(true);
						this.heartDiscountAmount.text = temp;
					}
					break;
				}
			}

			this.gemBonusEvent.transform.parent.GetComponent<UIGrid>().repositionNow = true;
		}
		#endregion - Public Methods -

		#region - ItemGacha -
		/// <summary>
		/// Without gacha info the button is hidden. Otherwise the event panel shows only when
		/// totalCount is positive, which also keeps the progress division away from zero. Progress
		/// is count/totalCount, so 3 of 10 fills 0.3, and a free draw fills the bar completely. The
		/// countdown restarts in both cases.
		/// </summary>
		public void UpdateItemGacha()
		{
			if (this.itemGacha == null)
			{
				return;
			}

			if (SharedData.instance.itemGachaInfo != null)
			{
				if (SharedData.instance.itemGachaInfo.totalCount > 0) {
					// 진행 상황
					UISprite progressSprite = itemGacha.transform.Find("Event/ProgressSprite").GetComponent<UISprite>();

					if (SharedData.instance.itemGachaInfo.free)
					{
						progressSprite.fillAmount = 1;
						itemGacha.transform.Find("Event/FreeSprite").gameObject.SetActive(true);
					}
					else
					{
						progressSprite.fillAmount = (float)SharedData.instance.itemGachaInfo.count / (float)SharedData.instance.itemGachaInfo.totalCount;
						itemGacha.transform.Find("Event/FreeSprite").gameObject.SetActive(false);
					}
					
					SetItemGachaSocialEvent(true);
				}
				else {
					SetItemGachaSocialEvent(false);
				}

				StopCoroutine("PlayItemGachaEventTimer");
				StartCoroutine("PlayItemGachaEventTimer");
			}
			else {
				this.itemGacha.SetActive(false);
			}
		}

		/// <summary>
		/// Counts down the shared itemGachaInfo.remainSeconds itself, so the value other screens
		/// see also decreases. At zero only the event panel is hidden; the button stays.
		/// </summary>
		private IEnumerator PlayItemGachaEventTimer()
		{
			UILabel timeLabel = itemGacha.transform.Find("Event/TimeLabel").GetComponent<UILabel>();

			while (SharedData.instance.itemGachaInfo != null && SharedData.instance.itemGachaInfo.remainSeconds > 0)
			{
				TimeSpan span = System.TimeSpan.FromSeconds(SharedData.instance.itemGachaInfo.remainSeconds);
				timeLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", span.Days * 24 + span.Hours, span.Minutes, span.Seconds);
				SharedData.instance.itemGachaInfo.remainSeconds--;
				yield return new WaitForSeconds(1f);
			}

			SetItemGachaSocialEvent(false);
		}

		/// <summary>
		/// Always shows the button. The icon sits at y 54 when the event panel is shown and at y 20
		/// when it is hidden.
		/// </summary>
		private void SetItemGachaSocialEvent(bool enable)
		{
			itemGacha.SetActive(true);
			itemGacha.transform.Find("Event").gameObject.SetActive(enable);
			itemGacha.transform.Find("IconSprite").transform.localPosition = new Vector3(0, enable ? 54f : 20f, 0);
		}
		#endregion

		#region - Social Puzzle -
		/// <summary>
		/// Shows the ready icon and restarts its named countdown.
		/// </summary>
		private void SetEventReadyIcon()
		{
			eventReady.SetActive(true);
			StopCoroutine("PlayEventReadyTimer");
			StartCoroutine("PlayEventReadyTimer");
		}

		/// <summary>
		/// Displays displaySocialPowerRemainSeconds, but stops on socialPowerRemainSeconds. It
		/// decrements all three counters together so the event's overall remainSeconds stays in
		/// step. With socialPowerRemainSeconds 300 and remainSeconds 3600, the loop ends after 300
		/// ticks with 3300 left, and the progress timer continues from 3300.
		/// </summary>
		private IEnumerator PlayEventReadyTimer()
		{
			while (eventReady.activeSelf && SharedData.instance.puzzleEvent != null && SharedData.instance.puzzleEvent.socialPowerRemainSeconds > 0)
			{
				TimeSpan span = System.TimeSpan.FromSeconds(SharedData.instance.puzzleEvent.displaySocialPowerRemainSeconds);
				eventReadyTimer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", span.Days * 24 + span.Hours, span.Minutes, span.Seconds);
				SharedData.instance.puzzleEvent.displaySocialPowerRemainSeconds--;
				SharedData.instance.puzzleEvent.socialPowerRemainSeconds--;
				SharedData.instance.puzzleEvent.remainSeconds--;
				yield return new WaitForSeconds(1f);
			}

			eventReady.SetActive(false);
			RepositionGrid();
			
			// Moves to the progress icon only when the ready phase has really ended and the event
			// still has time left.
			if(SharedData.instance.puzzleEvent != null && 1 > SharedData.instance.puzzleEvent.socialPowerRemainSeconds && SharedData.instance.puzzleEvent.remainSeconds > 0) {
				SetEventProgressIcon();
			}
			yield return null;
		}

		/// <summary>
		/// Shows one icon for the matching puzzle type. The limit badge shows unless PlayerPrefs
		/// "eventIcon" holds "begin:type" for this event, a value that OnEventProgress writes. A
		/// new event with a different begin value or type therefore shows the badge again.
		/// </summary>
		private void SetEventProgressIcon()
		{
			if (SharedData.instance.puzzleEvent != null)
			{
				eventProgressIconAlphabet.SetActive(SharedData.instance.puzzleEvent.puzzleType == PuzzleType.ALPHABET);
				eventProgressIconPuzzle.SetActive(SharedData.instance.puzzleEvent.puzzleType == PuzzleType.JIGSAW);
				eventProgressIconSpecial.SetActive(SharedData.instance.puzzleEvent.puzzleType == PuzzleType.SPECIAL_DAY);

				var eventIconKey = string.Format("{0}:{1}", SharedData.instance.puzzleEvent.begin, (int)SharedData.instance.puzzleEvent.puzzleType);
				var hasEventIconKeyInLocal = PlayerPrefs.HasKey("eventIcon") && PlayerPrefs.GetString("eventIcon") == eventIconKey;
				eventProgressLimit.SetActive(!hasEventIconKeyInLocal);
			}

			eventProgress.SetActive(true);
			StopCoroutine("PlayEventProgressTimer");
			StartCoroutine("PlayEventProgressTimer");

			// The frame animation runs only for the jigsaw icon.
			if (this.eventProgressIconPuzzle.activeSelf)
			{
				this.StartCoroutine(this.PlayPuzzleAnim());
			}
		}

		/// <summary>
		/// Shows frames 01 to 04 for 1.2 s each, with frame 05 for 0.1 s between them, so one cycle
		/// takes 5.2 s. The loop condition is checked only between full cycles.
		/// </summary>
		private IEnumerator PlayPuzzleAnim()
		{
			while (this.eventProgress.activeSelf && SharedData.instance.puzzleEvent != null &&  SharedData.instance.puzzleEvent.puzzleType == PuzzleType.JIGSAW)
			{
				for (int i = 0; i < 4; i++)
				{
					this.eventProgressIconPuzzle.GetComponent<UISprite>().spriteName = string.Format("btn_puzzle_event_0{0}", i + 1);
					yield return new WaitForSeconds(1.2f);
					this.eventProgressIconPuzzle.GetComponent<UISprite>().spriteName = "btn_puzzle_event_05";
					yield return new WaitForSeconds(0.1f);
				}
			}
		}

		/// <summary>
		/// Counts the shared puzzle remainSeconds down to zero in total-hours format, then hides
		/// the button and repositions the grid.
		/// </summary>
		private IEnumerator PlayEventProgressTimer()
		{
			while (this.eventProgress.activeSelf && SharedData.instance.puzzleEvent != null && SharedData.instance.puzzleEvent.remainSeconds > 0)
			{
				TimeSpan span = System.TimeSpan.FromSeconds(SharedData.instance.puzzleEvent.remainSeconds);
				eventProgressTimer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", span.Days * 24 + span.Hours, span.Minutes, span.Seconds);
				SharedData.instance.puzzleEvent.remainSeconds--;
				yield return new WaitForSeconds(1f);
			}

			eventProgress.SetActive(false);
			RepositionGrid();
			yield return null;
		}
		#endregion

		#region - Transition -
		/// <summary>
		/// SwitchLineUserIfGuest receives the layer-opening step as a callback.
		/// </summary>
		private void ShowInvite()
		{
			LineGameManager.instance.SwitchLineUserIfGuest(() => {
				SceneManager.instance.ShowLayer("LineFriendLayer", SceneManager.HidePrevLayerType.NONE, null);
			});
		}

		private void ShowGift()
		{
		}

		private void ShowSpecialShop()
		{
			var skipModelNames = new List<string>();
			SceneManager.instance.ShowLayer("SpecialShopLayer", SceneManager.HidePrevLayerType.ONE, worldInitializer, skipModelNames);
		}

		private void ShowLimitedShop()
		{
			var skipModelNames = new List<string>();
			SceneManager.instance.ShowLayer("LimitedShopLayer", SceneManager.HidePrevLayerType.ONE, worldInitializer, skipModelNames);
		}

		/// <summary>
		/// Opens the friend layer in send-gift mode; ShowRequestHeart opens the same layer in
		/// request mode.
		/// </summary>
		private void ShowHeart()
		{
			LineGameManager.instance.SwitchLineUserIfGuest(() => {
				SceneManager.instance.ShowLayer("GameFriend_Layer", SceneManager.HidePrevLayerType.ONE, GAMEFRIENDLAYER_TYPE.SEND_GIFT);
			});
		}

		private void ShowRequestHeart()
		{
			LineGameManager.instance.SwitchLineUserIfGuest(() => {
				SceneManager.instance.ShowLayer("GameFriend_Layer", SceneManager.HidePrevLayerType.NONE, GAMEFRIENDLAYER_TYPE.REQUEST_HEART);
			});
		}

		private void ShowSetting()
		{
			var skipModelNames = new List<string>();
			SceneManager.instance.ShowLayer("SettingLayer", SceneManager.HidePrevLayerType.ONE, worldInitializer, skipModelNames);
		}

		private void ShowPet()
		{
			SceneManager.instance.ShowLayer("PetShopLayer", SceneManager.HidePrevLayerType.NONE, false);
		}

		private void ShowPost()
		{
			SceneManager.instance.ShowLayer("PostLayer", SceneManager.HidePrevLayerType.NONE, null);
		}

		private void ShowRanking()
		{
			LineGameManager.instance.SwitchLineUserIfGuest(() => {
				var skipModelNames = new List<string>();
				SceneManager.instance.ShowLayer("StageRankingLayer", SceneManager.HidePrevLayerType.ONE, this.worldInitializer, skipModelNames, StageRankingLayer.RankingType.Current);
			});
		}

		private void ShowEventNoticeBanner()
		{
			SceneManager.instance.ShowLayer("EventNoticeBannerLayer", SceneManager.HidePrevLayerType.NONE, null);
		}

		private void ShowEventNoticeFull()
		{
			SceneManager.instance.ShowLayer("EventNoticeFullLayer", SceneManager.HidePrevLayerType.NONE, null);
		}

		private void ShowCoinShop()
		{
			SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.NONE, ProductGroup.COIN);
		}

		private void ShowDiamondShop()
		{
			SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.NONE, ProductGroup.DIAMOND);
		}

		private void ShowHeartShop()
		{
			SceneManager.instance.ShowLayer("ShopLayer", SceneManager.HidePrevLayerType.NONE, ProductGroup.HEART);
		}

		private void ShowDailyMission()
		{
			SceneManager.instance.ShowLayer("DailyMissionLayer", SceneManager.HidePrevLayerType.ONE, null);
		}

		/// <summary>
		/// Passes the current countdown, so the collection layer starts from the same remaining
		/// time as the button.
		/// </summary>
		private void ShowStarEvent()
		{
			SceneManager.instance.ShowLayer("StarCollectionLayer", SceneManager.HidePrevLayerType.ONE, false, starEventRemainSeconds);
		}

		private void ShowStarShop()
		{
			SceneManager.instance.ShowLayer("StarShopLayer", SceneManager.HidePrevLayerType.ONE, null);
		}
		
		/// <summary>
		/// The con world opens only when activeStage is strictly greater than
		/// conWorldPlayableActiveStage. Otherwise each tap toggles the level-limit popup, which
		/// also closes by itself after five seconds. The label text is used as its own format
		/// template, with {0} replaced by the required stage.
		/// </summary>
		private void ShowConWorld()
		{
			if(LineGameManager.instance.GetUser().activeStage > LineGameManager.instance.GetUser().conWorldPlayableActiveStage)
			{
				this.StartCoroutine(PlayConWorldClick());
			}
			else
			{
				this.conWorldLevelLimitText.text = string.Format(this.conWorldLevelLimitText.text,  LineGameManager.instance.GetUser().conWorldPlayableActiveStage);
				this.conWorldLevelLimit.SetActive(false);
				if(this.isShowConWorldLimit == false)
				{
					this.conWorldLevelLimit.SetActive(true);
					this.conWorldLevelLimitText.text = string.Format(this.conWorldLevelLimitText.text,  LineGameManager.instance.GetUser().conWorldPlayableActiveStage);
					this.isShowConWorldLimit = true;
					this.StartCoroutine("CloseConWorldLevelLimit");
				}
				else
				{
					this.conWorldLevelLimit.SetActive(false);
					this.isShowConWorldLimit = false;
					this.StopCoroutine("CloseConWorldLevelLimit");
				}
			}
		}

		private void OnEventReady()
		{
			SceneManager.instance.ShowLayer("CollectFriendPowerLayer", SceneManager.HidePrevLayerType.NONE, null);
		}

		/// <summary>
		/// Opens the layer that matches the puzzle type. It then hides the limit badge and saves
		/// this event's key, so SetEventProgressIcon keeps the badge hidden for the same event
		/// after a restart.
		/// </summary>
		private void OnEventProgress()
		{
			if (SharedData.instance.puzzleEvent != null)
			{
				switch (SharedData.instance.puzzleEvent.puzzleType)
				{
				case PuzzleType.ALPHABET:
					SceneManager.instance.ShowLayer("EventAlphabetLayer", SceneManager.HidePrevLayerType.NONE, null);
					break;
				case PuzzleType.JIGSAW:
					SceneManager.instance.ShowLayer("EventPuzzleLayer", SceneManager.HidePrevLayerType.NONE, null);
					break;
				case PuzzleType.SPECIAL_DAY:
					SceneManager.instance.ShowLayer("EventSpecialLayer", SceneManager.HidePrevLayerType.NONE, null);
					break;
				}

				eventProgressLimit.SetActive(false);

				var eventIconKey = string.Format("{0}:{1}", SharedData.instance.puzzleEvent.begin, (int)SharedData.instance.puzzleEvent.puzzleType);
				PlayerPrefs.SetString("eventIcon", eventIconKey);
			}
		}

		/// <summary>
		/// Blocks touches, plays the sound and the one-shot click animation, and waits for the
		/// Spine track to complete before opening the con world layer.
		/// </summary>
		private IEnumerator PlayConWorldClick()
		{
			SceneManager.instance.DisableTouchScreen();
			
			this.conWorldClickSpine.gameObject.SetActive(true);
			
			AlwaysOnMonoBehaviour<SoundManager>.instance.Play("se_whalewater");
			
			Spine.TrackEntry tracker = conWorldClickSpine.state.SetAnimation(0, "animation", false);
			yield return new Spine.Unity.WaitForSpineAnimationComplete(tracker);
			
			this.conWorldClickSpine.gameObject.SetActive(false);
			
			SceneManager.instance.ShowLayer("ConWorldMainLayer", SceneManager.HidePrevLayerType.NONE, null);
		}

		private void ShowWorldNavigate()
		{
		}

		private void HideWorldNavigate()
		{
		}

		/// <summary>
		/// Touch is turned off first. When the home Spine object exists, its animation plays and
		/// the scene change waits one second; otherwise the change follows 0.1 s later.
		/// </summary>
		private void GoToWorld()
		{
			SceneManager.instance.SetTouchActivate(false);
			if(home != null)
			{
				var homeSpine_t = home.transform.FindChild("spine");
				if(homeSpine_t)
				{
					var homeSpine = homeSpine_t.GetComponent<Spine.Unity.SkeletonAnimation>();
					if(homeSpine)
					{
						homeSpine.state.SetAnimation(0, "animation", false);
					}
					this.Invoke("MoveToWorld", 1f);
				}
				else
				{
					this.Invoke("MoveToWorld", 0.1f);
				}
			}
			else
			{
				this.Invoke("MoveToWorld", 0.1f);
			}
		}

		private void MoveToWorld()
		{
			SceneManager.instance.GoToScene("World", null);
		}

		/// <summary>
		/// Uses the same rule as ShowConWorld: the quest world opens only when activeStage is above
		/// questWorldPlayableActiveStage. Otherwise each tap toggles the level-limit popup.
		/// </summary>
		private void GoToQuestWorld()
		{
			AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_questworld_button");
			int questWorldPlayableActiveStage = LineGameManager.instance.GetUser().questWorldPlayableActiveStage;
			if (LineGameManager.instance.GetUser().activeStage > questWorldPlayableActiveStage)
			{
				MoveToQuestWorld();
			}
			else
			{
				this.questLevelLimit.SetActive(false);
				if (this.isShowQuestLimit == false)
				{
					this.questLevelLimit.SetActive(true);
					this.questLevelLimit.transform.FindChild("Text").GetComponent<UILabel>().text = string.Format(this.questLevelLimit.transform.FindChild("Text").GetComponent<UILabel>().text,  questWorldPlayableActiveStage);
					this.isShowQuestLimit = true;
					this.StartCoroutine("CloseQuestLevelLimit");
				}
				else
				{
					this.questLevelLimit.SetActive(false);
					this.isShowQuestLimit = false;
					this.StopCoroutine("CloseQuestLevelLimit");
				}
			}
		}

		private void MoveToBattleMode()
		{
			SceneManager.instance.GoToScene("Battle", null);
		}

		/// <summary>
		/// If the asset bundle gives an object with a FlyToQuestWorld component, its Fly call takes
		/// over the move and the direct scene change is skipped. Otherwise the scene changes
		/// immediately.
		/// </summary>
		private void MoveToQuestWorld()
		{
			var go = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "FlyToQuestWorld", this.quest);
			if (go != null)
			{
				var flyToQuestWorld = go.GetComponent<FlyToQuestWorld>();
				if (flyToQuestWorld != null)
				{
					flyToQuestWorld.Fly();
					return;
				}
			}
			SceneManager.instance.GoToScene("QuestWorld", null);
		}

		/// <summary>
		/// Hides the popup after five seconds and resets the toggle flag, so the next tap shows the
		/// popup again.
		/// </summary>
		private IEnumerator CloseQuestLevelLimit()
		{
			yield return new WaitForSeconds(5);
			this.questLevelLimit.SetActive(false);
			this.isShowQuestLimit = false;
		}

		/// <summary>
		/// Closes the popup at once and cancels the pending automatic close.
		/// </summary>
		private void CloseQuestLevelLimitByDirect()
		{
			this.StopCoroutine("CloseQuestLevelLimit");
			this.isShowQuestLimit = false;
			this.questLevelLimit.SetActive(false);
		}
		
		private IEnumerator CloseConWorldLevelLimit()
		{
			yield return new WaitForSeconds(5);
			this.conWorldLevelLimit.SetActive(false);
			this.isShowConWorldLimit = false;
		}

		private void CloseConWorldLevelLimitDirect()
		{
			this.StopCoroutine("CloseConWorldLevelLimit");
			this.isShowConWorldLimit = false;
			this.conWorldLevelLimit.SetActive(false);
		}
		#endregion - Transition -

		/// <summary>
		/// Changes the daily mission badge only in the "World" scene.
		/// </summary>
		public void ShowNewDailyMissionClear()
		{
			if (Application.loadedLevelName == "World")
			{
				if (LineGameManager.instance.GetUser().hasNewDailyMissionReward)
				{
					this.dailyMissionNew.SetActive(true);
				}
				else
				{
					this.dailyMissionNew.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Returns the largest product discountRate in the list. It returns 0 for an empty list or
		/// when no rate is positive.
		/// </summary>
		private int _getHighestDiscountRateOfSpecialSales(List<LimitedSale> specialSales)
		{
			var discountRate = 0;

			for (int i = 0; i < specialSales.Count; i++)
			{
				if (discountRate < specialSales[i].product.discountRate)
				{
					discountRate = specialSales[i].product.discountRate;
				}
			}

			return discountRate;
		}

		private void ShowTreasureMain()
		{
			SceneManager.instance.ShowLayer("TreasureMainLayer", SceneManager.HidePrevLayerType.NONE, null);
		}

		#region - Valrinor Event -
		/// <summary>
		/// The button shows only for a non-null event that is both IsOK and active. Any hide
		/// already scheduled is cancelled first, so repeated calls keep only one. The hide fires
		/// one second before the reported end, never below zero: 3600 remaining seconds hides the
		/// button after 3599 s.
		/// </summary>
		private void InitializeValrinorEventButton(Event e)
		{
			valrinorEvent = e;
			bool isActive = valrinorEvent != null && valrinorEvent.IsOK && valrinorEvent.active;
			
			var valrinorEventButton_t = transform.FindChild("Bottom/ValrinorEvent");
			if(valrinorEventButton_t)
			{
				valrinorEventButton_t.gameObject.SetActive(isActive);
			}

			this.CancelInvoke("HideValrinorEventButton");

			if (isActive)
			{
				this.Invoke("HideValrinorEventButton", Math.Max(0, valrinorEvent.remainSeconds - 1));
			}
		}

		private void HideValrinorEventButton()
		{
			var valrinorEventButton_t = transform.FindChild("Bottom/ValrinorEvent");
			if(valrinorEventButton_t)
			{
				valrinorEventButton_t.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Also requires a non-empty targetUrl. The web view callback only logs a warning.
		/// </summary>
		private void OnClickValrinorEventButton()
		{
			bool enable = valrinorEvent != null && valrinorEvent.IsOK && valrinorEvent.active && !string.IsNullOrEmpty(valrinorEvent.targetUrl);
			if (enable)
			{
				SdkManager.instance.OpenWebView(valrinorEvent.targetUrl, () => Zentazo.Logger.LogWarning("done"));
			}
		}
		#endregion

		public void OnClickItemGacha()
		{
			this.StartCoroutine("PlayItemGachaClick");
		}

		/// <summary>
		/// Plays the particle and the one-shot click animation, waits for the Spine track to
		/// finish, and then opens the gacha layer.
		/// </summary>
		private IEnumerator PlayItemGachaClick()
		{
			itemGachaClickParticle.Play();

			itemGachaClickSpine.gameObject.SetActive(true);

			Spine.TrackEntry tracker = itemGachaClickSpine.state.SetAnimation(0, "animation", false);
			yield return new Spine.Unity.WaitForSpineAnimationComplete(tracker);

			itemGachaClickSpine.gameObject.SetActive(false);

			SceneManager.instance.ShowLayer("ItemGachaLayer", SceneManager.HidePrevLayerType.ONE, null);
		}

		// 방방이 이벤트
		public void SetBungBungTicket(AchieveIAPEventDisplay eventDisplay)
		{
			// The "new" marker follows the display's newReward flag.
			if (eventDisplay != null)
			{
				bungBungTicket.SetActive(true);
				bungBungTicket.transform.Find("NewSprite").gameObject.SetActive(eventDisplay.newReward);
			}
			else
			{
				bungBungTicket.SetActive(false);
			}
		}

		/// <summary>
		/// Clears the "new" marker here before opening the layer.
		/// </summary>
		public void OnClickBungBungTicket()
		{
			bungBungTicket.transform.Find("NewSprite").gameObject.SetActive(false);
			SceneManager.instance.ShowLayer("BungBungTicketLayer", SceneManager.HidePrevLayerType.ONE, null);
		}
	}
}
