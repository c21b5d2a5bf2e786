/*
 * Plays a single reward box for a stage rank. Show starts the spine_con animation, fades in the
 * box and shadow, starts the particles, and then waits until the waiting flag is cleared;
 * OnClickBox is the method here that clears it. After the wait it dismisses the prompt and bubble
 * and plays the box animation, then asks the window to show the reward after a fixed delay.
 * SpineCon_Event keeps spine_con looping between its loop markers and records its touch event
 * time, which Show jumps to after the wait. Initialize only finds the child objects and hides the
 * box, shadow and touch prompt.
 */
using UnityEngine;
using System.Collections;
using ZenleTia.Extensions;
using Spine.Unity;
using Spine;

public class RewardFrom_StageRank : MonoBehaviour, IRewardFrom
{
    private GameObject box;
    private GameObject shadow;
    private GameObject touch;
    private SkeletonAnimation spineBox;
    private SkeletonAnimation spineCon;
    private ParticleSystem particle;

    private RewardWindow rewardWindow;
    private float spineConLoopStartTime;
    private float spineConLoopEndTime;

    /// <summary>
    /// Show sets this to true again before its wait, so the initial value does not end the wait
    /// early.
    /// </summary>
    private bool waiting = true;

    public IRewardFrom Initialize(RewardWindow rewardWindow, object parameter)
    {
        this.rewardWindow = rewardWindow;

        this.box = this.transform.FindChild("box").gameObject;
        this.shadow = this.transform.FindChild("shadow").gameObject;
        this.touch = this.transform.FindChild("touch").gameObject;
        // spine_box sits under box, so it only becomes active once box does.
        this.spineBox = this.transform.FindChild("box/spine_box").GetComponent<SkeletonAnimation>();
        this.spineCon = this.transform.FindChild("spine_con").GetComponent<SkeletonAnimation>();
        this.particle = this.transform.FindChild("particle").GetComponent<ParticleSystem>();

        this.box.SetActive(false);
        this.shadow.SetActive(false);
        this.touch.SetActive(false);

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

    public IEnumerator Show()
    {
        SceneManager.instance.SetTouchActivate(false);
        gameObject.SetActive(true);

        yield return new WaitForSeconds(0.2f);

        this.spineCon.gameObject.SetActive(true);
        // The skeleton state may not exist right after activation; the coroutine polls each frame.
        while (this.spineCon.state == null)
        {
            yield return null;
        }

        spineCon.state.Event += SpineCon_Event;
        spineCon.state.SetAnimation(0, "animation", false);

        box.SetActive(true);
        this.shadow.SetActive(true);

        // The particles start half a second after the box appears.
        yield return new WaitForSeconds(0.5f);

        particle.Play();

        waiting = true;
        SceneManager.instance.SetTouchActivate(true);

        touch.SetActive(true);
        // Loops until OnClickBox clears waiting.
        while (waiting)
        {
            yield return null;
        }

        SceneManager.instance.SetTouchActivate(false);
        touch.SetActive(false);

        TweenAlpha.Begin(this.shadow, 1.0f, 0.0f);
        particle.Stop();

        // Removing the handler before the jump stops loop_end from rewinding, so spine_con
        // continues from its touch event time.
        spineCon.state.Event -= SpineCon_Event;
        this.spineCon.state.GetCurrent(0).Time = this.spineConLoopEndTime;

        transform.FindChild("a/con_bubble").GetComponent<TweenScale>().Play(false);

        // spine_box has been active since box was shown, so this loop usually ends at once.
        while (this.spineBox.state == null)
        {
            yield return null;
        }

        this.spineBox.state.Event += SpineBox_state_Event;
        this.spineBox.state.SetAnimation(0, "animation", false);

        // A fixed 0.7 s delay, not a spine event, decides when the reward appears. Touch is not
        // re-enabled here.
        yield return new WaitForSeconds(0.7f);

        rewardWindow.ShowReward();

        yield break;
    }

    private void OnClickBox()
    {
        waiting = false;
    }

    private void SpineBox_state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        switch (e.Data.Name)
        {
            // Every event from the box animation is only logged as a warning.
            default:
                Zentazo.Logger.LogWarning(e.Data.Name);
                break;
        }
    }

    private void SpineCon_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // Reads the touch event's time once from the current animation. A value left at 0 means
        // the event was not found, and the scan repeats on the next event.
        if (this.spineConLoopEndTime == 0f)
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
                            if (ec.Data.name == "touch")
                            {
                                this.spineConLoopEndTime = ec.Time;
                                break;
                            }
                        }
                    }
                }

                if (this.spineConLoopEndTime != 0f)
                {
                    break;
                }
            }
        }

        switch (e.Data.Name)
        {
            case "textbox_apearrance":
                this.transform.FindChild("a/con_bubble").gameObject.SetActive(true);
                break;
            case "loop_start":
                this.spineConLoopStartTime = e.Time;
                break;
            case "loop_end":
                // Moves back to loop_start so the segment repeats until Show removes this handler.
                state.GetCurrent(trackIndex).Time = this.spineConLoopStartTime;
                break;
            default:
                Zentazo.Logger.LogWarning(e.Data.Name);
                break;
        }
    }
}
