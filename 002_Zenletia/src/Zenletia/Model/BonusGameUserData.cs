/*
 * Per-user bonus game counters, and bonus stage limits that default to 2 stages and 10 heart
 * mileage.
 */
using UnityEngine;

namespace Zenletia.Model
{
    public class BonusGameUserData
    {
        public int dailyHeartMileage;

        public int bonusStageCount;

        public int topScore;
    }

    public class BonusStageInfo
    {
        public int maxBonusStageCount = 2;

        public int requireHeartMileage = 10;
    }
}
