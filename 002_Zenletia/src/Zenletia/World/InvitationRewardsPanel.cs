/*
 * Builds and updates an invitation reward gauge. Init takes the reward list and creates one reward
 * item, progress bar, goal marker and goal label for each reward by cloning the first child of
 * each kind, then stores the rewards as an array. UpdateInvitationStatus reads the user's invite
 * count, sizes each bar, places each marker along the gauge and updates each item's state.
 * SetDisable and ShowReward only toggle objects that Init built. UpdateInvitationStatus and
 * ShowReward need an earlier Init with a non-null list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using I2.Loc;

namespace Zenletia.World
{
    /// <summary>
    /// 친구 초대 보상 슬라이더.
    /// </summary>
    public class InvitationRewardsPanel : MonoBehaviour
    {
        /// <summary>
        /// 보상 개수.
        /// </summary>
        private int rewardCountMax = 3;

        /// <summary>
        /// items, the progress arrays and rewards share indexes: entry i of each belongs to reward
        /// i, and Init sizes them all to rewardCountMax.
        /// </summary>
        private ItemInvitationReward[] items;
        private InviteReward[] rewards;

        private UISprite progressBg;
        private UISprite progressArrow;
        private UISprite[] progressBars;
        private UISprite[] progressGoals;
        private UILabel[] progressGoalText;
        private UILabel progressCurrentLabel;
        private UILabel progressTotalLabel;

        // 진행도바.
        private readonly int maxProgressBarWidth = 476;

        // 시작점 목표 표식.
        private readonly float startGoalPosX = 5;
        // 끝점 목표 표식.
        private readonly float endGoalPosX = 485;

        /// <summary>
        /// Bar sprites are assigned in this order and repeat every four rewards, so a fifth bar
        /// uses the first colour again.
        /// </summary>
        private List<string> progressSpriteMap = new List<string>()
        {
            "invite_gaugebar_yellow",
            "invite_gaugebar_green",
            "invite_gaugebar_blue",
            "invite_gaugebar_pink"
        };

        /// <summary>
        /// 갱신.
        /// </summary>
        public void Init(List<InviteReward> rewards)
        {
            // A null list keeps the previous count and the previous rewards.
            if (rewards != null)
            {
                rewardCountMax = rewards.Count;
            }

            // InitProgress sizes its loop by items, so InitItems must run first.
            InitItems();
            InitProgress();

            // The array copy keeps the list's order, and adding or removing entries in the
            // caller's list later does not change it.
            this.rewards = rewards != null ? AdoptInviteRewards(rewards) : this.rewards;
        }

        /// <summary>
        /// 리워드 슬라이더 비활성화.
        /// </summary>
        public void SetDisable()
        {
            if (items != null)
            {
                // Bars and markers are found by the index names that InitProgress gives its
                // clones.
                for (int i = 0; i < rewardCountMax && i < items.Length; i++)
                {
                    items[i].gameObject.SetActive(false);
                    transform.Find("Progress/Bar/" + i).gameObject.SetActive(false);
                    transform.Find("Progress/Goal/" + i).gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 리워드 슬라이더에 있는 숫자 등 정보 갱신.
        /// </summary>
        /// <param name="activeReward">If set to <c>true</c> active reward.</param>
        public void UpdateInvitationStatus(bool activeReward = false)
        {
            // 친구 초대 수
            int count = LineGameManager.instance.GetUser().inviteCount;
            // The last reward's count is taken as the full goal, so rewards are expected in
            // ascending inviteCount order.
            int goal = rewards[rewards.Length - 1].inviteCount;

            // Fill ratio, capped at 1. With goals of 5, 10 and 20 and 8 invites, goal is 20 and
            // the ratio is 0.4.
            float denominator = Mathf.Min(1f, (float)count / (float)goal);

            for (int i = 0; i < rewards.Length; ++i)
            {
                int target = rewards[i].inviteCount;
                float rateGoalX = (float)target / (float)goal;

                // Each bar runs from the gauge start to the smaller of the fill ratio and its own
                // goal ratio. In the example, bar 0 gets floor(476 × 0.25) = 119 and bars 1 and 2
                // get floor(476 × 0.4) = 190. Bars are hidden while the ratio is not positive.
                progressBars[i].enabled = denominator > 0;
                {
                    if (denominator > rateGoalX)
                    {
                        progressBars[i].width = Mathf.FloorToInt(maxProgressBarWidth * rateGoalX);
                    }
                    else
                    {
                        progressBars[i].width = Mathf.FloorToInt(maxProgressBarWidth * denominator);
                    }
                }

                {
                    // The last marker, which would sit at x 485, is hidden; markers whose goal has
                    // been reached switch to the other line sprite.
                    progressGoals[i].gameObject.SetActive(i < rewards.Length - 1);
                    progressGoals[i].transform.localPosition = new Vector3(
                        rateGoalX * (endGoalPosX - startGoalPosX) + startGoalPosX,
                        progressGoals[i].transform.localPosition.y,
                        0);
                    progressGoals[i].spriteName = count >= target ? "invite_gauge_line" : "invite_gaugebar_line";
                }

                {
                    // Each label shares its marker's x, so in the example the label for goal 10
                    // sits at 245.
                    progressGoalText[i].transform.localPosition = new Vector3(
                        rateGoalX * (endGoalPosX - startGoalPosX) + startGoalPosX,
                        progressGoalText[i].transform.localPosition.y,
                        0);
                    progressGoalText[i].text = string.Format(ScriptLocalization.Get("Text.LineFrinds.Invitaions"), target);
                }

                // An item is complete once its target is reached, and only the item whose range
                // holds the count is flagged as current. With 8 invites, reward 1 (from 5 up to
                // 10) gets true, reward 0 is complete and reward 2 is not flagged. Once the count
                // reaches the last goal, no item is flagged.
                items[i].SetInvitationComplete(count >= target);
                items[i].UpdateRewardInfo(rewards[i], (i == 0 || rewards[i - 1].inviteCount <= count) && count < target);
                // Items are shown only when activeReward is true, so the default call hides them
                // all.
                items[i].gameObject.SetActive(activeReward);
            }

            progressArrow.gameObject.SetActive(count > 0);
            // The arrow width is the filled width rounded down to a multiple of 19: 190 stays 190,
            // while a ratio of 0.45 gives 214, which becomes 209.
            progressArrow.width = Mathf.FloorToInt(maxProgressBarWidth * denominator) - Mathf.FloorToInt(maxProgressBarWidth * denominator) % 19;
            // The current count is capped at the goal, so 25 invites toward a goal of 20 show as
            // 20/20.
            progressCurrentLabel.text = Mathf.Min(count, goal).ToString();
            progressTotalLabel.text = string.Format("/{0}", goal);

        }

        /// <summary>
        /// 리워드 보상 확인.
        /// </summary>
        public void ShowReward()
        {
            for (int i = 0; i < rewards.Length; ++i)
            {
                items[i].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 아이템 초기화.
        /// </summary>
        private void InitItems()
        {
            // Rebuilt on every Init. Item 0 reuses the existing Buttons/Info object, and the other
            // items are clones of it.
            items = new ItemInvitationReward[rewardCountMax];

            for (int i = 0; i < items.Length; ++i)
            {
                if (i == 0)
                {
                    items[i] = transform.Find("Buttons/Info").gameObject.AddComponent<ItemInvitationReward>();
                }
                else
                {
                    // The clone is created without a parent, so its layer, parent and scale are
                    // copied from item 0 before the grid lays it out.
                    items[i] = Instantiate(items[0].gameObject).GetComponent<ItemInvitationReward>();
                    items[i].gameObject.layer = items[0].gameObject.layer;
                    items[i].transform.parent = items[0].transform.parent;
                    items[i].transform.localScale = items[0].transform.localScale;
                }

                items[i].gameObject.name = "Info" + (i + 1);
                items[i].Init();
            }

            // Lays out the buttons again so the new clones take their places in the grid.
            transform.Find("Buttons").GetComponent<UIGrid>().Reposition();
        }

        /// <summary>
        /// 진행도 초기화.
        /// </summary>
        private void InitProgress()
        {
            GameObject progress = transform.Find("Progress").gameObject;
            progressBg = progress.transform.Find("Bar").GetComponent<UISprite>();
            progressArrow = progress.transform.Find("Arrow").GetComponent<UISprite>();
            progressBars = new UISprite[rewardCountMax];
            progressGoals = new UISprite[rewardCountMax];
            progressGoalText = new UILabel[rewardCountMax];

            GameObject progressBarObj = progress.transform.Find("Bar/0").gameObject;
            GameObject progressGoalObj = progress.transform.Find("Goal/0").gameObject;
            GameObject progressGoalTextObj = progress.transform.Find("GoalText/0").gameObject;

            progressBars[0] = progressBarObj.GetComponent<UISprite>();
            progressGoals[0] = progressGoalObj.GetComponent<UISprite>();
            progressGoalText[0] = progressGoalTextObj.GetComponent<UILabel>();

            // Clones are named by their index so that SetDisable can find them by path.
            for (int i = 1; i < items.Length; ++i)
            {
                progressBars[i] = Instantiate(progressBarObj).GetComponent<UISprite>();
                progressBars[i].transform.parent = progressBarObj.transform.parent;
                progressBars[i].transform.localPosition = progressBarObj.transform.localPosition;
                progressBars[i].transform.localScale = progressBarObj.transform.localScale;
                // Each bar sits one depth below the one before it, so bar 0, which is never longer
                // than the later bars, draws on top of them.
                progressBars[i].depth = progressBars[i - 1].depth - 1;
                progressBars[i].name = i.ToString();

                progressGoals[i] = Instantiate(progressGoalObj).GetComponent<UISprite>();
                progressGoals[i].transform.parent = progressGoalObj.transform.parent;
                progressGoals[i].transform.localPosition = progressGoalObj.transform.localPosition;
                progressGoals[i].transform.localScale = progressGoalObj.transform.localScale;
                progressGoals[i].depth = progressGoals[i - 1].depth - 1;
                progressGoals[i].name = i.ToString();

                progressGoalText[i] = Instantiate(progressGoalTextObj).GetComponent<UILabel>();
                progressGoalText[i].transform.parent = progressGoalTextObj.transform.parent;
                progressGoalText[i].transform.localPosition = progressGoalTextObj.transform.localPosition;
                progressGoalText[i].transform.localScale = progressGoalTextObj.transform.localScale;
                progressGoalText[i].name = i.ToString();
            }

            InitProgressBarSprite();

            GameObject label = progress.transform.Find("Label").gameObject;
            this.progressCurrentLabel = label.transform.Find("Current").GetComponent<UILabel>();
            this.progressTotalLabel = label.transform.Find("Total").GetComponent<UILabel>();
        }

        /// <summary>
        /// 진행도 스프라이트 초기화.
        /// </summary>
        private void InitProgressBarSprite()
        {
            for (int i = 0; i < progressBars.Length; ++i)
            {
                progressBars[i].spriteName = progressSpriteMap[i % progressSpriteMap.Count];
            }
        }

        /// <summary>
        /// 리워드들 값 변환.
        /// </summary>
        /// <returns>The invite rewards.</returns>
        /// <param name="list">List.</param>
        private InviteReward[] AdoptInviteRewards(List<InviteReward> list)
        {
            int idx = 0;
            InviteReward[] inviteRewards = new InviteReward[list.Count];
            foreach (InviteReward item in list)
            {
                inviteRewards[idx] = item;
                ++idx;
            }
            return inviteRewards;
        }
    }
}
