/*
 * Help window: Awake raises its panel depth to 200, Initialize positions and shows it, and Close
 * hides the current layer through the scene manager.
 */
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.World
{
	public class PetHowToUpgradeLayer : WindowBase
	{
		#region MonoBehaviour
		public void Awake()
		{
			GetComponent<UIPanel>().depth = 200;
		}
		#endregion

		#region Layer lifecycle

		public override void Initialize(params object[] param)
		{
			gameObject.transform.localPosition = new Vector3(0, -5, 0);
			base.Initialize(param);
			Show();
		}

		public void Close()
		{
			SceneManager.instance.HideLayer();
		}
		#endregion
	}
}
