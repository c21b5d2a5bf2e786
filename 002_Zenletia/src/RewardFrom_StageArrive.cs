/*
 * Shows three reward boxes on stage arrival and lets the player pick one. Initialize lays out the
 * boxes, arrows and shadows through CreateBoxes and GetChild, and finds two Spine animations. Show
 * plays the spine_con animation and reveals the boxes one at a time, then returns with touch
 * enabled. A click on a box reaches OnClickBox, which disables every box collider and starts
 * ShowBoxAnimation. That coroutine fades the other boxes and puts the spine_box animation in place
 * of the chosen box; its reward_appearance event then asks the window to show the reward.
 */
using UnityEngine;
using System.Collections;
using ZenleTia.Extensions;
using Zenletia.Common;
using Spine.Unity;
using Spine;

public class RewardFrom_StageArrive : MonoBehaviour, IRewardFrom
{
    private const int AmountBox = 3;
    private const float BoxWidth = 200.0f;

    /// <summary>
    /// Indexed 0 to AmountBox-1 from left to right; filled by CreateBoxes.
    /// </summary>
    private GameObject[] boxes = new GameObject[AmountBox];
    private GameObject[] arrows = new GameObject[AmountBox];
    private GameObject[] shadows = new GameObject[AmountBox];
    private SkeletonAnimation spineBox;
    private SkeletonAnimation spineCon;
    private RewardWindow rewardWindow;
    /// <summary>
    /// Loop start time and touch event time of spine_con. A value of 0 in spineConLoopEndTime means
    /// the touch time has not been read yet.
    /// </summary>
    private float spineConLoopStartTime;
    private float spineConLoopEndTime;

    public IRewardFrom Initialize(RewardWindow rewardWindow, object parameter)
    {
        this.rewardWindow = rewardWindow;

        // Must run before Show, which indexes the three arrays.
        CreateBoxes();

        this.spineBox = this.transform.FindChild("spine_box").GetComponent<SkeletonAnimation>();
        this.spineCon = this.transform.FindChild("spine_con").GetComponent<SkeletonAnimation>();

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

        // Brief pause after activation before spine_con starts.
        yield return new WaitForSeconds(0.2f);

        this.spineCon.gameObject.SetActive(true);
        // The skeleton state may not exist on the first frames after activation, so the coroutine
        // polls until it does.
        while (this.spineCon.state == null)
        {
            yield return null;
        }

        this.spineCon.state.Event += SpineCon_Event;
        // Played once without looping; SpineCon_Event keeps it repeating between its loop markers.
        this.spineCon.state.SetAnimation(0, "animation", false);

        // 보물상자 3개 펼쳐짐
        for (int i = 0; i < AmountBox; i++)
        {
            // With a 0.3 s pause after each box, the three boxes appear over about 0.9 s.
            this.boxes[i].SetActive(true);
            this.shadows[i].SetActive(true);
            yield return new WaitForSeconds(0.3f);
        }

        this.transform.FindChild("arrows").gameObject.SetActive(true);
        this.transform.FindChild("touch").gameObject.SetActive(true);

        // Show ends here; the rest of the sequence is driven by a box click.
        SceneManager.instance.SetTouchActivate(true);

        yield break;
    }

    private IEnumerator ShowBoxAnimation(int index)
    {
        // Touch stays off through this coroutine; nothing here turns it back on.
        SceneManager.instance.SetTouchActivate(false);
        yield return new WaitForSeconds(0.3f);
        // Removing the handler first stops loop_end from rewinding the track. Jumping to the touch
        // event's time then lets spine_con play on past the loop.
        this.spineCon.state.Event -= SpineCon_Event;
        this.spineCon.state.GetCurrent(0).Time = this.spineConLoopEndTime;
        // Play(false) runs these tweens in reverse to dismiss the bubble and the touch prompt.
        this.transform.FindChild("a/con_bubble").GetComponent<TweenScale>().Play(false);
        this.transform.FindChild("touch/touch").GetComponent<TweenAlpha>().Play(false);

        float disappearDuration = 0.4f;

        // 보물상자 3개 사라짐
        for (int i = 0; i < AmountBox; i++)
        {
            // Every arrow fades out; the chosen box and its shadow are kept for the animation
            // below.
            TweenAlpha.Begin(this.arrows[i], disappearDuration, 0.0f);

            if (index != i)
            {
                TweenAlpha.Begin(this.shadows[i], disappearDuration, 0.0f);
                TweenAlpha.Begin(this.boxes[i], disappearDuration, 0.0f);
            }
        }

        // The animated box starts at the picked box's world position, raised 60 units in local y.
        this.spineBox.transform.position = boxes[index].transform.position;
        this.spineBox.transform.SetLocalpositionY(this.spineBox.transform.localPosition.y + 60);
        this.spineBox.gameObject.SetActive(true);
        while (this.spineBox.state == null)
        {
            yield return null;
        }

        this.spineBox.state.Event += SpineBox_Event;
        this.spineBox.state.SetAnimation(0, "animation", false);
        SoundManager.instance.PlaySound("se_random_box");

        // The static box is hidden as the animated one takes its place. Both the animated box and
        // the shadow then move toward local x 0 over 0.3 s, and the shadow fades out over 1 s.
        boxes[index].SetActive(false);
        TweenPosition.Begin(this.spineBox.gameObject, 0.3f, new Vector3(0, 70, 0));

        TweenPosition.Begin(this.shadows[index], 0.3f, new Vector3(0, this.shadows[index].transform.localPosition.y, 0));
        TweenAlpha.Begin(this.shadows[index], 1.0f, 0.0f);

        yield break;
    }

    private void SpineBox_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        switch (e.Data.Name)
        {
            // sfx events need no action here.
            case "sfx":
                break;
            case "reward_appearance":
                rewardWindow.ShowReward();
                break;
            default:
                Zentazo.Logger.LogWarning(e.Data.Name);
                break;
        }
    }
    private void SpineCon_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // Reads the touch event's time once from the current animation so that ShowBoxAnimation
        // can skip to it. A touch event keyed at 0 leaves the value at 0, and the scan repeats.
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
            case "textbox_appearance":
                this.transform.FindChild("a/con_bubble").gameObject.SetActive(true);
                break;
            case "loop_start":
                this.spineConLoopStartTime = e.Time;
                break;
            case "loop_end":
                // Moves back to loop_start so the segment repeats until ShowBoxAnimation removes
                // this handler.
                state.GetCurrent(trackIndex).Time = this.spineConLoopStartTime;
                break;
            default:
                Zentazo.Logger.LogWarning(e.Data.Name);
                break;
        }
    }

    private void OnClickBox(GameObject go)
    {
        // Button.index selects the box; without a Button component, index 0 is used.
        Button button = go.GetComponent<Button>();
        int index = 0;
        if (button)
        {
            index = button.index;
        }

        // Turning off every collider prevents a second click from starting another animation.
        foreach (var go2 in boxes)
        {
            BoxCollider collider = go2.GetComponent<BoxCollider>();
            if (collider)
            {
                collider.enabled = false;
            }
        }

        StartCoroutine(ShowBoxAnimation(index));
    }

    private void CreateBoxes()
    {
        Transform boxes = this.transform.FindChild("boxes");
        Transform arrows = this.transform.FindChild("arrows");
        Transform shadows = this.transform.FindChild("shadows");

        for (int i = 0; i < AmountBox; i++)
        {
            // Centres the row. Mathf.CeilToInt(3 / 2f) is 2, so i = 0, 1, 2 gives x = -200, 0,
            // 200.
            float x = ((float)i - Mathf.CeilToInt((float)AmountBox / 2)) * BoxWidth + BoxWidth;

            this.boxes[i] = GetChild(boxes, i).SetLocalpositionX(x).gameObject;
            this.arrows[i] = GetChild(arrows, i).SetLocalpositionX(x).gameObject;
            this.shadows[i] = GetChild(shadows, i).SetLocalpositionX(x).gameObject;
            this.boxes[i].SetActive(false);
            // The arrows are active one by one, but their container stays hidden until Show turns
            // it on.
            this.arrows[i].SetActive(true);
            this.shadows[i].SetActive(false);

            // Each box click is routed to OnClickBox.
            UIEventListener.Get(this.boxes[i]).onClick += OnClickBox;
        }

        boxes.gameObject.SetActive(true);
        arrows.gameObject.SetActive(false);
        shadows.gameObject.SetActive(true);
    }

    private Transform GetChild(Transform t, int i)
    {
        // Children are found by their index as a name, such as "2". A missing child is cloned from
        // child "0", given the same local scale and renamed. Returns null when neither child
        // exists.
        string name = i.ToString();
        Transform child = t.FindChild(name);
        if (child)
        {
            return child;
        }
        else
        {
            Transform copyFrom = t.FindChild("0");
            if (copyFrom)
            {
                GameObject newO = NGUITools.AddChild(t.gameObject, copyFrom.gameObject);
                newO.transform.localScale = copyFrom.transform.localScale;
                newO.name = name;

                return newO.transform;
            }
        }

        return null;
    }
}
