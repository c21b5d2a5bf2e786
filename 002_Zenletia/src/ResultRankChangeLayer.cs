/*
 * Shows the rank change after a stage: two profiles, two stage sprites that swap heights, rank
 * labels and two idle pets, plus an optional share that posts a rank-up message. Initialize takes
 * the GameResult and a close callback, runs Init to find the UI parts and read the leaderboard,
 * then starts AnimateStageScale. That coroutine ends by showing the rank labels and starting the
 * looping tweens. OnClickShare opens a confirm popup whose callback is ShareConfirm, and every
 * share path ends in Close. Close clears result.rankupTarget and then invokes the stored callback.
 */
using UnityEngine;
using System.Collections;
using Zenletia.Support;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Common;

public class ResultRankChangeLayer : WindowBase
{
    /// <summary>
    /// Set only by Initialize; Init, sharing and Close all read it.
    /// </summary>
    GameResult result;
    /// <summary>
    /// The friend whose rank was passed, copied from result.rankupTarget in Init; sharing sends to
    /// this friend's mid.
    /// </summary>
    GameFriend friend;

    // 캐릭터 보여주기용.
    Friend friendPetMine;
    Friend friendPetFriends;

    RankProfileUI myProfileUI;
    RankProfileUI friendProfileUI;

    UISprite myStageSprite;
    UISprite friendStageSprite;

    UILabel myRankLabel;
    UILabel friendRankLabel;

    /// <summary>
    /// This player's rank on the current stage's leaderboard; the friend's label and the shared
    /// rank both use myRank + 1.
    /// </summary>
    int myRank;

    public AnimationCurve stageAnimationCurve;
    /// <summary>
    /// Elapsed time of the stage scale animation; it is never reset, so the animation plays once
    /// per instance.
    /// </summary>
    float animTime = 0f;
    readonly float animationMaxTime = 1f;

    System.Action CloseAction;

    /// <summary>
    /// Expects exactly two params, the GameResult and then the close Action; any other count only
    /// logs an error, but the layer is still shown and animated.
    /// </summary>
    public override void Initialize(params object[] param)
    {
        if (param.Length == 2)
        {
            this.result = (GameResult)param[0];
            this.CloseAction = (System.Action)param[1];

            Init();
        }
        else
        {
            Zentazo.Logger.LogError("Wrong Param");
        }

        base.Initialize(param);

        Show(null, true);
        SoundManager.instance.PlaySound("se_rank_change");

        // Started by name, so StopCoroutine("AnimateStageScale") can stop it.
        StartCoroutine("AnimateStageScale");
    }

    private void Init()
    {
        myProfileUI = transform.Find("RankProfileMine").GetComponent<RankProfileUI>();
        friendProfileUI = transform.Find("RankProfileFriend").GetComponent<RankProfileUI>();

        myStageSprite = transform.Find("RankStageMineSprite").GetComponent<UISprite>();
        friendStageSprite = transform.Find("RankStageFriendSprite").GetComponent<UISprite>();

        myRankLabel = transform.Find("MyRankLabel").GetComponent<UILabel>();
        friendRankLabel = transform.Find("FriendRankLabel").GetComponent<UILabel>();

        // Both the leaderboard and myRank come from the key built from the current SharedData
        // stage, so they always refer to the stage shown in the title.
        SdkLeaderboard leaderboard = SdkManager.instance.GetLeaderboard(Constant.LEADERBOARD_STAGE_SCORE_RANK(SharedData.instance.stage));
        myRank = SdkManager.instance.GetMyLeaderboardRank(Constant.LEADERBOARD_STAGE_SCORE_RANK(SharedData.instance.stage));

        // Without a result, a leaderboard or a rank-up target there is nothing to compare, so the
        // layer closes before any profile is filled in.
        if (result == null || leaderboard == null || leaderboard.rankInfoes == null || result.rankupTarget == null)
        {
            Close();
            return;
        }

        transform.Find("Title/StageNumBgSprite/StageNumLabel").GetComponent<UILabel>().text = SharedData.instance.stage.ToString();

        transform.Find("ShareButton/AmountLabel").GetComponent<UILabel>().text = result.companionShareRewardCoin.ToString();

        friend = result.rankupTarget;
        transform.Find("ShareButton").gameObject.SetActive(friend != null);

        myProfileUI.InitializeMine(result.score);
        // The friend's score is taken from their leaderboard entry matched by mid; a friend with
        // no entry shows 0.
        friendProfileUI.Initialize(friend, (leaderboard.rankInfoes.Exists(m => m.mid == friend.mid)) ? leaderboard.rankInfoes.Find(m => m.mid == friend.mid).score : 0);

        CreateFriendCharacter();
    }

    IEnumerator AnimateStageScale()
    {
        // The curve is sampled at the time fraction; at a curve value of 0.5 both heights reach 96
        // + 0.5 × 86 = 139, so the sprites cross at the midpoint, and FloorToInt keeps heights
        // whole.
        while (animTime < animationMaxTime)
        {
            myStageSprite.height = Mathf.FloorToInt(Mathf.Lerp(96, 182, stageAnimationCurve.Evaluate(animTime / animationMaxTime)));
            friendStageSprite.height = Mathf.FloorToInt(Mathf.Lerp(182, 96, stageAnimationCurve.Evaluate(animTime / animationMaxTime)));

            animTime += Time.deltaTime;
            yield return null;
        }

        myRankLabel.text = myRank.ToString();
        // The friend's label shows one place below this player; without a friend it shows "LB"
        // instead.
        friendRankLabel.text = (friend != null) ? (myRank + 1).ToString() : "LB";
        myRankLabel.gameObject.SetActive(true);
        friendRankLabel.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.5f);
        
        PlayTweenScaleLoop();
    }

    private void PlayTweenScaleLoop()
    {
        List<TweenScale> tweens = new List<TweenScale>();
        // The label can hold several TweenScale components, and only the one in tween group 1 is
        // played here.
        myRankLabel.GetComponents<TweenScale>(tweens);
        TweenScale tween = tweens.Find(m => m.tweenGroup == 1);
        tween.PlayForward();

        transform.Find("ArrowMineSprite/ArrowSprite").GetComponent<TweenPosition>().PlayForward();
        transform.Find("ArrowFriendSprite/ArrowSprite").GetComponent<TweenPosition>().PlayForward();
        myProfileUI.GetComponent<TweenScale>().PlayForward();
    }

    private void ShareConfirm()
    {
        // Returns at once when WarningContentsInCBT returns true, so nothing is sent and the layer
        // stays open.
        if (SdkManager.instance.WarningContentsInCBT()) { return; }

        Dictionary<string, string> msgParams = new Dictionary<string, string>()
	    {
		    {"sender_nick", SdkManager.instance.GetUserNickname()},
		    {"sender_name", SdkManager.instance.GetUserNickname()},
		    {"stage_no", SharedData.instance.stage.ToString()},
	    };

        // The send is recorded with SendMessageComplete before the message goes out, so it is
        // recorded even if the send then fails.
        if (SdkManager.instance.CanSendMessageFriend(friend.mid, SdkManager.LinkMessageType.RANK_UP))
        {
            SdkManager.instance.SendMessageComplete(friend.mid, SdkManager.LinkMessageType.RANK_UP);
            System.Collections.Hashtable ht = new System.Collections.Hashtable();
            ht.Add("stageNum", SharedData.instance.stage);
            ht.Add("score", result.score);
            ht.Add("rank", myRank + 1);

            SdkManager.instance.SendLinkMessage(SdkManager.LinkMessageType.RANK_UP,
                friend.mid, msgParams,
                () => {

                    // The success and failure callbacks share the same Hashtable, and each adds
                    // "sendSuccess" just once, before reporting the share to the server.
                    ht.Add("sendSuccess", true);
                        
                    ApiRequest.ShareRankUp(ht).Call(
                        (a) =>
                        {
                            ShareRankUpTimelineSuccess();
                        });;
                },
                (status, message) =>
                {
                    // Only these three status codes are reported to the server and then close the
                    // layer; any other failure leaves the layer open.
                    if (status == "-502" || status == "-103" || status == "-530")
                    {
                        ht.Add("sendSuccess", false);
                        
                        ApiRequest.ShareRankUp(ht).Call(
                            (a) =>
                            {
                                Close();
                            });
                    }
                });
        }
        else if (friend != null && friend.messageBlocked)
        {
            SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE
                ,"카카오톡 메시지 수신을\n거부한 친구입니다."
                , UIWidget.Pivot.Center
                , () =>
                {
                    Close();
                });
        }
        else
        {
            SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE
                , "지금은 메시지를 보낼 수 없어요."
                , UIWidget.Pivot.Center
                , () =>
                {
                    Close();
                });
        }
    }

    public void OnClickShare()
    {
        if (friend == null || string.IsNullOrEmpty(friend.mid))
        {
            Close();
            return;
        }

        // An empty or null nickname falls back to a fixed display name before DisplayNickname
        // formats it.
        string friendName = (friend.nickname == null || string.IsNullOrEmpty(friend.nickname)) ? "카카오" : friend.nickname;

        string desc = string.Format("[c][685739]랭킹역전 소식을 [d97204]{0}[-]님에게\n카카오톡 메시지로 보내고\n{1} 콘 보상을 받을까요?"
            , ZenleTiaUtils.DisplayNickname(friendName)
            , result.rankupShareRewardCoin.ToString());

        // ShareConfirm runs only if the player accepts the popup.
        SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE
            , desc, UIWidget.Pivot.Center
            , ShareConfirm);
    }

    void ShareRankUpTimelineSuccess()
    {
        SoundManager.instance.PlaySound("se_world_con");
        
        string friendName = (friend.nickname == null || string.IsNullOrEmpty(friend.nickname)) ? "카카오" : friend.nickname;

        string desc = string.Format("[c][685739][d97204]{0}[-]님에게\n카카오톡 메시지를 보내고\n{1} 콘을 받았어요!"
            , ZenleTiaUtils.DisplayNickname(friendName)
            , result.rankupShareRewardCoin.ToString());

        SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE
            , desc, UIWidget.Pivot.Center
            , () => { Close(); }
            , () => { Close(); });
    }

    public void Close()
    {
        // Both steps run only after the layer has been hidden: rankupTarget is cleared on the
        // shared result first, then the caller's callback runs.
        SceneManager.instance.HideLayer(delegate
        {
            if (result != null) result.rankupTarget = null;

            if (CloseAction != null)
            {
                CloseAction();
            }
        });
    }

    void CreateFriendCharacter()
    {
        // The player's own pet defaults to a random friend id and is replaced by the equipped
        // pet's friendId when there is one.
        string friendId = Friend.GetDefaultRandomFriendId();

        if (LineGameManager.instance.GetUser().GetEquipPet() != null
            && !string.IsNullOrEmpty(LineGameManager.instance.GetUser().GetEquipPet().friendId))
        {
            friendId = LineGameManager.instance.GetUser().GetEquipPet().friendId;
        }

        // This local named friend hides the field of the same name; it is set to null after being
        // stored so that it can be reused for the second pet.
        Friend friend = Friend.Create(friendId, transform.Find("FriendPetMine").gameObject);

        if (friend != null)
        {
            friend.Scale = 1.0f;
            friend.Noise = false;

            friend.SetSortingLayer(SortingLayerName);
            // Both pets are drawn five orders above the layer's highest sorting order, so they are
            // not covered by the layer's widgets.
            friend.SetSortingOrder(SortingOrderMax + 5);
            friendPetMine = friend;
            friend = null;
        }

        if (result.rankupTarget != null)
        {
            if (string.IsNullOrEmpty(result.rankupTarget.friendId))
            {
                friendId = Friend.GetDefaultRandomFriendId();
            }
            else
            {
                friendId = result.rankupTarget.friendId;
            }
        }
        else
        {
            friendId = Friend.GetDefaultRandomFriendId();
            // Without a rank-up target, the friend profile takes the name of the random pet,
            // looked up as Text.Pet.<id>.Name.
            friendProfileUI.SetNickname(I2.Loc.ScriptLocalization.Get(string.Format("Text.Pet.{0}.Name", friendId)));
        }

        friend = Friend.Create(friendId, transform.Find("FriendPetFriends").gameObject);

        if (friend != null)
        {
            friend.Scale = 1.0f;
            friend.Noise = false;

            friend.SetSortingLayer(SortingLayerName);
            friend.SetSortingOrder(SortingOrderMax + 5);
            friendPetFriends = friend;
        }

        // The two pets start acting 1 to 2 seconds after creation, each on its own timer, so they
        // do not move in step.
        Invoke("DoFriendActionMine", Random.Range(1f, 2f));
        Invoke("DoFriendActionFriend", Random.Range(1f, 2f));
    }

    void DoFriendActionMine()
    {
        if (friendPetMine != null)
        {
            friendPetMine.DoAction();

            // Each action schedules the next one 1 to 5 seconds later, and the chain ends only
            // when the pet is null.
            Invoke("DoFriendActionMine", Random.Range(1f, 5f));
        }
    }

    void DoFriendActionFriend()
    {
        if (friendPetFriends != null)
        {
            friendPetFriends.DoAction();
            Invoke("DoFriendActionFriend", Random.Range(1f, 5f));
        }
    }
}
