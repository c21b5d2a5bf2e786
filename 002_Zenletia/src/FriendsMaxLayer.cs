/*
 * Shows a notice window in one of two modes, full-friends or a confirmation before the friend
 * machine, chosen by two positional parameters: a product id string and an isMax flag. Initialize
 * reads those parameters, and Show lays out the frame, banner, description, grade badge and
 * buttons from them using the child references that GetRefObject collects. OnOk either passes
 * control to FriendsMachineLayer, when a product is given and the window is not in max mode, or
 * closes the layer.
 */
using Zenletia.Common;
using System;
using UnityEngine;

public class FriendsMaxLayer : Zenletia.Support.WindowBase
{
    /// <summary>
    /// An empty id selects the shorter no-product layout and hides both grade badges; Show and OnOk
    /// both branch on this value.
    /// </summary>
    string productId = string.Empty;
    /// <summary>
    /// Defaults to true, so a window initialized without a second parameter uses the max layout: no
    /// title, no cancel button and a centered OK button.
    /// </summary>
    bool isMax = true;

    GameObject title;
    UISprite frame;
    UISprite banner;
    UILabel desc;
    GameObject contentObj;
    GameObject contentMax;
    GameObject contentConfirm;
    GameObject gradeNormal;
    GameObject gradePremium;
    GameObject btnObj;
    GameObject btnCancel;
    GameObject btnOk;
    public Action onGacahCallback;

    public override void Initialize(params object[] param)
    {
        base.Initialize(param);
        // Each parameter is checked by position and type, so a missing or wrongly typed entry
        // leaves that field's default in place.
        if (param != null)
        {
            if (param.Length > 0 && param[0] is string)
                productId = (string)param[0];
            if (param.Length > 1 && param[1] is bool)
                isMax = (bool)param[1];
        }
        Show();
    }

    protected override void GetRefObject()
    {
        this.title = transform.Find("Title").gameObject;
        this.frame = transform.Find("Frame").GetComponent<UISprite>();
        this.banner = transform.Find("Content/Banner").GetComponent<UISprite>();
        this.desc = transform.Find("Content/Desc").GetComponent<UILabel>();
        this.contentObj = transform.Find("Content").gameObject;
        this.contentMax = transform.Find("Content/Banner/Max").gameObject;
        this.contentConfirm = transform.Find("Content/Banner/Confirm").gameObject;
        this.gradeNormal = transform.Find("Content/Grade/Normal").gameObject;
        this.gradePremium = transform.Find("Content/Grade/Premium").gameObject;
        this.btnObj = transform.Find("Button").gameObject;
        this.btnCancel = transform.Find("Button/Cancel").gameObject;
        this.btnOk = transform.Find("Button/Ok").gameObject;
    }

    private void Show()
    {
        // Only "TP002" and "TP003" select the normal banner and grade; any other id, empty
        // included, selects the premium banner.
        bool isGachaNormal = productId == "TP002" || productId == "TP003";
        bool isEmptyProduct = productId == string.Empty;

        // Example with "TP002" and isMax false: frame 640, title shown, content at y 100, desc at
        // y -230, cancel shown, OK at x 100, button row at y -225. With an empty id and isMax
        // true: frame 560, content at y 100, desc and button row both at y -190.
        frame.height = isEmptyProduct ? 560 : 640;
        title.SetActive(!isMax);
        contentObj.transform.localPosition = new UnityEngine.Vector3(0, isMax && !isEmptyProduct ? +130 : +100, 0);
        banner.spriteName = isGachaNormal ? "character_gacha_normal_02" : "character_gacha_premium_02";
        // Three text keys: Buy for max with no product, Gacha for max with a product, and Confirm
        // whenever isMax is false.
        desc.text = I2.Loc.ScriptLocalization.Get(isMax ? (isEmptyProduct ? "Text.FriendsMax.Buy" : "Text.FriendsMax.Gacha") : "Text.Friends.Confirm");
        desc.transform.localPosition = new UnityEngine.Vector3(0, isEmptyProduct ? -190 : (isMax ? -250 : -230), 0);
        gradeNormal.SetActive(!isEmptyProduct && isGachaNormal);
        gradePremium.SetActive(!isEmptyProduct && !isGachaNormal);
        btnCancel.SetActive(!isMax);
        btnOk.transform.localPosition = new UnityEngine.Vector3(isMax ? 0 : +100, 0, 0);
        btnObj.transform.localPosition = new UnityEngine.Vector3(0, isEmptyProduct ? -190 : -225, 0);

        Show(null, true);
    }

    void Close()
    {
        SceneManager.instance.HideLayer(null);
    }

    public override bool Closeable { get { return true; } }

    public override void CloseByButton()
    {
        Close();
    }

    void OnOk()
    {
        // Only a non-empty product with isMax false opens the machine; every other combination
        // simply closes.
        if (productId != string.Empty && !isMax)
        {
            // The current back-activation handler is moved onto the machine window and cleared
            // here, so it runs when the user returns from the machine and no longer belongs to
            // this window.
            var onActivatedFromBack = this.OnActivatedFromBack;
            this.OnActivatedFromBack = null;
            var window = FriendsMachineLayer.ShowLayer(productId);
            window.OnActivatedFromBack = onActivatedFromBack;
            if (onGacahCallback != null)
            {
                // Added after the transferred handler, so onGacahCallback runs after it when the
                // machine window's OnActivatedFromBack fires.
                window.OnActivatedFromBack += delegate() { this.onGacahCallback(); };
            }
        }
        else
            Close();
    }

}
