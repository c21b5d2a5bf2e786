/*
 * Has the same shape as IRewardFrom: Initialize with a window and a reward, an IEnumerator Show,
 * Hide and Destroy.
 */
using System.Collections;
using UnityEngine;

public interface IRewardObject {

    IRewardObject Initialize(RewardWindow rewardWindow, object reward);

    IEnumerator Show();
    void Hide();
    void Destroy();

}
