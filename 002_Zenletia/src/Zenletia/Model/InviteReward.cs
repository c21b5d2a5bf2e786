namespace Zenletia.Model
{
    /// <summary>
    /// フレンド招待イベント用の報酬クラス.
    /// </summary>
    public class InviteReward
    {
        /// <summary>
        /// The invite count.
        /// </summary>
        public int inviteCount { get; set; }

        /// <summary>
        /// The reward.
        /// </summary>
        public EventReward reward { get; set; }

        /// <summary>
        /// 一定人数招待ごとに受け取れる報酬.
        /// </summary>
        public Goods subGoods { get; set; }
    }
}
