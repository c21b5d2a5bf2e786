/*
 * Holds game-wide state in one AlwaysOnMonoBehaviour-derived component, as public fields and
 * auto-properties that other code writes and reads across scenes. Almost all members are plain
 * storage with no checks. The few with behavior are assetBundleDownloadUrlBase, computed on every
 * read, the itemGachaInfo setter, which refreshes the world menu, the lazily built Tutorials map,
 * and OnApplicationPause, which clears kakaoInvited. Nothing here enforces an order of writes, so
 * each value is only as current as its last writer left it.
 */
namespace Zenletia.Support{
	using Zenletia.Model;
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class SharedData : AlwaysOnMonoBehaviour<SharedData>
	{
		#region 과거의 Constant 항목들

		/// <summary>
		/// These are instance readonly fields, not constants, so they are read through the
		/// singleton instance and cannot be reassigned after construction.
		/// </summary>
		public readonly int basicHeart = 5;
		public readonly int extendedHeart = 7;

		public readonly int basicSpade = 5;
		public readonly int extendedSpade = 7;

		#endregion
		
		public bool isGameTestMode { get; set; }
		public bool isBattleTestMode { get; set; }
		
		public string currentSceneName { get; set; }
		public string nextSceneName { get; set; }
		
		public string gameKey { get; set; }

		public int stage { get; set; }
		public bool isOpenNextStage { get; set; }
		public bool isPlayNextStage { get; set; }
		public bool isOpenGate { get; set; }
		public bool isRetry { get; set; }
		
		public bool isFirstNewWorld;

		/// <summary>
		/// List and dictionary auto-properties like these start as null until some code assigns
		/// them, so readers need a null check.
		/// </summary>
		public List<Product> inplayProducts { get; set; }

		public List<Product> timeExtendProducts { get; set; }
		public Dictionary<string, List<Product>> outplayProducts { get; set; }
		public List<Product> petProducts { get; set; }

		public bool backToBonusStageEntryPoint;
		public int bonusStageEntryStageNum;
		
		public Goods masterGift { get; set; }
		public StageReward stageArriveReward { get; set; }
		public StageSpecialGift specialGift { get; set; }
		public List<Zenletia.Model.Event> events { get; set; }

		public int questWorldMapNum { get; set; }
		public bool questWorldFirstCleared { get; set; }
		public QuestRewardType questWorldRewardType { get; set; }
		public QuestRewardType questWorldClearRewardType { get; set; }
		public GoodsType questWorldClearGoodsType { get; set; }
		public QuestWorldClearReward questWorldClearReward { get; set; }
		public int questWorldClearGoodsAmount { get; set; }
		public string questWorldClearFriendsId { get; set; }
		public string questWorldClearTreasureId { get; set; }
		public string questWorldClearTreasureMessage { get; set; }
		public bool clearQuestWorld { get; set; }
		public int questWorldRemainSeconds { get; set; }

		public ConWorld conWorld { get; set; }

		public int conWorldRewardCoin { get; set; }

		public string introMovieVersion;
		public bool skipIntroAnimation { get; set; }
		
		public bool questWorldRun { get; set; }

		public bool isShowSettingLayer { get; set; }
		public bool isSccCreated { get; set; }

		/// <summary>
		/// Reads SdkManager on every access instead of storing a value.
		/// </summary>
		public string assetBundleDownloadUrlBase { get { return SdkManager.instance.GetBundleCdnAddress (); } }

		public List<AssetBundleInfo> assetBundleInfos { get; set; }
		
		public List<LimitedSale> limitedSales { get; set; }
		public List<LimitedSale> specialSales { get; set; }

		public bool startPromotionShowed;

		public BonusStageInfo bonusStageInfo;
		public int dailyHeartMileage;

		public Dictionary<string, int> friendActiveStageNumDic { get; set; }

		public bool openNextStageInfoLayer { get; set; }

		public Goods randomBoxReward { get; set; }
		public BOX_TYPE randomBoxType { get; set; }

		public List<int> loadingTipList { get; set; }
		
		public bool isRequiredSettingOpen { get; set; }

		public bool todayFirstLogin { get; set; }

		public bool displayLastWeekStarRanking { get; set; }

		public long starEventRemainTime { get; set; }
		public string deviceCountry { get; set; }
		public string deviceLanguage { get; set; }

		public LineProductInfoResultContainer iosIapProductInfo { get; set; }

		public Dictionary<int, int> stageClearGradeDic { get; set; }
		public Dictionary<int, StageSpecialGift> stageSpecialGiftDic { get; set; }
		public Dictionary<int, StageSpecialGift> stageSpecialEventGiftDic { get; set; }

		public string gameServerHost { get; set; }

		public bool isReloadIntro { get; set; }

		public Result resultAtPurchase { get; set; }

		public List<EventNoticeBanner> bannerNotices { get; set; }
		public List<string> fullNotices { get; set; }

		public string beforeWorldSceneName { get; set; }

		public NewUserCumulativeLoginRewards newUserCumulativeLoginRewards { get; set; }

		public CumulativeAttendRewards cumulativeLoginEvent { get; set; }

		public List<DayReward> comeBackRewards { get; set; }
		public ComebackRequest comebackRequest { get; set; }

		public List<Ranking> lastWeekStageRankgs { get; set; }
		public Goods lastWeekStageRankReward { get; set; }

		/// <summary>
		/// Holds an action that receives another action as its argument. What runs depends on
		/// whoever assigns it.
		/// </summary>
		public Action<Action> preloadApi { get; set; }

		public Dictionary<string, Texture2D> noticeImage { get; set; }

		public List<int> rewardExistWorlds { get; set; }
		public int lastPlayedStage { get; set; }
		public bool lastStageInWorld { get; set; }

		public int bonusStageCount; // 보너스 스테이지 추가/건너뛰기
		public int bonusStageTopScore; // 보너스 스테이지 최고 점수

		public Zenletia.World.Menu menu { get; set; }

		public List<string> friendsMids { get; set; }

		public int lastStageNum { get; set; }

		public List<string> inappProductIds;
		public List<string> fullNoticeUrl;
		public List<Goods> giftPopup;

		public bool waitLoadScene;
		public bool nextSceneLoaded;

		public int lastWorldNo;

		public int screenLockPreventCount;

		public bool revertSleepTimeoutToSystemSettingPending;

		public Zenletia.Model.Event premiumFriendSummonEvent;

		public bool collaboEventAvailable { get; set; }
		
		public long currentMillis { get; set; }

		public string rematchKey { get; set; }

		public bool matchMode { get; set; }

		public bool secondTimeExtendAvailable;

		public List<PlayMap> playMaps { get; set; }

		public bool isPlayAgainANewMatch { get; set; }

		public int matchNumUser { get; set; }

		public MatchDifficulty matchDifficulty { get; set; }

		public TreasureBoxType ingameTreasureBoxType;
		public string lastObtainedTreasureID;

		public int bonusPlatinumFriendNums;

		public int difficultyRemovableBlocks;
		public int masterNpcRemovablePairs;

		public bool isBattlePetShop { get; set; }

		public bool gameStart_EasyItemEquipped;
		public bool gameStart_Plus3SecItemEquipped;
		public bool gameStart_LightningItemEquipped;
		public bool gameStart_AutoHintItemEquipped;

		public List<Goods> inviteFriendsForBattleRewards { get; set; }

		public GameStartResult gameStartResult;
		public bool appInReview;

		/// <summary>
		/// Hidden from the Inspector but still public. bossStages starts as null, while the other
		/// collections below start empty.
		/// </summary>
		[HideInInspector]
		public Dictionary<string, BossType> bossStages = null;

		[HideInInspector]
		public bool onePlusOneEvent = false;

		[HideInInspector]
		public List<string> kakaoInvited = new List<string>();

		public bool firstLoading = true;

		public List<WorldPromotionInfo> promotionInfos;

		public ItemGachaInfo _itemGachaInfo;

		/// <summary>
		/// Every assignment, even of the same value, refreshes the world menu when a
		/// WorldInitializer exists. Writing _itemGachaInfo directly skips that refresh.
		/// </summary>
		public ItemGachaInfo itemGachaInfo {
			get { return _itemGachaInfo; }
			set {
				_itemGachaInfo = value;

				if (Zenletia.World.WorldInitializer.instance != null)
					Zenletia.World.WorldInitializer.instance.menu.UpdateItemGacha ();
			}
		}

		public bool HasNewNotice;

		private Dictionary<int, TutorialType> _tutorials;
		/// <summary>
		/// Built on first read and then shared. Callers get the same mutable dictionary, so any
		/// entry they add or remove stays for every later reader.
		/// </summary>
		public Dictionary<int, TutorialType> Tutorials
		{
			get {
				if (_tutorials == null)
				{
					_tutorials = new Dictionary<int, TutorialType>() {
						{1, TutorialType.NORMAL},
						{6, TutorialType.ACTIVE_ITEM},
						{7, TutorialType.EQUIP_ITEM},
						{15, TutorialType.BOSS}
					};
				}
				return _tutorials;
			}
		}

		/// <summary>
		/// Starts empty rather than null, so callers can add to it without creating it first.
		/// </summary>
		public List<int> repeatedFailStageHistory = new List<int>();
		
		public Result worldApiResultCache;
		public ApiErrorType worldApiErrorType;

		public PuzzleEvent puzzleEvent;

		/// <summary>
		/// Starts as an empty map rather than null, unlike the product lists above.
		/// </summary>
		public Dictionary<string, Product> products = new Dictionary<string, Product> ();

		public WorldFallingEffectType globalWorldFallingEffectType;

		public AchieveIAPEventDisplay levelItemDisplay;

		public bool treasureRateUp;

		/// <summary>
		/// Unity calls this on both pause and resume, so the invited list is cleared in either
		/// direction.
		/// </summary>
		void OnApplicationPause(bool pauseStatus){
			kakaoInvited.Clear ();
		}
	}
}
