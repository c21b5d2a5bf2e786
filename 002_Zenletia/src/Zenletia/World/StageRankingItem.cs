/*
 * Shows one row of a stage ranking list, either as a friend-invite placeholder or as a ranked
 * friend. A ranked row shows name, score, medal, profile photo, heart-button state and a rendered
 * character. UpdateItem is the entry point. It runs one-time setup, stores the row data, then
 * fills either the invite view or the rank view. SendHeart uses the stored ranking and layer, and
 * blocks the layer from closing until one of its callbacks allows it again. Order sorts rows by
 * their stored index.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
    public class StageRankingItem : ListReuseItem
    {
        /// <summary>
        /// Row position in the list. It drives the alternating background and the Order comparison.
        /// </summary>
        public int index;
        private string friendId;
        
        public GameObject inviteFriendObj;
        public GameObject stageRankObj;    // 스테이지 랭킹 오브젝트

        public UILabel score;
        public UISprite medal;
        public UILabel rankingLabel;
        public UISprite bg;
        public GameObject sendButton;
        public GameObject doneButton;
        public GameObject disabledButton;


        public GameObject friendRoot;
        public Friend friendObject;
        public Camera friendRenderCamera;
        public UITexture friendRenderedTexture;
        public UILabel petInfoLevel;

        private Ranking ranking;
        private StageRankingLayer stageRankingLayer;
        private UISprite pictureFrame;
        /// <summary>
        /// Makes InitObjects run only once per instance, even when UpdateItem is called many times.
        /// </summary>
        private bool objectInitialized = false;

        /// <summary>
        /// Creates the row's render texture and caches the background and frame sprites. The
        /// texture is created only if both the camera and the target UITexture are assigned.
        /// </summary>
        private void InitObjects()
        {
            if(this.objectInitialized)
            {
                return;
            }

            if(friendRenderCamera != null && friendRenderedTexture != null)
            {
                // The texture is 128 by 128 pixels with a 24-bit depth buffer. The camera renders
                // into it and the UITexture displays it.
                var rt = new RenderTexture(128, 128, 24);
                RenderTexture.active = rt;
                friendRenderCamera.targetTexture = rt;
                friendRenderedTexture.mainTexture = rt;                
                friendRenderCamera.gameObject.SetActive(true);
                // The camera moves 600 units left, the same shift UpdateRankInfo applies to the
                // friend model. This keeps the model in the camera's view.
                friendRenderCamera.transform.position = new Vector3(friendRenderCamera.transform.position.x - 600f, friendRenderCamera.transform.position.y, friendRenderCamera.transform.position.z);
            }

            // Overwrites any inspector value for bg with the "Background" child. SetData relies on
            // bg being set here.
            this.bg = transform.Find("Background").GetComponent<UISprite>();
            this.pictureFrame = this.transform.Find("StageRanking/FriendInfo/Frame").GetComponent<UISprite>();

            this.objectInitialized = true;
        }

        void SetData(Ranking rankData, int _index, StageRankingLayer layer)
        {
            this.ranking = rankData;
            this.index = _index;
            this.stageRankingLayer = layer;

            // Only even rows show the background, so rows 0, 2 and 4 are shaded and rows 1, 3 and
            // 5 are not.
            this.bg.enabled = (this.index % 2 == 0);
        }

        /// <summary>
        /// InitObjects must run before SetData because SetData reads bg. With inviteItem true, the
        /// ranking data is stored but only the invite view is shown.
        /// </summary>
        public void UpdateItem(Ranking rankData, int _index, StageRankingLayer layer, bool inviteItem = false)
        {
            this.InitObjects();
            SetData(rankData, _index, layer);
            
            if (!inviteItem)
            {
                this.UpdateRankInfo();
            }
            else
            {
                UpdateToInviteItem();
            }
        }
        
        private void UpdateToInviteItem()
        {
            
            //친구초대 오브젝트 활성화 
            this.inviteFriendObj.SetActive(true);
            
            //스테이지 랭킹 정보 비활성화 
            this.stageRankObj.SetActive(false);
        }

        private void UpdateRankInfo()
        {
            //친구초대 오브젝트 비활성화 
            this.inviteFriendObj.SetActive(false);
            
            //스테이지 랭킹 정보 활성화 
            this.stageRankObj.SetActive(true);
            
            // A row with no ranking or no friend data hides itself entirely. The rank view was
            // already switched on above.
            if (this.ranking == null || this.ranking.gameFriend == null)
            {
                this.gameObject.SetActive(false);
                return;
            }

            this.gameObject.SetActive(true);

            // The top three ranks show a medal instead of a number. Rank 2 leaves the label empty,
            // while rank 4 shows "4".
            if (this.ranking.rank <= 3)
                rankingLabel.text = string.Empty;
            else
                rankingLabel.text = this.ranking.rank.ToString();

            // The nickname is cut to 8 by DisplayNickname. If that throws, the friend's mid and
            // nickname are logged, and the row continues with the score.
            try {
                nameForDisplay.text = ZenleTiaUtils.DisplayNickname(this.ranking.gameFriend.nickname, 8);
            } catch {
                Zentazo.Logger.LogError(ranking.gameFriend.mid, null);
                Zentazo.Logger.LogError(ranking.gameFriend.nickname, null);
            }
            score.text = this.ranking.score.ToString();


            InitLoadPicture();


            // LoadPhoto below reads this URL. The frame sprite marks the user's own row when
            // gameFriend.mid matches the mid of LineGameManager's current user.
            this.profileUrl = this.ranking.gameFriend.profileImgUrl;
            // 자신의 행일때 전용 프레임 표시
            if (this.ranking.gameFriend.mid == LineGameManager.instance.GetUser().mid)
            {
                if (this.pictureFrame != null)
                {
                    pictureFrame.spriteName = "rank_pro_my";
                }
            }
            else
            {
                if (this.pictureFrame != null)
                {
                    pictureFrame.spriteName = "rank_pro_friend";
                }
            }

            ProfilePhotoManager.instance.LoadPhoto(this.profileUrl, this.picture.GetComponent<UITexture>());

            // Ranks 1 to 3 pick gold, silver or bronze. Any other rank hides the medal and turns
            // the number label back on.
            if (this.ranking.rank == 1)
            {
                this.medal.spriteName = "rank_gold";
                this.medal.gameObject.SetActive(true);
            }
            else if (this.ranking.rank == 2)
            {
                this.medal.spriteName = "rank_silver";
                this.medal.gameObject.SetActive(true);
            }
            else if (this.ranking.rank == 3)
            {
                medal.gameObject.SetActive(true);
                this.medal.spriteName = "rank_bronze";
            }
            else
            {
                this.medal.gameObject.SetActive(false);
                rankingLabel.gameObject.SetActive(true);
            }



            // This own-row check compares ranking.mid with the SDK's user id, not the
            // LineGameManager user used for the frame. The own row hides all three heart buttons.
            if (ranking.mid == SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID))
            {
                this.doneButton.SetActive(false);
                this.sendButton.SetActive(false);
                this.disabledButton.SetActive(false);

                // 노란색을 사용해서 나를 표시해줘라.
                this.nameForDisplay.color = new Color(0.82352941f, 0.45098039f, 0.00392157f);
            }
            else
            {
                this.nameForDisplay.color = new Color(0.3137255f, 0.24705882f, 0.13725491f);
                // For other rows, a message-blocked friend shows the disabled button. Otherwise
                // the send button shows if the SDK allows a heart now, and the done button shows
                // if it does not.
                if (ranking.gameFriend.messageBlocked)
                {
                    this.doneButton.SetActive(false);
                    this.sendButton.SetActive(false);
                    this.disabledButton.SetActive(true);
                }
                else if (SdkManager.instance.CanSendMessageFriend(ranking.mid, SdkManager.LinkMessageType.HEART_SEND))
                {
                    this.doneButton.SetActive(false);
                    this.sendButton.SetActive(true);
                    this.disabledButton.SetActive(false);
                }
                else
                {
                    this.doneButton.SetActive(true);
                    this.sendButton.SetActive(false);
                    this.disabledButton.SetActive(false);
                }
            }

            if (this.friendRoot != null)
            {
                // The previous friend model is destroyed first, so reusing the row never stacks
                // models.
                if (this.friendObject != null) {
                    Destroy(this.friendObject.gameObject);
                    this.friendObject = null;
                }

                // An empty friendId falls back to a default random friend id, so every row with
                // friend data tries to create a model.
                string friendIdToUse = this.ranking.gameFriend.friendId;
                if (string.IsNullOrEmpty(friendIdToUse))
                {
                    friendIdToUse = Friend.GetDefaultRandomFriendId();
                }

                // The model is scaled to 0.4, drawn on the Popup layer at order 20, and moved onto
                // the Spine-with-NGUI layer. It is then shifted 600 units left to sit in front of
                // the render camera.
                Friend f = Friend.Create(friendIdToUse, this.friendRoot, this.ranking.gameFriend.mid);
                if (f != null) {
                    f.Scale = 0.4f;
                    f.SetSortingLayer("Popup");
                    f.SetSortingOrder(20);
                    NGUITools.SetChildLayer(f.transform, Constant.SPINE_WITH_NGUI_LAYER);
                    this.friendObject = f;
                    this.friendObject.transform.position = new Vector3(this.friendObject.transform.position.x - 600f, this.friendObject.transform.position.y, this.friendObject.transform.position.z);
                }
            }
            else
            {
                Zentazo.Logger.LogError("FriendRoot Null!!!", null);
            }
        }

        /// <summary>
        /// Does nothing when WarningContentsInCBT returns true. The nickname in the question is cut
        /// to 7 for display.
        /// </summary>
        void SendHeart()
        {
            if (SdkManager.instance.WarningContentsInCBT())
                return;

            // Closing is disabled before the request starts. Each callback below turns it back on.
            stageRankingLayer.DisableClose();

            string nickname = ZenleTiaUtils.DisplayNickname(ranking.gameFriend.nickname, 7);

            HeartManager.instance.SendHeart(ranking.gameFriend, string.Format(I2.Loc.ScriptLocalization.Get("Text.Question.SendHeart"), nickname), () =>
            {
                // On success the friend is marked as unable to receive another heart, and the send
                // button swaps for the done button.
                ranking.gameFriend.enableHeartSend = false;
                this.sendButton.SetActive(false);
                this.doneButton.SetActive(true);
                stageRankingLayer.EnableClose();
            }, (apiErrorType) =>
            {
                // The post-limit and no-such-user errors are handled like success and show the
                // done button. A blocked message user shows the disabled button. Any other error
                // only re-enables closing and leaves the send button as it was.
                if(apiErrorType == ApiErrorType.EXCEED_POST_LIMIT)
                {
                    ranking.gameFriend.enableHeartSend = false;
                    this.sendButton.SetActive(false);
                    this.doneButton.SetActive(true);
                    stageRankingLayer.EnableClose();
                }
                else if(apiErrorType == ApiErrorType.NO_SUCH_USER)
                {
                    ranking.gameFriend.enableHeartSend = false;
                    this.sendButton.SetActive(false);
                    this.doneButton.SetActive(true);
                    stageRankingLayer.EnableClose();
                }
                else if(apiErrorType == ApiErrorType.BLOCKED_KAKAO_MESSAGE_USER)
                {
                    ranking.gameFriend.enableHeartSend = false;
                    this.sendButton.SetActive(false);
                    this.doneButton.SetActive(false);
                    this.disabledButton.SetActive(true);
                    stageRankingLayer.EnableClose();
                }
                else
                {
                    stageRankingLayer.EnableClose();
                }
            }, () =>
            {
                // This third callback only re-enables closing and changes no buttons.
                stageRankingLayer.EnableClose();
            });
        }

        /// <summary>
        /// Sorts rows by index in ascending order. For example, rows with index 2 and 5 return -1,
        /// so row 2 sorts first.
        /// </summary>
        public static int Order(StageRankingItem item1, StageRankingItem item2)
        {
            if (item1.index < item2.index)
                return -1;
            else if (item1.index == item2.index)
                return 0;
            else
                return 1;
        }

        /// <summary>
        /// The list hooks are empty here. Rows are filled through UpdateItem instead.
        /// </summary>
        public override void UpdateInfo()
        {

        }

        public override void Reposition(int index, object obj)
        {
        }

        public override void ShowPicture()
        {
        }
    }
}
