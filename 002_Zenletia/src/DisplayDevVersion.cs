/*
 * Draws a QA overlay that persists across scene loads. It shows the app version, and a second box
 * when NGUI is ignoring all touch events. While enabled, it also listens to Unity's threaded log
 * callback and keeps a capped static list of recent error, exception and warning texts with their
 * stack traces.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Zenletia;
using Zenletia.Support;
using Zenletia.GamePlay;

public class DisplayDevVersion : SingletonGameobject<DisplayDevVersion>
{
		bool displayException;
		bool displayConsole;
    // 현재 게임을 플레이하는 기기의 비율로 인해 양쪽에 생기는 공간을 
    // 몇% 정도 채울지 (일반적으로는 16:9 폰을 기준으로 잡으면 된다.)
    int ratioDimming;
    GUIStyle style = null;
    bool processTouch = true;
    Vector2 scrollPosition = Vector2.zero;

    void Awake()
    {
        _dontDestroyOnLoad();

        // For a 1440x1920 screen, the width is 1440 - floor(1920*0.5625) = 1440 - 1080 = 360, so
        // ratioDimming = 180. For 1080x1920 the width is 0.
        float wideRatio = (9f / 16f);
        int idealWidth = Screen.width - Mathf.FloorToInt(Screen.height * wideRatio);

        // A gap of 10 pixels or less leaves ratioDimming at 0, so the boxes start at the left
        // edge.
        if (idealWidth > 10)
        {
            ratioDimming = Mathf.FloorToInt(idealWidth / 2f);
        }
    }

    void OnGUI()
    {
        // GUI.skin is only usable inside OnGUI, so the style is built on the first call and reused
        // afterwards.
        if (style == null)
        {
            style = new GUIStyle(GUI.skin.box);
            style.font = Resources.Load<Font>("Fonts/NanumBarunGothicBold");
            style.fontSize = Mathf.CeilToInt(Screen.height * .017f);
            style.fontStyle = FontStyle.Normal;
            style.alignment = TextAnchor.MiddleLeft;
            style.border = new RectOffset(5, 5, 5, 5);
            style.padding = new RectOffset(15, 15, 5, 5);

            // These widths go on the shared GUI.skin, not on this style.
            GUI.skin.verticalScrollbar.fixedWidth = Screen.width * 0.05f;
            GUI.skin.verticalScrollbarThumb.fixedWidth = Screen.width * 0.05f;

            // A 1x1 translucent magenta texture is used as the box background.
            Texture2D texture = new Texture2D(1, 1);
            texture.SetPixel(0, 0, new Color(1, 0, 1, 0.2f));
            texture.Apply();
            style.normal.textColor = Color.white;
            style.normal.background = texture;
        }

        StringBuilder sb = new StringBuilder();
        sb.Append("QA ");
        sb.Append(Constant.appVersion);
        sb.Append(" ");

        float width = Screen.width * 0.30f;
        float height = Screen.height * 0.03f;
        float margin = Screen.height * 0.01f;
        float widthMax = Screen.width * 0.2f;

        style.alignment = TextAnchor.MiddleLeft;
        style.fontSize = Mathf.CeilToInt(Screen.height * .017f);

        GUI.Box(new Rect(ratioDimming + margin, margin, width, height), sb.ToString(), style);

        // seqValue counts the rows stacked under the version box. Each pre-increment moves the
        // next box down by one height plus margin.
        int seqValue = 0;
        if(UICamera.ignoreAllEvents)
        {
            GUI.Box(new Rect(ratioDimming + margin, margin + (height + margin) * (++seqValue), widthMax, height), "터치 안됨", style);
        }
    }

    [System.Flags]
    private enum ScreenCorner
    {
        None = 0,
        TopLeft = 1,
        TopRight = 2,
        BottomLeft = 4,
        BottomRight = 8,
        Left = 16,
        Right = 32,
        Top = 64,
        Bottom = 128,
    }

    #region Exception
    protected override void OnEnable()
    {
        base.OnEnable();
        // The threaded variant means HandleException may run off the main thread.
        Application.logMessageReceivedThreaded += HandleException;
    }

    void OnDisable()
    {
        Application.logMessageReceivedThreaded -= HandleException;
    }

    static List<string> messages = new List<string>();

    static void HandleException(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception || type == LogType.Warning)
        {
            // Before each new pair is added, the last entry is dropped. After [c1,s1], a second
            // log gives [c1,c2,s2], so only the newest stack trace is kept. Past 30 entries, only
            // the oldest single entry is removed.
            if (messages.Count > 0)
            {
                messages.RemoveAt(messages.Count - 1);
            }

            messages.Add(condition);
            messages.Add(stackTrace);

            if (messages.Count > 30)
                messages.RemoveAt(0);

        }
    }
    #endregion
}
