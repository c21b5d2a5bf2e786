/*
 * Spawns a one-shot effect on a block when a boss block is created, and removes the effect after
 * 1.5 seconds. A caller uses GetInstance to clone the prefab from the BOSS bundle under the block
 * floor, and Initialize places the clone hidden at the block's position. Show then reveals the
 * effect and the block, and plays the first animation of the Spine skeleton once.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;

public class BlockBossCreateEffect : MonoBehaviour, IBlockCreateEffect
{
    public SkeletonAnimation spine;
    private IBlock block;

    public BlockBossCreateEffect()
    {
    }

    public static IBlockCreateEffect GetInstance(IBlock block)
    {
        return BlockBossCreateEffect.GetInstance("BlockBossCreateEffect", block);
    }

    /// <summary>
    /// Returns null when the prefab can't be loaded, so callers must check before calling Show.
    /// </summary>
    protected static IBlockCreateEffect GetInstance(string prefabName, IBlock block)
    {
        GameObject gameObject = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.BOSS, prefabName);
        if (gameObject)
        {
            BlockBossCreateEffect component = NGUITools.AddChild(SingletonGameobject<BlockManager>.instance.Floor, gameObject).GetComponent<BlockBossCreateEffect>();
            component.Initialize(block);
            return (IBlockCreateEffect) component;
        }
        else
            return null;
    }

    public void Initialize(IBlock block)
    {
        // Kept hidden until Show; block must not be null, because its Position is read here.
        this.gameObject.SetActive(false);
        this.block = block;
        this.transform.position = block.Position;
    }

    public bool Show()
    {
        this.gameObject.SetActive(true);
        // Looked up by method name, so the string must keep matching DestroyGameobject.
        this.Invoke("DestroyGameobject", 1.5f);
        if (this.block != null)
            this.block.GameObject.SetActive(true);
        this.StartCoroutine(this.ShowSpineAnimation());
        return true;
    }

    private IEnumerator ShowSpineAnimation()
    {
        this.spine.gameObject.SetActive(true);
        if (this.spine != null)
        {
            // Waits one frame at a time until the SkeletonAnimation has built its state, because
            // SetAnimation needs that state.
            while (this.spine.state == null)
                yield return null;
            ExposedList<Spine.Animation> animations = this.spine.skeletonDataAsset.GetAnimationStateData().SkeletonData.Animations;
            if (animations.Count > 0)
            {
                // Plays only the first animation in the skeleton data, once, on track 0.
                TrackEntry trackEntry = this.spine.state.SetAnimation(0, animations.Items[0], false);
            }
        }
    }

    private void DestroyGameobject()
    {
        UnityEngine.Object.Destroy(this.gameObject);
    }
}
