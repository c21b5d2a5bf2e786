/*
 * Holds the signed-in User and a guest flag on a scene MonoBehaviour reached through a lazily
 * found static instance. SetUser merges an incoming user with the current one. ClearUser wipes the
 * user together with popup and SDK caches. SwitchLineUserIfGuest either runs the caller's action
 * or, for a guest, shows two confirmations before logging the guest out and returning to the Intro
 * scene.
 */
using I2.Loc;
using System;
using Zenletia.Common;
using Zenletia.Centralized.Characters;
using Zenletia.Model;
using Zenletia.Support;
using ZenleTia.Support.Controller;
using Zenletia.World;
using UnityEngine;

namespace Zenletia.Support
{
    public class LineGameManager : MonoBehaviour
    {
        private static LineGameManager _instance = null;

        private User user;
        private bool isGuest = false;

        public User GetUser()
        {
            return user;
        }

        public void ClearUser()
        {
            user = null;
            isGuest = false;
            WorldPopupLayer.ResetAutoDisplayedAtStart();
            SdkManager.instance.ClearUserCacheData();
        }

        public void SetUser(User newUser)
        {
            // A null user is ignored, leaving the current one in place.
            if (newUser == null) { return; }

            // Empty profile fields on the new user fall back to the old values, while the four
            // reserved amounts are always copied from the old user, replacing the new object's
            // own; e.g. an update with an empty displayName and reservedCoin 10 keeps the old name
            // and the old reservedCoin.
            if (user != null)
            {
                if (String.IsNullOrEmpty(newUser.pictureUrl))
                {
                    newUser.pictureUrl = user.pictureUrl;
                }
                if (String.IsNullOrEmpty(newUser.displayName))
                {
                    newUser.displayName = user.displayName;
                }
                if (String.IsNullOrEmpty(newUser.statusMessage))
                {
                    newUser.statusMessage = user.statusMessage;
                }
                newUser.reservedCoin = user.reservedCoin;
                newUser.reservedDiamond = user.reservedDiamond;
                newUser.reservedHeart = user.reservedHeart;
                newUser.reservedSpade = user.reservedSpade;
            }

            user = newUser;
        }

        public static LineGameManager instance
        {
            get
            {
                // The search runs only while the cache is null, so this returns null when no
                // LineGameManager exists in the loaded scenes.
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(LineGameManager)) as LineGameManager;
                }

                return _instance;
            }
        }

        public string marketAppLink { get; set; }
        public string appVersion { get; set; }

        public void SwitchLineUserIfGuest(System.Action action)
        {
            if (isGuest == true)
            {
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE, 
                    ScriptLocalization.Get("Text.Question.LineChange"), UIWidget.Pivot.Center, () =>
                    {
                        SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM, SceneManager.HidePrevLayerType.NONE,
                            "게스트 계정을 로그아웃할 경우 결제 및 게임 등의 전체 정보가 삭제됩니다. 로그아웃을 하시겠습니까?", UIWidget.Pivot.Center, () =>
                            {
                                // The guest flag is checked again because it can change while the
                                // popups are open.
                                if (LineGameManager.instance.GetIsGuest() == true)
                                {
                                    // Save writes the key deletion to disk at once rather than
                                    // leaving it until the application quits.
                                    PlayerPrefs.DeleteKey("ZENLETIA_KAKAO_GUEST");
                                    PlayerPrefs.Save();

                                    LineGameManager.instance.ClearUser();
                                    Destroy(SharedData.instance);
                                    SceneManager.instance.GoToScene("Intro", null);
                                }
                            }, null);
                    }, null);

            }
            else
            {
                // A non-guest gets the action run directly; on the guest path it is never invoked.
                if (action != null) { action.Invoke(); }
            }
        }

        public void SetIsGuest(bool status)
        {
            isGuest = status;
        }

        public bool GetIsGuest()
        {
            return isGuest;
        }
    }
}
