/*
 * Loads the in-game UI root prefab from the INGAME_NORMAL asset bundle and, after the base loading
 * completes, initializes the board controller's board.
 */
using UnityEngine;

using Zenletia.Support;

namespace Zenletia.Game
{
	public class IngameUiRootCreator : Zenletia.Support.UiRootCreator
	{
		protected override GameObject GetUIRootPrefab()
		{
			return SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "IngameRootPrefab");
		}


		public override void OnLoadComplete()
		{
			base.OnLoadComplete();

			SingletonGameobject<BoardController>.instance.InitializeBoard();
		}
	}
}
