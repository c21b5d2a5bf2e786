/*
 * Shows a closable tip window: Initialize runs the base setup and then shows it, and the close
 * button hides the top layer through SceneManager.
 */
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.World
{
    /// <summary>
    /// 젬 상점 팁.
    /// </summary>
	public class ShopTipLayer : WindowBase 
    {
		public override void Initialize (params object[] param)
		{
			base.Initialize (param);
            Show();
		}

		private void Show()
		{
			Show (null, true);
		}

		private void Close()
		{
			SceneManager.instance.HideLayer (null);
		}

		public override bool Closeable
		{
			get 
			{
				return true;
			}
		}

		public override void CloseByButton ()
		{
			Close ();
		}
	}
}
