/*
 * Shows a profile window for either the local player or another player whose id comes in as the
 * first Initialize parameter. Initialize sets isMe by comparing that id with the local user's mid.
 * The Show coroutine then waits for pet data and, for the local player, for the user object,
 * builds the friends panel and three treasure slots, and requests the profile from the server. On
 * success the Set methods fill the header, stage and star counts, friends list and treasure slots;
 * on failure or timeout the window closes. For other players, heart request and send buttons
 * switch between enabled, disabled and blocked, and the close button is turned off while a heart
 * call is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
    public class WorldMapProfileLayer : WindowBase
    {
        #region Model
        private User user;
        private string mid;
        /// <summary>
        /// Holds the same server object as gameFriendProfile; it is read for nickname, photo and
        /// heart flags.
        /// </summary>
        private GameFriend gameFriendKakao;
        private GameFriendProfile gameFriendProfile;
        #endregion

        #region Component
        private UILabel profileTitle;
        private UILabel displayName;
        private GameObject picture;
        private UILabel stageNum;
        private UILabel starNum;

        private GameObject friendsInfoObj;
        private GameObject treasureInfoObj;
        private GameObject treasureSlotObj;

        private GameObject myButton;
        private GameObject friendButton;

        private GameObject tabFriendsOnObj;
        private GameObject tabFriendsOffObj;
        private GameObject tabTreasureOnObj;
        private GameObject tabTreasureOffObj;

        private GameObject requestButton;
        private GameObject requestButtonEnable;
        private GameObject requestButtonDisable;
        private GameObject requestButtonBlocked;

        private GameObject sendButton;
        private GameObject sendButtonEnable;
        private GameObject sendButtonDisable;
        private GameObject sendButtonBlocked;
        #endregion

        private FriendsInfo friendsInfo;
        private FriendSkillInfo[] skillInfoList = new FriendSkillInfo[4];
        /// <summary>
        /// The array length fixes the number of slots: Show builds one clone per element and
        /// SetTreasureInfo locks every slot past the player's treasure list.
        /// </summary>
        private TreasureSlotInfo[] treasureSlotList = new TreasureSlotInfo[3];

        /// <summary>
        /// Starts true and is cleared only in Initialize, when the requested mid is not the local
        /// user's.
        /// </summary>
        private bool isMe = true;
        /// <summary>
        /// Disabled while a heart request or send is pending so the window cannot be closed
        /// mid-call, and re-enabled by the callbacks.
        /// </summary>
        private BoxCollider closeBoxCollider;
        /// <summary>
        /// Set only for the local player; other players' names come from the server response.
        /// </summary>
        private string _displayNameKakao;

        #region Init
        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            mid = LineGameManager.instance.GetUser().mid;

            // A non-string first parameter throws InvalidCastException on this cast; with no
            // parameters the window shows the local player.
            if (param != null && param.Length > 0)
            {
                mid = (string)param[0];
            }

            if (mid != LineGameManager.instance.GetUser().mid)
            {
                isMe = false;
            }

            // Must run after isMe is final, because it loads local user data only when isMe is
            // true.
            GetKakaoUserInfo();
            StartCoroutine(Show());
        }

        /// <summary>
        /// Caches the window's children by hierarchy path; Find returns null for a renamed child,
        /// so the chained access would throw.
        /// </summary>
        protected override void GetRefObject()
        {
            profileTitle = transform.Find("Frame/Title/Text").GetComponent<UILabel>();
            displayName = transform.Find("Profile/Name").GetComponent<UILabel>();
            picture = transform.Find("Profile/Picture/Pic").gameObject;
            stageNum = transform.Find("Profile/Stage/StageNum").GetComponent<UILabel>();
            starNum = transform.Find("Profile/Star/StarNum").GetComponent<UILabel>();

            friendsInfoObj = transform.Find("Info/FriendsInfo").gameObject;
            treasureInfoObj = transform.Find("Info/TreasureInfo").gameObject;
            treasureSlotObj = treasureInfoObj.transform.Find("TreasureSlot").gameObject;

            myButton = transform.Find("Button/Me").gameObject;
            friendButton = transform.Find("Button/Friend").gameObject;

            tabFriendsOnObj = transform.Find("Info/Tab/Friends/On").gameObject;
            tabFriendsOffObj = transform.Find("Info/Tab/Friends/Off").gameObject;
            tabTreasureOnObj = transform.Find("Info/Tab/Treasure/On").gameObject;
            tabTreasureOffObj = transform.Find("Info/Tab/Treasure/Off").gameObject;

            requestButton = transform.Find("Button/Friend/Request_Heart").gameObject;
            requestButtonEnable = transform.Find("Button/Friend/Request_Heart/Button_Enable").gameObject;
            requestButtonDisable = transform.Find("Button/Friend/Request_Heart/Button_Disable").gameObject;
            requestButtonBlocked = transform.Find("Button/Friend/Request_Heart/Button_Blocked").gameObject;

            sendButton = transform.Find("Button/Friend/Send_Heart").gameObject;
            sendButtonEnable = transform.Find("Button/Friend/Send_Heart/Button_Enable").gameObject;
            sendButtonDisable = transform.Find("Button/Friend/Send_Heart/Button_Disable").gameObject;
            sendButtonBlocked = transform.Find("Button/Friend/Send_Heart/Button_Blocked").gameObject;

            closeBoxCollider = transform.Find("Frame/Title/CloseButton").GetComponent<BoxCollider>();
        }

        /// <summary>
        /// Starts with the local-player buttons shown; SetProfile later picks between the two sets
        /// from isMe.
        /// </summary>
        protected override void SetActiveStatus()
        {
            myButton.SetActive(true);
            friendButton.SetActive(false);
        }
        #endregion

        #region Show
        private void GetKakaoUserInfo()
        {
            // For another player, user stays null and the Show coroutine skips the wait on it.
            if (isMe)
            {
                _displayNameKakao = SdkManager.instance.GetUserNickname();
                user = LineGameManager.instance.GetUser();
            }
        }

        IEnumerator Show()
        {
            // Taken before both waits, so the two-second limit below covers the pet wait too: if
            // pet data takes 1.5 s, the user gets only about 0.5 s more.
            float startTime = Time.time;

            // Polls every 0.01 s with no time limit until pet metadata is loaded.
            while (PetInspector.instance.petMetas == null)
            {
                yield return new WaitForSeconds(0.01f);
            }

            if (isMe)
            {
                while (user == null)
                {
                    yield return new WaitForSeconds(0.01f);

                    // Gives up after two seconds without a user and closes the window instead of
                    // showing empty data.
                    if ((Time.time - startTime) > 2.0f)
                    {
                        Close();
                        yield break;
                    }
                }
            }

            GameObject prefab = AssetBundleManager.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "FriendsInfo");
            // The friends panel is added under FriendsInfo and given this window's UIPanel.
            friendsInfo = NGUITools.AddChild(friendsInfoObj, prefab).GetComponent<FriendsInfo>();
            friendsInfo.Init(GetComponent<UIPanel>());
            friendsInfo.transform.localPosition = new Vector3(0, 0, 0);

            // Clones the TreasureSlot template once per slot and places them at x = -180, 0 and
            // 180 for i = 0, 1, 2 under the template's parent.
            for (int i = 0; i < treasureSlotList.Length; i++)
            {
                // When the clone is active, Unity runs the added component's Awake at once, so its
                // children are cached before Init uses them.
                var slotInfo = (Instantiate(treasureSlotObj) as GameObject).AddComponent<TreasureSlotInfo>();
                slotInfo.gameObject.name = "Slot" + i;
                slotInfo.gameObject.transform.parent = treasureSlotObj.transform.parent;
                slotInfo.gameObject.transform.localScale = Vector3.one;
                slotInfo.gameObject.transform.localPosition = new Vector3(-180 + (i * 180f), 0.0f, 0.0f);
                treasureSlotList[i] = slotInfo;
                treasureSlotList[i].Init(i);
            }

            // The template is removed once cloned, so only the numbered slots remain on screen.
            Destroy(treasureSlotObj);

            Hashtable ht = new Hashtable();
            // The same request is used for the local player, with the player's own mid as
            // friendMid.
            ht.Add("friendMid", mid);

            ApiRequest.GameFriendProfile(ht).Call(
                (Result result) =>
                {
                    gameFriendProfile = result.gameFriendProfile;
                    gameFriendKakao = result.gameFriendProfile;

                    // All widgets are filled before Show(null, true), the base class overload,
                    // reveals the window, so the window is never shown half-filled.
                    SetProfile();
                    SetWorldInfo();
                    SetFriendsInfo();
                    SetTreasureInfo();

                    Show(null, true);
                },
                (ApiErrorType errorType) =>
                {
                    Zentazo.Logger.Log(errorType.ToString());
                    // Any API error logs the error type and closes the window.
                    Close();
                }
            );
        }

        private void SetProfile()
        {
            profileTitle.text = isMe ? I2.Loc.ScriptLocalization.Get("Text.Title.MyProfile") : I2.Loc.ScriptLocalization.Get("Text.Title.FriendProfile");

            myButton.SetActive(isMe);
            friendButton.SetActive(!isMe);

            if (isMe)
            {
                // An empty local nickname is shown as "****"; DisplayNickname then receives the
                // name with a limit of 10.
                if (string.IsNullOrEmpty(_displayNameKakao) == true)
                {
                    _displayNameKakao = "****";
                }
                displayName.text = ZenleTiaUtils.DisplayNickname(_displayNameKakao, 10);

                if (!string.IsNullOrEmpty(SdkManager.instance.GetUserProfileImgUrl()))
                {
                    ProfilePhotoManager.instance.LoadPhoto(SdkManager.instance.GetUserProfileImgUrl(), picture.GetComponent<UITexture>());
                }
            }
            else
            {
                // A null friend nickname becomes an empty string before it is passed to
                // DisplayNickname.
                if (string.IsNullOrEmpty(gameFriendKakao.nickname) == true)
                {
                    gameFriendKakao.nickname = string.Empty;
                }
                displayName.text = ZenleTiaUtils.DisplayNickname(gameFriendKakao.nickname, 10);

                if (!string.IsNullOrEmpty(gameFriendKakao.profileImgUrl))
                {
                    ProfilePhotoManager.instance.LoadPhoto(gameFriendKakao.profileImgUrl, picture.GetComponent<UITexture>());
                }

                // For a message-blocked player both heart buttons show the blocked state;
                // otherwise each button follows its own server flag.
                if (gameFriendKakao != null && !gameFriendKakao.messageBlocked)
                {
                    SetEnableRequestHeart(gameFriendKakao.enableHeartRequest);
                    SetEnableSendHeart(gameFriendKakao.enableHeartSend);
                }
                else
                {
                    SetBlockMessageUser();
                }
            }
        }

        /// <summary>
        /// Stage and star counts come from the server profile even when viewing the local player.
        /// </summary>
        private void SetWorldInfo()
        {
            stageNum.text = gameFriendProfile.activeStage.ToString();
            starNum.text = gameFriendProfile.adventureModeProfile.star.ToString();
        }

        private void SetFriendsInfo()
        {
            friendsInfo.SetActiveFriends(gameFriendProfile.mid, gameFriendProfile.activeUserFriends, isMe);
        }

        /// <summary>
        /// The local player's slots are read from the live user object, so a refresh after the
        /// treasure screen shows new equips. Other players use the server list.
        /// </summary>
        private void SetTreasureInfo()
        {
            List<UserTreasure> userTreasures = new List<UserTreasure>();

            if (isMe)
            {
                UserTreasure[] activeUserTreasures = LineGameManager.instance.GetUser().activeTreasures;
                for (int i = 0; i < activeUserTreasures.Length; i++)
                {
                    userTreasures.Add(activeUserTreasures[i]);
                }
            }
            else
            {
                // Takes the server list itself, not a copy.
                userTreasures = gameFriendProfile.activeTreasures;
            }

            // Example: a list of two where the second id is empty gives slot 0 equipped, slot 1
            // empty and slot 2 locked. Only an id exactly equal to string.Empty counts as empty.
            for (int i = 0; i < treasureSlotList.Length; i++)
            {
                if (i < userTreasures.Count)
                {
                    if (userTreasures[i].treasureId != string.Empty)
                    {
                        treasureSlotList[i].SetEquip(userTreasures[i], isMe);
                    }
                    else
                    {
                        treasureSlotList[i].SetEmpty(isMe);
                    }
                }
                else
                {
                    treasureSlotList[i].SetLock();
                }
            }
        }
        #endregion

        #region Tab Click
        /// <summary>
        /// The two tab handlers each show one tab's on state and its panel, and hide the other tab
        /// and panel.
        /// </summary>
        private void OnTabFriends()
        {
            tabFriendsOnObj.SetActive(true);
            tabFriendsOffObj.SetActive(false);
            tabTreasureOnObj.SetActive(false);
            tabTreasureOffObj.SetActive(true);

            friendsInfoObj.SetActive(true);
            treasureInfoObj.SetActive(false);
        }

        private void OnTabTreasure()
        {
            tabFriendsOnObj.SetActive(false);
            tabFriendsOffObj.SetActive(true);
            tabTreasureOnObj.SetActive(true);
            tabTreasureOffObj.SetActive(false);

            friendsInfoObj.SetActive(false);
            treasureInfoObj.SetActive(true);
        }
        #endregion

        #region Button Click
        private void ShowCouponInfoLayer()
        {
            SceneManager.instance.ShowLayer("CouponInfoLayer", SceneManager.HidePrevLayerType.ONE);
        }

        private void ShowPurchaseInfoLayer()
        {
            SceneManager.instance.ShowLayer("PurchaseInfo_Layer", SceneManager.HidePrevLayerType.ONE);
        }
        #endregion

        #region Kakao
        /// <summary>
        /// Returns early when WarningContentsInCBT reports true. Otherwise it asks HeartManager to
        /// confirm and send a heart request with a prompt built from the nickname, cut with a limit
        /// of 8.
        /// </summary>
        private void RequestHeart()
        {
            if(SdkManager.instance.WarningContentsInCBT()) {
                return;
            }

            closeBoxCollider.enabled = false;

            string displayName = ZenleTiaUtils.DisplayNickname(gameFriendKakao.nickname, 8);

            HeartManager.instance.RequestHeart
            (
                gameFriendKakao,
                string.Format(I2.Loc.ScriptLocalization.Get("Text.Question.RequestHeart"), displayName),
                () =>
                {
                    // Disables the button and also records the flag on the cached profile, so the
                    // state is kept in the data as well as in the button.
                    SetEnableRequestHeart(false);
                    gameFriendProfile.enableHeartRequest = false;

                    closeBoxCollider.enabled = true;
                },
                (ApiErrorType apiErrorType) =>
                {
                    // A missing user is handled like a success and the button is disabled; a
                    // message-blocked user switches both buttons to the blocked state.
                    if (apiErrorType == ApiErrorType.NO_SUCH_USER)
                    {
                        SetEnableRequestHeart(false);
                        gameFriendProfile.enableHeartRequest = false;

                        closeBoxCollider.enabled = true;
                    }
                    else if (apiErrorType == ApiErrorType.BLOCKED_KAKAO_MESSAGE_USER)
                    {
                        SetBlockMessageUser();
                    }
                    else
                    {
                        closeBoxCollider.enabled = true;
                    }
                },
                () =>
                {
                    closeBoxCollider.enabled = true;
                }
            );
        }

        /// <summary>
        /// Mirrors RequestHeart for sending a heart, with no special handling for blocked users.
        /// </summary>
        private void SendHeart()
        {
            if(SdkManager.instance.WarningContentsInCBT()) {
                return;
            }

            closeBoxCollider.enabled = false;

            string displayName = ZenleTiaUtils.DisplayNickname(gameFriendKakao.nickname, 8);

            HeartManager.instance.SendHeart
            (
                gameFriendKakao,
                string.Format(I2.Loc.ScriptLocalization.Get("Text.Question.SendHeart"), displayName),
                () =>
                {
                    SetEnableSendHeart(false);
                    gameFriendProfile.enableHeartSend = false;

                    closeBoxCollider.enabled = true;
                },
                (ApiErrorType apiErrorType) =>
                {
                    if (apiErrorType == ApiErrorType.NO_SUCH_USER)
                    {
                        SetEnableSendHeart(false);
                        gameFriendProfile.enableHeartSend = false;

                        closeBoxCollider.enabled = true;
                    }
                    else
                    {
                        closeBoxCollider.enabled = true;
                    }
                },
                () =>
                {
                    closeBoxCollider.enabled = true;
                }
            );
        }
        #endregion

        #region Treasure
        /// <summary>
        /// The change button is shown only on the local player's equipped or empty slots. Those
        /// slot indexes were below activeTreasures' length when the slots were last filled.
        /// </summary>
        private void OnChangeTreasure(GameObject btnObj)
        {
            Common.Button slotButton = btnObj.GetComponent<Common.Button>();
            string treasureId = LineGameManager.instance.GetUser().activeTreasures[slotButton.index].treasureId;

            // Opens the treasure screen with the slot's current treasure id and keeps this window
            // (HidePrevLayerType.NONE).
            WindowBase childLayer = SceneManager.instance.ShowLayer("TreasureMainLayer", SceneManager.HidePrevLayerType.NONE, treasureId);
            // When this window becomes active again, OnCallbackChangeTreasure refills the slots
            // from the live user data.
            childLayer.OnActivatedFromBack = new WindowBase.DelegateActivated(OnCallbackChangeTreasure);

            // Switches to the treasure tab so the refreshed slots are visible.
            OnTabTreasure();
        }

        private void OnTreasureInfo(GameObject btnObj)
        {
            Common.Button slotButton = btnObj.GetComponent<Common.Button>();
            // Reads the server profile's list for every player, including the local one, and opens
            // the info layer with the slot's treasure id and level.
            UserTreasure userTreasure = gameFriendProfile.activeTreasures[slotButton.index];

            SceneManager.instance.ShowLayer("TreasureInfoLayer", SceneManager.HidePrevLayerType.NONE, userTreasure.treasureId, userTreasure.level);
        }

        private void OnCallbackChangeTreasure()
        {
            SetTreasureInfo();
        }
        #endregion

        #region Interactive
        /// <summary>
        /// A disabled button shows its disabled sprite and loses its collider, so taps do nothing;
        /// the blocked sprite is not changed here.
        /// </summary>
        private void SetEnableRequestHeart(bool enable)
        {
            requestButtonDisable.SetActive(!enable);
            requestButtonEnable.SetActive(enable);
            requestButton.GetComponent<BoxCollider>().enabled = enable;
        }

        private void SetEnableSendHeart(bool enable)
        {
            sendButtonDisable.SetActive(!enable);
            sendButtonEnable.SetActive(enable);
            sendButton.GetComponent<BoxCollider>().enabled = enable;
        }

        /// <summary>
        /// Hides both the enabled and disabled sprites, shows the blocked ones and turns off both
        /// colliders.
        /// </summary>
        private void SetBlockMessageUser()
        {
            requestButtonDisable.SetActive(false);
            requestButtonEnable.SetActive(false);
            requestButtonBlocked.SetActive(true);
            requestButton.GetComponent<BoxCollider>().enabled = false;

            sendButtonDisable.SetActive(false);
            sendButtonEnable.SetActive(false);
            sendButtonBlocked.SetActive(true);
            sendButton.GetComponent<BoxCollider>().enabled = false;
        }
        #endregion

        #region Close
        public override bool Closeable
        {
            get
            {
                return true;
            }
        }

        public override void CloseByButton()
        {
            Close();
        }

        /// <summary>
        /// Clears SceneManager's onPlayAnim flag before hiding the layer; the timeout, the API
        /// error path and the close button all end here.
        /// </summary>
        private void Close()
        {
            SceneManager.instance.onPlayAnim = false;
            SceneManager.instance.HideLayer();
        }
        #endregion
    }
}
