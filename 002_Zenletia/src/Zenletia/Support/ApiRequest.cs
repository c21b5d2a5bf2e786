/*
 * Builds HTTP calls to the game server with BestHTTP and handles their replies, one ApiRequest
 * object per call. Static factory methods choose a path, an HTTP method, parameters and whether a
 * loading indicator is shown. The constructor looks up a per-path timeout and retry count from a
 * JSON table that is loaded once into a static field. It then builds the URI, putting parameters
 * in a query string or a JSON body, and adds headers. Call sets the timeouts and sends the
 * request. onRequestFinished sorts timeouts, HTTP failures and server result codes, copies result
 * fields into shared singletons and then runs the success callback. ResponseError turns failures
 * into popups, scene changes or error callbacks, and a timeout popup's confirm resends the same
 * request through RequestAgain.
 */
#define USE_CODE_GENERATOR

using System;
using System.Collections;
using System.Text;

using Zenletia.Model;
using BestHTTP;
using Zenletia.Common;
using Zenletia.Support;
using UnityEngine;
using Vectrosity;
using Zenletia.Model.Enum;
using ConsoleJsonMapper;
using I2.Loc;

namespace Zenletia.Support
{
	public class ApiRequest
	{
		#region Constants

		/// <summary>
		/// Sent as Content-Type on every request, including GET requests that carry no body.
		/// </summary>
		private const string DEFAULT_CONTENT_TYPE = "application/json;charset=utf-8";
		private const string DEFAULT_VERSION = "8.8.8";

		// http header names
		private const string HEADER_NAME_CONTENT_TYPE = "Content-Type";
		private const string HEADER_NAME_DEVICE_LOCALE = "Device-Locale";
		private const string HEADER_NAME_GAME_LOCALE = "Game-Locale";
		private const string HEADER_NAME_IGNORE_MAINTENANCE = "X-ZenleTia-Ignore-Maintenance";
		private const string HEADER_NAME_GUEST = "X-ZenleTia-Guest";
		private const string HEADER_NAME_OS_VERSION = "X-ZenleTia-Os-Version";
		private const string HEADER_NAME_APP_VERSION = "X-ZenleTia-App-Version";
		private const string HEADER_NAME_FROM_UNITY = "X-ZenleTia-From-Unity";
		private const string HEADER_NAME_BUNDLE_VERSION = "X-ZenleTia-Bundle-Version";
		private const string HEADER_NAME_OS_TYPE = "X-ZenleTia-Os-Type";
		/// <summary>
		/// The Mid and Session-Key headers are added only when LineGameManager holds a user, so
		/// calls made before login go out without them.
		/// </summary>
		private const string HEADER_NAME_MID = "X-ZenleTia-Mid";
		private const string HEADER_NAME_SESSION_KEY = "X-ZenleTia-Session-Key";
		private const string HEADER_NAME_MARKET = "X-ZenleTia-Market";

		// api path name

        // Asset bundle info
        private const string API_PATH_ASSET_BUNDLE_INFO = "/api/assetBundle";

		/// <summary>
		/// Each path constant is joined to Constant.GAME_SERVER_HOST in the constructor. The
		/// constructor also compares a path with API_PATH_LOGIN and API_PATH_CHECK_SERVICE to set
		/// flags that change error handling and headers.
		/// </summary>
		private const string API_PATH_MARKET_REVIEW = "/api/event/review";

		// GAME
		private const string API_PATH_EXTEND_TIME10 = "/api/game/extend10";
		private const string API_PATH_EXTEND_TIME20 = "/api/game/extend20";
		private const string API_PATH_EXTEND_SECOND_TIME10 = "/api/game/extendSecond10";
		private const string API_PATH_EXTEND_SECOND_TIME20 = "/api/game/extendSecond20";
		private const string API_PATH_MAP = "/api/world/playMap";
		private const string API_PATH_SAVE_GAME = "/api/game/save";
		private const string API_PATH_START_GAME = "/api/game/start";

		// User
		private const string API_PATH_LOGIN = "/api/login";
		private const string API_PATH_VERIFY = "/api/user/verify";
		private const string API_PATH_PET_CHANGE = "/api/friend/change";
		private const string API_PATH_TREASURE_CHANGE = "/api/treasure/changeSlot";
		private const string API_PATH_PET_SPIN = "/api/friend/spin";
		private const string API_PATH_PET_SPIN_RETRY = "/api/friend/spin/retry";
		private const string API_PATH_PET_SPIN_SUPER = "/api/friend/spin/super";

		// NOTICE
		private const string API_PATH_DELETE_POST = "/api/post/delete";
		private const string API_PATH_POSTS = "/api/post/list";
		private const string API_PATH_NOTICE_NEW_POST_EXIST = "/api/post/new";
		private const string API_PATH_RECV_POST = "/api/post/receive";
		private const string API_PATH_REQUEST_HEART = "/api/post/request/heart";
		private const string API_PATH_REQEST_KEY = "/api/post/request/key";
		private const string API_PATH_SEND_HEART = "/api/post/send/heart";
		private const string API_PATH_SEND_GIFT = "/api/post/send/gift";

		// SERVICE
		private const string API_PATH_CHECK_SERVICE = "/api/service/check";
		private const string API_PATH_CHECK_HEART = "/api/service/heart";
		private const string API_PATH_CHECK_SPADE = "/api/service/spade";

		// SHOP
		private const string API_PATH_SHOP = "/api/shop/product/{0}";
		private const string API_PATH_PET_SLOT = "/api/shop/product/friendslot";
		private const string API_PATH_PURCHASE = "/api/shop/purchase";
		private const string API_PATH_PURCHASE_LIMITED = "/api/shop/purchaseLimited";
		private const string API_PATH_STARSHOP = "/api/starShop/";
		private const string API_PATH_STARSHOP_BUY = "/api/starShop/buy";

		// PURCHAE
		private const string API_PATH_PURCHASE_TOKEN = "/api/shop/iap/token";
		private const string API_PATH_PURCHASE_RECEIPT = "/api/shop/iap/receipt";

		// SHARE
		private const string API_PATH_KAKAO_FRIENDS = "/api/social/friends/kakao";
		/// <summary>
		/// RedeemCoupon puts the coupon text into {0}, so the code travels in the path rather than
		/// in a body.
		/// </summary>
		private const string API_PATH_COUPON = "/api/coupon/{0}/redeem";

		// KAKAO HELP DESK
		private const string API_PATH_HELP_SAVE = "/api/help/save";
        private const string API_PATH_HELP_REPLY = "/api/help/reply";
		private const string API_PATH_HELP_LIST = "/api/help/list";
		/// <summary>
		/// KakaoHelpView fills {0} with the numeric id, so an id of 42 gives /api/help/42.
		/// </summary>
		private const string API_PATH_HELP_VIEW = "/api/help/{0}";
		private const string API_PATH_KAKAO_NOTICE_LIST = "/api/notice/textList";

		// QUIT GAME
		private const string API_PATH_QUIT = "/api/withdraw";
		private const string API_PATH_QUIT_CANCEL = "/api/cancel-withdrawal";


		private const string API_PATH_SEND_GAME_FRIENDS_LIST = "/api/social/friends";
		private const string API_PATH_TOAST_PROMOTION = "/api/event/toast-on";
		
		// FRIEND
		private const string API_PATH_GAME_FRIEND_PROFILE = "/api/social/friend/game/profile";
		private const string API_PATH_GAME_FRIENDS = "/api/social/friends/game";
		private const string API_PATH_LINE_FRIENDS = "/api/social/friends/line";
		private const string API_PATH_INVITE = "/api/social/invite";
		private const string API_PATH_INVITE_MATCH_2 = "/api/social/friends/match"; 

		// FRIEND SHARE
		private const string API_PATH_SHARE_TOP_RANK = "/api/social/share/globalTop";
		private const string API_PATH_SHARE_RANK_UP = "/api/social/share/rankup";
		private const string API_PATH_SHARE_CATCHUP_STAGE = "/api/social/share/catchupStage";


		// RANKING BOARD
		private const string API_PATH_STAR_RANKING = "/api/social/starRanking";
		private const string API_PATH_STAGE_LOCATION_RANK = "/api/social/stageLocationRank";


		// TUTORIAL
		private const string API_PATH_COMPLETE_TUTORIAL = "/api/user/completeTutorial";


		// SETTTING SAVE
		private const string API_PATH_SAVE_CONFIG = "/api/user/config";
		
		// WORLD
		private const string API_PATH_GATE_OPEN_COND = "/api/world/gateOpenCondition";
		private const string API_PATH_GATE_OPEN = "/api/world/gateOpen";
		private const string API_PATH_QUEST_WORLD = "/api/world/quest";
		private const string API_PATH_STAGE = "/api/world/stageDetail";
		private const string API_PATH_WORLD = "/api/world/stages";
		

		// IAP
		private const string API_PATH_IAP_RESERVE = "/api/shop/iapReserve";

		// CHALLENGE WORLD
		private const string API_PATH_CHALLENGE_WORLD_STAGES = "/api/world/challenge";

		// DAILY MISSION
		private const string API_PATH_DAILY_MISSIONS = "/api/dailymission/list";
		private const string API_PATH_DAILY_MISSION_REWARD = "/api/dailymission/reward";

		// Timeout 처리
		private const string API_PATH_TIMEOUT_TEST = "/api/service/networkText";

		// Notice
		private const string API_PATH_NOTICE_LIST = "/api/notice/list";


		// Bonus Stage
		private const string API_PATH_DISMISS_BONUS_STAGE = "/api/game/dismissBunusStage";
		private const string API_PATH_WORLD_REWARD_VIEW = "/api/world/reward/view";
		private const string API_PATH_WORLD_REWARD_RECV = "/api/world/reward/recv";

		// Conworld
		private const string API_PATH_CONWORLD = "/api/world/coin";
		private const string API_PATH_CONWORLD_REWARD_INFO = "/api/world/coinSlotMachine";
		private const string API_PATH_CONWORLD_REWARD_RESULT = "/api/world/coinSlotMachineBuy";


		// Battle
		private const string API_PATH_BATTLE_GLOBAL_RANKING = "/api/match/rank/global";
		private const string API_PATH_BATTLE_FRIENDS_RANKING = "/api/match/rank/friends";
		private const string API_PATH_BATTLE_FRIENDS_RANKING2 = "/api/match/rank/friends2";
		private const string API_PATH_BATTLE_RANDOM = "/api/match/matchMaking";
		private const string API_PATH_BATTLE_FRIEND = "/api/match/friend";
		/// <summary>
		/// API_PATH_DENY_MATCH holds the same path, so BattleRequestDeny and DenyInvitation reach
		/// the same endpoint; only the parameters differ.
		/// </summary>
		private const string API_PATH_BATTLE_DENY = "/api/match/deny";
		private const string API_PATH_BATTLE_START = "/api/match/start";
		private const string API_PATH_BATTLE_RESULT = "/api/match/save";
		private const string API_PATH_BATTLE_PRIVACY_AGREE = "/api/user/agreeTerms";


		// 튜토리얼 두더지 게임

		private const string API_PATH_MOLE_GAME_RESULT = "/api/game/bonusSave";


		// PUSH
		private const string API_PATH_PUSH_TOKEN = "/api/push/token";
		private const string API_PATH_PUSH_PING = "/api/push/ping";

		// 신규 배틀
		private const string API_PATH_CREATE_MATCH = "/api/match/create";
		private const string API_PATH_INVITE_MATCH = "/api/match/invite";
		private const string API_PATH_ACCEPT_MATCH = "/api/match/accept";
		private const string API_PATH_DENY_MATCH = "/api/match/deny";
		/// <summary>
		/// Same path as API_PATH_BATTLE_RANDOM; MatchMaking sends parameters, while
		/// BattleRandomBattle sends none.
		/// </summary>
		private const string API_PATH_MATCH_MAKING = "/api/match/matchMaking";
		private const string API_PATH_REMATCH = "/api/match/rematch";
		private const string API_PATH_MATCH_REWARD = "/api/match/rewards";

		// TREASURE
		private const string API_PATH_TREASURE_BOOK = "/api/treasure/book";
		private const string API_PATH_MY_TREASURE = "/api/treasure/myTreasure";


		// COMEBACK
		private const string API_PATH_COMEBACK_REQUEST = "/api/social/friends/comeback";


		// EXPLORE
		private const string API_PATH_EXPLORE_INFO = "/api/friend/explore";
		private const string API_PATH_EXPLORE_SEND = "/api/friend/sendExplore";
		private const string API_PATH_EXPLORE_CANCEL = "/api/friend/cancelExplore";
		private const string API_PATH_EXPLORE_RECEIVE = "/api/friend/receiveExploreReward";

		// ITEM GACHA
		private const string API_PATH_ITEM_GACHA_PRODUCT = "/api/gacha";
		private const string API_PATH_ITEM_GACHA_FREE = "/api/gacha/useFreeGacha";

		// 방방ticket
		private const string API_PATH_BUNGBUNG_TICKET_INFO = "/api/levelItem";
		private const string API_PATH_BUNGBUNG_TICKET_REWARD = "/api/levelItem/receive";



		// Puzzle event
		private const string API_PATH_PUZZLE_EVENT = "/api/puzzleEvent";
		private const string API_PATH_PUZZLE_EVENT_SOCIAL = "/api/puzzleEvent/socialPower";



		// i18n key
		private const string I18N_KEY_UNREACHABLE = "Text.ApiError.Unreachable";
		private const string I18N_KEY_UNKNOWN = "Text.ApiError.Unknown";

		private const string I18N_KEY_CONNECT_TIMEOUT = "Text.NetworkError.ConnectTimeout";
		/// <summary>
		/// Shown by ShowTimeoutPopUp, with the timeout and the remaining retry count appended.
		/// </summary>
		private const string I18N_KEY_REQUEST_TIMEOUT = "Text.NetworkError.RequestTimeout";


		// 에러처리 분기 액션
		private const string API_ERROR_TIME_OUT = "TIME_OUT";
		private const string API_ERROR_ACTION_AUTO_LOGIN = "AUTO_LOGIN";
		private const string API_ERROR_ACTION_MANUAL_LOGIN = "MANUAL_LOGIN";
		private const string API_ERROR_ACTION_HOME = "HOME";
		private const string API_ERROR_ACTION_NONE = "NONE"; // 에러 액션없이 팝업 종료
		/// <summary>
		/// FORCEUPDATE and MAINTENANCE skip the popup in ResponseError and send the player straight
		/// to the Intro scene.
		/// </summary>
		private const string API_ERROR_ACTION_FORCE_UPDATE = "FORCEUPDATE"; // 강제 업데이트 팝업
		private const string API_ERROR_ACTION_BUNDLE_UPDATE = "BUNDLEUPDATE";
		private const string API_ERROR_ACTION_MAINTENANCE = "MAINTENANCE";

		#endregion

		#region Members

		/// <summary>
		/// Cleared by RequestAgain, so the development timeout in Call only applies to the first
		/// send.
		/// </summary>
		bool isFirstRequest = true;
		/// <summary>
		/// The single HTTPRequest built by the constructor. RequestAgain resends this same object
		/// with its headers and body unchanged.
		/// </summary>
		HTTPRequest request = null;
		/// <summary>
		/// When set, Call and RequestAgain show the loading indicator and onRequestFinished hides
		/// it.
		/// </summary>
		bool showLoading = false;

		/// <summary>
		/// Kept for the whole life of the object, so a resend still reports to the callbacks given
		/// to the first Call.
		/// </summary>
		Action<Zenletia.Model.Result> _successCallback;
		Action<ApiErrorType> _errorCallback;

		bool isLoginRequest = false;
		bool isServiceCheckRequest = false;

		
		/// <summary>
		/// Shared by all requests and filled once by the static constructor. It stays null when the
		/// OS string has fewer than three space-separated tokens.
		/// </summary>
		static string osVersion;
		/// <summary>
		/// Timeout in seconds. It comes from the path's table entry, or from the development or
		/// normal TimeoutManager values once Call or RequestAgain runs.
		/// </summary>
		double requestTimeout = 0;
		/// <summary>
		/// The number of timeouts that still offer a resend popup. A value of -1 means timeouts get
		/// no special handling in onRequestFinished.
		/// </summary>
		int timeoutRetry = 0;
		bool createResponseText = false;
		string baseUrl;
		/// <summary>
		/// The per-path timeout and retry table, shared by all instances. It stays null until the
		/// TimeoutInfos asset loads.
		/// </summary>
		static MTimeoutInfos _timeoutInfos;


		/// <summary>
		/// Set through SetIgnoreError. When true, ResponseError does nothing at all.
		/// </summary>
		bool ignoreError = false;
		#endregion

		#region Constructors 

		/// <summary>
		/// Takes the third space-separated token of SystemInfo.operatingSystem; tokens "Android",
		/// "OS", "9" would give osVersion "9". This value goes into the User-Agent and OS-version
		/// headers.
		/// </summary>
		static ApiRequest()
		{
			string tmp = SystemInfo.operatingSystem;
			string[] splitOsname = tmp.Split(' ');
			
			if (splitOsname.Length > 2)
				osVersion = splitOsname[2];
		}

		/// <summary>
		/// The steps run in order: timeouts are resolved first, then the URI and body are built,
		/// then headers are added, which needs request to exist already. GET requests, and PUT
		/// requests unless inbodyWhenMethodPUT is set, carry parameters in the query string; any
		/// other method gets them as a UTF-8 JSON body.
		/// </summary>
		private ApiRequest(string apiPath, HTTPMethods method, Hashtable reqParams, bool _showLoading, bool inbodyWhenMethodPUT = false)
		{
			_loadTimeoutInfos ();
			requestTimeout = _getTimeoutValue (apiPath);
			timeoutRetry = _getRetryValue (apiPath);
			
			isLoginRequest = apiPath.Equals(API_PATH_LOGIN);
			isServiceCheckRequest = apiPath.Equals(API_PATH_CHECK_SERVICE);
			showLoading = _showLoading;
			baseUrl = Constant.GAME_SERVER_HOST;

			// With no parameters the URI is just the host plus the path, whatever the method.
			if (reqParams != null)
			{
				if (method == HTTPMethods.Get || (method == HTTPMethods.Put && !inbodyWhenMethodPUT))
				{
					request = new HTTPRequest(new Uri(baseUrl + apiPath + makeQueryString(reqParams)), method, false, true, onRequestFinished);
				}
				else
				{
					request = new HTTPRequest(new Uri(baseUrl + apiPath), method, false, true, onRequestFinished);
					request.RawData = System.Text.Encoding.UTF8.GetBytes(LitJson.JsonMapper.ToJson(reqParams));
					Zentazo.Logger.LogWarning(LitJson.JsonMapper.ToJson(reqParams));
				}
			}
			else
			{
				request = new HTTPRequest(new Uri(baseUrl + apiPath), method, false, true, onRequestFinished);
			}

			// The logged URL always has the query string appended, even when the parameters went
			// into the body.
			Zentazo.Logger.LogWarning(">>> " + baseUrl + apiPath + makeQueryString(reqParams));
			// BestHTTP does not retry on its own here; the only resend is RequestAgain, driven by
			// the timeout popup. UseAlternateSSL selects BestHTTP's alternate TLS handler.
			request.DisableRetry = true;
			request.UseAlternateSSL = true;

			setRequestHeader();
		}

		#endregion

		/// <summary>
		/// Loads the table only while it is still null. If the asset is missing, the field stays
		/// null and the next constructor tries again; until then every path uses the defaults.
		/// </summary>
		private static void _loadTimeoutInfos()
		{
			if (_timeoutInfos != null)
				return;

			TextAsset _textAsset = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<TextAsset> ("Data", "TimeoutInfos");
			if (null == _textAsset)
				return;

			_timeoutInfos = LitJson.JsonMapper.ToObject<MTimeoutInfos> (_textAsset.text);
		}

		/// <summary>
		/// Returns the path's table timeout when the table has an exact entry for the path;
		/// otherwise it returns TimeoutManager.requestTimeout. Formatted paths such as a shop path
		/// with a type only match if the table holds that exact string.
		/// </summary>
		private static float _getTimeoutValue(string apiPath)
		{
			if (_timeoutInfos != null && _timeoutInfos.values != null && _timeoutInfos.values.ContainsKey (apiPath))
				return _timeoutInfos.values [apiPath].timeout;
			return TimeoutManager.instance.requestTimeout;
		}

		/// <summary>
		/// Returns the path's table retry count, or 3 when the table or the entry is absent. A
		/// table value of -1 turns off the timeout popups for that path.
		/// </summary>
		private static int _getRetryValue (string apiPath)
		{
			if (_timeoutInfos != null && _timeoutInfos.values != null && _timeoutInfos.values.ContainsKey (apiPath))
				return _timeoutInfos.values [apiPath].retry;
			return 3;
		}

		/// <summary>
		/// Guest is sent as "true" or "false" because the bool's ToString result is lowercased.
		/// Game locale, OS type and market are fixed strings, whatever device the game runs on.
		/// </summary>
		private void setRequestHeader()
		{
			request.AddHeader("User-Agent", "ZenleTia/" + Constant.appVersion + " (" + SystemInfo.deviceModel + "/" + osVersion + ")");
			request.AddHeader(HEADER_NAME_CONTENT_TYPE, DEFAULT_CONTENT_TYPE);
			request.AddHeader(HEADER_NAME_GUEST, LineGameManager.instance.GetIsGuest().ToString().ToLower());
			request.AddHeader(HEADER_NAME_BUNDLE_VERSION, makeBundleVersion());
			request.AddHeader(HEADER_NAME_OS_VERSION, osVersion);
			request.AddHeader(HEADER_NAME_APP_VERSION, Constant.appVersion);

			if (LineGameManager.instance.GetUser() != null)
			{
				request.AddHeader(HEADER_NAME_MID, LineGameManager.instance.GetUser().mid);
				request.AddHeader(HEADER_NAME_SESSION_KEY, LineGameManager.instance.GetUser().sessionKey);
			}

			request.AddHeader(HEADER_NAME_DEVICE_LOCALE, SharedData.instance.deviceLanguage + "_" + SharedData.instance.deviceCountry);
			request.AddHeader(HEADER_NAME_GAME_LOCALE, "ko_KR");

            request.AddHeader(HEADER_NAME_OS_TYPE, "ANDROID");
			request.AddHeader (HEADER_NAME_MARKET, "GOOGLE");
		}
		
		/// <summary>
		/// Lists every known asset bundle with the version stored in PlayerPrefs under its name,
		/// defaulting to 1. For example, bundle "a" stored as 3 and bundle "b" not stored give
		/// "a-3,b-1,".
		/// </summary>
		private string makeBundleVersion()
		{
			if (isServiceCheckRequest)
				return String.Empty;

			StringBuilder bundleVersionParamBuilder = new StringBuilder();

            foreach (var bundle in SharedData.instance.assetBundleInfos)
            {
                bundleVersionParamBuilder.Append(bundle.bundleName)
                    .Append("-").Append(PlayerPrefs.GetInt(bundle.bundleName, 1))
                    .Append(",");
            }

			return bundleVersionParamBuilder.ToString();

		}

		/// <summary>
		/// Appends each entry as key=value&amp; using ToString text, so {level=3} becomes
		/// "?level=3&amp;" and a null or empty table becomes "?". Hashtable enumeration order is
		/// not defined, so the order of parameters can vary.
		/// </summary>
		private string makeQueryString(Hashtable reqParams)
		{
			StringBuilder sb = new StringBuilder("?");
			if (reqParams != null)
			{
				foreach (DictionaryEntry entry in reqParams)
				{
					sb.Append(entry.Key).Append("=").Append(entry.Value).Append("&");
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// A callback is replaced only when a non-null one is passed, so a later Call with nulls
		/// keeps the earlier handlers. The connect timeout always comes from TimeoutManager, not
		/// from the per-path table.
		/// </summary>
		public void Call(Action<Zenletia.Model.Result> successCallback = null, Action<ApiErrorType> errorCallback = null)
		{
			if (successCallback != null)
				_successCallback = successCallback;

			if (errorCallback != null)
				_errorCallback = errorCallback;

			if (showLoading)
				SceneManager.instance.ShowLoading();

			request.ConnectTimeout = TimeSpan.FromSeconds(TimeoutManager.instance.connectTimeout);

			// In a development build only the first send uses the development request timeout, and
			// only for paths that allow retries; a release build keeps the path's timeout from the
			// table. Resends switch to the normal timeout in RequestAgain.
			if (Debug.isDebugBuild && isFirstRequest && timeoutRetry != -1)
			{
				requestTimeout = TimeoutManager.instance.requestTimeoutForDev;
			}
			request.Timeout = TimeSpan.FromSeconds(requestTimeout);

			// The outcome of the send arrives in onRequestFinished.
			request.Send();
		}

		public void Call<T>(Action<T> onComplete, Action<ApiErrorType> onError)
		{
			
		}

		/// <summary>
		/// Goes through ResponseError with AUTO_LOGIN, so confirming the popup outside login and
		/// Intro takes the player back to Intro.
		/// </summary>
		private void ShowNetworkErrorPopUp()
		{
			string errorMessage = ScriptLocalization.Get(ApiRequest.I18N_KEY_UNREACHABLE);
			ResponseError(errorMessage, ApiRequest.API_ERROR_ACTION_AUTO_LOGIN, ApiErrorType.UNKNOWN_ERROR);
		}

		/// <summary>
		/// The message gets the timeout and the remaining retries appended, for example "\n10/2".
		/// The TIME_OUT action makes the popup's confirm call RequestAgain.
		/// </summary>
		private void ShowTimeoutPopUp()
		{
			string errorMessage = ScriptLocalization.Get(ApiRequest.I18N_KEY_REQUEST_TIMEOUT);
			errorMessage += "\n" + requestTimeout + "/" + timeoutRetry;
			ResponseError (errorMessage, API_ERROR_TIME_OUT, ApiErrorType.UNKNOWN_ERROR);
		}

		/// <summary>
		/// Handles every finished request, hiding the loading indicator first. A timeout with
		/// retries left shows the resend popup. With a retry count of 3, the first three timeouts
		/// offer a resend at counts 3, 2 and 1, and the fourth shows the network error popup and
		/// leaves the count at -1. A timeout when the count is already -1 falls through to the
		/// checks below.
		/// </summary>
		private void onRequestFinished(HTTPRequest httpRequest, HTTPResponse httpResponse)
		{
			if (showLoading)
				SceneManager.instance.HideLoading();

			if (httpRequest.State == HTTPRequestStates.ConnectionTimedOut || httpRequest.State == HTTPRequestStates.TimedOut)
			{
				if (timeoutRetry != -1)
				{
					if (0 < timeoutRetry)
					{
						ShowTimeoutPopUp();
					}
					else
					{
						ShowNetworkErrorPopUp();
					}
					timeoutRetry--;
					return;
				}
			}

			// A missing response, including a timeout that falls through, ends with the network
			// error popup.
			if (httpResponse == null)
			{
				ShowNetworkErrorPopUp();
			}

			else
			{
				// Any response at all sets the remaining timeout retries to zero.
				timeoutRetry = 0;

				// A non-200 HTTP status may still carry a JSON error body; a body that cannot be
				// parsed is ignored. The message is chosen in this order: the request's exception
				// text, then the parsed msg with its code, then a fixed text with the status code.
				// Each case uses AUTO_LOGIN.
				if (httpResponse.StatusCode != 200)
				{
					ApiResponse errorResponse = null;
					string strErrorMsg = httpResponse.DataAsText;

					if (!string.IsNullOrEmpty(strErrorMsg))
					{
						try
						{
							errorResponse = JsonAliasMapper.ToObject<ApiResponse>(strErrorMsg);
						}
						catch (Exception)
						{
						}
					}

					if (request.Exception != null)
						ResponseError(request.Exception.Message, API_ERROR_ACTION_AUTO_LOGIN, ApiErrorType.UNKNOWN_ERROR);
					else if (errorResponse != null)
						ResponseError(errorResponse.msg + " (" + errorResponse.code + ")", API_ERROR_ACTION_AUTO_LOGIN, ApiErrorType.UNKNOWN_ERROR);
					else
						ResponseError("통신중에 오류가 발생했어욧!! (" + httpResponse.StatusCode + ")", API_ERROR_ACTION_AUTO_LOGIN, ApiErrorType.UNKNOWN_ERROR);
				}
				else
				{
					// With HTTP 200, the server's own code field inside the body decides between
					// success and error.
					string responseText = httpResponse.DataAsText;
					Zentazo.Logger.LogWarning(responseText);
					ApiResponse response = JsonAliasMapper.ToObject<ApiResponse>(responseText);
					if (response.code != 200)
					{
						// Code 914 deletes the stored game result and returns to the QuestWorld,
						// Battle or World scene, chosen by the current world type. It shows no
						// popup and calls neither callback.
						if (response.code == 914)
						{
							GameResultTemporaryStorage.DeleteResultData();

							if(ZenleTiaUtils.IsQuestWorld())
								SceneManager.instance.GoToScene("QuestWorld");
							else if(ZenleTiaUtils.IsBattleWorld())
								SceneManager.instance.GoToScene ("Battle");
							else
								SceneManager.instance.GoToScene("World");
						}
						else
						{
							// The server's numeric code is cast straight to ApiErrorType, and the
							// server's errorAction string drives what the popup confirm does.
							ResponseError(response.msg, response.errorAction, (ApiErrorType)response.code);
						}
					}
					else
					{
						// Shared state is updated before the success callback, so the callback
						// already sees the new user, game-start and product data.
						SetResultProperties(response.result);

						if (_successCallback != null)
							_successCallback(response.result);
					}
				}
			}
		}

		/// <summary>
		/// Copies only the non-null parts of a result into shared singletons, so a field the server
		/// leaves out keeps its earlier value. A user update also refreshes coins when CoinManager
		/// exists.
		/// </summary>
		private void SetResultProperties(Result result)
		{
			if (result.user != null)
			{
				LineGameManager.instance.SetUser(result.user);

                if (CoinManager.instance != null)
                {
                    CoinManager.instance.UpdateCoins();
                }
			}

			// Game-start data replaces the game key, treasure box type, removable blocks and the
			// four item-equipped flags. secondTimeExtendAvailable is read from the result's top
			// level, not from gameStartResult.
			if (result.gameStartResult != null)
			{
				SharedData.instance.gameKey = result.gameStartResult.gameKey;
				SharedData.instance.ingameTreasureBoxType = result.gameStartResult.treasureBoxType;
				SharedData.instance.secondTimeExtendAvailable = result.secondTimeExtendAvailable;
				SharedData.instance.difficultyRemovableBlocks = result.gameStartResult.difficultyRemovableBlocks;
				SharedData.instance.masterNpcRemovablePairs = result.gameStartResult.masterNpcRemovablePairs;

				SharedData.instance.gameStart_EasyItemEquipped = result.gameStartResult.usedEasyItem;
				SharedData.instance.gameStart_Plus3SecItemEquipped = result.gameStartResult.usedPlus3SecItem;
				SharedData.instance.gameStart_LightningItemEquipped = result.gameStartResult.usedLightningItem;
				SharedData.instance.gameStart_AutoHintItemEquipped = result.gameStartResult.usedAutoHintItem;

                SharedData.instance.gameStartResult = result.gameStartResult;

                // 퍼줄 이벤트 결과.
                if (SharedData.instance.gameStartResult != null)
                {
                    SharedData.instance.gameStartResult.puzzleEventResult = result.puzzleEventResult;
                }
			}

			else if (result.matchStartResult != null)
			{
				SharedData.instance.ingameTreasureBoxType = TreasureBoxType.NONE;
			}

			if (result.treasureBook != null && TreasureInspector.instance != null)
			{
				TreasureInspector.instance.treasureBookList = result.treasureBook;
			}

			if (result.inplayProducts != null)
			{
				SharedData.instance.inplayProducts = result.inplayProducts;
			}
			if (result.timeExtendProducts != null)
			{
				SharedData.instance.timeExtendProducts = result.timeExtendProducts;
			}

            // The pet metas are assigned before Init runs, so Init works on the new list.
            if (result.friendMetas != null)
            {
                PetInspector.instance.petMetas = result.friendMetas;
                PetInspector.instance.Init();
            }

            if (result.bossStages != null)
            {
                SharedData.instance.bossStages = result.bossStages;
            }

            // 퍼줄 이벤트 정보.
            if (result.puzzleEvent != null)
            {
                SharedData.instance.puzzleEvent = result.puzzleEvent;
            }
		}

		/// <summary>
		/// Reached only from the confirm of a timeout popup. It resends the same request with the
		/// normal timeout, while the connect timeout set in Call stays as it was.
		/// </summary>
		private void RequestAgain()
		{
			isFirstRequest = false;
			
			if (showLoading)
				SceneManager.instance.ShowLoading();
			
			requestTimeout = TimeoutManager.instance.requestTimeout;
			request.Timeout = TimeSpan.FromSeconds(requestTimeout);
			request.Send();
		}


		/// <summary>
		/// Returns this so it can be chained before Call. When set, errors show no popup, change no
		/// scene and call no error callback, and timeouts offer no resend. Code 914 is still
		/// handled, because that path does not go through ResponseError.
		/// </summary>
		public ApiRequest SetIgnoreError(bool ignore = true)
		{
			ignoreError = ignore;
			return this;
		}

		/// <summary>
		/// Replaces the body bytes of the already built request and returns this for chaining; it
		/// must run before Call to take effect.
		/// </summary>
		public ApiRequest SetRawData(string datas)
		{
			request.RawData = Encoding.UTF8.GetBytes(datas);
			return this;
		}

		/// <summary>
		/// Decides how to handle each failure, and the checks run in this order: maintenance, then
		/// forced update or maintenance action, then withdrawal on Intro, then payment duplicates,
		/// then the general popup. Each earlier branch returns, so for example a payment duplicate
		/// never shows the general popup.
		/// </summary>
		private void ResponseError(string msg, string errorAction, ApiErrorType errorType)
		{
			if (ignoreError)
				return;

			if (SceneManager.instance.onPlayAnim)
				SceneManager.instance.onPlayAnim = false;

			// The maintenance popup's confirm ends a plugin session on Android, ignoring any
			// exception it throws, and then quits the application.
			if (errorType == ApiErrorType.UNDER_MAINTENANCE)
			{
				SceneManager.instance.ShowLayer("UpdatePopupLayer", SceneManager.HidePrevLayerType.NONE,
					msg, UpdatePopupLayer.PopupType.UNDER_MAINTAIN, new Action(() =>
				{
					if (Application.platform == RuntimePlatform.Android)
					{
						try
						{
							IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.endSession();
						}
						catch
						{
						}
					}

					Zentazo.Logger.LogWarning("ApplicationQuit");
					Application.Quit();
				}), null);

				return;
			}

			if (errorAction == API_ERROR_ACTION_FORCE_UPDATE || errorAction == API_ERROR_ACTION_MAINTENANCE)
			{
				SharedData.instance.skipIntroAnimation = true;
				SceneManager.instance.GoToScene("Intro");
				return;
			}

			// On the Intro scene, a deferred withdrawal goes straight to the error callback with
			// no popup, but only when a callback was given; otherwise it falls through to the
			// general popup.
			if (Application.loadedLevelName == "Intro" && errorType == ApiErrorType.WITHDRAWAL_DEFERRED && _errorCallback != null)
			{
				_errorCallback(errorType);
				return;
			}

			// Duplicate-payment errors reach only the error callback, if there is one, and never
			// show a popup.
			if (errorType == ApiErrorType.PAYMENT_ALREADY_CHARGED || errorType == ApiErrorType.PAYMENT_RECEIPT_HASH_DUPLICATED)
			{
				if(_errorCallback != null)
					_errorCallback(errorType);
				return;
			}

			// Resets the stage to the user's active stage, or 1 without a user, before the popup
			// appears.
			if (errorType == ApiErrorType.COIN_WORLD_NOT_AVAILABLE)
			{
				SharedData.instance.stage = LineGameManager.instance.GetUser() != null
						? LineGameManager.instance.GetUser().activeStage : 1;
			}

			SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, msg,
				UIWidget.Pivot.Center, new Action(() =>
				{
                    // Every branch below runs only when the player confirms the popup.
                    if (errorAction == API_ERROR_TIME_OUT)
                    {
                        RequestAgain();
                        return;
                    }

					// Login failures only report to the error callback, whatever the errorAction
					// says.
					if (isLoginRequest)
					{
						if (_errorCallback != null)
							_errorCallback.Invoke(errorType);
					}
					else if (Application.loadedLevelName == "Intro")
					{
						// On Intro, a given error callback takes over; without one, Intro is
						// reloaded with its animation skipped.
						if (_errorCallback != null)
                            _errorCallback.Invoke(errorType);
                        else
                        {
                            SharedData.instance.skipIntroAnimation = true;
                            SceneManager.instance.GoToScene("Intro");    
                        }
					}
					else
					{
						switch (errorAction)
						{
							case API_ERROR_ACTION_NONE : // NONE
								{
									if (_errorCallback != null)
										_errorCallback.Invoke(errorType);

									break;
								}

							case API_ERROR_ACTION_HOME : // HOME
								{
									SharedData.instance.skipIntroAnimation = true;
									SceneManager.instance.GoToScene("World");
									break;
								}
							case API_ERROR_ACTION_MANUAL_LOGIN : // LOGIN
								{
									// Logout is started and the user is cleared in its completion
									// callback, while the scene change to Intro happens right away
									// without waiting.
									SdkManager.instance.Logout(() => {
										LineGameManager.instance.ClearUser();
									}, null);

									SharedData.instance.skipIntroAnimation = true;
									SceneManager.instance.GoToScene("Intro");
									break;
								}

							case API_ERROR_ACTION_AUTO_LOGIN : // RE-LOGIN
								{
									SharedData.instance.skipIntroAnimation = true;
									SceneManager.instance.GoToScene("Intro");
									break;
								}

							// Unknown actions behave like AUTO_LOGIN and return to Intro.
							default:
								{
									SharedData.instance.skipIntroAnimation = true;
									SceneManager.instance.GoToScene("Intro");
									break;
								}
						}
					}
			}), null);
		}

		#region API

		/// <summary>
		/// Login sends its parameters as a JSON body and shows no loading indicator.
		/// </summary>
		public static ApiRequest Login(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_LOGIN, HTTPMethods.Post, reqParams, false);
		}

		public static ApiRequest World()
		{
			return new ApiRequest(API_PATH_WORLD, HTTPMethods.Get, null, false);
		}
		
		
		public static ApiRequest Stage(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_STAGE, HTTPMethods.Post, reqParams, true);
		}
		
		public static ApiRequest CheckService()
		{
			return new ApiRequest(API_PATH_CHECK_SERVICE, HTTPMethods.Get, null, false);
			
		}

		public static ApiRequest CreateHeart()
		{
			return new ApiRequest(API_PATH_CHECK_HEART, HTTPMethods.Get, null, false);
		}

		public static ApiRequest CreateSpade()
		{
			return new ApiRequest(API_PATH_CHECK_SPADE, HTTPMethods.Get, null, false);
		}

		public static ApiRequest GateOpenCond()
		{
			return new ApiRequest(API_PATH_GATE_OPEN_COND, HTTPMethods.Get, null, false);
		}
		public static ApiRequest OpenGate(Hashtable reqParams)
		{
			// Because this is a GET request, the gate parameters travel in the query string.
			return new ApiRequest(API_PATH_GATE_OPEN, HTTPMethods.Get, reqParams, true);
		}
		
		/// <summary>
		/// Adds the four item flags as "1" or "0", then resets each shared flag so the next start
		/// sends "0" unless the item is equipped again. The caller's Hashtable is changed in place,
		/// and Hashtable.Add throws if the caller already put any of these four keys in it.
		/// </summary>
		public static ApiRequest StartGame(Hashtable reqParams)
		{
			if (reqParams == null)
			{
				reqParams = new Hashtable();
			}
			
			reqParams.Add("easyItem", SharedData.instance.gameStart_EasyItemEquipped ? "1" : "0");
			SharedData.instance.gameStart_EasyItemEquipped = false;

			reqParams.Add("plus3SecItem", SharedData.instance.gameStart_Plus3SecItemEquipped ? "1" : "0");
			SharedData.instance.gameStart_Plus3SecItemEquipped = false;
			
			reqParams.Add("lightningItem", SharedData.instance.gameStart_LightningItemEquipped ? "1" : "0");
			SharedData.instance.gameStart_LightningItemEquipped = false;
			
			reqParams.Add("autoHintItem", SharedData.instance.gameStart_AutoHintItemEquipped ? "1" : "0");
			SharedData.instance.gameStart_AutoHintItemEquipped = false;

			return new ApiRequest(API_PATH_START_GAME, HTTPMethods.Get, reqParams, false);
		}

		/// <summary>
		/// With saveData, the parameters are stored as JSON before the request is built; a later
		/// server code 914 deletes this stored result.
		/// </summary>
		public static ApiRequest SaveGame(Hashtable reqParams = null, bool saveData = false)
		{
			if (saveData)
			{
				GameResultTemporaryStorage.SaveResultData(LitJson.JsonMapper.ToJson(reqParams));
			}

			return new ApiRequest(API_PATH_SAVE_GAME, HTTPMethods.Post, reqParams, false);
		}

		public static ApiRequest ExtendTime10(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_EXTEND_TIME10, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest ExtendTime20(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_EXTEND_TIME20, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest ExtendSecondTime10(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_EXTEND_SECOND_TIME10, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest ExtendSecondTime20(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_EXTEND_SECOND_TIME20, HTTPMethods.Get, reqParams, true);
		}
		public static ApiRequest StarShop()
		{
			return new ApiRequest(API_PATH_STARSHOP, HTTPMethods.Get, null, true);
		}
		public static ApiRequest BuyStarShopItem(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_STARSHOP_BUY, HTTPMethods.Get, reqParams, true);
		}

		/// <summary>
		/// The type text is formatted into the path, and no parameters are sent.
		/// </summary>
		public static ApiRequest Shop(string type)
		{
			return new ApiRequest(string.Format(API_PATH_SHOP, type), HTTPMethods.Get, null, true);
		}

		public static ApiRequest PetSlot()
		{
			return new ApiRequest(API_PATH_PET_SLOT, HTTPMethods.Get, null, true);
		}

		public static ApiRequest Purchase(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_PURCHASE, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest PurchaseLimited(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_PURCHASE_LIMITED, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest PurchaseToken()
		{
			return new ApiRequest(API_PATH_PURCHASE_TOKEN, HTTPMethods.Post, null, false);
		}

		public static ApiRequest PurchaseReceipt(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_PURCHASE_RECEIPT, HTTPMethods.Post, reqParams, true);
		}

		public static ApiRequest Posts()
		{
			return new ApiRequest(API_PATH_POSTS, HTTPMethods.Get, null, true);
		}

		/// <summary>
		/// A PUT request with no parameters sends neither a query string nor a body.
		/// </summary>
		public static ApiRequest SendNoticeNewPostExist()
		{
			return new ApiRequest(API_PATH_NOTICE_NEW_POST_EXIST, HTTPMethods.Put, null, false);
		}


		public static ApiRequest SendHeart(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_SEND_HEART, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest SendGift(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_SEND_GIFT, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest RequestHeart(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_REQUEST_HEART, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest RequestKey(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_REQEST_KEY, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest RecvPost(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_RECV_POST, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest DeletePost(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_DELETE_POST, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest ShareRankUp(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_SHARE_RANK_UP, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest ShareCatchupStage(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_SHARE_CATCHUP_STAGE, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest ShareTopRank(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_SHARE_TOP_RANK, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest LineFriends(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_LINE_FRIENDS, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest KakaoFriends()
		{
			return new ApiRequest(API_PATH_KAKAO_FRIENDS, HTTPMethods.Get, null, true);
		}

		public static ApiRequest SendGameFriendList(Hashtable reqParams)
		{
			// The only factory that passes inbodyWhenMethodPUT, so this PUT sends its parameters
			// as a JSON body instead of a query string.
			return new ApiRequest(API_PATH_SEND_GAME_FRIENDS_LIST, HTTPMethods.Put, reqParams, false, true);
		}

		public static ApiRequest InviteFriend(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_INVITE, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest GameFriends(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_GAME_FRIENDS, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest GameFriendProfile(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_GAME_FRIEND_PROFILE, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest PetSpin(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_PET_SPIN, HTTPMethods.Get, reqParams, false);
		}

		public static ApiRequest PetSpinRetry(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_PET_SPIN_RETRY, HTTPMethods.Get, reqParams, false);
		}

		public static ApiRequest PetSpinSuper()
		{
			return new ApiRequest(API_PATH_PET_SPIN_SUPER, HTTPMethods.Get, null, false);
		}

		public static ApiRequest SaveConfig(Hashtable reqParams)
		{
			// A PUT request without the body flag, so the config parameters go into the query
			// string.
			return new ApiRequest(API_PATH_SAVE_CONFIG, HTTPMethods.Put, reqParams, false);
		}

		public static ApiRequest TreasureChange(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_TREASURE_CHANGE, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest PetChange(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_PET_CHANGE, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest Map(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_MAP, HTTPMethods.Get, reqParams, false);
		}

		public static ApiRequest MarketReview()
		{
			return new ApiRequest(API_PATH_MARKET_REVIEW, HTTPMethods.Get, null, true);
		}

        /// <summary>
        /// Runs without a loading indicator; its request still carries the bundle header built from
        /// the bundle list as it stands at construction.
        /// </summary>
        public static ApiRequest AssetBundleInfo()
        {
            return new ApiRequest(API_PATH_ASSET_BUNDLE_INFO, HTTPMethods.Get, null, false);
        }

		public static ApiRequest QuestWorld()
		{
			return new ApiRequest(API_PATH_QUEST_WORLD, HTTPMethods.Get, null, false);
		}

		// 랭킹 보드
		public static ApiRequest StarRanking()
		{
			return new ApiRequest(API_PATH_STAR_RANKING, HTTPMethods.Get, null, true);
		}

		public static ApiRequest StageLocationRank ()
		{
			return new ApiRequest (API_PATH_STAGE_LOCATION_RANK, HTTPMethods.Get, null, false);
		}

        /// <summary>
        /// The step is clamped to 1 through 4, so 0 is sent as 1 and 7 is sent as 4.
        /// </summary>
        public static ApiRequest CompleteTutorial(int step)
        {
            step = Mathf.Clamp(step, 1, 4);

            Hashtable param = new Hashtable()
            {
                {"step", step }
            };

            return new ApiRequest(API_PATH_COMPLETE_TUTORIAL, HTTPMethods.Get, param, false);
        }

		#region PURCHASE
		/// <summary>
		/// A POST request, so the reservation parameters go as a JSON body.
		/// </summary>
		public static ApiRequest IapReserve(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_IAP_RESERVE, HTTPMethods.Post, reqParams, false);
		}

		public static ApiRequest Verify(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_VERIFY, HTTPMethods.Get, reqParams, false);
		}
		#endregion

		#region CHALLENGE WORLD

		public static ApiRequest RequestChallengeWorld()
		{
			return new ApiRequest(API_PATH_CHALLENGE_WORLD_STAGES, HTTPMethods.Get, null, true);
		}

		#endregion

		#region DAILY MISSION

		public static ApiRequest DailyMissions(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_DAILY_MISSIONS, HTTPMethods.Post, reqParams, true);
		}

		public static ApiRequest DailyMissionReward(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_DAILY_MISSION_REWARD, HTTPMethods.Get, reqParams, true);
		}
		#endregion
		public static ApiRequest NoticeList()
		{
			return new ApiRequest(API_PATH_NOTICE_LIST, HTTPMethods.Get, null, true);
		}

		

		public static ApiRequest DissmissBonusStage()
		{
			return new ApiRequest(API_PATH_DISMISS_BONUS_STAGE, HTTPMethods.Get, null, true);
		}

		#region WORLD REWARD

		public static ApiRequest WorldRewardView(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_WORLD_REWARD_VIEW, HTTPMethods.Get, reqParams, true);
		}

		public static ApiRequest WorldRewardRecv(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_WORLD_REWARD_RECV, HTTPMethods.Get, reqParams, true);
		}
		#endregion


		#region BATTLE
		public static ApiRequest BattleGlobalRanking(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_BATTLE_GLOBAL_RANKING, HTTPMethods.Post, reqParams, true);
		}

		public static ApiRequest BattleFriendsRanking(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_BATTLE_FRIENDS_RANKING, HTTPMethods.Post, reqParams, true);
		}

		public static ApiRequest BattleFriendsRanking2(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_BATTLE_FRIENDS_RANKING2, HTTPMethods.Post, reqParams, true);
		}

		public static ApiRequest BattleRandomBattle()
		{
			return new ApiRequest(API_PATH_BATTLE_RANDOM, HTTPMethods.Get, null, true);
		}

		public static ApiRequest BattleFriendBattle()
		{
			return new ApiRequest(API_PATH_BATTLE_FRIEND, HTTPMethods.Get, null, true);
		}

		public static ApiRequest BattleRequestDeny()
		{
			return new ApiRequest(API_PATH_BATTLE_DENY, HTTPMethods.Get, null, true);
		}

		public static ApiRequest BattleStartGame(Hashtable param)
		{
			return new ApiRequest(API_PATH_BATTLE_START, HTTPMethods.Get, param, false);
		}

		public static ApiRequest BattleCompleteGame(Hashtable param)
		{
			return new ApiRequest(API_PATH_BATTLE_RESULT, HTTPMethods.Post, param, false);
		}

		/// <summary>
		/// The bool value goes through ToString in makeQueryString, so the query string reads
		/// "agreed=True".
		/// </summary>
		public static ApiRequest BattlePrivacyAgree()
		{
			Hashtable param = new Hashtable();
			param.Add("agreed", true);
			return new ApiRequest(API_PATH_BATTLE_PRIVACY_AGREE, HTTPMethods.Get, param, true);
		}
			
		#endregion

		/// <summary>
		/// A GET request with no parameters; the session headers identify the user.
		/// </summary>
		public static ApiRequest PushToken()
		{
			return new ApiRequest(API_PATH_PUSH_TOKEN, HTTPMethods.Get, null, false);
		}

		public static ApiRequest PushPing(Hashtable param)
		{
			return new ApiRequest(API_PATH_PUSH_PING, HTTPMethods.Get, param, true);
		}

		// 신규 바틀
		public static ApiRequest CreateMatch(Hashtable param)
		{
			return new ApiRequest(API_PATH_CREATE_MATCH, HTTPMethods.Get, param, true);
		}

		public static ApiRequest InviteMatch(Hashtable param)
		{
			return new ApiRequest(API_PATH_INVITE_MATCH, HTTPMethods.Get, param, true);
		}

		public static ApiRequest AcceptInvitation(Hashtable param)
		{
			return new ApiRequest(API_PATH_ACCEPT_MATCH, HTTPMethods.Get, param, false);
		}

		public static ApiRequest DenyInvitation(Hashtable param)
		{
			return new ApiRequest(API_PATH_DENY_MATCH, HTTPMethods.Get, param, true);
		}

		public static ApiRequest MatchMaking(Hashtable param)
		{
			return new ApiRequest(API_PATH_MATCH_MAKING, HTTPMethods.Get, param, true);
		}

		public static ApiRequest Rematch(Hashtable param)
		{
			return new ApiRequest(API_PATH_REMATCH, HTTPMethods.Get, param, true);
		}

		public static ApiRequest MyTreasure()
		{
			return new ApiRequest(API_PATH_MY_TREASURE, HTTPMethods.Get, null, true);
		}

		public static ApiRequest TreasureBook()
		{
			return new ApiRequest(API_PATH_TREASURE_BOOK, HTTPMethods.Get, null, false);
		}

		public static ApiRequest RequestComebackToFriend(Hashtable param)
		{
			return new ApiRequest(API_PATH_COMEBACK_REQUEST, HTTPMethods.Get, param, false);
		}

		public static ApiRequest WeeklyMatchReward()
		{
			return new ApiRequest(API_PATH_MATCH_REWARD, HTTPMethods.Get, null, false);
		}

		public static ApiRequest BattleInviteFriend(Hashtable param)
		{
			return new ApiRequest(API_PATH_INVITE_MATCH_2, HTTPMethods.Get, param, false);
		}

		/// <summary>
		/// A POST request with no body; the coupon is carried only in the formatted path.
		/// </summary>
		public static ApiRequest RedeemCoupon(string coupon)
		{
			return new ApiRequest(string.Format(API_PATH_COUPON, coupon), HTTPMethods.Post, null, true);
		}

		public static ApiRequest KakaoNoticeList()
		{
			return new ApiRequest(API_PATH_KAKAO_NOTICE_LIST, HTTPMethods.Get, null, true);
		}

		/// <summary>
		/// Copies five fields of help into a new table that is sent as a POST JSON body.
		/// </summary>
		public static ApiRequest KakaoHelpSave(KakaoHelp help)
		{
			Hashtable param = new Hashtable();
			param.Add("questionType", help.questionType);
			param.Add("subject", help.subject);
			param.Add("message", help.message);
			param.Add("market", help.market);
			param.Add("appVersion", help.appVersion);
			return new ApiRequest(API_PATH_HELP_SAVE, HTTPMethods.Post, param, true);
		}

		public static ApiRequest KakaoHelpList()
		{
			return new ApiRequest(API_PATH_HELP_LIST, HTTPMethods.Get, null, true);
		}

		/// <summary>
		/// The id is formatted into the path, and no parameters are sent.
		/// </summary>
		public static ApiRequest KakaoHelpView(long id)
		{
			return new ApiRequest(string.Format(API_PATH_HELP_VIEW, id), HTTPMethods.Get, null, true);
		}

		public static ApiRequest ToastPromotion(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_TOAST_PROMOTION, HTTPMethods.Post, reqParams, false);
		}

		public static ApiRequest Quit()
		{
			return new ApiRequest(API_PATH_QUIT, HTTPMethods.Post, null, true);
		}

		public static ApiRequest CancelQuit(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_QUIT_CANCEL, HTTPMethods.Post, reqParams, true);
		}

		/// <summary>
		/// A POST request, so the result parameters go as a JSON body, with no loading indicator.
		/// </summary>
		public static ApiRequest MoleGameResult(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_MOLE_GAME_RESULT, HTTPMethods.Post, reqParams, false);
		}

		// 익스플로어 
		public static ApiRequest ExploreInfo()
		{
			return new ApiRequest(API_PATH_EXPLORE_INFO, HTTPMethods.Get, null, false);
		}

		public static ApiRequest ExploreSend(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_EXPLORE_SEND, HTTPMethods.Get, reqParams, false);
		}

		public static ApiRequest ExploreCancel(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_EXPLORE_CANCEL, HTTPMethods.Get, reqParams, false);
		}

		public static ApiRequest ExploreReceive(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_EXPLORE_RECEIVE, HTTPMethods.Get, reqParams, false);
		}

		// 펫.
		public static ApiRequest FriendsMetas()
		{
			// These friend paths are written inline instead of as constants, so the timeout table
			// needs these exact strings to give them their own timeouts.
			return new ApiRequest("/api/friend/metas", HTTPMethods.Get, null, false);
		}
		public static ApiRequest BasicFriends()
		{
			return new ApiRequest("/api/friend/basicFriends", HTTPMethods.Get, null, false);
		}

		/// <summary>
		/// The friend code is sent as the friendId query parameter.
		/// </summary>
		public static ApiRequest SetBasicFriends(string friendCode)
		{
			Hashtable param = new Hashtable();
			param.Add("friendId", friendCode);
			return new ApiRequest("/api/friend/setBasicFriend", HTTPMethods.Get, param, true);
		}

		// CON WORLD
		public static ApiRequest ConWorld()
		{
			// These coin world calls send no parameters and show no loading indicator.
			return new ApiRequest(API_PATH_CONWORLD, HTTPMethods.Get, null, false);
		}
		public static ApiRequest ConWorldRewardInfo()
		{
			return new ApiRequest(API_PATH_CONWORLD_REWARD_INFO, HTTPMethods.Get, null, false);
		}
		public static ApiRequest ConWorldRewardResult()
		{
			return new ApiRequest(API_PATH_CONWORLD_REWARD_RESULT, HTTPMethods.Get, null, false);
		}

		public static ApiRequest ItemGachaProduct()
		{
			return new ApiRequest(API_PATH_ITEM_GACHA_PRODUCT, HTTPMethods.Get, null, false);
		}

		public static ApiRequest FreeItemGacha()
		{
			return new ApiRequest(API_PATH_ITEM_GACHA_FREE, HTTPMethods.Get, null, false);
		}


		// 방방 티켓.
		public static ApiRequest BungBungTicketInfo()
		{
			return new ApiRequest(API_PATH_BUNGBUNG_TICKET_INFO, HTTPMethods.Get, null, false);
		}

		/// <summary>
		/// The reward parameters travel in the query string of a GET request.
		/// </summary>
		public static ApiRequest GetBungBungTicketReward(Hashtable reqParams)
		{
			return new ApiRequest(API_PATH_BUNGBUNG_TICKET_REWARD, HTTPMethods.Get, reqParams, false);
		}



		/// <summary>
		/// Both puzzle event calls are GET requests with no parameters that show the loading
		/// indicator.
		/// </summary>
		public static ApiRequest PuzzleEvent()
		{
			return new ApiRequest(API_PATH_PUZZLE_EVENT, HTTPMethods.Get, null, true);
		}

		public static ApiRequest PuzzleEventSocial()
		{
			return new ApiRequest(API_PATH_PUZZLE_EVENT_SOCIAL, HTTPMethods.Get, null, true);
		}

		#endregion
	}
}
