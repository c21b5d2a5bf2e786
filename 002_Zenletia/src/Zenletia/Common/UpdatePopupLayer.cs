/*
 * Popup for maintenance or update notices. GetRefObject caches the content sprites, buttons and
 * labels. Initialize reads up to four positional parameters, places the layer at y 300, fills the
 * view through ShowPopupInfo and shows it. Ok and Cancel both close the layer through the scene
 * manager before running their callbacks.
 */
using System;
using Zenletia.Common;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.Common
{
    public class UpdatePopupLayer : WindowBase
    {
        private GameObject spriteMaintain;
        private GameObject spriteUpdate;
        private GameObject buttonGeneral;
        private GameObject buttonConfirm;

        private UILabel bodyLabel;
        private UILabel confirmButtonLabel;

        private string bodyMessage;
        private Action okAction;
        private Action cancelAction;

        /// <summary>
        /// Used when Initialize receives no type.
        /// </summary>
        private PopupType popupType = PopupType.UNDER_MAINTAIN;
        public enum PopupType {
            NONE,
            UPDATE_RECOMMENDED,
            UPDATE_REQUIRED,
            UNDER_MAINTAIN
        }

        private void OnEnable()
        {
        }

        protected override void GetRefObject()
        {
            this.spriteMaintain = transform.Find("Content/Maintenence").gameObject;
            this.spriteUpdate = transform.Find("Content/Update").gameObject;
            this.buttonGeneral = transform.Find("Button/General").gameObject;
            this.buttonConfirm = transform.Find("Button/Confirm").gameObject;

            this.bodyLabel = transform.Find("Content/General/Text").GetComponent<UILabel>();
            this.confirmButtonLabel = transform.Find("Button/Confirm/Ok/Text").GetComponent<UILabel>();
        }

        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            base.transform.localPosition = new Vector3(0f, 300.0f, 0f);

            if (param != null)
            {
                for (int i = 0; i < param.Length; i++)
                {
                    // A null entry keeps the field's current value; a missing type, for example,
                    // leaves UNDER_MAINTAIN. Index 0 is the body text via ToString, 1 an int cast
                    // to PopupType, 2 the OK action and 3 the cancel action, and further entries
                    // are ignored.
                    if (param[i] == null)
                    {
                        continue;
                    }
                    switch (i)
                    {
                    case 0:
                        this.bodyMessage = param[0].ToString();
                        break;
                    case 1:
                        // The value must unbox as an int; a boxed long or a string, for example,
                        // throws InvalidCastException.
                        this.popupType = (PopupType)((int)param[1]);
                        break;
                    case 2:
                        this.okAction = (param[2] as Action);
                        break;
                    case 3:
                        this.cancelAction = (param[3] as Action);
                        break;
                    }
                }
            }
            this.ShowPopupInfo();
            Show();
        }

        private void ShowPopupInfo()
        {
            // Only UNDER_MAINTAIN shows the maintenance sprite and general button; every other
            // type, NONE included, shows the update sprite and confirm button.
            spriteMaintain.SetActive(popupType == PopupType.UNDER_MAINTAIN);
            spriteUpdate.SetActive(popupType != PopupType.UNDER_MAINTAIN);

            buttonGeneral.SetActive(popupType == PopupType.UNDER_MAINTAIN);
            buttonConfirm.SetActive(popupType != PopupType.UNDER_MAINTAIN);

            bodyLabel.text = this.bodyMessage;

            switch (popupType) {
            case PopupType.UNDER_MAINTAIN:
                break;
            case PopupType.UPDATE_RECOMMENDED:
            case PopupType.UPDATE_REQUIRED:
                // Only the two update types relabel the confirm button; for NONE it keeps its
                // prefab text.
                confirmButtonLabel.text = "UPDATE";
                break;
            }
        }
        private void Ok()
        {
            this.Close();
            if (this.okAction != null)
            {
                okAction();
            }
        }

        private void Cancel()
        {
            // Mirrors Ok with the cancel callback; both skip a null callback.
            this.Close();
            if (this.cancelAction != null)
            {
                cancelAction();
            }
        }
        private void Close()
        {
            SceneManager.instance.HideLayer();
        }
    }
}
