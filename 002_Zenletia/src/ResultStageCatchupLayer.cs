/*
 * Shows the screen that appears when a stage result has a catch-up target, and lets the player
 * message that target for a coin reward. Initialize takes a GameResult and a close callback, and
 * Init fills the labels, profiles and two pets. Once Show completes, InitSpine plays the
 * background animation, and its events reveal the hidden tweens. A confirmed share goes through
 * SendLinkMessage, reports the result to the server, and ends in Done or Close. Close hides the
 * layer, clears catchupTarget on the shared result, and then runs the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;

public class ResultStageCatchupLayer : WindowBase
{
    /// <summary>
    /// Set from the first Initialize parameter. Its catchupTarget feeds both profiles, the share
    /// message and the target's pet, and Close clears it.
    /// </summary>
    GameResult result = null;

    RankProfileUI myProfileUI = null;
    RankProfileUI friendProfileUI = null;

    Friend friendPetMine = null;
    Friend friendPetFriends = null;

    /// <summary>
    /// Set from the second Initialize parameter. It runs only after the layer has finished hiding.
    /// </summary>
    System.Action CloseAction = null;

    private Spine.Unity.SkeletonAnimation spineBgObject;

    /// <summary>
    /// Holds the Title, Bottom and BottomButton tweens. Index 0 (Title) is the one whose finish
    /// callback starts the stage badge burst.
    /// </summary>
    List<UITweener> openTweens = null;

    /// <summary>
    /// Copied from catchupTarget when sharing starts and read back by Done for the reward popup
    /// text.
    /// </summary>
    private string targetFriendNickname = null;

    public override void Initialize(params object[] param)
    {
        // Expects exactly a GameResult and then an Action, and the casts throw if the types
        // differ. Any other count logs an error and skips Init, so no UI references are set.
        if (param.Length == 2)
        {
            result = (GameResult)param[0];
            CloseAction = (System.Action)param[1];
            Init();
        }
        else
        {
            Zentazo.Logger.LogError("Wrong Param");    
        }

        base.Initialize(param);

        // The coroutine is started by name inside Show's callback, so the Spine animation begins
        // only once showing has completed.
        Show(() =>
        {
            StartCoroutine("InitSpine");
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_stage_overtake");
        }, false);
    }   
    
    private void Init()
    {
        // A missing result or target asks the layer to close.
        if (result == null || result.catchupTarget == null)
        {
            Close();
        }
        
        myProfileUI = transform.Find("Bottom/RankProfileMine").GetComponent<RankProfileUI>();
        friendProfileUI = transform.Find("Bottom/RankProfileFriend").GetComponent<RankProfileUI>();
        spineBgObject = transform.Find("SpineBgObject").GetComponent<Spine.Unity.SkeletonAnimation>();

        openTweens = new List<UITweener>();
        openTweens.Add(transform.Find("Title").GetComponent<UITweener>());
        openTweens.Add(transform.Find("Bottom").GetComponent<UITweener>());
        openTweens.Add(transform.Find("BottomButton").GetComponent<UITweener>());

        // The three groups stay hidden until SpineEventReceiver activates them and plays them
        // forward.
        for (int i = 0; i < openTweens.Count; i++)
        {
            openTweens[i].gameObject.SetActive(false);
        }

        transform.Find("Title/StageNumBgSprite/StageNumLabel").GetComponent<UILabel>().text = AlwaysOnMonoBehaviour<SharedData>.instance.stage.ToString();
        transform.Find("BottomButton/ShareButton/AmountLabel").GetComponent<UILabel>().text = result.companionShareRewardCoin.ToString();
        myProfileUI.InitializeMine(0);
        friendProfileUI.Initialize(result.catchupTarget, 0);

        CreateFriendCharacter();
    }

    IEnumerator InitSpine() 
    {
        // The skeleton's state can still be null before the component initializes, so this polls
        // once per frame before subscribing.
        while (spineBgObject.state == null)
        {
            yield return null;
        }
        spineBgObject.state.Event += SpineEventReceiver;
        
        // Plays track 0 once, without looping. Its events arrive in SpineEventReceiver.
        spineBgObject.state.SetAnimation(0, "animation", false); 
    }

    private void SpineEventReceiver(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        Zentazo.Logger.LogError(e.Data.Name);

        // The four names, including the combined one, all run the same reveal. Each matching event
        // repeats it and adds another finish callback to the title tween. Other names are only
        // logged.
        switch (e.Data.Name)
        {
            case "text":
            case "sfx":
            case "button_on":
            case "text,sfx,button_on":
                for (int i = 0; i < openTweens.Count; i++)
                {
                    openTweens[i].gameObject.SetActive(true);
                    openTweens[i].PlayForward();
                }

                transform.Find("StarParticleLeft").GetComponent<ParticleSystem>().Play();
                transform.Find("StarParticleRight").GetComponent<ParticleSystem>().Play();

                // When the title tween finishes, a copy of the stage badge is placed over the
                // original with its copied tweens disabled. The copy scales from 1 to 1.5 while
                // its alpha fades from 1 to 0 over 0.3 seconds.
                openTweens[0].AddOnFinished(() =>
                {
                    GameObject stageNumBg = NGUITools.AddChild(transform.Find("Title").gameObject, transform.Find("Title/StageNumBgSprite").gameObject);
                    stageNumBg.transform.position = transform.Find("Title/StageNumBgSprite").position;

                    UITweener[] tweeners = stageNumBg.GetComponentsInChildren<UITweener>();
                    foreach (var tweener in tweeners)
                    {
                        tweener.enabled = false;
                    }

                    var cScale = stageNumBg.AddComponent<TweenScale>();
                    cScale.from = new Vector3(1f, 1f, 1f);
                    cScale.to = new Vector3(1.5f, 1.5f, 1f);
                    cScale.duration = 0.3f;

                    var cAlpha = stageNumBg.AddComponent<TweenAlpha>();
                    cAlpha.from = 1f;
                    cAlpha.to = 0f;
                    cAlpha.duration = 0.3f;

                    cScale.PlayForward();
                    cAlpha.PlayForward();

                    // Plays the player's profile scale tween and the original badge's scale tween
                    // at the same moment as the copy's burst.
                    myProfileUI.GetComponent<TweenScale>().PlayForward();

                    transform.Find("Title/StageNumBgSprite").GetComponent<TweenScale>().PlayForward();
                });
                break;
        }
    }

    public void OnClickShare()
    {
		targetFriendNickname = result.catchupTarget.nickname;
        string content = string.Format("[c][685739][d97204]{0}[-]님에게\n카카오톡 메시지를 보내고\n{1} 콘 보상을 받을까요?", ZenleTiaUtils.DisplayNickname(result.catchupTarget.nickname, 0), result.companionShareRewardCoin);

        // On confirm, the CBT check can end the flow early. Otherwise the message is sent. Cancel
        // is given no action.
        SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, content, UIWidget.Pivot.Center,
            () =>
            {  
                if (SdkManager.instance.WarningContentsInCBT()) // CBT 체크
                {
                    return;
                }

                SendLinkMessage();
            }, 
            null);
    }

    private void SendLinkMessage()
    {
        // Both sender fields use the user's nickname. stage_no is the shared stage plus one, while
        // the server payload below sends the stage as is: stage 12 becomes "13" in the message and
        // 12 in the payload.
        var param = new Dictionary<string, string>
        {
            { "sender_nick", SdkManager.instance.GetUserNickname() },
            { "sender_name", SdkManager.instance.GetUserNickname() },
            { "stage_no", (AlwaysOnMonoBehaviour<SharedData>.instance.stage + 1).ToString() }
        };
              
        // SendMessageComplete is recorded for this target before the send starts, so it is
        // recorded whether or not the send succeeds.
        if (SdkManager.instance.CanSendMessageFriend(result.catchupTarget.mid, SdkManager.LinkMessageType.STAGE_CATCHUP))
        {
            SdkManager.instance.SendMessageComplete(result.catchupTarget.mid, SdkManager.LinkMessageType.STAGE_CATCHUP);

            Hashtable ht = new Hashtable();
            ht.Add("stageNum", AlwaysOnMonoBehaviour<SharedData>.instance.stage);

            SdkManager.instance.SendLinkMessage(SdkManager.LinkMessageType.STAGE_CATCHUP,
                result.catchupTarget.mid,
                param,
                () =>
                {
                    // A successful send reports sendSuccess true. If the server call succeeds, the
                    // reward popup appears; if it fails, the layer closes.
                    ht.Add("sendSuccess", true);

                    ApiRequest.ShareCatchupStage(ht).Call((data) =>
                    {
                        Done();
                    },
                    (error) =>
                    {
                        Close();
                    });
                },
                (status, message) =>
                {
                    // Only these three statuses report sendSuccess false and still reach Done on
                    // server success. Any other failure status returns here with no popup, no
                    // close and no report.
                    if (status == "-502" || status == "-103" || status == "-530")
                    {
                        ht.Add("sendSuccess", false);   // 메시지 전송 하지 못한 경우

                        ApiRequest.ShareCatchupStage(ht).Call((data) =>
                        {
                            Done();
                        },
                        (error) =>
                        {
                            Close();
                        });
                    }
                });
        }
        else
        { 
            // Sending is not allowed here. A friend flagged messageBlocked gets a specific notice,
            // and everyone else gets a general one; confirming either popup closes the layer.
            SdkFriend sdkFriend = SdkManager.instance.GetGameSdkFriend(result.catchupTarget.mid);

            if (sdkFriend != null && sdkFriend.messageBlocked)
            {
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, "카카오톡 메시지 수신을\n거부한 친구입니다.", UIWidget.Pivot.Center,
                () => {         
                    Close();
                },
                null);
            }
            else
            {
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, "지금은 메시지를 보낼 수 없어요.", UIWidget.Pivot.Center,
                () =>
                {
                    Close();
                },
                null);
            }
        }
    }

    private void Done()
    {
        // Plays the reward sound, then shows the stored nickname and the reward coin amount. Both
        // popup callbacks close the layer.
        AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_world_con");

        string content = string.Format("[c][685739][d97204]{0}[-]님에게\n 카카오톡 메시지를 보내고\n{1} 콘을 받았어요!", ZenleTiaUtils.DisplayNickname(targetFriendNickname, 0), result.companionShareRewardCoin.ToString());

        SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, content, UIWidget.Pivot.Center,
        () => {
            Close();
        },
        () =>
        {
            Close();
        });
    }

    public void Close()
    {
        // The target is cleared only after hiding finishes, and just before CloseAction runs, so
        // the caller sees a result with no catchupTarget.
        SceneManager.instance.HideLayer(() =>
        {
            if (result != null) result.catchupTarget = null;

            if (CloseAction != null)
            {
                CloseAction();
            }
        });
    }

    private void CreateFriendCharacter()
    {
        // The player's pet uses the equipped pet's friendId when present and non-empty, and
        // otherwise a default random id.
        string id = Friend.GetDefaultRandomFriendId();
        if (Zenletia.Support.LineGameManager.instance.GetUser().GetEquipPet() != null && !string.IsNullOrEmpty(Zenletia.Support.LineGameManager.instance.GetUser().GetEquipPet().friendId))
        {
            id = Zenletia.Support.LineGameManager.instance.GetUser().GetEquipPet().friendId;
        }

        Friend friend = Friend.Create(id, transform.Find("Bottom/FriendPetMine").gameObject, null);
        
        if (friend != null)
        {
            // The player's pet is shrunk to 0.7 and noise is turned off. It is drawn on the
            // layer's sorting layer, five orders above its highest order, so it stays above the
            // layer's widgets.
            friend.Scale = .7f;
            friend.Noise = false;
            friend.SetSortingLayer(SortingLayerName);
            friend.SetSortingOrder(SortingOrderMax + 5);

            friendPetMine = friend;
            friend = null;
        }

        // The target's pet uses its friendId, or a random default when that is empty. With no
        // target at all, the random pet's localized name replaces the friend nickname.
        if (result.catchupTarget != null)
        {
            if (string.IsNullOrEmpty(result.catchupTarget.friendId))
            {
                id = Friend.GetDefaultRandomFriendId();
            }
            else
            {
                id = result.catchupTarget.friendId;
            }
        }
        else
        {
            id = Friend.GetDefaultRandomFriendId();
            friendProfileUI.SetNickname(I2.Loc.ScriptLocalization.Get(string.Format("Text.Pet.{0}.Name", id)));
        }

        friend = Friend.Create(id, transform.Find("Bottom/FriendPetFriends").gameObject, null);
        if (friend != null)
        {
            // Gets the same scale, noise and sorting settings as the player's pet.
            friend.Scale = .7f;
            friend.Noise = false;
            friend.SetSortingLayer(SortingLayerName);
            friend.SetSortingOrder(SortingOrderMax + 5);

            friendPetFriends = friend;
        }

        // Each pet first acts after a separate random delay of 1 to 2 seconds.
        Invoke("DoFriendActionMine", Random.Range(1f, 2f));
        Invoke("DoFriendActionFriend", Random.Range(1f, 2f));
    }

    private void DoFriendActionMine()
    {
        // While the pet exists, this acts and reschedules itself 1 to 5 seconds later. A null pet
        // ends the loop.
        if (friendPetMine != null)
        {
            friendPetMine.DoAction(0f);
            Invoke("DoFriendActionMine", Random.Range(1f, 5f));
        }
    }

    private void DoFriendActionFriend()
    {
        // Runs the same self-rescheduling loop for the target's pet.
        if (friendPetFriends != null)
        {
            friendPetFriends.DoAction(0f);
            Invoke("DoFriendActionFriend", Random.Range(1f, 5f));
        }
    }
}
