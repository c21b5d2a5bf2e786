/*
 * Plain data holders: one describes a stage's main and sub reward with a received flag, the other
 * holds two display flags.
 */
using UnityEngine;

public class AchieveIAPEvent
{
    public int stage;
    public Zenletia.Model.GoodsType rewardGoodsType;
    public int rewardAmount;

    public string rewardFriendId;

    public Zenletia.Model.GoodsType rewardSubGoodsType;
    public int rewardSubAmount;

    public bool receive;
}

public class AchieveIAPEventDisplay
{
    public bool newReward;

    public bool purchased;
}
