/*
 * Shows the user's paid and free gem and coin balances once LineGameManager has a user. On close
 * it either hides itself or switches to the world map profile layer, depending on a flag passed
 * in.
 */
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;

namespace Zenletia.World
{
	public class PurchaseInfoLayer : WindowBase
	{
		public UILabel gemPaid;
		public UILabel gemFree;
		public UILabel coinPaid;
		public UILabel coinFree;

		User user;
		private bool isCallSetting;

		public PurchaseInfoLayer()
		{
		}

		void OnEnable()
		{
			user = null;
		}

		public override void Initialize (params object[] param)
		{
			base.Initialize (param);

			if (param != null)
			{
				if (param.Length == 1)
				{
					// A single-element parameter array is read as that bool flag; other lengths
					// leave it false.
					isCallSetting = (bool)param[0];
				}
			}

			this.user = LineGameManager.instance.GetUser();
			StartCoroutine(Show());
		}

		System.Collections.IEnumerator Show()
		{
			// Polls every 0.01 s until a user is set, then fills the labels and presents the
			// window.
			while (user == null)
			{
				yield return new WaitForSeconds(0.01f);
			}

			gemPaid.text = user.paidDiamond.ToString();
			gemFree.text = user.freeDiamond.ToString();
			coinPaid.text = user.paidCoin.ToString();
			coinFree.text = user.freeCoin.ToString();

			Show (null, true);
		}

		void Close()
		{
			if(isCallSetting)
			{
				SceneManager.instance.HideLayer(null);
			}
			else
			{
				SceneManager.instance.ShowLayer ("WorldMapProfileLayer", SceneManager.HidePrevLayerType.ONE);
			}
		}

		#region NGUI Event
		public override bool Closeable
		{
			get { return true; }
		}
		public override void CloseByButton()
		{
			Close ();
		}
		#endregion
	}
}
