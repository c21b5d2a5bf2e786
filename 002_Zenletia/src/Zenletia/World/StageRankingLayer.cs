/*
 * Popup that shows the stage-location leaderboard for either the current week or the last week.
 * Initialize picks the week and stores the ranking list in SdkManager under a week-specific key.
 * Show reads that list back into a list view that holds the rankings plus one extra row.
 * Current-week data comes from an API reply, which also fills the reward countdown labels;
 * last-week data comes from SharedData. Closing clears shared flags and may first show a pending
 * reward window, whose close calls Close again.
 */
using System;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.World {
    public class StageRankingLayer : WorldPopupLayer {

        public enum RankingType {
            Current = 0,
            Last = 1
        }

        private BoxCollider closeBoxCollider;
        private UILabel titleLabel;
        private UILabel limitDate;
        private UILabel remainTime;
        private UILabel descLabel;
        public CUIListView rankListView;
        private List<Model.Ranking> rankings;
        private List<StageRankingItem> items = new List<StageRankingItem>();
        private long targetDateTime;
        private long remainSeconds;
        private bool isInit = false;
        private RankingType rankingType;

        /// <summary>
        /// Each path must exist with the component attached, or the lookup fails with a null
        /// reference.
        /// </summary>
        protected override void GetRefObject() {
            closeBoxCollider = transform.Find("Frame/Title/CloseButton").GetComponent<BoxCollider>();
            titleLabel = transform.Find("Frame/Title/Text").GetComponent<UILabel>();
            limitDate = transform.Find("Banner/LimitDate").GetComponent<UILabel>();
            remainTime = transform.Find("Banner/RemainTime").GetComponent<UILabel>();
            descLabel = transform.Find("Banner/Desc").GetComponent<UILabel>();
        }

        public override void Initialize(params object[] param) {
            base.Initialize(param);
            // param[2] must be a boxed int: 0 gives Current and 1 gives Last. Any other value
            // takes the last-week branch, because only Current is tested.
            if(param != null && param.Length > 2 && param[2] != null) {
                rankingType = (RankingType)(int)param[2];
            } else {
                rankingType = AlwaysOnMonoBehaviour<SharedData>.instance.displayLastWeekStarRanking ? RankingType.Last : RankingType.Current;
            }

            if(rankingType == RankingType.Current) {
                // Show runs only after the reply is stored, since it reads the leaderboard back by
                // the same key.
                ApiRequest.StageLocationRank().Call((result) => {
                    SdkManager.instance.SetLeaderboard("stage_location_rank", result.stageLocationRanking);
                    SetTimer(result);
                    Show();
                }, (apiErrorType) => {
                    limitDate.gameObject.SetActive(false);
                    remainTime.gameObject.SetActive(false);
                    Close();
                });
            } else {
                SdkManager.instance.SetLeaderboard("stage_location_last_rank", AlwaysOnMonoBehaviour<SharedData>.instance.lastWeekStageRankgs);
                Show();
            }
        }

        private void InitListView() {
            rankListView.OnGetItemCount = OnGetItemCount;
            rankListView.OnUpdateItem = OnUpdateItem;
            rankListView.Init();
        }

        /// <summary>
        /// An index past the list gets a null item flagged true. With 3 rankings, index 3 is that
        /// extra row.
        /// </summary>
        void OnUpdateItem(int index, GameObject go) {
            StageRankingItem item = go.GetComponent<StageRankingItem>();

            if(rankings != null && index < rankings.Count) {
                item.UpdateItem(rankings[index], index, this, false);
            } else {
                item.UpdateItem(null, index, this, true);
            }
        }

        int OnGetItemCount() {
            if (rankings != null) {
                return rankings.Count + 1;  //+1は自分のランキングと誘うのボタン分
            }
            return 1;   //誘うのボタン分
        }

        /// <summary>
        /// Keeps any earlier list when the leaderboard is missing or has no entries.
        /// </summary>
        private void InitRankinfo() {
            SdkLeaderboard rank = null;
            rank = SdkManager.instance.GetLeaderboard(rankingType == RankingType.Current ? "stage_location_rank" : "stage_location_last_rank");
            if(rank != null && rank.rankInfoes != null) {
                rankings = rank.rankInfoes;
            }
            isInit = true;
        }

        /// <summary>
        /// Only whole days and hours are shown; 200000 seconds gives 2 days and 7 hours, and the
        /// leftover minutes are dropped.
        /// </summary>
        private void SetTimer(Result result) {
            DateTime nextDate = ZenleTiaUtils.JavaTimeStampToDateTime(result.nextRewardTimestamp);
            TimeSpan timeSpan = TimeSpan.FromSeconds(result.nextRewardRemainSec);
            int days = timeSpan.Days;
            int hours = timeSpan.Hours;
            limitDate.text = string.Format(I2.Loc.ScriptLocalization.Get("Text.Rank.NextTime"), nextDate.ToString("yyyy.MM.dd"));
            remainTime.text = string.Format(I2.Loc.ScriptLocalization.Get("Text.Rank.RemainTime"), days, hours);
        }

        /// <summary>
        /// InitRankinfo must precede InitListView so the item count reflects the stored list.
        /// </summary>
        private void Show() {
            InitRankinfo();
            InitListView();
            base.Show();
        }

        /// <summary>
        /// The friend layer opens from the callback given to SwitchLineUserIfGuest.
        /// </summary>
        public void ShowInviteFriendLayer() {
            LineGameManager.instance.SwitchLineUserIfGuest(() => {
                SceneManager.instance.ShowLayer("LineFriendLayer", SceneManager.HidePrevLayerType.ONE, null);
            });
        }

        private void Close() {
            if(rankingType == RankingType.Last) {
                AlwaysOnMonoBehaviour<SharedData>.instance.lastWeekStageRankgs = null;
            }
            AlwaysOnMonoBehaviour<SharedData>.instance.todayFirstLogin = false;
            // The reward window opens without hiding this popup, and its onClose re-enters Close.
            if(AlwaysOnMonoBehaviour<SharedData>.instance.displayLastWeekStarRanking &&
                AlwaysOnMonoBehaviour<SharedData>.instance.lastWeekStageRankReward != null && 
                AlwaysOnMonoBehaviour<SharedData>.instance.lastWeekStageRankReward.goodsType != GoodsType.NONE) {
                RewardWindow window = SceneManager.instance.ShowLayer<RewardWindow>("RewardWindow", SceneManager.HidePrevLayerType.NONE, null);
                window.InitializeWindow(RewardWindow.RewardFrom.StageRank, null, AlwaysOnMonoBehaviour<SharedData>.instance.lastWeekStageRankReward);
                window.onClose = () => {
                    Close();
                };
                // Clearing the reward before Show makes the second Close fail this check and reach
                // base.Close, so the chain stops after one reward.
                AlwaysOnMonoBehaviour<SharedData>.instance.lastWeekStageRankReward = null;
                window.Show();
            } else {
                base.Close();
            }
        }


        #region implemented abstract members of WorldLayer
        public override bool Closeable {
            get {
                return true;
            }
        }
        /// <summary>
        /// Goes through Close so the button also runs the reward check.
        /// </summary>
        public override void CloseByButton() {
            Close();
        }
        #endregion
        /// <summary>
        /// Disabling the close button's collider blocks taps on it until EnableClose.
        /// </summary>
        public void DisableClose() {
            closeBoxCollider.enabled = false;
        }

        public void EnableClose() {
            closeBoxCollider.enabled = true;
        }
    }
}
