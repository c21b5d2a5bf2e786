/*
 * A daily mission's progress against its maximum, whether a reward exists, and that reward's goods
 * type and amount.
 */
using UnityEngine;

namespace Zenletia.Model
{
    public class DailyMission
    {
        public int dailyMissionType { get; set;}

        public int progress { get; set; }

        public int maxProgress { get; set; }

        public bool rewardExists { get; set; }

        public GoodsType rewardGoodsType { get; set; }

        public int rewardAmount { get; set; }
    }
}
