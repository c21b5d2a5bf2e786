/*
 * Shows the player's share of a puzzle event's social power as an animated gauge and score.
 * Initialize turns touch off and shows the window; OnActive, which also runs when the window
 * becomes active again from behind another layer, starts Play unless the window was closed. Play
 * fills the period label, requests the server values, and waits at least one second and until the
 * reply has arrived. It then turns touch back on, picks the friend art, starts sparkles when the
 * gauge is at least half full, and animates the gauge and score toward the reply. Close sets
 * closed so that a later activation does not replay the sequence.
 */
using UnityEngine;
using System.Collections;
using Zenletia.World;
using Zentazo;
using Zenletia.Support;
using Zenletia.Model;

public class CollectFriendPowerLayer : WindowBase
{
    private UISprite gauge;
    private UILabel gaugeLabel;
    private UILabel eventName;
    private UILabel power;
    private UILabel period;
    private PuzzleEvent eventInfo;

    /// <summary>
    /// Margin at each end of the gauge: progress from 0 to 1 maps onto fill from 0.06 to 0.94, so
    /// 0.5 fills 0.5 and 1.0 fills 0.94.
    /// </summary>
    private float term = 0.06f;
    /// <summary>
    /// Set by the server callback; Play polls it every frame.
    /// </summary>
    private bool updated;
    private bool closed;

    /// <summary>
    /// The score currently drawn, kept between runs so the counter animates on from the last value
    /// shown.
    /// </summary>
    private int displayScore;
    private int socialScore;
    private float powerGauge;

    public override void Initialize(params object[] param)
    {
        base.Initialize(param);
        SceneManager.instance.SetTouchActivate(false);
        eventInfo = SharedData.instance.puzzleEvent;
        Show(() => OnActive(), false);
    }

    protected override void GetRefObject()
    {
        gauge = transform.FindChild("gauge/fg").GetComponent<UISprite>();
        gaugeLabel = transform.FindChild("gauge/percent").GetComponent<UILabel>();
        eventName = transform.FindChild("gauge/name").GetComponent<UILabel>();
        power = transform.FindChild("decos/my_power").GetComponent<UILabel>();
        period = transform.FindChild("decos/period").GetComponent<UILabel>();

        // Subscribing here makes OnActive run whenever the window is activated again from behind
        // another layer.
        OnActivatedFromBack += OnActive;
    }

    IEnumerator Play()
    {
        // Without event data there is nothing to show, so the window closes at once.
        if (eventInfo == null)
        {
            Close();
            yield break;
        }

        SetPeriodLabel();

        updated = false;
        CallServerApi();
        // The one-second wait always passes in full, and the loop after it then polls every frame
        // until the reply has set updated.
        yield return new WaitForSeconds(1.0f);
        while (!updated) yield return null;

        SceneManager.instance.SetTouchActivate(true);
        if (powerGauge >= 0.5f)
        {
            StartCoroutine(Spark());
        }

        SetFriend();

        StartCoroutine(UpdateValue(socialScore, powerGauge));
    }

    void OnActive()
    {
        // Cancels any pending Invoke of OnActive so a scheduled call cannot start a second Play.
        CancelInvoke("OnActive");

        if (!closed)
        {
            StartCoroutine(Play());
        }

        if (ZenleTiaUtils.CheckTutorial(TutorialType.COLLECT_POWER))
        {
            SimpleTutorialLayer.ShowTutorial(false, TutorialType.COLLECT_POWER);			
		}
    }
	
    void SetFriend()
    {
        // The child name is n or t by puzzle type, followed by 1 when the gauge is at least half
        // full or 2 otherwise; for example, an alphabet event at 0.7 shows child n1 and hides
        // every other child of main.
        var name = string.Format("{0}{1}", eventInfo.puzzleType == PuzzleType.ALPHABET ? "n" : "t", powerGauge >= 0.5f ? "1" : "2");
        var grp = transform.FindChild("main");
        foreach (Transform t in grp)
        {
            t.gameObject.SetActive(t.name == name);
        }
    }

    IEnumerator Spark()
    {
        yield return null;

        var spark = transform.FindChild("gauge/spark").GetComponent<UISprite>();
        spark.gameObject.SetActive(true);
        // Loops until the coroutine is stopped: the sprite cycles through a, b and c while alpha
        // alternates between 0.5 for 0.1 s and 1.0 for 0.2 s.
        for (int i = 0, j = 0; ; ++i, ++j)
        {
            var c = 'a' + (i % 3);
            var a = j % 2 == 0 ? 0.5f : 1.0f;
            spark.spriteName = string.Format("power_spark_{0}", (char)c);
            spark.color = new Color(1, 1, 1, a);
            yield return new WaitForSeconds(j % 2 == 0 ? 0.1f : 0.2f);
        }
    }

    void OnEnable()
    {
        StartCoroutine(EnergyBallAnimation());
    }

    /// <summary>
    /// Started on every enable, this cycles through four flip states and alternates alpha between
    /// 0.8 for 0.05 s and 1.0 for 0.1 s; if the child has no UISprite, the coroutine ends at once.
    /// </summary>
    IEnumerator EnergyBallAnimation()
    {
        var sprite = transform.FindChild("gauge/c2").GetComponent<UISprite>();
        if (sprite)
        {
            for (int i = 0; ; ++i)
            {
                switch (i % 4)
                {
                    case 0: sprite.flip = UIBasicSprite.Flip.Nothing; break;
                    case 1: sprite.flip = UIBasicSprite.Flip.Both; break;
                    case 2: sprite.flip = UIBasicSprite.Flip.Vertically; break;
                    case 3: sprite.flip = UIBasicSprite.Flip.Horizontally; break;
                    default: break;
                }

                sprite.color = new Color(1, 1, 1, i % 2 == 0 ? 0.8f : 1.0f);

                yield return new WaitForSeconds(i % 2 == 0 ? 0.05f : 0.1f);
            }
        }
    }

    /// <summary>
    /// The current fill is turned back into progress with InverseLerp. Each frame then eases
    /// progress toward t over about a second and the score toward its target over about half a
    /// second, drawing the values from before each step. The loop ends when progress is within
    /// 0.001 of t and the rounded-up score equals the target, after which the exact final values
    /// are written.
    /// </summary>
    IEnumerator UpdateValue(int score, float t)
    {
        var current = Mathf.InverseLerp(term, 1f - term, gauge.fillAmount);
        float s = 0.0f;
        float ss = 0.0f;

        float f = displayScore;

        while (current < t - 0.001f || displayScore != score)
        {
            var a = Mathf.Lerp(term, 1f - term, current);

            gauge.fillAmount = a;
            // The percentage is floored, so a progress of 0.999 shows 99.
            gaugeLabel.text = string.Format("{0:D0}%", Mathf.FloorToInt(current * 100f));
            power.text = string.Format("기여한 파워 : [ffff00]{0}[-]", displayScore);
            current = Mathf.SmoothDamp(current, t, ref s, 1.0f);
            f = Mathf.SmoothDamp(f, score, ref ss, 0.5f);
            displayScore = Mathf.CeilToInt(f);
            yield return null;
        }
        gauge.fillAmount = Mathf.Lerp(term, 1f - term, t);
        gaugeLabel.text = string.Format("{0:D0}%", Mathf.FloorToInt(t * 100f));
        displayScore = score;
        power.text = string.Format("기여한 파워 : [ffff00]{0}[-]", score);
    }

    void SetPeriodLabel()
    {
        // Both timestamps are converted by the utility method, and the end hour and minute are
        // shown as two digits each.
        var begin = ZenleTiaUtils.JavaTimeStampToDateTime(eventInfo.begin);
        var end = ZenleTiaUtils.JavaTimeStampToDateTime(eventInfo.displaySocialPowerEnd);

        period.text = string.Format("기간: {0}월 {1}일 ~ {2}월 {3}일 {4:D2} : {5:D2}", begin.Month, begin.Day, end.Month, end.Day, end.Hour, end.Minute);

        var eventIcon = transform.FindChild("gauge/icon").GetComponent<UISprite>();
        // Alphabet and jigsaw events get their own icons, and any other type gets the sprite name
        // "-".
        eventIcon.spriteName = eventInfo.puzzleType == PuzzleType.ALPHABET ? "power_eventicon_abc" : eventInfo.puzzleType == PuzzleType.JIGSAW ? "power_eventicon_puzzle" : "-";
        eventIcon.MakePixelPerfect();
    }

    void CallServerApi()
    {
        ApiRequest.PuzzleEventSocial().Call(result =>
        {
            socialScore = result.mySocialPower;
            // socialPowerGage is a percentage, so 75 becomes 0.75; a zero or negative gauge is
            // shown full when fewer than 10 seconds of social power remain, and empty otherwise.
            powerGauge = (float)result.socialPowerGage * 0.01f;
            if (powerGauge <= 0)
            {
                powerGauge = eventInfo != null && eventInfo.socialPowerRemainSeconds < 10 ? 1.0f : 0.0f;
            }
            updated = true;
        });
    }

    public void Close()
    {
        // closed stops a later OnActive from restarting Play, and touch is turned back on because
        // Initialize turned it off.
        closed = true;
        SceneManager.instance.SetTouchActivate(true);
        SceneManager.instance.HideLayer();
    }

    public override bool Closeable { get { return true; } }

    public override void CloseByButton()
    {
        Close();
    }

    void Help()
    {
        SimpleTutorialLayer.ShowTutorial(true, TutorialType.COLLECT_POWER);	
    }

    void OnClickInvite()
    {
        // Each friend action passes through SwitchLineUserIfGuest before its layer opens.
        LineGameManager.instance.SwitchLineUserIfGuest(() =>
            SceneManager.instance.ShowLayer("LineFriendLayer")
        );
    }

    void OnClickSendHeart()
    {
        LineGameManager.instance.SwitchLineUserIfGuest(() =>
            SceneManager.instance.ShowLayer("StageRankingLayer", SceneManager.HidePrevLayerType.NONE, new object[] { null, null, Zenletia.World.StageRankingLayer.RankingType.Current })
        );
    }

    void OnClickRequestHeart()
    {
        LineGameManager.instance.SwitchLineUserIfGuest(() =>
            SceneManager.instance.ShowLayer("GameFriend_Layer", SceneManager.HidePrevLayerType.NONE, GAMEFRIENDLAYER_TYPE.REQUEST_HEART)
        );
    }

    void OnClickCenter()
    {
    }
}
