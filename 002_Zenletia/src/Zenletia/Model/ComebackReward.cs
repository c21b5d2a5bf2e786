/*
 * Comeback reward schedule: the current day plus DayReward entries, each pairing a day with an
 * EventReward.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenletia.Model
{
    public class ComebackReward
    {
        public int currentDay { get; set; }
        public List<DayReward> dayRewards { get; set; }
    }
    public class DayReward
    {
        public int day { get; set; }
        public EventReward reward { get; set; }
    }

}
