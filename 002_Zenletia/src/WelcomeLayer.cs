/*
 * Runs a welcome sequence, driven by a Spine animation, in which the player picks a starting
 * friend from a list sent by the server. Initialize requests the list and, once the window is
 * shown, starts Play. Play waits for the list and the Spine state, builds the friends, reads loop
 * timings from the animation's events and starts the animation. Spine events then bring the
 * friends in, show the speech bubble, and hold the animation in a loop while the player chooses.
 * Clicks update friendIndex and the confirm box. Ok runs Complete, which sends the choice, ends
 * the loop, hides the other friends and, after the server confirms, starts the opening animation
 * and closes.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Zenletia.Support;
using ZenleTia.Extensions;
using Spine;
using Spine.Unity;

public class WelcomeLayer : WindowBase
{
    /// <summary>
    /// While this is true, the loop_end event rewinds the animation and trackAirplane keeps the
    /// bubble on the bone. Complete clears it so both can finish.
    /// </summary>
    bool looping = true;
    /// <summary>
    /// Stays null until OnCompleteGetFriendsList succeeds, and Play waits on it. Entry i is shown
    /// at the pivot named friends/i.
    /// </summary>
    List<string> friendCodeList;
    Friend[] friends;
    Transform[] friendPivots;
    /// <summary>
    /// -1 means nothing is selected. SetSelectionAnimation ignores it, so it can be passed freely
    /// when clearing a selection.
    /// </summary>
    int friendIndex = -1;
    SkeletonAnimation spine;
    Transform confirm;
    GameObject bubble;
    UILabel desc;
    /// <summary>
    /// Animation times of the loop_start and button_click events, read by CheckEvents. The loop
    /// rewinds to the first, and Complete jumps to the second.
    /// </summary>
    float spineLoopStart, spineLoopEnd;
    /// <summary>
    /// Set by the server's reply to the selection. Complete does not finish until it is true.
    /// </summary>
    bool completed;

    public override void Initialize(params object[] param)
    {
        base.Initialize(param);
        // The request runs asynchronously, so friendCodeList may still be null when Play starts. A
        // request error sends the game back to the Intro scene.
        ApiRequest.BasicFriends().Call(OnCompleteGetFriendsList, OnErrorGetFriendsList);
        // The analytics calls are wrapped so that an exception from the plugin does not stop the
        // welcome flow.
        try
        {
            if (Application.platform == RuntimePlatform.Android)
                IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("join_complete");
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                AdBrixPluginIOS.FirstTimeExperience("join_complete");
        }
        catch { }
        // Touch stays disabled from the moment the window is shown until the textbox_start event
        // turns it back on.
        Show(() =>
        {
            SceneManager.instance.SetTouchActivate(false);
            StartCoroutine(Play());
        });
    }

    protected override void GetRefObject()
    {
        base.GetRefObject();
        var spineTransform = transform.FindChild("spine2");
        spine = spineTransform != null ? spineTransform.GetComponent<SkeletonAnimation>() : null;
        bubble = transform.FindChild("con").gameObject;
        confirm = transform.FindChild("confirm");
        desc = confirm.FindChild("text").GetComponent<UILabel>();
    }

    void Close()
    {
        SceneManager.instance.SetTouchActivate(true);
        SceneManager.instance.HideLayer();
    }

    IEnumerator Play()
    {
        while (friendCodeList == null) yield return null;
        // Friends are created with alpha 0 and only appear later, through the landing_1_start
        // event.
        CreateFriends();
        while (spine.state == null) yield return null;
        // The loop times are read before the animation starts, so loop_end can rewind to the
        // recorded loop_start time.
        CheckEvents();
        spine.state.Event += SpineEvent;
        spine.state.SetAnimation(0, "animation", false);
        StartCoroutine(trackAirplane());
    }

    IEnumerator Complete()
    {
        // The selection is sent first, and the visual outro runs while the request is in flight.
        // Completion is awaited at the end.
        ApiRequest.SetBasicFriends(friendCodeList[friendIndex]).Call(OnCompleteSelectFriend, OnErrorSelectFriend);
        var tws = bubble.GetComponentsInChildren<UITweener>();
        foreach (var t in tws)
            t.PlayReverse();
        confirm.GetComponent<TweenScale>().PlayReverse();
        // Plays the click animation on the chosen pivot's highlight, then hides the friend and its
        // shadow and puts the particle effect in their place.
        SetSelectionAnimation(friendIndex, 1);
        friends[friendIndex].gameObject.SetActive(false);
        friendPivots[friendIndex].FindChild("shadow").gameObject.SetActive(false);
        var p = transform.FindChild("particle");
        p.position = friends[friendIndex].transform.position;
        // The particle sits at the friend's position but is raised to a local y of 70.
        p.SetLocalpositionY(70);
        p.gameObject.SetActive(true);
        // Looping is cleared before jumping to the button_click time, so loop_end no longer
        // rewinds and trackAirplane exits.
        looping = false;
        spine.state.GetCurrent(0).Time = spineLoopEnd;
        yield return new WaitForSeconds(0.5f);
        // Every friend except the chosen one slides down and fades out, all in parallel.
        for (int i = 0; i < friendCodeList.Count; i++)
        {
            if (i != friendIndex)
                StartCoroutine(HideFriends(friends[i], friendPivots[i].FindChild("shadow").gameObject));
        }
        yield return new WaitForSeconds(1f);
        // Waits for OnCompleteSelectFriend. If the request fails, the error handler leaves for the
        // Intro scene instead.
        while (!completed)
            yield return null;
        // The gameStart preference key is deleted before the world opening animation starts and
        // the layer closes.
        PlayerPrefs.DeleteKey("gameStart");
        Zenletia.World.WorldInitializer.instance.InitializeOpeningAnimation();
        Close();
    }

    void OnCompleteSelectFriend(Zenletia.Model.Result result)
    {
        completed = true;
    }

    void OnErrorSelectFriend(ApiErrorType type)
    {
        SceneManager.instance.GoToScene("Intro");
    }

    IEnumerator trackAirplane()
    {
        // If the bone is not found, the bubble stays where it is.
        var bone = spine.skeleton.FindBone("first_start_con_body");
        if (bone != null)
        {
            while (looping)
            {
                // The bone's world position is converted into this layer's local space so the
                // bubble follows the airplane body every frame.
                var pos = transform.InverseTransformPoint(bone.GetWorldPosition(transform));
                bubble.transform.localPosition = pos;
                yield return null;
            }
        }
    }

    IEnumerator ShowFriends()
    {
        // Friends appear in pairs: indices 0 and 1 start together, then a 0.15 second pause comes
        // before 2 and 3, and so on. A pause follows only an odd index whose slot is filled.
        for (int i = 0; i < friends.Length; i++)
        {
            if (friendPivots[i] && friends[i])
            {
                StartCoroutine(AppearFriends(friends[i]));
                friendPivots[i].FindChild("shadow").gameObject.SetActive(true);
                if (i % 2 == 1) yield return new WaitForSeconds(0.15f);
            }
        }
    }

    void OnClickFriend(GameObject go)
    {
        int i = -1;
        // Pivot objects are named by their index, so the name gives the position in
        // friendCodeList. Non-numeric names are ignored.
        if (int.TryParse(go.name, out i))
        {
            // Clicking the current selection again does nothing.
            if (i == friendIndex) return;
            SetSelectionAnimation(friendIndex, -1);
            SetSelectionAnimation(i, 0);
            friendIndex = i;
            if (friendIndex >= 0 && friendIndex < friendCodeList.Count)
            {
                // Toggling the confirm box off and on re-runs its OnEnable behaviours, so it
                // animates in again for each new choice.
                confirm.gameObject.SetActive(false);
                confirm.gameObject.SetActive(true);
                string code = friendCodeList[friendIndex];
                var name = I2.Loc.ScriptLocalization.Get(string.Format("Text.Pet.{0}.Name", code.ToUpper()));
                // Picks the particle by whether the last syllable has a final consonant. Hangul
                // syllables start at 44032 and the final consonant is the remainder mod 28, so a
                // name ending in 가 (44032) gets 와 and one ending in 각 (44033) gets 과.
                var subfix = !string.IsNullOrEmpty(name) ? (name[name.Length - 1] - 44032) % 28 != 0 : false;
                desc.text = string.Format("[ff7888]\"{0}\"[-]{1}\n함께 모험을 떠날래요?", name, subfix ? "과" : "와");
            }
            else confirm.GetComponent<TweenScale>().PlayReverse();
            if (friends[i])
            {
                friends[i].DoAction();
                // Cancelling first keeps only one pending RepeatAction, so rapid clicks do not
                // stack repeats.
                CancelInvoke("RepeatAction");
                Invoke("RepeatAction", 2f);
            }
        }
    }

    /// <summary>
    /// Makes the selected friend act every 2 seconds. The chain stops once the selection is cleared
    /// or invalid, because no new Invoke is scheduled then.
    /// </summary>
    void RepeatAction()
    {
        CancelInvoke("RepeatAction");
        if (friendIndex >= 0 && friendIndex < friendCodeList.Count && friends[friendIndex])
        {
            friends[friendIndex].DoAction();
            Invoke("RepeatAction", 2f);
        }
    }

    void Ok()
    {
        // Ok with no selection is ignored. Touch is disabled so that further clicks cannot
        // interfere with Complete.
        if (friendIndex >= 0)
        {
            SceneManager.instance.SetTouchActivate(false);
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_next");
            StartCoroutine(Complete());
        }
    }

    void Cancel()
    {
        // The highlight is hidden before the index is cleared, because SetSelectionAnimation needs
        // the old index.
        SetSelectionAnimation(friendIndex, -1);
        friendIndex = -1;
        confirm.GetComponent<TweenScale>().PlayReverse();
    }

    /// <summary>
    /// State 0 plays start and then loops idle, state 1 plays click, and any other value resets the
    /// highlight and hides it. Indices outside the pivot array, including -1, are ignored.
    /// </summary>
    void SetSelectionAnimation(int i, int state)
    {
        if (i >= 0 && i < friendPivots.Length && friendPivots[i])
        {
            var t = friendPivots[i].FindChild("spine");
            if (t)
            {
                var spine = t.GetComponent<SkeletonAnimation>();
                if (spine)
                {
                    if (state == 0) // start selection anim
                    {
                        spine.gameObject.SetActive(true);
                        spine.state.SetAnimation(0, "start", false);
                        spine.state.AddAnimation(0, "idle", true, 0f);
                    }
                    else if (state == 1)
                    {
                        spine.gameObject.SetActive(true);
                        spine.state.SetAnimation(0, "click", false);
                    }
                    else // dehighlight
                    {
                        spine.skeleton.SetToSetupPose();
                        spine.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    void OnPressFriend(GameObject go, bool state)
    {
        var tp = go.GetComponent<TweenScale>();
        // Reacts only to press-down, restarting the scale tween from its beginning each time.
        if (tp && state)
        {
            tp.ResetToBeginning();
            tp.Play(true);
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_check_button");
        }
    }

    /// <summary>
    /// Friend and shadow slide to (0, -85) over 0.5 seconds while the shadow tweens to alpha 0. The
    /// friend's own alpha drops by 2 per second, so it reaches 0 after about 0.5 seconds, matching
    /// the slide.
    /// </summary>
    IEnumerator HideFriends(Friend f, GameObject shadow)
    {
        float alpha = 1f;
        var tp = TweenPosition.Begin(f.gameObject, 0.5f, new Vector3(0f, -85f, 0f));
        // With ignoreTimeScale off, the tweens follow Time.timeScale, as the manual fade below
        // does through Time.deltaTime.
        tp.ignoreTimeScale = false;
        tp.animationCurve = AnimationCurveProperty.GetAnimationCurve(gameObject, 1).curve;
        var tp2 = TweenPosition.Begin(shadow, 0.5f, new Vector3(0f, -85f, 0f));
        tp2.ignoreTimeScale = false;
        tp2.animationCurve = AnimationCurveProperty.GetAnimationCurve(gameObject, 1).curve;
        var ta = TweenAlpha.Begin(shadow, 0.5f, 0f);
        ta.ignoreTimeScale = false;
        ta.animationCurve = AnimationCurveProperty.GetAnimationCurve(gameObject, 1).curve;
        while (true)
        {
            alpha = Mathf.Clamp01(alpha - Time.deltaTime * 2f);
            f.Alpha = alpha;
            if (alpha <= 0f) break;
            yield return null;
        }
    }

    /// <summary>
    /// Drops the friend in from a local y of 64 to 0 over 0.4 seconds while fading it in at 2.5 per
    /// second, which also takes about 0.4 seconds.
    /// </summary>
    IEnumerator AppearFriends(Friend f)
    {
        float alpha = 0f;
        f.transform.localPosition = new Vector3(0f, 64f, 0f);
        var tp = TweenPosition.Begin(f.gameObject, 0.4f, Vector3.zero);
        tp.ignoreTimeScale = false;
        tp.animationCurve = AnimationCurveProperty.GetAnimationCurve(gameObject, 1).curve;
        while (true)
        {
            alpha = Mathf.Clamp01(alpha + Time.deltaTime * 2.5f);
            f.Alpha = alpha;
            if (alpha >= 1f) break;
            yield return null;
        }
        // After the fade, the scale quickly squashes toward (0.8, 0.6) over 0.2 seconds.
        var ts = TweenScale.Begin(f.gameObject, 0.2f, new Vector3(0.8f, 0.6f, 1f));
        ts.ignoreTimeScale = false;
        ts.animationCurve = AnimationCurveProperty.GetAnimationCurve(gameObject, 0).curve;
        yield return new WaitForSeconds(0.2f);
        // The same tweener is then reused as a 2 second looping scale toward (0.7, 0.721). The
        // random delay of up to 0.5 seconds keeps the friends from pulsing in step.
        ts.to = new Vector3(0.7f, 0.721f, 1f);
        ts.style = UITweener.Style.Loop;
        ts.duration = 2f;
        ts.delay = UnityEngine.Random.Range(0f, 0.5f);
        ts.Play(true);
    }

    void CreateFriends()
    {
        // Both arrays match the list length. A missing pivot leaves null slots, which the other
        // methods check for before use.
        friends = new Friend[friendCodeList.Count];
        friendPivots = new Transform[friendCodeList.Count];
        for (int i = 0; i < friendCodeList.Count; i++)
        {
            var p = transform.FindChild(string.Format("friends/{0}", i));
            if (p)
            {
                var f = Friend.Create(friendCodeList[i], p.gameObject);
                f.Scale = 0.7f;
                f.SetSortingLayer("Popup");
                f.SetSortingOrder(350);
                // Friends start invisible, and AppearFriends fades them in when landing_1_start
                // fires.
                f.Alpha = 0;
                friendPivots[i] = p;
                friends[i] = f;
                // The listener is attached to the pivot, so OnClickFriend receives the pivot and
                // reads its numeric name.
                var eventListener = UIEventListener.Get(p.gameObject);
                eventListener.onPress += OnPressFriend;
                eventListener.onClick += OnClickFriend;
            }
        }
    }

    void CheckEvents()
    {
        // Only the first animation in the skeleton data is scanned for the loop_start and
        // button_click event times.
        var animations = spine.skeletonDataAsset.GetAnimationStateData().SkeletonData.Animations;
        var ani = animations.Items[0];
        var timelines = ani.Timelines;
        foreach (var t in timelines)
        {
            if (t != null && t is EventTimeline)
            {
                var events = ((EventTimeline)t).Events;
                if (events != null)
                {
                    foreach (var e in events)
                    {
                        switch (e.Data.Name)
                        {
                            case "loop_start":
                                spineLoopStart = e.Time;
                                break;
                            case "button_click":
                                spineLoopEnd = e.Time;
                                break;
                        }
                    }
                }
            }
        }
    }

    private void SpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        switch (e.Data.Name)
        {
            case "landing_1_start":
                StartCoroutine(ShowFriends());
                break;
            case "textbox_start":
                // Touch comes back here, after being turned off in the show callback in
                // Initialize.
                bubble.SetActive(true);
                SceneManager.instance.SetTouchActivate(true);
                break;
            case "loop_end":
                // Rewinding on loop_end holds the animation between loop_start and loop_end until
                // Complete clears looping.
                if (looping)
                {
                    state.GetCurrent(trackIndex).Time = spineLoopStart;
                }
                break;
        }
    }

    void OnCompleteGetFriendsList(Zenletia.Model.Result result)
    {
        if (result != null && result.tutorialFriends != null)
        {
            // The server's list is used directly and is passed through Shuffle before the friends
            // are built.
            friendCodeList = result.tutorialFriends;
            friendCodeList.Shuffle();
        }
    }

    void OnErrorGetFriendsList(ApiErrorType type)
    {
        SceneManager.instance.GoToScene("Intro");
    }
}
