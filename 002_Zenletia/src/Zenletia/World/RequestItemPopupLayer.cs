/*
 * A popup placed 250 units up that shows a game friend's profile picture and a nickname message.
 * Ok and Cancel hide the layer and hand it an optional callback, and the close button takes the
 * same path as Cancel. Initialize binds the child widgets first, then reads its parameters, fills
 * the widgets and shows the window.
 */
using UnityEngine;
using System.Collections;
using Zenletia.Support;

namespace Zenletia.World
{
	public class RequestItemPopupLayer : WindowBase
	{
		private System.Action _actionOk;
		private System.Action _actionCancel;

		private UILabel _label_msg;
		private string _str_msg;

		private Model.GameFriend _m_game_friend;

		private UITexture _pic;

		public RequestItemPopupLayer() { }

		/// <summary>
		/// Drops the texture and the references this popup holds when it is destroyed.
		/// </summary>
		public void OnDestroy()
		{
			_pic.mainTexture = null;

			_m_game_friend = null;
			_actionOk = null;
			_actionCancel = null;
		}

		public override void Initialize( params object[] param )
		{
			this._link_instances();

			transform.localPosition = new Vector3( 0, 250, 0 );

			// The four values are cast in a fixed order: friend, message text, ok callback, cancel
			// callback.
			if( param.Length == 4 ) {
				_m_game_friend = (Zenletia.Model.GameFriend)param[0];
				_str_msg = (string)param[1];
				_actionOk = (System.Action)param[2];
				_actionCancel = (System.Action)param[3];
			}
			this._show();

			Show( null, true );
		}

		private void _link_instances()
		{
			_label_msg = transform.Find( "LabelMsg" ).GetComponent<UILabel>();
			_pic = transform.Find( "Picture" ).Find( "DefaultPicture" ).GetComponent<UITexture>();
		}

		private void _show()
		{
			_label_msg.text = ZenleTiaUtils.DisplayNickname( _str_msg );
			ProfilePhotoManager.instance.LoadPhoto( _m_game_friend.profileImgUrl, _pic );
		}

		public void Ok()
		{
			// With a callback it is handed to HideLayer; without one, the layer is just hidden.
			if( _actionOk != null ) SceneManager.instance.HideLayer( _actionOk );
			else _close();
		}

		public void Cancel()
		{
            if( _actionCancel != null ) {
                SceneManager.instance.HideLayer( _actionCancel );
            } else {
				SceneManager.instance.HideLayer();
            }
		}

		private void _close()
		{
			SceneManager.instance.HideLayer();
		}

		private IEnumerator _loadPicture()
		{
			var url = _m_game_friend.profileImgUrl;

			if( !string.IsNullOrEmpty( url ) ) {
				yield return new WaitForFixedUpdate();

				var www = new WWW( url );
				yield return www;

				// The texture is applied only when the download had no error and its final URL
				// matches the one requested.
				if( string.IsNullOrEmpty( www.error ) && url.Equals( www.url ) ) {
					_pic.mainTexture = www.texture;
				}
			}
		}

		#region NGUI Event
		public override bool Closeable
		{
			get { return true; }
		}

		public override void CloseByButton()
		{
			Cancel();
		}
		#endregion
	}
}
