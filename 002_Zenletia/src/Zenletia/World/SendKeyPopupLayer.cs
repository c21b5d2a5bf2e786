/*
 * A notification popup that tells the user about a heart sent or received involving another user.
 * Initialize expects param[0] to be the user name string and param[1] to be a boxed int converted
 * to PostType. It looks up the label and icon children and fills the label with an English message
 * chosen by type; each of the four handled types shows the heart icon and hides the key icon. Ok
 * hides the layer, and Cancel runs actionCancel when it is set and otherwise hides the layer.
 */
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.World
{
	public class SendKeyPopupLayer : WindowBase 
    {
		private System.Action actionOk;
		private System.Action actionCancel;
        private string m_strUser = null;


        UISprite m_uiSpriteBtn_txt;
        UILabel m_uiContents;

		public SendKeyPopupLayer() : base() { }

        void OnEnable()
        {
        }

        void OnDisable()
        {
        }

		public override void Initialize( params object[] param )
		{
			base.Initialize( param );

            string strUser = (string)param[0];
            // The value is unboxed as int first, then converted to PostType.
            PostType postType = (PostType)(int)param[1];

            
            // Widgets are looked up by child path under this window on every Initialize.
            m_uiSpriteBtn_txt = base.gameObject.transform.FindChild("Button/btn_txt").GetComponent<UISprite>();
            m_uiContents = base.gameObject.transform.FindChild("Msg_txt01").GetComponent<UILabel>();
            GameObject uiIconHeart = base.gameObject.transform.FindChild("icon_heart").gameObject;
            GameObject uiIconKey = base.gameObject.transform.FindChild("icon_key").gameObject;

            // Other post types keep this placeholder text and leave both icons as they are.
            string strContents = "None Type";
            if (postType == PostType.HEART_REQUEST)
            {
                // The name is wrapped in NGUI color markup, and [-] ends the color.
                strContents = string.Format("Sent a heart to\n[512500]{0}[-]", strUser);
                uiIconHeart.SetActive(true);
                uiIconKey.SetActive(false);
            }
            else if (postType == PostType.HEART)
            {
                strContents = string.Format("Received heart from\n[512500]{0}[-]", strUser);
                uiIconHeart.SetActive(true);
                uiIconKey.SetActive(false);
            }
            else if (postType == PostType.HEART_REQUEST_REPLY)
            {
                strContents = string.Format("Received heart from\n[512500]{0}[-]", strUser);
                uiIconHeart.SetActive(true);
                uiIconKey.SetActive(false);
            }
            else if (postType == PostType.HEART_REQUEST_REPLY_REWARD)
            {
                strContents = string.Format("You've got heart too, by sending heart to [512500]{0}[-].\n(Check the message box)", strUser);
                uiIconHeart.SetActive(true);
                uiIconKey.SetActive(false);
            }

            m_uiContents.text = strContents;
            
			Show( null, true );
		}

		void Ok()
		{
			Close();
		}

		void Cancel()
		{
			if( actionCancel != null ) {
				actionCancel();
			} else {
				Close();
			}
		}

		void Close()
		{
			SceneManager.instance.HideLayer();
		}
	}
}
