/*
 * Modal message popup whose content, buttons and callbacks come from a positional array passed to
 * Initialize. The positions are: 0 the text, 1 the PopupType, 2 and 3 the OK and cancel actions, 4
 * the text pivot, 5 and 6 an atlas and sprite name, 7 additional text, and 8 the warning tag flag.
 * OnEnable resets state, and Initialize fills it and calls ShowPopupInfo to pick the visible
 * button group before showing the window. Ok and Cancel hide the layer through SceneManager,
 * passing the stored action.
 */
using System;
using System.Text;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.Common
{
    public class PopupLayer : WindowBase
    {
        public GameObject frame;
        public GameObject generalContent;
        public GameObject quitContent;

        public GameObject warningTag;

        public UILabel generalText;

        public GameObject general;
        public GameObject confirm;
        public GameObject login;

        public UISprite confirmOkBtnSprite;

        public UILabel confirmOk;

        public UILabel cancel;
        public UILabel generalOk;

        private PopupType popupType;

        /// <summary>
        /// Bounds for the body height computed in Resize.
        /// </summary>
        private float minHeight = 350;
        private float maxHeight = 1000;
        private System.Action actionOk;
        private System.Action actionCancel;

        private float contentWidth;
        private float contentHeight;

        private UILabel _labelAdditinalText;
        private UISprite _spImg;

        /// <summary>
        /// Clears text, type and callbacks each time the popup is enabled, so a reused instance
        /// does not keep the previous popup's actions.
        /// </summary>
        private void OnEnable()
        {
            generalText.text = string.Empty;
            popupType = PopupType.GENERAL;
            actionOk = null;
            actionCancel = null;
            general.SetActive(false);
            confirm.SetActive(false);
        }

        /// <summary>
        /// The additional-text and image children are optional. The warning tag is looked up only
        /// when it is not assigned in the inspector.
        /// </summary>
        protected override void GetRefObject()
        {
            if (null != transform.Find("LabelAdditionalText"))
                _labelAdditinalText = transform.Find("LabelAdditionalText").GetComponent<UILabel>();
            if (null != transform.Find("SpImg"))
                _spImg = transform.Find("SpImg").GetComponent<UISprite>();

            if (warningTag == null)
            {
                warningTag = transform.Find("Frame/WarningTag").gameObject;
            }
        }

        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            transform.localPosition = new Vector3(0f, 50f, 0f);

            if (param[0] != null)
            {
                string _contentString = param[0].ToString();

                // If assigning the text throws ArgumentException, the string is round-tripped
                // through UTF-32 and UTF-8 and assigned again.
                try
                {
                    generalText.text = _contentString;
                }
                catch (System.ArgumentException)
                {
                    byte[] bytes = Encoding.Convert(Encoding.UTF32, Encoding.UTF8, Encoding.UTF32.GetBytes(_contentString));
                    generalText.text = Encoding.UTF8.GetString(bytes);
                }

            }

            // Optional positions are read only when present and non-null, so a caller passes null
            // to skip one and keep later positions aligned.
            if (param.Length > 1 && param[1] != null)
            {
                popupType = (PopupType)param[1];
            }
            if (param.Length > 2 && param[2] != null)
            {
                actionOk = (Action)param[2];
            }

            if (param.Length > 3 && param[3] != null)
            {
                actionCancel = (Action)param[3];
            }

            if (param.Length > 4 && param[4] != null)
            {
                generalText.pivot = (UIWidget.Pivot)param[4];
            }

            // Positions 5 to 7 are applied only when the matching child exists; the atlas is
            // loaded from the World bundle.
            if (param.Length > 5 && null != _spImg)
            {
                _spImg.atlas = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<UIAtlas>("World", (string)param[5]);
            }
            if (param.Length > 6 && null != _spImg)
                _spImg.spriteName = (string)param[6];
            if (param.Length > 7 && null != _labelAdditinalText)
                _labelAdditinalText.text = (string)param[7];

            // Without a ninth argument, the warning tag is hidden.
            if (param.Length > 8 && warningTag != null)
            {
                warningTag.SetActive((bool)param[8]);
            }
            else
            {
                warningTag.SetActive(false);
            }

            ShowPopupInfo();
            Show(null, true);
            if (SceneManager.instance != null)
                SceneManager.instance.SetTouchActivate(true);
        }

        /// <summary>
        /// Body height is the text height plus 200, clamped to 350 to 1000: text 100 tall gives
        /// 350, and text 900 tall gives 1000. The frame is raised by half that height.
        /// </summary>
        private void Resize()
        {
            var contentSize = generalText.localSize;
            contentHeight = contentSize.y + 200;

            if (contentHeight < minHeight)
            {
                contentHeight = minHeight;
            }
            else if (contentHeight > maxHeight)
            {
                contentHeight = maxHeight;
            }

            frame.transform.Find("Body").GetComponent<UISprite>().height = (int)contentHeight;
            frame.transform.localPosition = new Vector3(0, contentHeight / 2, 0);
        }

        /// <summary>
        /// Shows the general content by default. Confirm, guest confirm and image confirm share the
        /// confirm buttons, quit swaps in the quit content, and login shows only the login group.
        /// </summary>
        private void ShowPopupInfo()
        {
            if (quitContent != null)
                quitContent.SetActive(false);
            if (generalContent != null)
                generalContent.SetActive(true);
            switch (popupType)
            {
                case PopupType.GENERAL:
                    if (login != null)
                        login.SetActive(false);
                    confirm.SetActive(false);
                    general.SetActive(true);
                    break;
                case PopupType.CONFIRM:
                case PopupType.CONFIRM_WITH_IMAGE:
                    if (login != null)
                        login.SetActive(false);
                    confirm.SetActive(true);
                    break;
                case PopupType.GUEST_CONFIRM:
                    if (login != null)
                        login.SetActive(false);
                    confirm.SetActive(true);
                    break;
                case PopupType.APPLICATION_QUIT:
                    if (login != null)
                        login.SetActive(false);
                    confirm.SetActive(true);
                    quitContent.SetActive(true);
                    generalContent.SetActive(false);
                    break;
                case PopupType.LOGIN:
                    confirm.SetActive(false);
                    login.SetActive(true);
                    break;
            }

            var frameInFrame = frame.transform.FindChild("Frame");
            if (frameInFrame)
            {
                var sprite = frameInFrame.GetComponent<UISprite>();
                if (sprite)
                {
                    // The inner frame is taller for the quit popup.
                    sprite.height = popupType == PopupType.APPLICATION_QUIT ? 590 : 383;
                }
            }
        }

        /// <summary>
        /// With a callback, the layer is hidden through SceneManager with that action; otherwise it
        /// is hidden with none.
        /// </summary>
        private void Ok()
        {
            if (actionOk != null)
            {
                SceneManager.instance.HideLayer(actionOk);
            }
            else
            {
                Close();
            }
        }

        private void Cancel()
        {
            if (actionCancel != null)
            {
                SceneManager.instance.HideLayer(actionCancel);
            }
            else
            {
                SceneManager.instance.HideLayer(null);
            }
        }

        /// <summary>
        /// After OnEnable, a login popup has neither group active and so is not closeable.
        /// </summary>
        public override bool Closeable
        {
            get { return confirm.activeInHierarchy || general.activeInHierarchy; }
        }

        /// <summary>
        /// Closing a confirm popup counts as cancel, and closing a general one counts as OK.
        /// </summary>
        public override void CloseByButton()
        {
            if (confirm.activeInHierarchy)
            {
                Cancel();
            }
            else if (general.activeInHierarchy)
            {
                Ok();
            }
        }

        private void Close()
        {
            SceneManager.instance.HideLayer(null);
        }

        /// <summary>
        /// Returns this so text changes can be chained; a missing label is skipped.
        /// </summary>
        public PopupLayer ChangeCancelText(string txt)
        {
            if (cancel)
            {
                cancel.text = txt;
            }

            return this;
        }

        public PopupLayer ChangeOkText(string txt)
        {
            if (confirmOk)
            {
                confirmOk.text = txt;
            }

            return this;
        }

        public void SetWarningTag(bool active)
        {
            warningTag.SetActive(active);
        }

        public enum PopupType
        {
            GENERAL,
            CONFIRM,
            APPLICATION_QUIT,
            LOGIN,
            GUEST_CONFIRM,
            CONFIRM_WITH_IMAGE,
        }
    }
}
