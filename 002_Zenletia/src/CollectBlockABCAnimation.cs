/*
 * Loads the CollectBlockABCAnimation prefab from the normal in-game bundle and adds it under a
 * parent. It fills every alphabet display inside it with the puzzle list and piece, and puts a
 * 1.5x copy of the piece block under "piece/1". Show then plays a sound and activates it. Create
 * returns null when the prefab fails to load.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectBlockABCAnimation : MonoBehaviour
{
	GameObject pieceParent;

	public static CollectBlockABCAnimation Create(GameObject parent, List<int> puzzles, int piece)
	{
		GameObject prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(
				AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL,
				"CollectBlockABCAnimation"
		);
		if(prefab)
		{
			return NGUITools.AddChild(parent, prefab).GetComponent<CollectBlockABCAnimation>().Initialize(puzzles, piece);
		}
		return null;
	}

	public CollectBlockABCAnimation Initialize(List<int> puzzles, int piece)
	{
		CollectableEventAlphabet[] list = GetComponentsInChildren<CollectableEventAlphabet>(true);
		foreach (CollectableEventAlphabet item in list)
		{
			item.Initialize(puzzles, 0, "PopupTop", 50, piece);
		}

		pieceParent = transform.FindChild("piece/1").gameObject;
		GameObject pieceObj = Block_Collectable.GetBlockInstance(pieceParent, PuzzleType.ALPHABET, piece, "UI", 100);
		pieceObj.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);

		return this;
	}

	public void Show()
	{
		AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_special_chance");
		gameObject.SetActive(true);
	}
}
