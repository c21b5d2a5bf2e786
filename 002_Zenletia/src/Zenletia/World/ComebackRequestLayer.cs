/*
 * Shows a pending comeback request from SharedData, with the friend's picture, name and reward,
 * and lets the player answer it. Initialize builds the friend profile from the SDK friend list,
 * resolves the UI references and calls Show, which closes the layer at once when there is no
 * profile. RequestComebackToFriend sends the friend's mid to the server. After the player confirms
 * the result popup, it sends a link message to that friend and closes. Close clears
 * SharedData.comebackRequest so the request is not shown again.
 */
using UnityEngine;
using System.Collections;
using Zenletia.World;
using Zenletia.Common;
using Zenletia.Support;
using Zenletia.Model;
using Zentazo;
using LitJson;

namespace Zenletia.World
{
	public class ComebackRequestLayer : WorldPopupLayer
	{
		ComebackRequest comebackRequest;

		UITexture userPic;
		UILabel userNameLabel;

		UISprite rewardIconSprite;
		UILabel rewardAmountLabel;
		UILabel descLabel;

		public override void Initialize (params object[] param)
		{
			base.Initialize (param);

			// comebackRequest must be set in SharedData before this layer opens, because the next
			// line writes to it.
			comebackRequest = SharedData.instance.comebackRequest;
			comebackRequest.friendProfile = GetKakaoFriend();

			SetRefObject();
			Show();
		}

		void SetRefObject ()
		{
			userPic 			= transform.Find ("Body/User/PictureTexture").GetComponent<UITexture> ();
			userNameLabel 		= transform.Find ("Body/User/NameLabel").GetComponent<UILabel> ();

			rewardIconSprite 	= transform.Find ("Body/BgSprite/IconSprite").GetComponent<UISprite>();
			rewardAmountLabel 	= transform.Find ("Body/BgSprite/AmountLabel").GetComponent<UILabel>();
			descLabel 			= transform.Find ("Body/BgSprite/DescLabel").GetComponent<UILabel>();
		}

		void Show ()
		{
			if(comebackRequest.friendProfile == null)
			{
				Close();
				return;
			}

			ProfilePhotoManager.instance.LoadPhoto(comebackRequest.friendProfile.pictureUrl, userPic);
			userNameLabel.text = ZenleTiaUtils.DisplayNickname(comebackRequest.friendProfile.displayName);

			rewardIconSprite.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(comebackRequest.reward.goodsType);
			rewardIconSprite.MakePixelPerfect();
			// The icon is first sized to its sprite and then halved in x and y.
			rewardIconSprite.transform.localScale = new Vector3(0.5f, 0.5f, 0f);

			rewardAmountLabel.text = comebackRequest.reward.amount.ToString();

			string goodName = I2.Loc.ScriptLocalization.Get("Text.Item." + (int)comebackRequest.reward.goodsType + ".Name");
			descLabel.text = I2.Loc.ScriptLocalization.Get("Text.Comeback.Request.Desc"); 

			base.Show();
		}

        /// <summary>
        /// Always returns a new profile; when the SDK has no friend for mid, its fields keep their
        /// defaults.
        /// </summary>
        Model.LineFriend GetKakaoFriend()
        {
            var f = SdkManager.instance.GetGameSdkFriend(comebackRequest.mid);
            Model.LineFriend t = new Model.LineFriend();

			if(f != null)
			{
				t.pictureUrl = f.profileImageUrl;
				t.displayName = f.nickname;
				t.mid = f.userid;
			}

            return t;
        }
        

		void RequestComebackToFriend()
		{
            // Stops before any request when the SDK's CBT warning check returns true.
            if (SdkManager.instance.WarningContentsInCBT())
            {
                return;
            }

			Hashtable param = new Hashtable();
			param.Add("friendMid", comebackRequest.friendProfile.mid);

			TextAsset Item_Data_Json = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<TextAsset>("Data", "ItemJson");
			JsonData idata = JsonMapper.ToObject(Item_Data_Json.text);
			// The popup text is resolved once, before the request is sent.
			string itemName = I2.Loc.ScriptLocalization.Get("Text.Item.Received");

			ApiRequest.RequestComebackToFriend(param).Call(result =>
			{
				// The link message is sent only from the popup's confirm action; the other action
				// and the error path do nothing, so the layer stays open.
				SceneManager.instance.ShowPopup(Common.PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, itemName , UIWidget.Pivot.Center,
					() => 
					{
						// Both template keys receive the player's own nickname.
						var keys = new System.Collections.Generic.Dictionary<string, string>() 
						{
							{ "sender_nick", SdkManager.instance.GetUserNickname()},
							{ "sender_name", SdkManager.instance.GetUserNickname()},
						};
						SdkManager.instance.SendLinkMessage(SdkManager.LinkMessageType.COMBACK_REQUEST, comebackRequest.friendProfile.mid, keys, null, null);

						Close();
					},
					() => 
					{

					});
			},
			err =>
			{

			});
		}

		void Close ()
		{
			// Used by CloseByButton, by the confirm action and by Show when there is no profile;
			// the shared request is cleared before the base close runs.
			SharedData.instance.comebackRequest = null;
			base.Close ();
		}

		public override bool Closeable { get { return true; } }

		public override void CloseByButton()
		{
			Close();
		}
	}
}
