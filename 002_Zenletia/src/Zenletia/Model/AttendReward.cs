/*
 * Attendance reward data: reward items, Vector3 positions, and maximum continuous and cumulative
 * attendance counts. Each item gives a goods type, icon name, amount, X/Y scale and a comment
 * index.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenletia.Model
{
    public class AttendReward
    {
        public List<AttendRewardItem> rewards { get; set; }

        public List<Vector3> pandaPositions { get; set; }

        public int maxContinueAttendCount { get; set; }

        public int maxCumulativeAttendCount { get; set; }
    }

    public class AttendRewardItem
    {
        public GoodsType goodsType { get; set; }

        public string iconName { get; set; }

        public int amount { get; set; }

        public double scaleX { get; set; }

        public double scaleY { get; set; }

        public int commentIndex { get; set; }
    }

}
