/*
 * Shows a single-message dialog. `ShowMessageDialog` opens the layer by name with the message as
 * its parameter, `Initialize` puts that text on the cached label and shows the window, and
 * `OnClickOK` hides the top layer.
 */
using UnityEngine;
using Zenletia.Support;

public class CommonTextPopupLayer : Zenletia.Support.WindowBase
{
    public enum ButtonType
    {
        OK = 0,
        YES_NO = 1
    }

    private UILabel messageLabel;

    public static void ShowMessageDialog (string message)
    {
		SceneManager.instance.ShowLayer ("CommonTextPopupLayer", SceneManager.HidePrevLayerType.NONE, message);
    }

    protected override void GetRefObject ()
    {
        base.GetRefObject ();
        messageLabel = transform.FindChild("text/label").GetComponent<UILabel>();
    }

    public override void Initialize(params object[] param)
    {
        base.Initialize(param);

        var count = param.Length;
        // A missing or non-string first parameter leaves the label text as it was.
        if (count > 0) if (param[0] is string) 
        {
            SetMessage(param[0] as string); 
        }

        Show (null, true);
    }

    void SetMessage(string message)
    {
        messageLabel.text = message;
    }

    void OnClickOK()
    {
        SceneManager.instance.HideLayer(null);
    }
}
