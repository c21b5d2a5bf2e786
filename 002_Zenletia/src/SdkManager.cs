/*
 * A singleton Unity component that serves as the base for the game's platform layer. It caches the
 * signed-in user's profile, friend lists, friend pet ids and leaderboards; ClearUserCacheData
 * wipes that cache. Its virtual members do nothing or return an empty string, false or zero unless
 * a subclass overrides them. The non-virtual helpers build on that cache and on those overridable
 * checks: random invite picks, friend lookups, and leaderboard storage with tie-aware ranking.
 * Purchases are handed straight to PluginMessageReceiver.
 */
using System;
using System.Collections.Generic;
using ZenleTia.Extensions;
using Zenletia.Model;
using UnityEngine;

/// <summary>
/// SDK 매니저.
/// </summary>
public class SdkManager : MonoBehaviour
{
    public delegate void OnCompleteDelegate();
    public delegate void ErrorDelegate(string status, string message);

    public enum UserIdType
    {
        VALRINOR_ID = 0,
        KAKAO_GAME_ID = 1
    }

    public enum PushType
    {
        LOCAL = 0,
        EVENT = 1,
        NIGHT = 2,
    }

    public enum LinkMessageType
    {
        INVITE = 487,  // 초대
        HEART_REQUEST = 488,  // 하트 보내 달라고 요청
        HEART_SEND = 489,  // 하트 선물
        ITEM_SEND = 490,  // 아이템 선물
        RANK_UP = 491,  // 리더보드 순위 상승
        STAGE_CATCHUP = 492,  // 친구가 해당 위치에 스킬 사용시
        COMBACK_REQUEST = 493,
    }

    /// <summary>
    /// Shared by the instance getter, Awake and OnDestroy; it holds whichever component registered
    /// first.
    /// </summary>
    private static SdkManager _instance;

    protected string userId;
    protected string userNickname;
    protected string userProfileImgUrl;

    protected string bundleCdnAddress = string.Empty;
    protected string noticeCdnAddress = "http://dwn.cdn.example/zenletia/";
    protected string marketUrl;

    public string movieCdnAddress = "http://203.0.113.10:19080/static/";
    public Dictionary<string, SdkFriend> sdkFriends = new Dictionary<string, SdkFriend>();   // kakao friend에 해당하는 Game Friend (friend)
    public List<SdkFriend> invitableFriends = new List<SdkFriend>();                         // 게임을 하지 않는 kakao friend (friend.invitable)
    public Dictionary<string, string> friendPetIds = new Dictionary<string, string>();       // key: friend gameId, value: petId
    /// <summary>
    /// Maps a status string to a user-facing message with embedded line breaks. Some keys add a
    /// suffix to the same status so one status can show different texts; nothing in this class
    /// reads the table.
    /// </summary>
    public Dictionary<string, string> linkMessageErrorCode = new Dictionary<string, string>() {
        {"-30", "오늘 친구초대 메시지 발송이\n최대치입니다.\n내일 다시 시도해주세요."},
        {"-531" ,"동일 친구에게 31일 이후에\n메시지 발송이 가능합니다."},
        {"-532", "1일 초대 횟수 30회를 초과하였습니다."},
        {"-530_with_reward", "카카오톡으로는\n메시지가 발송되지 않지만\n게임으로는 발송됩니다."},
        {"-530_default", "카카오톡 메시지 수신을\n거부한 친구입니다."},
        {"-530_invite", "초대메시지 수신을 차단한 유저입니다."},
        {"-502", "더이상 친구가 아닌 유저입니다."},
        {"-103", "카카오톡을 탈퇴한 유저입니다."},
        {"-102", "이미 프렌즈사천성을\n즐기고 있는 친구에요!"},
    };

    /// <summary>
    /// Keys ignore case, so "Rank" and "rank" are the same entry for both GetLeaderboard and
    /// SetLeaderboard.
    /// </summary>
    protected Dictionary<string, SdkLeaderboard> leaderboards = new Dictionary<string, SdkLeaderboard>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Lazily finds any SdkManager in the scene, including a subclass instance. Only if none exists
    /// does it create a new GameObject with the base class, whose virtual members keep their empty
    /// defaults.
    /// </summary>
    public static SdkManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(SdkManager)) as SdkManager;

                if (_instance == null)
                {
                    var obj = new GameObject(typeof(SdkManager).Name);
                    _instance = obj.AddComponent<SdkManager>();
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// If the getter already registered another instance, this duplicate removes only its own
    /// component; its GameObject stays alive.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            Destroy(this);
            return;
        }
    }

    /// <summary>
    /// The identity check keeps a destroyed duplicate from clearing the live instance.
    /// </summary>
    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// While SceneManager reports an in-app purchase in progress, neither Pause nor Resume is
    /// forwarded, so the two are not guaranteed to arrive in pairs.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (SceneManager.instance && SceneManager.instance.IsProcessIAP)
        {
            return;
        }

        if (pause)
        {
            Pause();
        }
        else
        {
            Resume();
        }
    }

    /// <summary>
    /// The ids become empty strings rather than null. The CDN addresses, market URL and
    /// error-message table are left as they are.
    /// </summary>
    public void ClearUserCacheData()
    {
        userId = "";
        userNickname = "";
        userProfileImgUrl = "";
        sdkFriends.Clear();
        invitableFriends.Clear();
        friendPetIds.Clear();
        leaderboards.Clear();
    }

    #region INIT

    //계정 정보를 동기화한다.
    public virtual void UpdateUserProfile(OnCompleteDelegate callback, ErrorDelegate errorCallback)
    {
    }

    public virtual string GetUserID(UserIdType type)
    {
        return string.Empty;
    }
    public virtual string GetAccessToken()
    {
        return string.Empty;
    }
    public virtual string GetUserNickname()
    {
        return string.Empty;
    }
    public virtual string GetUserProfileImgUrl()
    {
        return string.Empty;
    }


    public virtual void InitGameInfo()
    {
    }


    public virtual void InitializeSdk(Action<bool> callback, ErrorDelegate errorCallback)
    {
    }
    #endregion

    #region Lifecycle
    public virtual void Pause()
    {
    }
    public virtual void Resume()
    {
    }
    #endregion

    #region VALRINOR_ACCOUNT
    public virtual void Login(OnCompleteDelegate callback, ErrorDelegate errorCallback)
    {
    }

    public virtual void Logout(OnCompleteDelegate callback, ErrorDelegate errorCallback)
    {
    }

    public virtual void Unregist(OnCompleteDelegate callback, ErrorDelegate errorCallback)
    {
    }
    #endregion

    #region Common
    public virtual void OpenCustomerCenter()
    {
    }

    public virtual void OpenNotice(Action closeAction)
    {
    }

    public virtual void OpenCoupon()
    {
    }

    public virtual void OpenPromotion(bool ending, Action closeAction)
    {
    }

    public virtual void CheckEndingPromotion(Action<bool> existPromotion)
    {
    }

    #endregion

    #region PUSH

    public virtual void SetPushEnable(PushType type, bool enable, Action<bool> callback)
    {
    }

    public virtual bool IsPushEnable(PushType type)
    {
        return false;
    }

    public virtual void SetBlockMessage(bool block, Action<bool> callback)
    {
    }

    public virtual bool IsMessageBlocked()
    {
        return false;
    }

    #endregion


    #region Purchase
    /// <summary>
    /// Performs no checks of its own; success and failure arrive only through the given delegates.
    /// </summary>
    public void Purchase(string pid, string extraData,
        PluginMessageReceiver.onPurchaseSuccessDelegate onSuccess,
        PluginMessageReceiver.onPurchaseFailDelegate onFail)
    {
        PluginMessageReceiver.instance.Purchase(pid, extraData, onSuccess, onFail);
    }
    #endregion


    #region BundleCdnAddress

    /// <summary>
    /// The bundle address starts empty and marketUrl is null until something assigns them.
    /// </summary>
    public string GetBundleCdnAddress()
    {
        return bundleCdnAddress;
    }

    public string GetNoticeCdnAddress()
    {
        return noticeCdnAddress;
    }

    public string GetMarketUrl()
    {
        return marketUrl;
    }
    #endregion

    #region FRIEND

    public virtual void LoadInvitableFriend(OnCompleteDelegate callback, ErrorDelegate errorCallback)
    {
    }

    public virtual void LoadGameFriend(OnCompleteDelegate callback, ErrorDelegate errorCallback)
    {
    }

    public virtual void SendLinkMessage(LinkMessageType requestType, string receiverId, Dictionary<string, string> metaInfo, OnCompleteDelegate complete, ErrorDelegate error)
    {
    }

    public virtual bool CanInviteFriend(string gameId)
    {
        return false;
    }

    public virtual bool CanSendMessageFriend(string gameId, LinkMessageType type)
    {
        return false;
    }

    public virtual void SendMessageComplete(string gameId, LinkMessageType type)
    {
    }

    /// <summary>
    /// The base returns an empty string for every friend and message type.
    /// </summary>
    protected virtual string FriendPrefKey(string gameId, LinkMessageType type)
    {
        return string.Empty;
    }

    public virtual void InviteFriendComplete(string gameId)
    {
    }

    /// <summary>
    /// Linear search that returns the first friend whose uuid matches, or null.
    /// </summary>
    public SdkFriend GetInvitableFriend(string uuid)
    {
        if (invitableFriends != null)
        {
            return invitableFriends.Find(m => m.uuid == uuid);
        }

        return null;
    }

    /// <summary>
    /// Returns null rather than an empty list when there are no invitable friends or none passes
    /// CanInviteFriend, so with the base CanInviteFriend it always returns null. Example: five
    /// friends where indices 0, 2 and 4 pass and requireCount is 2; if the shuffle gives [4,0,2],
    /// friends 4 and 0 are returned. A requireCount of zero or less yields an empty list.
    /// </summary>
    public List<SdkFriend> GetRandomInvitableFriends(int requireCount)
    {
        if (invitableFriends == null || invitableFriends.Count == 0)
        {
            return null;
        }

        List<int> friendIndexes = new List<int>();
        for (int i = 0; i < invitableFriends.Count; i++)
        {
            if (CanInviteFriend(invitableFriends[i].uuid))
            {
                friendIndexes.Add(i);
            }
        }

        if (friendIndexes.Count == 0)
        {
            return null;
        }

        // Only the index list is shuffled, so invitableFriends itself keeps its order.
        friendIndexes.Shuffle();
        List<SdkFriend> randomList = new List<SdkFriend>();
        for (int i = 0; i < Mathf.Min(requireCount, friendIndexes.Count); i++)
        {
            randomList.Add(invitableFriends[friendIndexes[i]]);
        }

        return randomList;
    }

    /// <summary>
    /// The null check on gameId matters because Dictionary.ContainsKey throws on a null key.
    /// </summary>
    public SdkFriend GetGameSdkFriend(string gameId)
    {
        if (sdkFriends != null && gameId != null && sdkFriends.ContainsKey(gameId))
        {
            return sdkFriends[gameId];
        }

        return null;
    }

    /// <summary> 플랫폼 게임 친구 mid List 반환
    public List<string> GetFriendMids()
    {
        // Skips the user's own id and empty keys. After ClearUserCacheData, userId is "" and both
        // checks exclude the same key. The order follows dictionary enumeration.
        var mids = new List<string>();
        if(sdkFriends != null && sdkFriends.Count > 0)
        {
            foreach(var mid in sdkFriends.Keys)
            {
                if (mid == userId || mid == string.Empty) continue;
                mids.Add(mid);
            }
        }
        return mids;
    }
    #endregion

    #region Leaderboard

    /// <summary>
    /// Returns null for an unknown id; a null id throws from the dictionary.
    /// </summary>
    public SdkLeaderboard GetLeaderboard(string leaderboardId)
    {
        if (leaderboards.ContainsKey(leaderboardId))
            return leaderboards[leaderboardId];

        return null;
    }

    public virtual int GetMyLeaderboardScore(string leaderboardId)
    {
        return 0;
    }

    public virtual int GetMyLeaderboardRank(string leaderboardId)
    {
        return 0;
    }

    public virtual void LoadLeaderboardRank(string leaderboardId, int beginRank, int endRank, OnCompleteDelegate complete, ErrorDelegate error)
    {
    }

    /// <summary>
    /// Only the two stage-location boards are re-sorted and re-ranked, in place, so the caller's
    /// list is changed too. Other boards keep the order and ranks they were given. An existing
    /// entry is replaced by a fresh ValvadorLeaderboard.
    /// </summary>
    public void SetLeaderboard(string leaderboardId, List<Ranking> rankings)
    {
        if (leaderboardId == "stage_location_rank" ||
            leaderboardId == "stage_location_last_rank")
        {
            SortAndRefreshRank(rankings);
        }

        if (!leaderboards.ContainsKey(leaderboardId))
        {
            leaderboards.Add(leaderboardId, new ValvadorLeaderboard(rankings));
        }
        else
        {
            leaderboards[leaderboardId] = new ValvadorLeaderboard(rankings);
        }
    }

    /// <summary>
    /// Uses competition ranking: tied scores share a rank and the next distinct score skips ahead.
    /// Example: scores 100, 80, 80, 50 give sameRankCount 0, 0, 1, 0 and ranks 1, 2, 2, 4.
    /// </summary>
    void SortAndRefreshRank(List<Ranking> rankings)
    {
        rankings.Sort(RankComparison);

        int sameRankCount = 0;
        int beforeScore = 0;
        for (int i = 0; i < rankings.Count; i++)
        {
            // Testing i == 0 keeps a first entry with score 0 from being treated as a tie with the
            // initial beforeScore.
            if (i == 0 || rankings[i].score != beforeScore)
            {
                sameRankCount = 0;
            }
            else
            {
                sameRankCount++;
            }
            rankings[i].rank = (i + 1) - sameRankCount;

            beforeScore = rankings[i].score;
        }
    }

    /// <summary>
    /// Sorts by score from highest to lowest. Equal scores order by nickname in ordinal ascending
    /// order when both entries have a gameFriend, so "A" comes before "B". Otherwise it returns 0,
    /// and since List.Sort is unstable such ties may end up in any order.
    /// </summary>
    public static int RankComparison(Ranking r1, Ranking r2)
    {
        if (r1.score < r2.score) return 1;
        else if (r1.score == r2.score)
        {
            if (r1.gameFriend != null && r2.gameFriend != null)
            {
                return String.Compare(r1.gameFriend.nickname, r2.gameFriend.nickname, StringComparison.Ordinal);
            }
            else
                return 0;
        }
        else return -1;
    }
    #endregion

    /// <summary>
    /// Both CBT members are fixed to false in this class.
    /// </summary>
    public bool WarningContentsInCBT()
    {
        return false;
    }

    public bool IsCBT
    {
        get
        {
            return false;
        }
    }

    public virtual void OpenWebView(string url, System.Action callback)
    {
    }
}
