/*
 * Runs a welcome friend choice built from NGUI objects and tweens. Initialize requests the friend
 * list and, once the window is shown, starts Play. Play animates the intro objects and waits on
 * CreateFriends to fill one pivot per code. It then watches friendIndex and friendSelected to
 * refresh the confirm box. OnClickFriend and Cancel change the selection, and Ok ends the watch
 * loop. The choice is then sent to the server, and a successful reply runs Play2, which scrolls
 * the world, starts the opening animation and closes. Any request error returns to the Intro
 * scene.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Zenletia.Support;
using ZenleTia.Extensions;
using I2.Loc;

public class WelcomeLayer2 : WindowBase
{
    PlayTweenOnEnable touch;

    /// <summary>
    /// True while the touch prompt is hidden, so WaitForTouch plays its show tweens only once per
    /// hide.
    /// </summary>
    bool hiddenTouchObject = true;

    int friendIndex = -1;
    /// <summary>
    /// Set by Ok and read by the loop in Play, which breaks out and submits the choice once it is
    /// true.
    /// </summary>
    bool friendSelected = false;
    /// <summary>
    /// The clicked pivot whose panel/selected highlight is currently on, or null.
    /// </summary>
    Transform friendSelectedTransform = null;

    List<string> friendCodeList;

    bool touched;

    public override void Initialize(params object[] param)
    {
        base.Initialize(param);
        ApiRequest.BasicFriends().Call(OnCompleteGetFriendsList, OnErrorGetFriendsList);
        Show(() =>
        {
            SceneManager.instance.SetTouchActivate(false);
            StartCoroutine(Play());
        });
    }

    protected override void GetRefObject()
    {
        base.GetRefObject();
        
        touch = transform.FindChild("touch").GetComponent<PlayTweenOnEnable>();
    }

    IEnumerator Play()
    {
        var con_p = transform.FindChild("con_p");
        con_p.gameObject.SetActive(true);
        var con = con_p.FindChild("con").gameObject;
        var b3 = con_p.FindChild("b3").gameObject;
        b3.SetActive(false);
        // Springs the con object back to its local origin with strength 8.
        SpringPosition.Begin(con, Vector3.zero, 8);
        AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_rope_move");
        yield return new WaitForSeconds(0.5f);
        var b4 = con_p.FindChild("b4").gameObject;
        b4.SetActive(true);
        var airplane_anim = con_p.FindChild("con/airplane/hand").gameObject;
        airplane_anim.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        // Touch stays off until every friend has been created and introduced.
        yield return StartCoroutine(CreateFriends());
        SceneManager.instance.SetTouchActivate(true);

        int prev = -1;
        var confirm = transform.FindChild("confirm");
        var desc = confirm.FindChild("text").GetComponent<UILabel>();
        while (true)
        {
            yield return null;
            while (prev == friendIndex && !friendSelected) yield return null;
            prev = friendIndex;
            // A valid, unconfirmed selection shows the confirm box with the localized name.
            // Cancel's -1 falls to the else branch and hides it.
            if (!friendSelected && friendIndex >= 0 && friendIndex < friendCodeList.Count)
            {
                confirm.gameObject.SetActive(true);
                string code = friendCodeList[friendIndex];
                var name = I2.Loc.ScriptLocalization.Get(string.Format("Text.Pet.{0}.Name", code.ToUpper()));
                // Same particle choice as in WelcomeLayer: a final consonant, meaning (code -
                // 44032) % 28 is not zero, selects 과, and otherwise 와 is used.
                var subfix = !string.IsNullOrEmpty(name) ? (name[name.Length - 1] - 44032) % 28 != 0 : false;
                desc.text = string.Format("[ff7888]\"{0}\"[-]{1}\n함께 모험을 떠날래요?", name, subfix ? "과" : "와");
            }
            else confirm.gameObject.SetActive(false);
            if (friendSelected) break;
        }
        SceneManager.instance.SetTouchActivate(false);
        // A valid index is required to submit the choice; otherwise the game returns to the Intro
        // scene.
        if (friendIndex >= 0 && friendIndex < friendCodeList.Count)
            ApiRequest.SetBasicFriends(friendCodeList[friendIndex]).Call(OnCompleteSelectFriend, OnErrorSelectFriend);
        else
            SceneManager.instance.GoToScene("Intro");
    }

    IEnumerator Play2()
    {
        // Scrolls the world stage view, then waits one second before clearing gameStart and
        // starting the opening animation.
        Zenletia.World.WorldInitializer.instance.ScrollWorldStage(1, -1, 1200f);
        yield return new WaitForSeconds(1f);
        PlayerPrefs.DeleteKey("gameStart");
        Zenletia.World.WorldInitializer.instance.InitializeOpeningAnimation();
        Close();
    }

    void Close()
    {
        SceneManager.instance.SetTouchActivate(true);
        SceneManager.instance.HideLayer();
    }

    void Ok()
    {
        if (friendIndex >= 0)
        {
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_next");
            friendSelected = true;
        }
    }

    void Cancel()
    {
        friendSelected = false;
        friendIndex = -1;
        // The highlight is turned off before the reference is dropped, so it does not stay lit.
        if (friendSelectedTransform != null)
            friendSelectedTransform.FindChild("panel/selected").gameObject.SetActive(false);
        friendSelectedTransform = null;
    }

    IEnumerator CreateFriends()
    {
        var selection = transform.FindChild("selection");
        selection.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.4f);

        while (friendCodeList == null || friendCodeList.Count < 1) yield return null;
        var friendPivot = transform.FindChild("selection/p");
        // Only as many friends as both pivots and codes allow are created. With 5 pivots and 3
        // codes, pivots 3 and 4 stay empty.
        for (int i = 0; i < friendPivot.childCount && i < friendCodeList.Count; i++)
        {
            var p = friendPivot.GetChild(i);
            var f = Friend.Create(friendCodeList[i], p.FindChild("f").gameObject);
            if (f)
            {
                f.Scale = 0.8f;
                f.SetSortingLayer("Popup");
                f.SetSortingOrder(150);
                // Friends are introduced one at a time: each highlight shows for 0.3 seconds, then
                // the friend acts and the highlight is hidden.
                f.AppearSmoothly(2f);
                var selected = p.FindChild("panel/selected").gameObject;
                selected.SetActive(true);
                yield return new WaitForSeconds(0.3f);
                f.DoAction();
                selected.SetActive(false);
            }
        }
    }

    void OnClickFriend(GameObject go)
    {
        // Clicking the highlighted pivot again does nothing.
        if (friendSelectedTransform != go.transform)
        {
            if (friendSelectedTransform != null)
                friendSelectedTransform.FindChild("panel/selected").gameObject.SetActive(false);
            friendSelectedTransform = go.transform;
            if (friendSelectedTransform != null)
            {
                friendSelectedTransform.FindChild("panel/selected").gameObject.SetActive(true);
                friendIndex = go.GetComponent<Zenletia.Common.Button>().index;
                var f = friendSelectedTransform.GetComponentInChildren<Friend>(false);
                if (f)
                    f.DoAction();
            }
        }
    }

    /// <summary>
    /// Shows the touch prompt, enables touch and waits until OnTouch sets touched. Touch is then
    /// disabled again and, if requested, the prompt is hidden.
    /// </summary>
    IEnumerator WaitForTouch(bool hideObjectAfterTouch = true)
    {
        touched = false;
        touch.gameObject.SetActive(true);
        if (hiddenTouchObject)
        {
            touch.PlayTweeners();
            hiddenTouchObject = false;
        }
        SceneManager.instance.SetTouchActivate(true);
        while (!touched)
        {
            yield return null;
        }
        if (hideObjectAfterTouch)
        {
            touch.PlayReverseTweeners();
            hiddenTouchObject = true;
        }
        SceneManager.instance.SetTouchActivate(false);
    }

    void OnTouch()
    {
        AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_select_button");
        touched = true;
    }

    void OnCompleteGetFriendsList(Zenletia.Model.Result result)
    {
        if (result != null && result.tutorialFriends != null)
        {
            // Copies the server list before shuffling, so the result's own list keeps its order.
            friendCodeList = new List<string>(result.tutorialFriends);
            friendCodeList.Shuffle();
        }
    }

    void OnErrorGetFriendsList(ApiErrorType type)
    {
        SceneManager.instance.GoToScene("Intro");
    }

    void OnCompleteSelectFriend(Zenletia.Model.Result result)
    {
        StartCoroutine(Play2());
    }

    void OnErrorSelectFriend(ApiErrorType type)
    {
        SceneManager.instance.GoToScene("Intro");
    }
}
