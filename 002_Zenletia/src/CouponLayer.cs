/*
 * Takes a coupon code typed into the input field, normalizes it, sends it to the redeem API and
 * closes the layer once the server answers. The layerEnabled flag blocks further submissions while
 * a request is pending. It is set back to true on an error, or when the player dismisses the popup
 * that shows the server's coupon message.
 */
using Zenletia.Model;
using Zenletia.Support;
using System;
using System.Text.RegularExpressions;
using Zenletia.Common;

public class CouponLayer : WindowBase
{
    private UIInput couponInput;
    private bool layerEnabled = true;

    protected override void GetRefObject()
    {
        couponInput = transform.Find("Content/General").GetComponent<UIInput>();
    }

    public override void Initialize(params object[] param)
    {
        base.Initialize(param);

        transform.localPosition = new UnityEngine.Vector3(0f, 250, 0f);
        Show(null, true);
    }

    private void OnClickOK()
    {
        if (layerEnabled)
        {
            // Trims, uppercases, then strips every character other than A-Z, digits and hyphen.
            // For example " ab-12 c!" becomes "AB-12C". The cleaned value is written back so the
            // player sees what was sent.
            string validCoupon = System.Text.RegularExpressions.Regex.Replace(couponInput.value.Trim().ToUpper(), "[^A-Z0-9-]", string.Empty);
            couponInput.value = validCoupon;

            // If nothing survives the cleanup, no request is made and layerEnabled stays true, so
            // the player can retry.
            if (string.IsNullOrEmpty(validCoupon)) return;

            layerEnabled = false;
            ApiRequest.RedeemCoupon(validCoupon).Call(onSuccessRedeem, onErrorApiRequest);
        }
    }

    private void onSuccessRedeem(Result result)
    {
        if(!string.IsNullOrEmpty(result.couponMsg))
        {
            SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, result.couponMsg, UIWidget.Pivot.Center,
                () => 
                {
                    layerEnabled = true;
                    Close();
                },
                () =>
                {
                    layerEnabled = true;
                    Close();
                });
        }
    }

    private void onErrorApiRequest(ApiErrorType type)
    {
        layerEnabled = true;
        Close();
    }

    private void Close()
    {
        SceneManager.instance.HideLayer(null);
    }
}
