/*
 * Generic dialogue window. GetRefObject wires optional BtnOk, BtnCancel and BtnClose children to
 * Confirm, Cancel and Hide, and finds Label_0 for SetMainText. Confirm and Cancel ask SceneManager
 * to hide the layer and pass onConfirm or onCancel as its callback. Hide calls onClose itself
 * before hiding. Initialize shows the window right after base initialization.
 */
using UnityEngine;

using Zenletia.Support;


namespace Zenletia.Common
{
    public class DialogueWindowBase : WindowBase, IDialogueWindow
    {
        public delegate void DelegateCallBack();
        public DelegateCallBack onConfirm;
        public DelegateCallBack onCancel;
        public DelegateCallBack onClose;
        public DelegateCallBack onShow;


        private Button _btn_ok = null;
        private Button _btn_cancel = null;
        private Button _btn_close = null;

        private UILabel _label_main = null;

        public override void Initialize(params object[] param)
        {
            base.Initialize(param);
            Show(null, true);
        }

        public void Appear()
        {
            if (null != onShow)
                onShow.Invoke();
        }
        public void Hide()
        {
            // Unlike Confirm and Cancel, onClose is called directly, before HideLayer is asked to
            // hide.
            if (null != onClose)
                onClose.Invoke();
            SceneManager.instance.HideLayer(null);
        }
        public void Destroy()
        {
        }

        public void Confirm()
        {

            if (null == onConfirm)
            {
                SceneManager.instance.HideLayer(null);
            }
            else
            {
                // onConfirm runs only when HideLayer invokes the passed action. With no handler
                // set, null is passed instead.
                SceneManager.instance.HideLayer(() =>
                {
                    onConfirm.Invoke();
                });
            }
        }
        public void Cancel()
        {
            if (null == onCancel)
            {
                SceneManager.instance.HideLayer(null);
            }
            else
            {
                SceneManager.instance.HideLayer(() =>
                {
                    onCancel.Invoke();
                });
            }
        }

        public void SetMainText(string msg)
        {
            // Does nothing when no Label_0 child was found.
            if (null != _label_main)
                _label_main.text = msg;
        }


        protected override void GetRefObject()
        {
            if (null != transform.Find("BtnOk"))
                _btn_ok = transform.Find("BtnOk").GetComponent<Button>();
            if (null != transform.Find("BtnCancel"))
                _btn_cancel = transform.Find("BtnCancel").GetComponent<Button>();
            if (null != transform.Find("BtnClose"))
                _btn_close = transform.Find("BtnClose").GetComponent<Button>();
            if (null != transform.Find("Label_0"))
                _label_main = transform.Find("Label_0").GetComponent<UILabel>();

            // Assigning replaces any click handler already on the button rather than adding
            // another.
            if (null != _btn_ok)
                _btn_ok.OnMouseClick = new Button.__OnMouseClick(Confirm);
            if (null != _btn_cancel)
                _btn_cancel.OnMouseClick = new Button.__OnMouseClick(Cancel);
            if (null != _btn_close)
                _btn_close.OnMouseClick = new Button.__OnMouseClick(Hide);
        }
    }
}
