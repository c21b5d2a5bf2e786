/*
 * Models a quest world's schedule, availability, stage gifts and rewards, plus the reward given
 * for clearing it.
 */
using System.Collections.Generic;
using Zenletia.Model;

namespace Zenletia.Model
{
    public class QuestWorld
    {
        public long begin { get; set; }
        public long end { get; set; }
        public int remainSeconds { get; set; }
        public bool available { get; set; }
        /// <summary>
        /// Kept as an int; QuestRewardType below gives GOODS, FRIEND and TREASURE the same 0, 1, 2
        /// values, so a cast maps them directly.
        /// </summary>
        public int rewardType { get; set; } //0: goods, 1: friend, 2: treasure
        public string rewardFriendId { get; set; }
        public string rewardTreasureId { get; set; }
        public string questMapId { get; set; }
        public int minStageNum { get; set; }
        public string message { get; set; }
        public List<int> clearGrades { get; set; }
        public List<StageSpecialGift> specialGifts { get; set; }
        public List<StageReward> stageArriveRewards { get; set; }
        public RandomGoods randomGoods { get; set; }
        public long stageSpecialEventGiftsRemainTime { get; set; }
        public List<StageSpecialGift> stageClearEventRewards { get; set; }
    }

    /// <summary>
    /// NONE is -1, so the members after it count up from 0: GOODS 0, FRIEND 1, TREASURE 2, then
    /// PREMIUM_PET_SPIN_COUPON 3 through NORMAL_FRIEND_SPIN_COUPON 7. Inserting a member shifts
    /// every later value.
    /// </summary>
    public enum QuestRewardType
    {
        NONE = -1,
        GOODS, FRIEND, TREASURE,
        PREMIUM_PET_SPIN_COUPON, GOLD_BOX, SILVER_BOX, BRONZE_BOX, NORMAL_FRIEND_SPIN_COUPON
    }

    public class QuestWorldClearReward
    {
        public QuestRewardType rewardType { get; set; }
        public TreasurePieceResult treasure { get; set; }
        public List<Goods> goodsList { get; set; }
    }
}
