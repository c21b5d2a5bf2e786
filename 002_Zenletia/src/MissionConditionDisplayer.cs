/*
 * Builds a panel of the blocks a mission stage requires, with their counts. `Create` instantiates
 * the prefab from the common panels bundle under a parent. `Initialize` then adds, for each block
 * number and count from the map data, an icon to grid p and a cloned count label to grid c. It
 * repositions both grids and raises sorting above the enclosing window. On other stages the
 * component removes itself.
 */
using UnityEngine;
using Zenletia.Support;

public class MissionConditionDisplayer : MonoBehaviour
{
    private const string prefabName = "MissionConditionDisplayer";
    
    public static MissionConditionDisplayer Create(GameObject parent)
    {
        var asset = AssetBundleManager.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.COMMON_PANELS, prefabName, parent);
        return asset ? asset.GetComponent<MissionConditionDisplayer>() : null;
    }

    public void Initialize(float scale = 1.3f)
    {
        if (MapData.instance.IsMissionStage)
        {
            UnitySpriteColleciton.LoadSprites(AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, "Block1_t2");
            UnitySpriteColleciton.LoadSprites(AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, "Block2_t2");

            var blockContainerGrid = transform.FindChild("p").gameObject;
            var conditionBlocksGrid = transform.FindChild("c").gameObject;
            var countBlockTemplate = transform.FindChild("c/i").gameObject;

            // The template stays hidden so it is not laid out as an entry; each clone is activated
            // after its count is set.
            countBlockTemplate.SetActive(false);

            var requireMissionCounts = MapData.instance.CalculateMissionBlocks();
            foreach(var pair in requireMissionCounts)
            {
                // Only Mission and Monster block types create an icon.
                var blockType = BlockRange.GetBlockTypeByNo(pair.Key);
                GameObject instance = null;
                if (blockType == BlockType.Mission)
                {
                    instance = Block_Mission.GetBlockInstance(blockContainerGrid, pair.Key);
                }
                else if(blockType == BlockType.Monster)
                {
                    instance = Block_Monster.GetBlockInstance(blockContainerGrid, pair.Key);
                }
                // Scale defaults to 1.3; exactly 1 keeps the prefab's own scale. The two-argument
                // `Vector3` sets z to 0.
                if(scale != 1f)
                {
                    instance.transform.localScale = new Vector3(scale, scale);
                }
                
                var countBlockInstance = NGUITools.AddChild(conditionBlocksGrid, countBlockTemplate);
                countBlockInstance.transform.FindChild("count").GetComponent<UILabel>().text = pair.Value.ToString();
                countBlockInstance.SetActive(true);
            }

            // Both grids are laid out after all children exist, so icons and counts pair up by
            // position.
            blockContainerGrid.GetComponent<UIGrid>().Reposition();
            conditionBlocksGrid.GetComponent<UIGrid>().Reposition();

            var parent = GetComponentInParent<Zenletia.Support.WindowBase>();

            if(parent)
            {
                // Ten above the window's highest sorting order and depth, so the panel draws over
                // the window's content.
                PopupManager.SetSortingLayer(gameObject, parent.SortingLayerName, parent.SortingOrderMax + 10, parent.DepthMax + 10);
            }
        }
        else
        {
            // Removes only this component; the instantiated object stays.
            Destroy(this);
        }
    }
}
