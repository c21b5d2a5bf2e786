/*
 * Plays a treasure-box opening for a treasure piece result. Initialize reads the result, looks up
 * its treasure, and chooses the skin from the box type and the animation from the treasure grade.
 * Show starts the animation and waits. Spine_Event holds the animation in a loop between
 * looping_start and looping_end until OnClickTouch sets readyToShow. After that it plays the
 * opening sound, and on coupon_appearance_sfx it shows the reward and the title and ends the wait.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections;
using Spine;
using Zenletia.Model;

public class RewardFrom_TreasureBox : MonoBehaviour, IRewardFrom
{
    private string skinName;
    private string animationName;
    private SkeletonAnimation spine;
    private GameObject title;
    private RewardWindow rewardWindow;
    private TreasurePieceResult treasurePieceResult;
    private Treasure treasure;

    private float loopStart;
    private float loopEnd;
    private bool readyToShow;
    /// <summary>
    /// Set to true in Show and cleared only by the coupon_appearance_sfx event.
    /// </summary>
    private bool waiting = false;

    public IRewardFrom Initialize(RewardWindow rewardWindow, object parameter)
    {
        this.rewardWindow = rewardWindow;

        if (parameter is TreasurePieceResult)
        {
            treasurePieceResult = parameter as TreasurePieceResult;
        }

        // Returns null when the parameter is not a TreasurePieceResult or there is no window.
        if (treasurePieceResult == null || rewardWindow == null)
        {
            return null;
        }

        // Subscribed before the treasure lookup and removed in OnDisable.
        rewardWindow.OnClickTouch += OnClickTouch;

        treasure = TreasureInspector.instance.GetTreasureByID(treasurePieceResult.treasureId);
        if (treasure == null)
        {
            return null;
        }

        this.spine = this.transform.FindChild("spine").GetComponent<SkeletonAnimation>();
        this.title = this.transform.FindChild("title").gameObject;

        this.spine.GetComponent<Renderer>().sortingOrder = rewardWindow.SortingOrderMax + 5;
        // GOLD maps to "gold" and SILVER to "silver"; any other box type gets "bronze".
        this.skinName = treasurePieceResult.boxType == TreasureBoxType.GOLD ? "gold" : (treasurePieceResult.boxType == TreasureBoxType.SILVER ? "silver" : "bronze");
        // Grade 4 or higher, such as 5, uses "special"; grade 3 uses "normal".
        this.animationName = treasure.grade >= 4 ? "special" : "normal";

        PopupManager.SetSortingLayer(gameObject, rewardWindow.SortingLayerName, rewardWindow.SortingOrderMax, rewardWindow.DepthMax);

        return this;
    }

    public void Hide()
    {
        foreach (Transform t in this.transform)
        {
            t.gameObject.SetActive(t.name == "title");
        }
    }

    public void Destroy()
    {
        if (this.gameObject)
        {
            Destroy(this.gameObject);
        }
    }

    private void OnDisable()
    {
        if (this.rewardWindow != null)
        {
            this.rewardWindow.OnClickTouch -= OnClickTouch;
        }
    }

    public IEnumerator Show()
    {
        SceneManager.instance.SetTouchActivate(false);
        gameObject.SetActive(true);

        while (this.spine.state == null)
        {
            yield return null;
        }

        this.spine.state.Event += Spine_Event;
        this.spine.skeleton.SetSkin(skinName);

        spine.state.SetAnimation(0, this.animationName, false);
        SoundManager.instance.PlaySound("se_item_get");

        // The tap prompt shows while the animation loops; OnClickTouch handles the tap.
        this.rewardWindow.ShowTouch();
        SceneManager.instance.SetTouchActivate(true);

        waiting = true;
        while (waiting)
        {
            yield return null;
        }

        SceneManager.instance.SetTouchActivate(true);
    }

    private void OnClickTouch()
    {
        this.readyToShow = true;
        // If loopEnd is known, moving track 0 to it ends the loop at once and hides the prompt. If
        // no event has fired yet, only readyToShow is set, and the next looping_end plays through
        // without a rewind.
        if (this.loopEnd != 0)
        {
            TrackEntry track = this.spine.state.GetCurrent(0);
            if (track != null)
            {
                track.Time = this.loopEnd;
                this.rewardWindow.ShowTouch(false);
                SceneManager.instance.SetTouchActivate(false);
            }
        }
    }

    private void Spine_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // Reads the looping_end key time once from the current animation so that a tap can skip
        // straight to it; 0 means not found yet.
        if (loopEnd == 0f)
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
                            if (ec.Data.name == "looping_end")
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
            case "looping_start":
                this.loopStart = e.Time;
                break;
            case "looping_end":
                this.loopEnd = e.Time;
                // Before the tap the segment repeats from looping_start; after it the grade picks
                // the opening sound, rare for grade 4 or higher.
                if (!this.readyToShow)
                {
                    state.GetCurrent(trackIndex).Time = this.loopStart;
                }
                else
                {
                    SoundManager.instance.PlaySound(treasure.grade >= 4 ? "se_treasure_open_rare" : "se_treasure_open_normal");
                }
                break;
            case "coupon_appearance_sfx":
                this.rewardWindow.ShowReward();
                this.title.SetActive(true);
                // Clearing waiting ends the wait in Show.
                waiting = false;
                break;
            default:
                break;
        }
    }
}
