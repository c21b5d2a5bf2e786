/*
 * Shows a review prompt window that sends a review request and then returns the player to the
 * world. Initialize takes a WorldInitializer from param[0], moves the window down and shows it.
 * Review blocks touch and sends the request. Success opens the store link and shows a thank-you
 * popup after two seconds, and that popup's callback closes the layer. Failure closes the layer
 * directly. Close restores touch, shows the world opening for the user's active world, sets the
 * next-stage flag and hides the layer.
 */
namespace Zenletia.World
{
    using Common;
    using Model;
    using Support;
    using System.Collections;
    using UnityEngine;

    public class MarketReviewLayer : WindowBase
    {
        private WorldInitializer worldInitializer;
        private bool reviewPressed = false;

        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            // param[0] must be a WorldInitializer, because the cast throws for any other type.
            worldInitializer = ((WorldInitializer)param[0]);

            // 버튼의 위치를 강제로 이동시킴.
            transform.localPosition = new Vector3(0.0f, -250.0f, 0.0f);

            Show();
        }

        private void Show()
        {
            Show(null);
        }

        private void Close()
        {
            SceneManager.instance.SetTouchActivate(true);
            worldInitializer.ShowWorldOpen(LineGameManager.instance.GetUser().activeWorld);
            AlwaysOnMonoBehaviour<SharedData>.instance.isOpenNextStage = true;
            SceneManager.instance.HideLayer(null);
        }

        private void Review()
        {
            // reviewPressed is never cleared, so only the first call sends a request.
            if (reviewPressed)
            {
                return;
            }
            reviewPressed = true;

            SceneManager.instance.SetTouchActivate(false);

            ApiRequest.MarketReview().Call(
                (result) =>
                {
                    Application.OpenURL(Constant.MARKET_LINK);
                    StartCoroutine(ShowResultPopup());
                },
                (apiErrorType) =>
                {
                    Close();
                    return;
                });
        }

        private IEnumerator ShowResultPopup()
        {
            // Touch stays disabled during this wait and is restored just before the popup appears.
            yield return new WaitForSeconds(2f);
            SceneManager.instance.SetTouchActivate(true);
            SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.ALL, "소중한 리뷰 감사해요!", UIWidget.Pivot.Center, 
            () =>
            {
                Close();
            });
        }
    }
}
