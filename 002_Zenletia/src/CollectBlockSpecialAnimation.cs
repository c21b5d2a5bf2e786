/*
 * Builds the pre-game popup for the special reward. Create loads the prefab and runs Initialize.
 * Initialize attaches an EventSpecialRewardInfo to the Reward child, fills it from the event
 * result and spawns a collectable block for the piece under piece/1. Show plays a sound and
 * activates the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using ZentazoGameObjectExtension;
using Zenletia.Support;
using Zenletia.World;
using Zenletia.Model;

/// <summary>
/// イベントダンジョンの月末スペシャル報酬獲得時アニメーション
/// </summary>
public class CollectBlockSpecialAnimation : MonoBehaviour
{
    private GameObject pieceParent;
    private EventSpecialRewardInfo rewardInfo;

    /// <summary>
    /// Returns null if the prefab cannot be loaded.
    /// </summary>
    public static CollectBlockSpecialAnimation Create(GameObject parent, List<int> puzzles, int piece, PuzzleEventResult puzzleEventResult)
    {
        var prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "CollectBlockSpecialAnimation");

        if(prefab)
        {
            return NGUITools.AddChild(parent, prefab).GetComponent<CollectBlockSpecialAnimation>().Initialize(puzzles, piece, puzzleEventResult);
        }

        return null;
    }

    public CollectBlockSpecialAnimation Initialize(List<int> puzzles, int piece, PuzzleEventResult puzzleEventResult)
    {
        pieceParent = transform.FindChild("piece/1").gameObject;

        // The reward info component is added at runtime rather than taken from the prefab, and is
        // filled from the event result.
        rewardInfo = transform.FindChild("Reward").gameObject.AddComponent<EventSpecialRewardInfo>();
        rewardInfo.Init(puzzleEventResult);

        // Creates a SPECIAL_DAY block for the piece with the given layer name and number, then
        // enlarges it 1.5 times in x and y.
        var block = Block_Collectable.GetBlockInstance(pieceParent, PuzzleType.SPECIAL_DAY, piece, "UI", 100);

        block.transform.localScale = new Vector3(1.5f, 1.5f, 1f);

        return this;
    }

    public void Show()
    {
        SoundManager.instance.PlaySound("se_special_chance");

        gameObject.SetActive(true);
    }
}
