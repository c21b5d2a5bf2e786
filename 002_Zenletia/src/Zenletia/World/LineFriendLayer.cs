/*
 * Shows a window listing invitable friends through a fixed pool of six recycled rows, together
 * with a panel of cumulative invitation rewards. Initialize starts the friends request and the
 * Show coroutine at once. Show polls until the request's success callback and the pet metadata are
 * both in place, then wires the scroll callbacks and fills the view. While the list scrolls,
 * OnMove works out the direction and moves rows that leave the viewport to the opposite end,
 * rebinding them to the next or previous friend. The enabled state of the close button collider
 * decides both Closeable and CloseByButton.
 */
namespace Zenletia.World
{
    using Common;
    using Model;
    using Support;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class LineFriendLayer : WindowBase
    {
        /// <summary>
        /// Height of one row. With the six pooled rows, the reposition methods get offsetSize = 120
        /// * 6 * 0.5 = 360 and move a row by 720, the height of the whole pool.
        /// </summary>
        private readonly int frameHeight = 120;
        private readonly int pageSize = 100;
        private BoxCollider closeBoxCollider;
        private InvitationRewardsPanel rewardPanel;
        private GameObject panelObj, emptyObj, listObj;
        private UIGrid grid;
        private int page = 1;
        private List<InviteReward> rewardInfos;
        private List<SdkFriend> kakaoFriends = new List<SdkFriend>();
        /// <summary>
        /// Pooled row components. The reposition methods read the first entry as the row with the
        /// lowest friend index and the last entry as the highest, so they depend on the list being
        /// re-sorted with LineFriendItem.Order after each pass.
        /// </summary>
        private BetterList<LineFriendItem> friendItems = new BetterList<LineFriendItem>();

        private static Action<ApiErrorType> asb;
        private static Action asc;
        /// <summary>
        /// isFriendUpdating is set before the request and cleared only on success, and OnMove
        /// ignores scrolling while it is set. isFriendInit is the signal that Show waits for.
        /// </summary>
        private bool isFriendUpdating, isFriendInit;

        /// <summary>
        /// Panel y from the previous clip move, compared in OnMove to tell which way the list is
        /// scrolling.
        /// </summary>
        private float lastPanelPositionY;

        protected override void GetRefObject()
        {
            closeBoxCollider = transform.Find("Frame/Title/CloseButton").GetComponent<BoxCollider>();
            emptyObj = transform.Find("Body/Empty").gameObject;
            listObj = transform.Find("Body/FriendList").gameObject;
            panelObj = transform.Find("Body/FriendList/Panel").gameObject;
            grid = panelObj.transform.Find("Grid").GetComponent<UIGrid>();

            rewardPanel = transform.Find("Reward").GetComponent<InvitationRewardsPanel>();

            // The existing row named "0" becomes the first pooled row and five copies are made
            // from it. Assigning transform.parent keeps the world transform, so the scale and
            // position are then reset in local space and each copy is named after its pool slot.
            var frame = grid.transform.Find("0").gameObject;
            for (var i = 0; i < 6; i++)
            {
                GameObject temp;
                if (i > 0)
                {
                    temp = GameObject.Instantiate(frame);
                    temp.layer = frame.layer;
                    temp.transform.parent = frame.transform.parent;
                    temp.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    temp.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                    temp.name = i.ToString();
                }
                else
                {
                    temp = frame;
                }
                friendItems.Add(temp.GetComponent<LineFriendItem>());
            }
        }

        /// <summary>
        /// Keeps the list and the reward panel hidden until Show has the data to fill them.
        /// </summary>
        protected override void SetActiveStatus()
        {
            listObj.SetActive(false);

            rewardPanel.gameObject.SetActive(false);
        }

        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            // Both coroutines start in the same frame, so Show cannot rely on any friend data
            // until it finishes polling.
            StartCoroutine(GetKakaoFriends());
            StartCoroutine(Show());
        }

        private IEnumerator GetKakaoFriends()
        {
            isFriendUpdating = true;

            onFriendsComplete();
            yield return null;
        }

        private IEnumerator Show()
        {
            // This waits until onFriendsComplete has set isFriendInit and until the pet metadata
            // is loaded. If the friends request fails, the layer is closed instead.
            while (!isFriendInit || PetInspector.instance.petMetas == null)
            {
                // 중간에 로딩창이 나오기 때문에 기다려줌.
                yield return new WaitForSeconds(0.01f);
            }

            // Clip moves drive row recycling. Finishing a drag reloads the profile pictures of
            // every pooled row.
            panelObj.GetComponent<UIPanel>().onClipMove = OnMove;
            panelObj.GetComponent<UIScrollView>().onDragFinished = ShowProfilePictures;

            // Sets the baseline so the first OnMove compares against the panel's starting
            // position.
            lastPanelPositionY = panelObj.transform.localPosition.y;

            // 보상 정보가 넘어온 상태.
            if (rewardInfos.Count > 0) 
            {
                rewardPanel.Init(rewardInfos);
            }
            else
            {
                rewardPanel.SetDisable();
            }

            // 친구의 수가 0명이다.
            var empty = kakaoFriends == null || kakaoFriends.Count == 0;
            emptyObj.SetActive(empty);
            listObj.SetActive(!empty);

            // Only active rows are refreshed. AttachKakaoFriends deactivates rows beyond the
            // friend count, and all rows when there are no friends.
            for (int i = 0; i < friendItems.size; ++i)
            {
                if (friendItems[i].gameObject.activeSelf)
                {
                    friendItems[i].UpdateInfo();
                }
            }

            ShowProfilePictures();

            // The reward panel is activated and its invite button state refreshed before the base
            // Show runs, and the reward display is started only from the Show callback.
            rewardPanel.gameObject.SetActive(true);

            rewardPanel.UpdateInvitationStatus(false); //초대하기 버튼 상태를 갱신함

            Show(() =>
            {
                rewardPanel.ShowReward();
            },
            true);
        }

        public void UpdateInvitationStatus()
        {
            rewardPanel.UpdateInvitationStatus(true); //초대하기 버튼 상태를 갱신함
        }

        private void ShowProfilePictures()
        {
            // 기존 Data 갱신
            for (var i = 0; i < friendItems.size; ++i)
            {
                friendItems[i].ShowPicture();
            }
        }

        private void OnMove(UIPanel panel)
        {
            if (isFriendUpdating) { return; }

            // A rising panel y leads to ItemRepositionByDown, which moves rows that drifted above
            // the viewport to the bottom. A falling y leads to ItemRepositionByUp for the reverse.
            // An unchanged y moves nothing.
            if (panel.transform.localPosition.y > lastPanelPositionY)
                ItemRepositionByDown();
            else if (panel.transform.localPosition.y < lastPanelPositionY)
                ItemRepositionByUp();

            lastPanelPositionY = panel.transform.localPosition.y;
        }

        private void ItemRepositionByDown()
        {
            float offsetSize = frameHeight * friendItems.size * 0.5f;

            // The panel corners are converted into the grid's local space so they can be compared
            // with the rows' localPosition. Corners 0 and 2 are opposite, so their midpoint is the
            // viewport centre.
            var worldCorners = panelObj.GetComponent<UIPanel>().worldCorners;
            for (var i = 0; i < 4; ++i)
            {
                var v = worldCorners[i];
                v = grid.transform.InverseTransformPoint(v);
                worldCorners[i] = v;
            }

            var center = Vector3.Lerp(worldCorners[0], worldCorners[2], 0.5f);
            var itemTopIndex = friendItems[friendItems.size - 1].index;
            for (var i = 0; i < friendItems.size; ++i)
            {
                var t = friendItems[i].gameObject.transform;
                float distance = t.localPosition.y - center.y;

                // A row more than 360 above the centre drops 720 to sit below the lowest row and
                // takes the next friend index. Once the last friend (Count - 1) is bound, rows
                // stay where they are.
                if (distance > offsetSize)
                {
                    if (itemTopIndex < kakaoFriends.Count - 1)
                    {
                        t.localPosition -= new Vector3(0, offsetSize * 2.0f, 0);

                        ++itemTopIndex;
                        friendItems[i].Reposition(itemTopIndex, kakaoFriends[itemTopIndex]);
                    }
                }
            }
            // Re-sorting keeps the first and last entries matching the lowest and highest bound
            // indexes for the next pass.
            friendItems.Sort(LineFriendItem.Order);
        }

        private void ItemRepositionByUp()
        {
            float offsetSize = frameHeight * friendItems.size * 0.5f;

            var worldCorners = panelObj.GetComponent<UIPanel>().worldCorners;
            for (var i = 0; i < 4; ++i)
            {
                var v = worldCorners[i];
                v = grid.transform.InverseTransformPoint(v);
                worldCorners[i] = v;
            }

            var center = Vector3.Lerp(worldCorners[0], worldCorners[2], 0.5f);
            var itemBottomIndex = friendItems[0].index;
            for (var i = friendItems.size - 1; i >= 0; --i)
            {
                var t = friendItems[i].gameObject.transform;
                var distance = t.localPosition.y - center.y;

                // Mirror of the downward case. A row more than 360 below the centre rises 720
                // above the top row and takes the previous friend index, stopping at index 0.
                if (distance < -offsetSize)
                {
                    if (itemBottomIndex > 0)
                    {
                        t.localPosition += new Vector3(0, offsetSize * 2.0f, 0);

                        --itemBottomIndex;
                        friendItems[i].Reposition(itemBottomIndex, kakaoFriends[itemBottomIndex]);
                    }
                }
            }
            friendItems.Sort(LineFriendItem.Order);
        }

        private void onFriendsComplete()
        {
            // The success callback binds SdkManager's invitable friends rather than data from the
            // result, and takes only the reward list from the result. It must set isFriendInit, or
            // Show keeps polling.
            ApiRequest.KakaoFriends().Call(
                (result) =>
                {
                    AttachKakaoFriends(SdkManager.instance.invitableFriends);

                    rewardInfos = result.cumulativeInviteRewards;
                    isFriendInit = true;

                    isFriendUpdating = false;
                    page++;
                },
                (apiErrorType) =>
                {
                    // On error the layer closes, since Show would wait for isFriendInit forever.
                    Zentazo.Logger.Log("Kakao Friend Load Error : " + apiErrorType);
                    Close();
                });
        }

        private void onFriendsError(string status, string msg)
        {
            onFriendsComplete();
        }

        /// <summary>
        /// With a null or empty list every row is hidden and kakaoFriends keeps its previous value,
        /// so Show shows the empty view. Rows are bound only before the first init: with 4 friends,
        /// rows 0 to 3 get friends 0 to 3 and rows 4 and 5 are hidden.
        /// </summary>
        private void AttachKakaoFriends(List<SdkFriend> friends)
        {
            // 친구의 수가 0명이다.
            if (friends == null || friends.Count == 0)
            {
                for (int i = 0; i < friendItems.size; ++i)
                {
                    friendItems[i].gameObject.SetActive(false);
                }
                return;
            }

            kakaoFriends = friends;

            if (!isFriendInit)
            {
                var count = Mathf.Min(kakaoFriends.Count, friendItems.size);
                for (var i = 0; i < friendItems.size; ++i)
                {
                    if (i < count)
                    {
                        friendItems[i].Init(kakaoFriends[i], i, this);
                    }
                    else
                    {
                        friendItems[i].gameObject.SetActive(false);
                    }
                }
            }
        }

        private void Close()
        {
            SceneManager.instance.HideLayer(() => { });
        }

        public override bool Closeable
        {
            get
            {
                return closeBoxCollider.enabled;
            }
        }

        /// <summary>
        /// A tap on the close button does nothing while its collider is disabled.
        /// </summary>
        public override void CloseByButton()
        {
            if (closeBoxCollider.enabled)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Disabling the collider also makes Closeable return false.
        /// </summary>
        public void DisableClosedButton()
        {
            closeBoxCollider.enabled = false;
        }

        public void EnableClosedButton()
        {
            closeBoxCollider.enabled = true;
        }
    }
}
