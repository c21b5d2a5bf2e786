/*
 * Gives the UiRootCreator base its UI root prefab, the "QuestWorldRootPrefab" asset from the
 * QUESTWORLD bundle.
 */
using UnityEngine;

namespace Zenletia.Quest
{
    public class QuestWorldUiRootCreator : Zenletia.Support.UiRootCreator
    {
        protected override GameObject GetUIRootPrefab()
        {
            return SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.QUESTWORLD, "QuestWorldRootPrefab");
        }
    }
}
