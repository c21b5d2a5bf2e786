/*
 * Supplies the mole game's UI root prefab by loading it from the in-game mole asset bundle.
 */
using UnityEngine;

namespace Zenletia.Game
{
	public class MoleGameUiRootCreator : Zenletia.Support.UiRootCreator
	{
		protected override GameObject GetUIRootPrefab()
		{
			return SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_MOLE, "IngameMoleRootPrefab");
		}
	}
}
