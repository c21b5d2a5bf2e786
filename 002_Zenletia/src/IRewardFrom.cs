/*
 * Set up from a RewardWindow and a reward object; Show returns an IEnumerator, and Hide and
 * Destroy follow.
 */
using System.Collections;
using UnityEngine;

public interface IRewardFrom {
    IRewardFrom Initialize(RewardWindow rewardWindow, object reward);
    IEnumerator Show();
    void Hide();
    void Destroy();
}
