/*
 * Supplies the world scene's UI root prefab to the UiRootCreator base by loading WorldRootPrefab
 * from the world UI asset bundle.
 */
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.World
{
    public class WorldUiRootCreator : UiRootCreator
    {
        protected override GameObject GetUIRootPrefab()
        {
            return AssetBundleManager.instance.LoadFrom<GameObject>(
                    AssetBundleManager.ASSET_BUNDLES.WORLD_UI,
                    "WorldRootPrefab");
        }
    }
}
