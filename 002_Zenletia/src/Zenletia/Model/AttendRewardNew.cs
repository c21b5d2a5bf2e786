/*
 * Day-keyed login reward data: a new-user list with begin and end values, and a cumulative list
 * with one extra EventReward. Each item pairs a day with an EventReward.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenletia.Model
{
    public class NewUserAttendRewardItem
    {
        public int day;
        public EventReward reward;
    }

    public class NewUserCumulativeLoginRewards
    {
        public List<NewUserAttendRewardItem> newUserCumulativeLoginRewards;
        public long begin;
        public long end;
    }

    public class CumulativeAttendRewards
    {
        public EventReward reward;
        public List<CumulativeAttendRewardsItem> cumulativeLoginRewards;
    }

    public class CumulativeAttendRewardsItem
    {
        public int day;
        public EventReward reward;
    }
}
