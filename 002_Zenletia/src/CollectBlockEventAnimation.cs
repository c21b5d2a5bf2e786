/*
 * Builds the pre-game popup for a collectible jigsaw piece. Create loads the prefab from the asset
 * bundle, adds it under the parent and runs Initialize. Initialize sets up every child puzzle
 * view, the piece sprite and the collected-count label. Show then plays a sound and activates the
 * popup.
 */
using UnityEngine;
using System.Collections.Generic;
using ZentazoGameObjectExtension;
using ZenleTia.Extensions;
using Zenletia.Support;
using Zenletia.World;
using Zenletia.Model;

public class CollectBlockEventAnimation : MonoBehaviour
{
    
    private UILabel countLabel;
    private UISprite pieceSprite;
    

    /// <summary>
    /// Returns null when the prefab fails to load, so callers must check the result before calling
    /// Show.
    /// </summary>
    public static CollectBlockEventAnimation Create(GameObject parent, List<int> puzzles, int piece)
    {
        GameObject prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "CollectBlockEventAnimation");

        if(prefab)
        {
            return NGUITools.AddChild(parent, prefab).GetComponent<CollectBlockEventAnimation>().Initialize(puzzles, piece);
        }

        return null;
    }

    public CollectBlockEventAnimation Initialize(List<int> puzzles, int piece)
    {
        var puzzlePices = GetComponentsInChildren<CollectableEventJigsawPuzzle>(true);
        foreach(var pp in puzzlePices)
        {
            pp.Initialize(puzzles, piece, addTouchDetection: true);
        }

        countLabel = transform.FindChild("ui/label").GetComponent<UILabel>();
        pieceSprite = transform.FindChild("piece/1").GetComponent<UISprite>();

        // Piece indexes are zero-based but sprite names are one-based and two digits wide. Piece 0
        // gives puzzle_01_01 and piece 11 gives puzzle_01_12.
        pieceSprite.spriteName = string.Format("puzzle_01_{0:D2}", (piece+1));

        // Duplicates collapse, so the label counts distinct pieces, and a null list counts as
        // zero. For example, {1, 1, 3} shows 2/12.
        var _puzzles = new HashSet<int>(puzzles ?? new List<int>());
        countLabel.text = string.Format("[ff8c2b]{0}[80765d]/12", _puzzles.Count); 
        return this;
    }

    public void Show()
    {
        SoundManager.instance.PlaySound("se_special_chance");

        gameObject.SetActive(true);
    }
}
