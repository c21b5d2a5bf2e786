/*
 * Plays a creation effect on a block, using one of several Spine skeletons chosen by EffectType.
 * GetInstance clones the prefab from the INGAME_NORMAL bundle under the block floor, and
 * Initialize places the clone hidden on the block and stores the type. Show reveals the effect and
 * the block and schedules destruction after 1.5 seconds. Show also starts a coroutine that waits
 * for the skeleton state, plays one animation, waits 1.5 seconds and destroys the object as well.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;

public class BlockFriendsCreateEffect : MonoBehaviour, IBlockCreateEffect
{
    public SkeletonAnimation treasure;
    public SkeletonAnimation starpouch;
    public SkeletonAnimation oldSpine;
    public SkeletonAnimation puzzleSpine;
    public SkeletonAnimation alphabetSpine;
    public SkeletonAnimation specialSpine;
    private IBlock block;
    private BlockFriendsCreateEffect.EffectType effectType;

    public BlockFriendsCreateEffect()
    {
    }

    public static IBlockCreateEffect GetInstance(IBlock block, BlockFriendsCreateEffect.EffectType type)
    {
        return BlockFriendsCreateEffect.GetInstance("BlockFriendsCreateEffect", block, type);
    }

    /// <summary>
    /// Returns null when the prefab can't be loaded; callers must check before calling Show.
    /// </summary>
    protected static IBlockCreateEffect GetInstance(string prefabName, IBlock block, BlockFriendsCreateEffect.EffectType type)
    {
        GameObject gameObject = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, prefabName);
        if (gameObject)
        {
            BlockFriendsCreateEffect component = NGUITools.AddChild(SingletonGameobject<BlockManager>.instance.Floor, gameObject).GetComponent<BlockFriendsCreateEffect>();
            component.Initialize(block, type);
            return (IBlockCreateEffect) component;
        }
        else
            return null;
    }

    public void Initialize(IBlock block, BlockFriendsCreateEffect.EffectType type)
    {
        // Hidden until Show; block must not be null, because its Position is read here.
        this.gameObject.SetActive(false);
        this.block = block;
        this.effectType = type;
        this.transform.position = block.Position;
    }

    public bool Show()
    {
        this.gameObject.SetActive(true);
        // The coroutine started below also destroys the object after 1.5 seconds, so both timers
        // remove it at about the same time.
        this.Invoke("DestroyGameobject", 1.5f);
        if (this.block != null)
            this.block.GameObject.SetActive(true);
        this.StartCoroutine(this.ShowSpineAnimation());
        return true;
    }

    private IEnumerator ShowSpineAnimation()
    {
        // StarPouch uses starpouch, PuzzleEvent uses puzzleSpine, AlphabetEvent uses alphabetSpine
        // and SpecialDay uses specialSpine. Every other type, including Treasure, ByTreasure,
        // ByPet, ByStarPouch and ItemBlock, falls through to oldSpine.
        SkeletonAnimation spine = this.effectType == BlockFriendsCreateEffect.EffectType.StarPouch ? this.starpouch : (this.effectType == BlockFriendsCreateEffect.EffectType.PuzzleEvent ? this.puzzleSpine : (this.effectType == BlockFriendsCreateEffect.EffectType.AlphabetEvent ? this.alphabetSpine : (this.effectType == BlockFriendsCreateEffect.EffectType.SpecialDay ? this.specialSpine : this.oldSpine)));
        string animationName = null;
        if (spine != null)
        {
            // Waits frame by frame until the skeleton state exists, because SetAnimation needs it.
            while (spine.state == null)
                yield return null;
            ExposedList<Spine.Animation> animations = spine.skeletonDataAsset.GetAnimationStateData().SkeletonData.Animations;
            if (animations.Count > 0)
            {
                // ByTreasure plays "skill_treasure" on oldSpine, so that name must exist in
                // oldSpine's skeleton data. Every other type plays the first listed animation.
                if (this.effectType == BlockFriendsCreateEffect.EffectType.ByTreasure)
                    animationName = "skill_treasure";
                else
                    animationName = animations.Items[0].Name;
                TrackEntry trackEntry = spine.state.SetAnimation(0, animationName, false);
            }
        }
        // Reached even when no skeleton was chosen or it has no animations, so the object is still
        // removed.
        yield return (object) new WaitForSeconds(1.5f);
        this.DestroyGameobject();
    }

    private void DestroyGameobject()
    {
        UnityEngine.Object.Destroy(this.gameObject);
    }

    public enum EffectType
    {
        Treasure,
        StarPouch,
        ByTreasure,
        ByPet,
        PuzzleEvent,
        AlphabetEvent,
        SpecialDay,
        ByStarPouch,
        ItemBlock,
    }
}
