/*
 * Runs the intro scene's login sequence, from the first frame to the World scene. Start plays the
 * logo animation, resets cached data and initializes the SDK. Its success callback checks the game
 * service. From there it either continues an automatic SDK login through profile and friend
 * loading, or shows the login buttons for a manual or guest choice. Each successful path meets at
 * GameServerLogin, whose result fills SharedData; then assets are downloaded, notice images are
 * requested, invitable friends are loaded and the World scene is entered. Failures end in
 * SetManualLogin or in a popup that reloads the Intro scene, while processCommentHead and
 * loadingDot drive the animated status label.
 */
using BestHTTP;
using System;
using System.Collections;
using System.Collections.Generic;
using TnkAd;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;
using Logger = Zentazo.Logger;

public class IntroManager : MonoBehaviour
{
    /// <summary>
    /// Download layer, hidden in Start; CheckAssetUpdate uses it to fetch the expired bundles.
    /// </summary>
    public ResourceDownloadLayer resourceDownloadLayer;
    /// <summary>
    /// Parent container that is toggled to block or allow input; loginButton and guestLoginButton
    /// are the individual choices inside it.
    /// </summary>
    public GameObject loginButtons;
    public GameObject loginButton;
    public GameObject guestLoginButton;
    /// <summary>
    /// Status text that LoopLoadingDot builds from processCommentHead plus the animated dots.
    /// </summary>
    public UILabel processCommentLabel;

    GameObject logoObject;

    GameObject i2Languages;

    //게스트 가능여부
    bool guestEnabled = false;

    //자동로그인여부
    bool autoLogin = false;


    /// <summary>
    /// noticeTotalCount is the number of notice images still expected and noticeLoadCount is the
    /// number stored so far; LoadWebImage hands noticeImage to SharedData once the two match.
    /// </summary>
    int noticeTotalCount = 0;
    int noticeLoadCount = 0;
    Dictionary<string, Texture2D> noticeImage = new Dictionary<string, Texture2D>();

    /// <summary>
    /// sdkFailCount is static, so it survives each reload of the Intro scene after an SDK error;
    /// SdkError quits the app once it reaches MaxSdkFailCount.
    /// </summary>
    static readonly int MaxSdkFailCount = 4;
    public static int sdkFailCount = 0;

    private string loadingDot = string.Empty;
    private string processCommentHead;

    /// <summary>
    /// True from the moment OnPressLogin hands off to the SDK until the SDK callback or
    /// SetManualLogin clears it; OnApplicationPause reads it to detect a return from an external
    /// login screen.
    /// </summary>
    private bool processExternalLogin = false;

    /// <summary>
    /// Start is a coroutine so it can wait for the logo animation before running the rest of the
    /// setup.
    /// </summary>
    IEnumerator Start()
    {
        Transform logo = transform.FindChild("Logo/spine");
        if (logo != null)
        {
            Spine.Unity.SkeletonAnimation spine = logo.GetComponent<Spine.Unity.SkeletonAnimation>();
            if (spine)
            {
                // The skeleton's animation state may still be null on the first frames, so wait
                // frame by frame before queuing anything on it.
                while (spine.state == null)
                {
                    yield return null;
                }

                Spine.ExposedList<Spine.Animation> animations = spine.skeletonDataAsset.GetAnimationStateData().SkeletonData.Animations;
                // The first animation replaces whatever plays on track 0 and each later one is
                // queued after it; only an animation named "loop" repeats, so a list of [intro,
                // loop] plays intro once and then loops.
                for (int i = 0; i < animations.Count; i++)
                {
                    if (i == 0)
                    {
                        spine.state.SetAnimation(0, animations.Items[i].Name, false);
                    }
                    else
                    {
                        spine.state.AddAnimation(0, animations.Items[i].Name, animations.Items[i].Name == "loop", 0f);
                    }
                }
            }
        }

        AlwaysOnMonoBehaviour<SoundManager>.instance.PlayBGM("bgm_intro", true);

        SingletonGameobject<FriendsGameController>.instance.InitializeGame();

        TnkAd.Plugin.Instance.initInstance();

        resourceDownloadLayer.gameObject.SetActive(false);
        loginButton.SetActive(false);
        guestLoginButton.SetActive(false);
        processCommentLabel.gameObject.SetActive(true);

        SceneManager.instance.HideLoading();

        // Country and language are fixed to KR/ko rather than read from the device, and the
        // LANGUAGE preference set below matches them.
        AlwaysOnMonoBehaviour<SharedData>.instance.deviceCountry = "KR";
        AlwaysOnMonoBehaviour<SharedData>.instance.deviceLanguage = "ko";

        Localization.localizationHasBeenSet = false;

        // Cached pet metas and the treasure book list are dropped so data from an earlier session
        // is not reused after the Intro scene is entered again.
        if (PetInspector.instance != null && PetInspector.instance.petMetas != null)
        {
            PetInspector.instance.petMetas = null;
        }

        if (TreasureInspector.instance != null && TreasureInspector.instance.treasureBookList != null)
        {
            TreasureInspector.instance.treasureBookList = null;
        }

        PlayerPrefs.SetString("LANGUAGE", SystemLanguage.Korean.ToString());
        PlayerPrefs.Save();

        // Marks login as in progress; OnApplicationPause only reacts while this is set, and
        // SetManualLogin, the error handlers and GotoWorldScene clear it again.
        SceneManager.instance.SetIsProcessLogin();

        // authorized tells whether the SDK already holds a logged-in user; it is stored in
        // autoLogin and read by CheckAutoLogin after the service check succeeds. An init failure
        // goes straight to SdkError.
        SdkManager.instance.InitializeSdk(
            (bool authorized) =>
            {
                SdkManager.instance.InitGameInfo();

                Logger.LogWarning("[Dev]start success // autoLogin : " + authorized.ToString());

                autoLogin = authorized;

                CallCheckGameService();
            },
            SdkError);

        LocalPushManager.ClearReceivedPush();
    }

    void CallCheckGameService()
    {
        // Started by name; the dot loop then runs for the life of this object.
        StartCoroutine("LoopLoadingDot");
        processCommentHead = "Verifying";
        processCommentLabel.gameObject.SetActive(true);
        SceneManager.instance.ShowLoading();

        // A failed service check goes to CheckServiceError, which reloads the scene without
        // counting toward sdkFailCount.
        ApiRequest.CheckService().Call(CheckGameServerUpdate, e => CheckServiceError(e));
    }

    void CheckGameServerUpdate(Result result)
    {
        AlwaysOnMonoBehaviour<SharedData>.instance.assetBundleInfos = result.assetBundleInfos;
        AlwaysOnMonoBehaviour<SharedData>.instance.introMovieVersion = result.introMovieVersion;

        // Guest login is offered only while SharedData reports the app in review and the platform
        // is not Android; SetManualLogin uses this flag to show or hide the guest button.
        guestEnabled = AlwaysOnMonoBehaviour<SharedData>.instance.appInReview && Application.platform != RuntimePlatform.Android;

        CheckAutoLogin();
    }

    void CheckAutoLogin()
    {
        Logger.LogWarning("Try To Check Auto Login : " + autoLogin.ToString());
        // A user already authorized by the SDK skips the buttons and goes straight to the profile
        // and friend steps.
        if (autoLogin == true)
        {
            UpdateSdkUserProfile();
        }
        else
        {
            SetManualLogin();
        }
    }

    void LoadSdkFriend()
    {
        // Both outcomes continue to GameServerLogin, so a failed friend load only logs and never
        // stops the login.
        SdkManager.instance.LoadGameFriend(
            () =>
            {
                Logger.LogError("LoadGameFriend load Success");
                GameServerLogin();
            },
            (string status, string message) =>
            {
                Logger.LogError("LoadGameFriend fail" + status + " : " + message);
                GameServerLogin();
            });
    }

    void UpdateSdkUserProfile()
    {
        // First step for a logged-in SDK user, reached both from auto login and from a successful
        // manual login; a failure goes to SdkError.
        SdkManager.instance.UpdateUserProfile(LoadSdkFriend, SdkError);
    }

    void GameServerLogin()
    {
        //게임서버에 로그인 시도
        Logger.LogWarning("Try To Game Server Login");

        loginButtons.SetActive(false);

        processCommentHead = "Verifying";
        processCommentLabel.gameObject.SetActive(true);
        SceneManager.instance.ShowLoading();
        SceneManager.instance.SetIsProcessLogin();

        Hashtable loginHash = new Hashtable();
        // Guests have no SDK token, so the device identifier fills both id fields and the token is
        // empty. SDK users must have a token, or the flow stops in SdkError with status "-222"
        // before any request is sent.
        if(LineGameManager.instance.GetIsGuest())
        {
            loginHash.Add("accessToken", string.Empty);
            loginHash.Add("mid", SystemInfo.deviceUniqueIdentifier);
            loginHash.Add("kakaoId", SystemInfo.deviceUniqueIdentifier);
        }
        else 
        {
            if (string.IsNullOrEmpty(SdkManager.instance.GetAccessToken()))
            {
                SdkError("-222", "Valrinor AccessToken is null");
                return;
            }
            loginHash.Add("accessToken", SdkManager.instance.GetAccessToken());
            loginHash.Add("mid", SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID));
            loginHash.Add("kakaoId", SdkManager.instance.GetUserID(SdkManager.UserIdType.KAKAO_GAME_ID));
            loginHash.Add("friendMids", SdkManager.instance.GetFriendMids());

            Logger.LogWarning(
                string.Format("Token : {0}\nValrinor Id : {1}\nKakao mId : {2}", 
                "(hidden)",
                SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID),
                SdkManager.instance.GetUserID(SdkManager.UserIdType.KAKAO_GAME_ID)));
        }

        // Passes the SDK user id to the platform plugin on Android or iOS; any exception is
        // swallowed so a plugin problem cannot block login.
        if (LineGameManager.instance.GetIsGuest() == false)
        {
            try
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.setUserId(SdkManager.instance.GetUserID(SdkManager.UserIdType.KAKAO_GAME_ID));
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    IgaworksCorePluginIOS.SetUserId(SdkManager.instance.GetUserID(SdkManager.UserIdType.KAKAO_GAME_ID));

                }
            }
            catch
            {

            }
        }


        //go api/service/login
        ApiRequest.Login(loginHash).Call(
            result =>
            {
                Logger.LogWarning("[Dev]success login");

                // Server results are copied into SharedData for later scenes before the asset
                // check begins.
                AlwaysOnMonoBehaviour<SharedData>.instance.events = result.events;
                AlwaysOnMonoBehaviour<SharedData>.instance.todayFirstLogin = result.todayFirstLogin;

                AlwaysOnMonoBehaviour<SharedData>.instance.inappProductIds = result.inappProductIds;

                if (result.tutorials != null)
                {
                    Dictionary<int, TutorialType> tutorials = AlwaysOnMonoBehaviour<SharedData>.instance.Tutorials;
                    if (tutorials != null)
                    {
                        // Each entry maps a TutorialType name to an int key and is added only when
                        // neither the key nor the type is already recorded, so existing entries
                        // win. For example, an entry named after a TutorialType with value 3 adds
                        // key 3 only if both are new. Names that are not valid TutorialType values
                        // make Enum.Parse throw and are skipped by the empty catch.
                        foreach (KeyValuePair<string, int> pair in result.tutorials)
                        {
                            try
                            {
                                TutorialType type = (TutorialType)Enum.Parse(typeof(TutorialType), pair.Key);

                                if (tutorials.ContainsKey(pair.Value) == false && !tutorials.ContainsValue(type))
                                {
                                    tutorials.Add(pair.Value, type);
                                }
                            }
                            catch
                            {
                                
                            }
                        }
                    }
                }

                ZenleTiaUtils.ArrangeDontShowNotice();

                AlwaysOnMonoBehaviour<SharedData>.instance.bannerNotices = result.bannerNotice;

                AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices = result.fullNotice;
                AlwaysOnMonoBehaviour<SharedData>.instance.fullNoticeUrl = result.fullNoticeUrl;

                AlwaysOnMonoBehaviour<SharedData>.instance.giftPopup = result.giftPopup;

                // 로그인 할 때 게스트인 사람은 Prefs에게 기억하도록 한다.
                
                if (LineGameManager.instance.GetIsGuest() == true)
                {
                    // A guest login stores the device id under this key; a non-guest login removes
                    // the key.
                    PlayerPrefs.SetString("ZENLETIA_KAKAO_GUEST", SystemInfo.deviceUniqueIdentifier);
                }
                else
                {
                    PlayerPrefs.DeleteKey("ZENLETIA_KAKAO_GUEST");
                }

                // 일회성 JoyImage 표시 여부
                PlayerPrefs.SetInt("REVISIT_USER2", 1);

                // One Save commits the guest key and the revisit flag together.
                PlayerPrefs.Save();

                if (result.localPushes != null && result.localPushes.Count > 0)
                {
                    // Each notification from the server is scheduled locally, using the LocalPush
                    // alert type as its id.
                    foreach (LocalPushManager.LocalPushInfo info in result.localPushes)
                    {
                        LocalPushManager.AddLocalNotification((int)AlertType.LocalPush, info.title, info.body, info.sendAt);
                    }
                }

                // Only a successful login moves on to the asset check.
                CheckAssetUpdate();
            }
        , (ApiErrorType type) =>
        {
            UnityEngine.Debug.LogError("[Dev]fail login : " + type.ToString());
            // A deferred withdrawal asks whether to cancel it. OK runs CancelUnregist, which logs
            // in again on success; the other choice logs out of the SDK and returns to manual
            // login.
            if (type == ApiErrorType.WITHDRAWAL_DEFERRED)
            {
                string message = "탈퇴 처리 중인 상태입니다.\n탈퇴를 취소하시겠습니까?";
                var popup = SceneManager.instance.ShowPopup(
                    PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, message, UIWidget.Pivot.Center,
                    delegate
                    {
                        CancelUnregist();
                    },
                    () =>
                    {
                        SdkManager.instance.Logout(
                            () =>
                            {
                                LineGameManager.instance.ClearUser();
                            },
                            null
                            );
                        // SetManualLogin runs immediately rather than waiting for the logout
                        // callback, and Logout has no failure callback.
                        SetManualLogin();
                    });
                // The button labels are renamed only when ShowPopup returned a PopupLayer.
                if (popup is PopupLayer) {
                    PopupLayer layer = popup as PopupLayer;
                    if (layer != null) {
                        layer.ChangeOkText("탈퇴취소").ChangeCancelText("아니오");
                    }
                }
            }
            else
            {
                // Any other login error logs out of the SDK, clears the stored user once logout
                // succeeds, and shows the login buttons.
                SdkManager.instance.Logout(
                    () =>
                    {
                        LineGameManager.instance.ClearUser();
                    },
                    null);
                SetManualLogin();
            }
        });
    }

    void CancelUnregist()
    {
        Hashtable hash = new Hashtable();

        // Guests have no SDK account, so there is nothing to cancel. Manual login is restored
        // instead.
        if (LineGameManager.instance.GetIsGuest() == true) { SetManualLogin(); return; }

        // The request identifies the account by SDK token and id; success retries GameServerLogin
        // and failure shows manual login.
        hash.Add("accessToken", SdkManager.instance.GetAccessToken());
        hash.Add("mid", SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID));

        ApiRequest.CancelQuit(hash).Call(result =>
        {
            GameServerLogin();
        }, (ApiErrorType type) =>
        {
            SetManualLogin();
        });
    }

    void CheckAssetUpdate()
    {
        // 라벨을 숨김
        processCommentLabel.gameObject.SetActive(false);
        // The label and loading overlay stay hidden during the download step; LoadNoticeImage
        // shows them again.
        SceneManager.instance.HideLoading();

        SingletonGameobject<AssetBundleManager>.instance.GetExpiredAssetBundleInfos(
            (List<AssetBundleInfo> result) =>
            {
                // Adds the checksum field of each expired bundle into needSpace and compares the
                // total with the free space reported by GetDiskSpace.
                if (result != null && result.Count > 0)
                {
                    long needSpace = 0;

                    foreach (AssetBundleInfo data in result)
                    {
                        needSpace += data.checksum;
                    }

                    if (needSpace > 0)
                    {
                        long avaliableSpace = GetDiskSpace();
                        Logger.LogError("babo" + avaliableSpace);
                        // The popup appears only when free space is known (above 1) and smaller
                        // than needSpace. For example, need 500 with 200 free shows the popup and
                        // reloads the scene, while -1 from GetDiskSpace lets the download proceed.
                        if (avaliableSpace > 1 && avaliableSpace < needSpace)
                        {
                            string message = "저장공간 용량을 확인해주세요.";
                            var popup = SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL,
                                                                        SceneManager.HidePrevLayerType.NONE,
                                                                        message,
                                                                        UIWidget.Pivot.Center, delegate
                                                                        {
                                                                            SceneManager.instance.GoToScene("Intro");
                                                                        });
                            return;
                        }
                    }
                }

                // result can be null or empty here and is passed through as it is; the completion
                // callback continues to LoadNoticeImage.
                resourceDownloadLayer.StartDownload(result, delegate
                {
                    LoadNoticeImage();
                });
            });
    }

    void LoadNoticeImage()
    {
        processCommentHead = "Now Loading";
        processCommentLabel.gameObject.SetActive(true);
        SceneManager.instance.ShowLoading();

        // Expected image count is one per full notice plus two per banner (title and content): 2
        // banners and 3 full notices give 7. fullNotices must already be non-null from the login
        // result.
        noticeTotalCount += AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices.Count;

        if (AlwaysOnMonoBehaviour<SharedData>.instance.bannerNotices != null)
        {
            noticeTotalCount += AlwaysOnMonoBehaviour<SharedData>.instance.bannerNotices.Count * 2;
            for (int i = 0; i < AlwaysOnMonoBehaviour<SharedData>.instance.bannerNotices.Count; i++)
            {
                LoadWebImage(AlwaysOnMonoBehaviour<SharedData>.instance.bannerNotices[i].titleTextureName);
                LoadWebImage(AlwaysOnMonoBehaviour<SharedData>.instance.bannerNotices[i].contentTextureName);
            }
        }

        for (int i = 0; i < AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices.Count; i++)
        {
            LoadWebImage(AlwaysOnMonoBehaviour<SharedData>.instance.fullNotices[i]);
        }

        // Images load in the background; the flow moves on to friends and the World scene without
        // waiting for them.
        LoadInvitableFriend();
    }

    void LoadWebImage(string noticeName)
    {
        new BestHTTP.HTTPRequest(new Uri(ZenleTiaUtils.GetLocalizeTextureName(noticeName)), HTTPMethods.Get, false, false,
        (originalRequest, response) =>
        {
            Logger.Log(string.Format("--- IntroObject LoadWebImage : {0}, {1}", noticeName, response != null && response.Data != null ? response.Data.Length : 0));
            // Each failed request and each duplicate name lowers noticeTotalCount, and each new
            // name raises noticeLoadCount; when the two meet, the dictionary moves to SharedData.
            // For example, with 3 expected and one failure the total becomes 2, and the dictionary
            // is published after two images load.
            if (response != null && response.IsSuccess)
            {
                Texture2D tempTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
                tempTexture.LoadImage(response.Data);

                if (noticeImage.ContainsKey(noticeName))
                {
                    noticeTotalCount -= 1;
                }
                else
                {
                    noticeImage.Add(noticeName, tempTexture);
                    noticeLoadCount++;
                }
            }
            else
            {
                noticeTotalCount -= 1;
            }
            if (noticeLoadCount == noticeTotalCount)
            {
                AlwaysOnMonoBehaviour<SharedData>.instance.noticeImage = noticeImage;
                // The local reference is cleared once SharedData holds the dictionary.
                noticeImage = null;
            }
        }).Send();
    }

    void OnPressLogin()
    {
        Logger.LogWarning("Click ManualLogin");

        //이벤트 발생 안하도록 버튼 가림
        loginButtons.SetActive(false);

        processCommentHead = "Verifying";
        processCommentLabel.gameObject.SetActive(true);
        SceneManager.instance.ShowLoading();
        SceneManager.instance.SetIsProcessLogin();

        // Records a join attempt with the platform plugin; any exception is ignored.
        try
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("join_try");
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                AdBrixPluginIOS.FirstTimeExperience("join_try");
            }
        }
        catch
        {

        }
        // Set before calling the SDK so that a resume during the external login screen starts
        // ExternalLoginFailCheck; success clears the flag and stops that check.
        processExternalLogin = true;
        SdkManager.instance.Login(
            () =>
            {
                Logger.LogError("Sdk login Success");
                processExternalLogin = false;
                StopCoroutine("ExternalLoginFailCheck");
                UpdateSdkUserProfile();
            },
            (string status, string message) =>
            {
                Logger.LogError("[from NZIN] Login Fail");
                // Status "4010" also shows a popup that reloads the Intro scene; every failure
                // still returns to manual login.
                if (status == "4010")
                {
                    SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL,
                                                    SceneManager.HidePrevLayerType.NONE,
                                                    "오랜 시간 동안 접속되지 않아서\n시작 화면으로 이동합니다.",
                                                    UIWidget.Pivot.Center, delegate
                                                    {
                                                        SceneManager.instance.GoToScene("Intro");
                                                    });
                }

                SetManualLogin();
            });
    }

    void OnPressGuestLogin()
    {
        string message = "게스트 로그인 시 게임 삭제, 로그아웃, 기기변경 등의 이유로 데이터가 보존되지 않을 수 있습니다. 계속하시겠습니까?";

        // The guest flag is set only after the user confirms the warning; GameServerLogin then
        // logs in with the device id.
        SceneManager.instance.ShowPopup(PopupLayer.PopupType.GUEST_CONFIRM, SceneManager.HidePrevLayerType.NONE, message,
                                        UIWidget.Pivot.Left, delegate
                                        {
                                            LineGameManager.instance.SetIsGuest(true);
                                            GameServerLogin();
                                        });
    }

    /// <summary>
    /// Restores the idle login screen: clears the login-in-progress flag, shows the buttons (the
    /// guest button only when guestEnabled), hides the status and overlay, and cancels any pending
    /// external login check.
    /// </summary>
    void SetManualLogin()
    {
        Logger.LogWarning("SetManualLogin");

        SceneManager.instance.SetIsNotProcessLogin();

        loginButtons.SetActive(true);
        loginButton.SetActive(true);
        guestLoginButton.SetActive(guestEnabled);

        processCommentLabel.gameObject.SetActive(false);

        processExternalLogin = false;
        StopCoroutine("ExternalLoginFailCheck");
        SceneManager.instance.HideLoading();
    }

    //sdk서버에서 에러가 난 경우.
    void SdkError(string status, string message)
    {
        Logger.LogWarning(string.Format("[Dev][{0}]:{1}", status, message));

        // Before the fourth failure, OK reloads Intro with the count kept; the fourth shows "4/4"
        // and OK quits the app instead.
        ++sdkFailCount;

        SceneManager.instance.SetIsNotProcessLogin();

        SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL,
                                        SceneManager.HidePrevLayerType.NONE,
                                        string.Format("로그인에 실패했습니다.\n네트워크 연결을 확인해주세요.\n{0}/{1}", sdkFailCount, MaxSdkFailCount),
                                        UIWidget.Pivot.Center, delegate
                                        {
                                            if (sdkFailCount < MaxSdkFailCount)
                                            {
                                                SceneManager.instance.GoToScene("Intro");
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    // The plugin session is ended before quitting;
                                                    // errors are ignored.
                                                    IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.endSession();
                                                }
                                                catch
                                                {

                                                }
                                                Application.Quit();
                                            }
                                        });
    }

    /// <summary>
    /// A failed service check shows a popup and then reloads the scene; sdkFailCount is left
    /// unchanged.
    /// </summary>
    void CheckServiceError(ApiErrorType errorType)
    {
        Logger.LogWarning(string.Format("CheckService error [Dev][{0}]", errorType));

        SceneManager.instance.SetIsNotProcessLogin();

        SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL,
                                        SceneManager.HidePrevLayerType.NONE,
                                        "서버 연결에 실패했습니다.",
                                        UIWidget.Pivot.Center, delegate
                                        {
                                            SceneManager.instance.GoToScene("Intro");
                                        });
    }

    void LoadInvitableFriend()
    {
        // Both outcomes of loading invitable friends lead to GotoWorldScene.
        SdkManager.instance.LoadInvitableFriend(GotoWorldScene,
            (string status, string message) =>
            {
                GotoWorldScene();
            });
    }

    private void GotoWorldScene()
    {
        // Only non-guests send their stage rank to the leaderboard; the request is not awaited and
        // has no error callback.
        if (!LineGameManager.instance.GetIsGuest())
        {
            ApiRequest.StageLocationRank().Call(
                result =>
                {
                    SdkManager.instance.SetLeaderboard("stage_location_rank", result.stageLocationRanking);
                }
            );
        }

        Resources.UnloadUnusedAssets();

        SceneManager.instance.SetIsNotProcessLogin();

        // Started by name as a coroutine so the fade and scene change happen over later frames.
        StartCoroutine("DelayWorldEnter");
    }

    IEnumerator DelayWorldEnter()
    {
        // Waits one second, then fades the top panel by Time.deltaTime each frame, which takes
        // about one second from alpha 1 to 0.
        yield return new WaitForSeconds(1.0f);

        UIPanel topPanel = SceneManager.instance.GetComponent<UIPanel>();
        while (topPanel.alpha > 0f)
        {
            topPanel.alpha -= Time.deltaTime;
            yield return null;
        }

        // The intro movie plays only when Constant.introMovieExist is false and both INTRO and
        // INTRO_MUTE exist; only INTRO is played.
        if (Constant.introMovieExist == false)
        {
            if (MovieManager.ExistMovie(MovieType.INTRO) == true &&
            MovieManager.ExistMovie(MovieType.INTRO_MUTE) == true)
            {
                MovieManager.PlayMovie(MovieType.INTRO, Color.white, FullScreenMovieControlMode.CancelOnInput);
            }
        }

        SceneManager.instance.GoToScene("World");
    }

    IEnumerator LoopLoadingDot()
    {
        while (true)
        {
            // loadingDot cycles "" → "." → ".." → "..." → "" every 0.6 seconds. The label sits at
            // x -82 for "Now Loading" and at x -60 for other heads.
            if (loadingDot.Length > 2)
            {
                loadingDot = string.Empty;
            }
            else
            {
                loadingDot += ".";
            }

            if (!string.IsNullOrEmpty(processCommentHead))
            {
                processCommentLabel.text = processCommentHead + loadingDot;
                if (processCommentHead == "Now Loading")
                {
                    processCommentLabel.transform.localPosition = new Vector3(-82, processCommentLabel.transform.localPosition.y, 0);
                }
                else
                {
                    processCommentLabel.transform.localPosition = new Vector3(-60, processCommentLabel.transform.localPosition.y, 0);
                }
            }

            yield return new WaitForSeconds(0.6f);
        }
    }

    /// <summary>
    /// Asks the current Android activity, through a Java method named GetDiskSpace, for the free
    /// space at persistentDataPath; other platforms and any exception give -1.
    /// </summary>
    long GetDiskSpace()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            if (jc != null)
            {
                AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
                if (activity != null)
                {
                    try
                    {
                        return activity.Call<long>("GetDiskSpace", Application.persistentDataPath);
                    }
                    catch
                    {
                        return -1;
                    }
                }
            }
        }

        return -1;
    }

    void OnApplicationPause(bool pause)
    {
        // On resume, while login is in progress and the SDK login is still pending, start the
        // 3-second check.
        if(pause == false && 
            SceneManager.instance.isProcessLogin == true &&
            processExternalLogin == true)
        {
            StartCoroutine("ExternalLoginFailCheck");
        }
    }

    /// <summary>
    /// If the SDK callback has not cleared processExternalLogin within 3 seconds after resume, the
    /// screen returns to manual login; it is started by name so StopCoroutine with the same name
    /// can cancel it.
    /// </summary>
    IEnumerator ExternalLoginFailCheck()
    {
        yield return new WaitForSeconds(3.0f);

        if (processExternalLogin == true)
        {
            // 간단하게 로그인 화면으로 넘어감
            SetManualLogin();
        }
    }
}
