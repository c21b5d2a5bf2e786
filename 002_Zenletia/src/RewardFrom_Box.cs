/*
 * Plays a box-opening animation for the reward window or, in the popup case, shows only one title.
 * Initialize picks a skin and a title from the box type and subscribes to the window's touch
 * event. Show is a coroutine that plays the closed animation, waits for a tap, then plays the
 * opening. The waiting flag is cleared in two places: OnClickTouch after the tap, and Spine_Event
 * on the reward event, which also hides the box and asks the window to show the reward.
 */
using ZenleTia.Extensions;
using UnityEngine;
using Spine.Unity;
using System.Collections;
using Spine;

public class RewardFrom_Box : MonoBehaviour, IRewardFrom
{
    private string skinName;

    private SkeletonAnimation spine;
    private RewardWindow rewardWindow;
    private RewardWindow.BoxType boxType;

    /// <summary>
    /// Key times taken from the animation's loop_start and loop_end events; a loopEnd of 0 means
    /// the loop_end time has not been found yet.
    /// </summary>
    private float loopStart;
    private float loopEnd;
    private bool readyToShow;
    /// <summary>
    /// Show polls this flag each frame; it is set to true before each of the two waits and cleared
    /// by the touch handler or by a spine event.
    /// </summary>
    private bool waiting;

    public IRewardFrom Initialize(RewardWindow rewardWindow, object parameter)
    {
        this.rewardWindow = rewardWindow;
        // Only a BoxType parameter sets boxType; any other parameter, such as a string, leaves the
        // field at its default value.
        if (parameter is RewardWindow.BoxType)
        {
            this.boxType = (RewardWindow.BoxType)parameter;
        }

        // 퀘스트싱크로 PopUp으로 호출된 경우
        if (this.boxType == RewardWindow.BoxType.Popup)
        {
            // A string names the one child of titles to keep active, and every top-level child
            // except titles is turned off. Without a string the object is destroyed. Either way
            // null is returned, so there is no touch subscription and nothing to Show.
            if (parameter is string)
            {
                foreach (Transform t in this.transform.FindChild("titles"))
                {
                    t.gameObject.SetActive(t.name == (string)parameter);
                }
                foreach (Transform t in this.transform)
                {
                    t.gameObject.SetActive(t.name == "titles");
                }
                this.gameObject.SetActive(true);
            }
            else
            {
                Destroy(this.gameObject);
            }

            return null;
        }

        // Removed again in OnDisable; the handler ends the first wait in Show.
        rewardWindow.OnClickTouch += OnClickTouch;

        this.spine = this.transform.FindChild("spine").GetComponent<SkeletonAnimation>();
        // Puts the spine renderer five sorting orders above the window's highest order.
        this.spine.GetComponent<Renderer>().sortingOrder = rewardWindow.SortingOrderMax + 5;

        // Types not listed in the switch keep this bronze quest skin with title "2". For example,
        // ExplorerSilver gives ce_box_silver with title "1".
        this.skinName = "qw_box_bronze";
        string titleName = "2"; // 모험 탐험
        switch (this.boxType)
        {
            case RewardWindow.BoxType.QuestBronze:
                this.skinName = "qw_box_bronze";
                titleName = "3"; // 퀘스트 탐험
                break;
            case RewardWindow.BoxType.QuestSilver:
                this.skinName = "qw_box_silver";
                titleName = "3"; // 퀘스트 탐험
                break;
            case RewardWindow.BoxType.QuestGold:
                this.skinName = "qw_box_gold";
                titleName = "3"; // 퀘스트 탐험
                break;
            case RewardWindow.BoxType.ExplorerBronze:
                this.skinName = "ce_box_bronze";
                titleName = "1"; // 돌발 탐험
                break;
            case RewardWindow.BoxType.ExplorerSilver:
                this.skinName = "ce_box_silver";
                titleName = "1"; // 돌발 탐험
                break;
            case RewardWindow.BoxType.ExplorerGold:
                this.skinName = "ce_box_gold";
                titleName = "1"; // 돌발 탐험
                break;
        }

        // 타이틀 바꾸기
        foreach (Transform t in this.transform.FindChild("titles"))
        {
            // Only the title child whose name matches titleName stays active.
            t.gameObject.SetActive(t.name == titleName);
        }

        PopupManager.SetSortingLayer(gameObject, rewardWindow.SortingLayerName, rewardWindow.SortingOrderMax, rewardWindow.DepthMax);

        return this;
    }

    private void OnDisable()
    {
        // The check covers a disable that happens before Initialize has stored the window.
        if (this.rewardWindow != null)
        {
            this.rewardWindow.OnClickTouch -= OnClickTouch;
        }
    }

    private void OnClickTouch()
    {
        waiting = false;
    }
    public void Hide()
    {
        foreach (Transform t in this.transform)
        {
            t.gameObject.SetActive(t.name == "titles");
        }
    }

    public void Destroy()
    {
        // Unity's bool check on the object is false once it is destroyed, which skips a second
        // destroy.
        if (this.gameObject)
        {
            Destroy(this.gameObject);
        }
    }

    public IEnumerator Show()
    {
        SceneManager.instance.SetTouchActivate(false);
        gameObject.SetActive(true);

        // The skeleton state may not exist until the object is active and initialized, so the
        // coroutine polls once per frame before touching it.
        while (this.spine.state == null)
        {
            yield return null;
        }

        this.spine.state.Event += Spine_Event;
        this.spine.skeleton.SetSkin(skinName);

        spine.state.SetAnimation(0, "normal", false);
        SoundManager.instance.PlaySound("se_item_get");

        SceneManager.instance.SetTouchActivate(true);

        rewardWindow.ShowTouch();

        // First wait: ends when the window's touch event reaches OnClickTouch.
        waiting = true;
        while (waiting)
        {
            yield return null;
        }

        rewardWindow.ShowTouch(false);

        // Second wait: ended by the appearance_reward/text/button event in Spine_Event when the
        // open animation reaches it.
        waiting = true;
        SceneManager.instance.SetTouchActivate(false);
        spine.state.SetAnimation(0, "open", false);
        SoundManager.instance.PlaySound("se_random_box");

        while (waiting)
        {
            yield return null;
        }

        SceneManager.instance.SetTouchActivate(true);

        yield break;
    }

    private void Spine_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // On an event that arrives while loopEnd is still 0, this scans the current animation's
        // event timelines for the loop_end key time and stops at the first match. A loop_end keyed
        // at time 0 leaves loopEnd at 0, so the scan repeats on every event.
        if (this.loopEnd == 0f)
        {
            var to = state.GetCurrent(trackIndex).Animation.Timelines;
            foreach (var t in to)
            {
                if (t != null && t is EventTimeline)
                {
                    Spine.Event[] events = ((EventTimeline)t).Events;
                    if (events != null)
                    {
                        foreach (var ec in events)
                        {
                            if (ec.Data.name == "loop_end")
                            {
                                loopEnd = ec.Time;
                                break;
                            }
                        }
                    }
                }

                if (loopEnd != 0f)
                {
                    break;
                }
            }
        }

        switch (e.Data.Name)
        {
            case "loop_start":
                this.loopStart = e.Time;
                break;

            case "loop_end":
                this.loopEnd = e.Time;

                // While readyToShow is false, moving the track back to loopStart replays the
                // segment between the two markers.
                if (!this.readyToShow)
                {
                    state.GetCurrent(trackIndex).Time = this.loopStart;
                }
                break;
            case "particle_star":
                this.transform.FindChild("end_particle").gameObject.SetActive(true);
                break;
            case "appearance_reward/text/button":
                // Hide leaves only the titles child active before the window shows the reward.
                // Clearing waiting ends the second wait in Show.
                Hide();
                rewardWindow.ShowReward();
                waiting = false;
                break;
            default:
                // Any event name not handled above is logged as an error.
                Debug.LogError(e.Data.Name);
                break;
        }
    }
}
