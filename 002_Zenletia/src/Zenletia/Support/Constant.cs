/*
 * Gathers app-wide values in one class, grouped into regions: UI layer names, a tag, asset bundle
 * and scene names, login codes, string fragments, board and screen sizes, stage number bases,
 * platform and currency markers, preference keys, product IDs and leaderboard keys. Most members
 * are consts, which the compiler copies into each caller, so callers in other assemblies see a
 * change only after a rebuild. A few members are static instead: appVersion loads a text resource
 * once and caches it, CdnBaseURL asks SdkManager on each read, and the static strings and the flag
 * can be reassigned at run time.
 */
using UnityEngine;
using System;

namespace Zenletia.Support
{
    public class Constant
    {

        /// <summary>
        /// MARKET is a const and is inlined, while MARKET_LINK and GAME_SERVER_HOST are plain
        /// static fields that any code may reassign at run time.
        /// </summary>
        public const string MARKET = "GOOGLE";
        public static string MARKET_LINK = "https://play.google.com/store/apps/details?id=com.example.puzzlegame";

        public static string GAME_SERVER_HOST = "http://203.0.113.10:18080";

        private static string _appVersion;

        /// <summary>
        /// Loads the "_ClientVersion" text resource on first read, trims whitespace and caches the
        /// result; for example, "1.2.3\n" becomes "1.2.3". An empty result is not cached, so the
        /// next read loads the resource again. A missing resource leaves textAsset null, and
        /// reading .text then throws.
        /// </summary>
        public static string appVersion
        {
            get
            {
                if (string.IsNullOrEmpty(_appVersion))
                {
                    var textAsset = Resources.Load<TextAsset>("_ClientVersion");
                    _appVersion = textAsset.text.Trim();
                }
                return _appVersion;
            }
        }

        /// <summary>
        /// Names of UI layers. The value often differs from the constant's name and mixes "Layer"
        /// and "_Layer" endings; for example, BONUS_STAGE is "MoleGameInfoLayer". Copy a value
        /// exactly rather than deriving it from its constant name.
        /// </summary>
        public static class LayerName
        {
            public const string COMMON_REWARD_LAYER = "CommonRewardLayer";
            public const string COMMON_REWARD_FULL_LAYER = "CommonRewardFullLayer";
            public const string BATTLE_READY_LAYER = "BattleReadyLayer";
            public const string STAGE_INFO_LAYER = "StageInfo_Layer";
            public const string STAGE_READY_LAYER = "StageReady_Layer";
            public const string ITEM_BUY_LAYER = "ItemBuy_Layer";
            public const string ITEM_BUY_CONFIRM_LAYER = "ItemBuyConfirm_Layer";
            public const string POPUP_LAYER = "PopupLayer";
            public const string POPUP_PET_SLOT_PURCHASE = "PetSlotPurchaseLayer";
            public const string PROFILE_LAYER = "WorldMapProfileLayer";
            public const string MY_COUPON_INFO = "CouponInfoLayer";
            public const string MY_PURCHASE_INFO = "PurchaseInfo_Layer";
            public const string SHOP = "ShopLayer";
            public const string SHOP_TIP_LAYER = "ShopTipLayer";
            public const string SPECIAL_SHOP_LAYER = "SpecialShopLayer";
            public const string LIMITED_SHOP_LAYER = "LimitedShopLayer";
            public const string STAR_SHOP_LAYER = "StarShopLayer";
            public const string STAR_SHOP_FAIL_LAYER = "StarShopFailLayer";
            public const string LINE_FRIEND = "LineFriendLayer";
            public const string GAME_FRIEND = "GameFriend_Layer";
            public const string INVITE_CONFIRM_LAYER = "InviteConfirm_Layer";
            public const string POST_LAYER = "PostLayer";
            public const string PET_SHOP = "PetShopLayer";
            public const string PET_SPIN = "PetSpinLayer";
            public const string PET_SPIN_RESULT = "PetSpinResultLayer";
            public const string PET_SELECT = "PetSelectorLayer";
            public const string PET_EQUIP_FOR_BATTLE = "PetEquipForBattleLayer";
            public const string PET_INFO = "PetInfoLayer";
            public const string PET_SPIN_CONFIRM_LAYER = "PetSpinConfirmLayer";
            public const string PET_HOW_TO_UPGRADE = "PetHowToUpgradeLayer";
            public const string TREASURE_MAIN = "TreasureMainLayer";
            public const string TREASURE_SCROLL = "TreasureScrollLayer";
            public const string TREASURE_INVENTORY = "TreasureInventoryLayer";
            public const string TREASURE_TUTORIAL = "TreasureTutorialLayer";
            public const string TREASURE_BOOK = "TreasureBookLayer";
            public const string TREASURE_INFO = "TreasureInfoLayer";
            public const string POPUP_TREASURE_SLOT_PURCHASE = "TreasureSlotPurchaseLayer";
            public const string INGAME_CHEST_PIECE = "IngameChestPieceLayer";
            public const string INGAME_CHEST_REWARD = "IngameChestRewardLayer";
            public const string CONTINUE_ATTENDANCE = "ContinueAttendanceRewards_Layer";
            public const string CUMULATIVE_ATTENDANCE = "CumulativeAttendanceRewards_Layer";
            public const string GATE_OPEN = "GateOpenLayer";
            public const string GATE_OPEN_COMPLETE = "OpenGateCompleteLayer";
            public const string STAGE_RANKING = "StageRankingLayer";
            public const string CHEERING_GIFT = "CheeringGiftLayer";
            public const string STAR_COLLECTION_LAYER = "StarCollectionLayer";
            public const string CONWORLD_MAIN_LAYER = "ConWorldMainLayer";
            public const string CONWORLD_SLOT_MACHINE = "ConWorldSlotMachineLayer";
            public const string SETTING = "SettingLayer";
            public const string COUPON = "CouponLayer";
            public const string HELP_LAYER = "HelpLayer";
            public const string NEWBIE_ATTENDANCE = "NewbieAttendanceRewards_Layer";
            public const string COMEBACK_REQUEST = "ComebackRequestLayer";
            public const string COMEBACK_REWARD = "ComebackRewardLayer";
            public const string NOTICE_LAYER = "KakaoNoticeLayer";
            public const string LANGUAGE_SELECT = "LanguageSelectLayer";
            public const string MARKET_REVIEW = "MarketReview_Layer";
            public const string DAILY_MISSION = "DailyMissionLayer";
            public const string BONUS_STAGE = "MoleGameInfoLayer";
            public const string CHALLENGE_WORLD_STAGES = "ChallengeWorldLayer";
            public const string CHALLENGE_WORLD_ALL_CLEARED = "ChallengeWorldAllClearedLayer";
            public const string REQUEST_ITEM_POPUP_LAYER = "RequestItemPopupLayer";
            public const string EVENT_NOTICE_BANNER_LAYER = "EventNoticeBannerLayer";
            public const string EVENT_NOTICE_FULL_LAYER = "EventNoticeFullLayer";
            public const string LEAD_ITEM_SPECIAL_SHOP_LAYER = "LeadItemSpecialShopLayer";
            public const string STAGE_ARRIVE_LAYER = "StageArriveLayer";
            public const string WORLD_NAVIGATE_LAYER = "WorldNavigateLayer";
            public const string BATTLE_RESULT_LAYER = "ResultBattleLayer";
            public const string BATTLE_RANKING_REWARD_LAYER = "BattleRankingRewardLayer";
            public const string REQUEST_BATTLE_POPUP_LAYER = "RequestBattlePopupLayer";
            public const string BATTLE_WEEKLY_REWARD_LAYER = "WeeklyRewardLayer";
            public const string BATTLE_INVITE_FRIEND_POPUP_LAYER = "BattleInvitePopupLayer";
            /// <summary>
            /// BATTLE_MODE_CLOSED_POPUP and BATTLE_CLOSED_LAYER below hold two different strings.
            /// </summary>
            public const string BATTLE_MODE_CLOSED_POPUP = "BattleModeClosedPopupLayer";
            public const string UPDATE_POPUP_LAYER = "UpdatePopupLayer";
            public const string BATTLE_CLOSED_LAYER = "BattleModeIsClosedPopupLayer";
            public const string BOSS_STAGE_INFO_LAYER = "BossStageInfoLayer";
            public const string COMMON_TEXT_POPUP_LAYER = "CommonTextPopupLayer";
            public const string FRIENDS_MACHINE_LAYER = "FriendsMachineLayer";
            public const string FRIENDS_MAX_LAYER = "FriendsMaxLayer";
            public const string EVENT_ALPHABET_LAYER = "EventAlphabetLayer";
            public const string EVENT_PUZZLE_LAYER = "EventPuzzleLayer";
            public const string BUNGBUNG_TICKET_LAYER = "BungBungTicketLayer";
            public const string EVENT_SPECIAL_LAYER = "EventSpecialLayer";
            public const string COLLECT_FRIEND_POWER_LAYER = "CollectFriendPowerLayer";
        }

        /// <summary>
        /// A Unity tag name; Unity's tag lookups work only for tags defined in the project's tag
        /// settings.
        /// </summary>
        public static class TagName
        {
            public const string WORLD_PARTICLE = "WorldParticle";
        }

        #region Path constant
        /// <summary>
        /// Not cached: each read calls SdkManager.instance again, so the value follows whatever
        /// that call returns at that moment.
        /// </summary>
        public static string CdnBaseURL
        {
            get
            {
                return SdkManager.instance.GetNoticeCdnAddress();
            }
        }
        public const string NOTICE_PATH = "/api/notice/view";
        #endregion Path constant

        #region Asset Bundle constant
        /// <summary>
        /// Several bundle names equal a scene name below, such as "Battle" and "World". The two
        /// lists are separate constants, so renaming one does not rename the other.
        /// </summary>
        public const string ASSET_BUNDLE_NAME_INTRO = "Intro";
        public const string ASSET_BUNDLE_NAME_BATTLE = "Battle";
        public const string ASSET_BUNDLE_NAME_DATA = "Data";
        public const string ASSET_BUNDLE_NAME_INGAME = "Ingame";
        public const string ASSET_BUNDLE_NAME_INGAME_BLOCK = "IngameBlock";
        public const string ASSET_BUNDLE_NAME_WORLD = "World";
        public const string ASSET_BUNDLE_NAME_LOADING = "Loading";
        public const string ASSET_BUNDLE_NAME_TUTORIAL = "Tutorial";
        public const string ASSET_BUNDLE_NAME_QUEST_WORLD = "QuestWorld";
        public const string ASSET_BUNDLE_NAME_QUEST_WORLDBG = "QuestWorldBg";
        public const string ASSET_BUNDLE_NAME_I18N = "I18N";
        public const string ASSET_BUNDLE_NAME_SOUND = "Sound";
        public const string ASSET_BUNDLE_NAME_WORLDBG = "WorldBg";
        public const string ASSET_BUNDLE_NAME_NOTICE = "Notice";
        public const string ASSET_BUNDLE_NAME_PET = "Pet";
        public const string ASSET_BUNDLE_NAME_EFFECT = "Effect";
        public const string ASSET_BUNDLE_NAME_TREASURE = "Treasure";
        public const string ASSET_BUNDLE_NAME_EVENT = "Event";
        #endregion

        #region Scene name constant
        /// <summary>
        /// SCENE_NAME_TUTOTIAL keeps its spelling in code while its value is "Tutorial". "MoleGame"
        /// has no bundle name of the same value above.
        /// </summary>
        public const string SCENE_NAME_BATTLE = "Battle";
        public const string SCENE_NAME_WORLD = "World";
        public const string SCENE_NAME_INTRO = "Intro";
        public const string SCENE_NAME_INGAME = "Ingame";
        public const string SCENE_NAME_MOLEGAME = "MoleGame";
        public const string SCENE_NAME_LOADING = "Loading";
        public const string SCENE_NAME_TUTOTIAL = "Tutorial";
        public const string SCENE_NAME_QUEST_WORLD = "QuestWorld";
        #endregion

        #region AccessToken constant
        /// <summary>
        /// These share the values 1 and 2 with AUTO_LOGIN and MANUAL_LOGIN below, so a bare int
        /// does not show which set it came from.
        /// </summary>
        public const int LINE_USER = 1;
        public const int GUEST = 2;

        public const int CLOSE = -11;
        public const int NOT_AGREE_LINE_TERM = -13;

        public const int AUTO_LOGIN = 1;
        public const int MANUAL_LOGIN = 2;
        public const string REVISIT_USER = "REVISIT_USER2";
        public const string GUEST_USER_KEY = "ZENLETIA_KAKAO_GUEST";

        /// <summary>
        /// A mutable static flag that is false until some code sets it.
        /// </summary>
        public static bool introMovieExist = false;
        #endregion

        #region constant
        /// <summary>
        /// Single-character pieces for building strings. For example, QUESTION + "a" + EQUAL + "1"
        /// + AMPERSAND + "b" + EQUAL + "2" gives "?a=1&amp;b=2".
        /// </summary>
        public const string HYPHEN = "-";
        public const string COMMA = ",";
        public const string DOT = ".";
        /// <summary>
        /// All lowercase, unlike bool.ToString(), which returns "True" and "False", so the two do
        /// not compare equal without ignoring case.
        /// </summary>
        public const string LOWER_TRUE = "true";
        public const string LOWER_FALSE = "false";
        public const string EQUAL = "=";
        public const string QUESTION = "?";
        public const string AMPERSAND = "&";
        public const string LanguageSaveStr = "LANGUAGE";
        public const string BattleTutorialCheck = "Battle.Tutorial";

        #endregion

        #region Board
        /// <summary>
        /// The board is 12 columns by 13 rows and one layer deep, 156 cells in all.
        /// </summary>
        public const int NUM_COL = 12;
        public const int NUM_ROW = 13;
        public const int NUM_DEPTH = 1;

        /// <summary>
        /// Reference resolution of 720 by 1280, an aspect ratio of 0.5625 (9:16).
        /// </summary>
        public const float SCREEN_WIDTH = 720f;
        public const float SCREEN_HEIGHT = 1280f;

        /// <summary>
        /// static readonly rather than const, so the value is read at run time instead of being
        /// copied into callers. Unity layer indices run from 0 to 31.
        /// </summary>
        public static readonly int SPINE_WITH_NGUI_LAYER = 30;
        #endregion Board

        #region Stage Num & Value
        /// <summary>
        /// Stage number bases in ascending order, each 10000 above the previous one.
        /// </summary>
        public const int QUEST_STAGE_START_NUM = 10000;
        public const int CON_WORLD_STAGE_NUM = 20000;
        public const int BONUS_STAGE_NUM = 30000;
        public const int BATTLE_STAGE_NUM = 40000;
        public const int WORLD_1_STAGE_NUM = 15;    //월드1 스테이지 15개
        public const int WORLD_N_STAGE_NUM = 15;    //월드N 스테이지 15개
        #endregion Stage Num & Value

        #region Device Platform
        /// <summary>
        /// Uppercase strings; comparing them with other casings fails unless the comparison ignores
        /// case.
        /// </summary>
        public const string IOS = "IOS";
        public const string ANDROID = "ANDROID";
        #endregion Device Platform

        #region Currency
        /// <summary>
        /// YEN and KRW are chars while USD and NTD are strings, since "NT$" needs three characters.
        /// In C#, adding a char to a number yields a number, so YEN + 100 is an int; convert the
        /// char to a string before joining it with an amount.
        /// </summary>
        public const char YEN = '¥';
        public const string USD = "$";
        public const string NTD = "NT$";
        public const char KRW = '₩';
        #endregion Currency

        #region PLAYER PREFS
        /// <summary>
        /// Key names grouped under the player-prefs region; renaming a value means lookups under
        /// the new name no longer match anything saved under the old one.
        /// </summary>
        public const string PLAYER_PREFS_NOTICE_MGT = "NoticeMgt";
        public const string PLAYER_PREFS_INGAME_FAILED_COUNT = "IngameFailedCount";
        public const string PLAYER_PREFS_MATCH_INVITE_STATUS = "MatchInviteStatus";
        public const string PLAYER_PREFS_SHOWED_TUTORIALS = "ShowedTutorials";
        public const string PLAYER_PREFS_COLLABO_EVENT = "CollaboEvent";
        #endregion PLAYER PREFS

        #region IOS_IAP_PRODUCT_ID
        /// <summary>
        /// Ten product ID strings, six for gems and four for the limited shop. The array is static
        /// readonly, which fixes the reference but still lets its elements be assigned. An index
        /// into it selects by the order shown here.
        /// </summary>
        public static readonly string[] IOS_IAP_PRODUCT_ID = {
                                                    "zenletia.iap.10"               //일반 젬 10개
                                                    ,"zenletia.iap.55"              //일반 젬 55개
                                                    ,"zenletia.iap.120"             //일반 젬 120개
                                                    ,"zenletia.iap.375"             //일반 젬 375개
                                                    ,"zenletia.iap.650"             //일반 젬 650개
                                                    ,"zenletia.iap.1260"            //일반 젬 1260개
                                                    ,"zenletia.iap.ls.120"          //한정상점 별 120개
                                                    ,"zenletia.iap.ls.140"          //한정상점 별 140개
                                                    ,"zenletia.iap.ls.100"          //한정상점 별 100개
                                                    ,"zenletia.iap.ls.300"          //한정상점 별 300개
        };
        #endregion IOS_IAP_PRODUCT_ID

        #region PET PRODUCT_ID
        /// <summary>
        /// Codes run from TP001 to TP005 in the order listed, not in the order of spin tiers.
        /// </summary>
        public const string PRODUCT_ID_PREMIUM_PET_SPIN = "TP001";          //프리미엄 펫 뽑기 
        public const string PRODUCT_ID_NORMAL_PET_SPIN = "TP002";           //노멀 펫 뽑기
        public const string PRODUCT_ID_NORMAL_PET_SPIN_RETRY = "TP003";     //노멀 펫 뽑기 다시뽑기
        public const string PRODUCT_ID_PREMIUM_PET_SPIN_RETRY = "TP004";    //프리미엄 펫 뽑기 다시뽑기
        public const string PRODUCT_ID_SUPER_PREMIUM_PET_SPIN = "TP005";    //슈퍼 프리미엄 펫 뽑기
        #endregion  PET PRODUCT_ID

        public const int MAX_PET_LEVEL = 10; //최대펫레벨

        /// <summary>
        /// Default leaderboard key, used as a plain string.
        /// </summary>
        public const string KAKAO_LEADERBOARD_DEFAULT = "DEFAULT";

        /// <summary>
        /// Format pattern with one placeholder; it is reachable only through
        /// LEADERBOARD_STAGE_SCORE_RANK because it is private.
        /// </summary>
        private const string LEADERBOARD_STAGE_SCORE_RANK_PREFIX = "stage_score_rank_{0}";

        /// <summary>
        /// Fills in the stage number; for example, stage 7 gives "stage_score_rank_7", and a
        /// negative stage keeps its minus sign.
        /// </summary>
        public static string LEADERBOARD_STAGE_SCORE_RANK(int stage){
            return string.Format(LEADERBOARD_STAGE_SCORE_RANK_PREFIX, stage);
        }

        /// <summary>
        /// Fixed keys with no stage number, unlike the score-rank key built above.
        /// </summary>
        public const string LEADERBOARD_STAGE_LOCATION_RANK = "stage_location_rank";
        public const string LEADERBOARD_STAGE_LOCATION_LAST_RANK = "stage_location_last_rank";
    }
}
