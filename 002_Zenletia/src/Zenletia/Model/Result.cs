/*
 * Gathers every payload a response can carry into one flat object: user, stage and ranking data,
 * shop products and purchases, match data, quest and coin world state, events, notices, tutorials
 * and maintenance flags. Nothing here is computed; each member is just a slot. Members mix public
 * fields and auto-properties. Reference members stay null and value members stay zero or false
 * until assigned, so an unset number cannot be told apart from a real zero.
 */
using Zenletia.Model;
using Zenletia.Support;
using System.Collections.Generic;

namespace Zenletia.Model {
    /// <summary>
    /// Several names here differ only slightly (post and posts, product and products, rewards and
    /// rewardGoods), so check the exact member before reading or writing it.
    /// </summary>
    public class Result {
        public User user { get; set; }
        public int giftPostExpireDays;
        public PlayMap playMap { get; set; }
        public StageStatus stageStatus { get; set; }
        public Dictionary<string, List<GameFriend>> friendsLocations { get; set; }
        public List<int> clearGrades { get; set; }
		// 有効に設定されているセールの一覧
		public List<LimitedSale> limitedSales { get; set; }
        // 特殊なセール（ラベルタップで購入する時間限定セール）の一覧
        public List<LimitedSale> specialSales { get; set; }
        public GameStartResult gameStartResult { get; set; }

        /// <summary>
        /// The slot machine reward and extra-buy count are fields, while coinWorld,
        /// coinWorldSlotMachineAvailable and coinWorldTotalCoin further down are properties.
        /// </summary>
        public List<Goods> coinWorldSlotMachineReward;
        public int coinWorldSlotMachineExtraBuyCount;

        public MatchResult matchResult { get; set; }
        public Post post { get; set; }
        public GameResult gameResult { get; set; }
        public int itemSuggestTerm { get; set; }
        public InviteReward inviteReward { get; set; }
        public LineFriendContainer lineFriendContainer { get; set; }
        public GameFriendContainer gameFriendContainer { get; set; }
        public GameFriend gameFriend { get; set; }
        /// <summary>
        /// Products grouped under string keys. product holds a single Product and products a flat
        /// list. inplayProducts and timeExtendProducts below are further separate lists.
        /// </summary>
        public Dictionary<string, List<Product>> productsMap { get; set; }
        public Product product { get; set; }
        public List<Product> products { get; set; }
        public int newPet { get; set; }
        public int bonusPlatinumFriendNums { get; set; }
        /// <summary>
        /// Named Event members are spread through this class besides the events list. These two,
        /// assetEvent and treasureEvent are fields; marketReviewEvent, starShopEvent, giftShop,
        /// challengeWorldEvent and dailymissionEvent are properties.
        /// </summary>
        public Event valrinorWebviewEvent;
        public Event premiumFriendSummonEvent;
        public List<Post> posts { get; set; }
        public List<UserPet> userPets { get; set; }
        public List<UserPet> newFriends { get; set; }
        public List<int> masterLocations { get; set; }
        public bool masterHeartGift { get; set; }
        public bool matchEvent { get; set; }
        public long matchEventRemainSeconds { get; set; }
        public List<StageSpecialGift> stageSpecialGifts { get; set; }
        public List<StageSpecialGift> stageSpecialEventGifts { get; set; }
        /// <summary>
        /// Goods lists keyed by string, next to gateOpenReward as a single flat list.
        /// </summary>
        public Dictionary<string, List<Goods>> gateOpenRewardMap { get; set; }
        public List<Goods> gateOpenReward { get; set; }
        public List<PurchaseResult> purchaseResults { get; set; }
        public List<Product> inplayProducts { get; set; }
        public List<Product> timeExtendProducts { get; set; }
        public NewUserCumulativeLoginRewards newUserCumulativeLoginRewards { get; set; }
        public CumulativeAttendRewards cumulativeLoginRewardInfo { get; set; }
        /// <summary>
        /// URL strings, separate from the fullNotice property list further down.
        /// </summary>
        public List<string> fullNoticeUrl;
        public string paymentToken;
        public List<DayReward> userComeback { get; set; }
        public ComebackRequest comebackRequest { get; set; }
        /// <summary>
        /// Uses the same Ranking type as starRanking and stageLocationRanking, so each row exposes
        /// mid through its gameFriend.
        /// </summary>
        public List<Ranking> lastWeekStageRankings { get; set; }
        public Goods lastWeekStageRankReward { get; set; }
        public MatchStartResult matchStartResult { get; set; }
        public long lastNoticeTime { get; set; }
        public Event marketReviewEvent { get; set; }
        public List<Event> events { get; set; }
        public long dailyMissionResetRemainSeconds { get; set; }
        public List<DailyMission> dailyMissions { get; set; }
        public List<AssetBundleInfo> assetBundleInfos { get; set; }
        public List<Ranking> starRanking { get; set; }
        /// <summary>
        /// A remaining-seconds count and a timestamp stored side by side as longs;
        /// nextMatchRankingRemainSec and nextMatchRankingTimestamp repeat the pattern.
        /// </summary>
        public long nextRewardRemainSec { get; set; }
        public long nextRewardTimestamp { get; set; }
        public List<StageReward> stageArriveRewards { get; set; }
        public List<InviteReward> cumulativeInviteRewards { get; set; }
        public List<int> rewardExistWorlds { get; set; }
        public WorldClearReward worldClearReward { get; set; }
        public List<string> friendsMids { get; set; }
        public GameFriendProfile gameFriendProfile { get; set; }
        public Dictionary<string, int> tutorials { get; set; }
        public bool collaboEventAvailable { get; set; }
        public List<WorldInfo> updatedWorldInfos { get; set; }
        public string stageReadyJson { get; set; }
        public Dictionary<string, FriendMeta> friendMetas { get; set; }
        public Dictionary<string, FriendSkillMeta> friendSkillMetas { get; set; }
        public List<ExploreFriend> exploreFriends { get; set; }
        public ExploreResult exploreReward { get; set; }
        public long currentMillis { get; set; }
        public bool questWorldRun { get; set; }
        public QuestWorld questWorld { get; set; }
        public List<Goods> rewardGoods { get; set; }
        public ConWorld coinWorld { get; set; }
        public bool coinWorldSlotMachineAvailable { get; set; }
        public int coinWorldTotalCoin { get; set; }
        public long nextMatchRankingRemainSec { get; set; }
        public long nextMatchRankingTimestamp { get; set; }
        public UserMatch userMatch { get; set; }
        /// <summary>
        /// Both ranking lists and userMatch use UserMatch, the type MatchPlayer.Decrypt produces
        /// from encrypted data.
        /// </summary>
        public List<UserMatch> matchRankings { get; set; }
        public List<UserMatch> matchFriendRankings { get; set; }
        /// <summary>
        /// pushLoginToken carries a uri and token; matchJoinToken also carries matchKey and key.
        /// </summary>
        public PushLoginToken pushLoginToken { get; set; }
        public MatchJoinToken matchJoinToken { get; set; }
        /// <summary>
        /// Pet data as a string rather than typed objects, unlike userPets and newFriends above.
        /// </summary>
        public string petJsonData { get; set; }

        public Treasure[] treasureBook { get; set; }

        public RewardResult rewardResult;

        /// <summary>
        /// Update and maintenance flags. maintenanceBegin and maintenanceEnd are strings, not the
        /// long values used for times elsewhere here, so they need their own parsing.
        /// </summary>
        public bool updateRequired { get; set; }
        public bool updateRecommended { get; set; }
        public bool underMaintenance { get; set; }
        public string maintenanceBegin { get; set; }
        public string maintenanceEnd { get; set; }
        public bool appInReview;

        public ItemGachaInfo gachaEvent;

        /// <summary>
        /// Same name and type as QuestWorld.stageSpecialEventGiftsRemainTime, but carried at the
        /// top level of the response.
        /// </summary>
        public long stageSpecialEventGiftsRemainTime { get; set; }

        public List<StarProduct> starShop { get; set; }
        public Event starShopEvent { get; set; }
        public Event giftShop { get; set; }

        public AchieveIAPEventDisplay levelItemDisplay;
        public List<AchieveIAPEvent> levelItemEvent;

        public List<WorldPromotionInfo> worldPromotionInfos { get; set; }

        public bool todayFirstLogin { get; set; }
        public string iapReserveOrderId { get; set; }
        public Event challengeWorldEvent { get; set; }

        public List<Goods> rewards { get; set; }
        public Event dailymissionEvent { get; set; }

        public string couponMsg;
        /// <summary>
        /// Text notices use a type nested in a UI layer class, tying this model to that class.
        /// </summary>
        public List<KakaoNoticeLayer.KakaoNotice> textNotice;

        public List<EventNoticeBanner> bannerNotice { get; set; }
        public List<string> fullNotice { get; set; }
        public List<KakaoHelp> helpsMap;
        public bool textNoticeNew;
        public List<Goods> giftPopup { get; set; }

        public bool toastOnRewarded;

        /// <summary>
        /// Local push entries use a type nested in LocalPushManager, tying this model to that
        /// class.
        /// </summary>
        public List<LocalPushManager.LocalPushInfo> localPushes;
        public bool secondTimeExtendAvailable;
        public List<Goods> inviteMatchReward { get; set; }

        /// <summary>
        /// BossType values keyed by string.
        /// </summary>
        public Dictionary<string, BossType> bossStages;
        public GateOpenConditions gateOpenCondition;

        public BonusStageInfo bonusStage;
        public MoleGameResult bonusGameResult;
        public BonusGameUserData userBonusStage;

        public bool onePlusOneEvent;

        public List<Ranking> stageLocationRanking;

        public PuzzleEvent puzzleEvent;
        public PuzzleEventResult puzzleEventResult;

        public List<string> tutorialFriends;
        public string introMovieVersion;

        public WorldFallingEffectType particleEvent;

        public bool giveBasicFriend;

        public List<string> inappProductIds;

        public Event assetEvent;

        public int mySocialPower;
        public double socialPowerGage;
        public Event treasureEvent;
    }
}
