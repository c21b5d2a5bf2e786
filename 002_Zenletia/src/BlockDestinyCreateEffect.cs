/*
 * Plays a card-flip effect over a block. GetInstance loads the prefab from the in-game asset
 * bundle, adds it under the block manager's floor and calls Initialize. Initialize hides the
 * effect and every good and bad child, then moves the effect onto the block. Show activates it,
 * and 0.2 s later ShowCard reveals only the good or only the bad set, reactivates the block and
 * destroys the effect a second after that.
 */
using ZenleTia.Extensions;
using UnityEngine;

public class BlockDestinyCreateEffect : MonoBehaviour, IBlockCreateEffect {
	public GameObject[] good;
	public GameObject[] bad;

	private IBlock block;
	private bool isGood;

	public static BlockDestinyCreateEffect GetInstance(IBlock block, bool isGood)
	{
		GameObject prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "BlockDestinyCreateEffect");
		if (prefab)
		{
            GameObject gameobject = NGUITools.AddChild(SingletonGameobject<BlockManager>.instance.Floor, prefab);
            BlockDestinyCreateEffect effect = gameobject.GetComponent<BlockDestinyCreateEffect>();
			effect.Initialize(block, isGood);
            return effect;
		}
		// Returns null when the prefab fails to load, so callers must check the result.
		return null;
	}

	public void Initialize(IBlock block, bool isGood) {
		this.block = block;
		this.isGood = isGood;
		this.gameObject.SetActive(false);

		for (int i = 0; i < good.Length; i++) {
			good[i].SetActive(false);
		}

		for (int i = 0; i < bad.Length; i++) {
			bad[i].SetActive(false);
		}

        this.transform.position = block.GameObject.transform.position;
    }

	public bool Show() {
		gameObject.SetActive(true);

		// 등장 후 카드 뒤집는  임팩트
		Invoke("ShowCard", 0.2f);

		return true;
	}

	private void ShowCard() {
		for (int i = 0; i < good.Length; i++) {
			good[i].SetActive(isGood);
		}

		for (int i = 0; i < bad.Length; i++) {
			bad[i].SetActive(!isGood);
		}

		Invoke("DestroyGameobject", 1.0f);
		if (null != block) {
			block.GameObject.SetActive(true);
		}
	}

	private void DestroyGameobject() {
		Destroy(gameObject);
	}
}
