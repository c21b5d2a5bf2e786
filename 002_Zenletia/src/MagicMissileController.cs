/*
 * Runs the missile item: it picks pairs of blocks, marks them killed and sends a missile to each.
 * Fire chooses a random number of pairs, kills them, dims the screen and queues the targets. Once
 * Initialize has run, Update dequeues one target every 0.1 seconds while the board is playing. It
 * also refills a pool of inactive missiles up to six, adding one per 0.1 seconds. FireImmediately
 * instead creates a new missile for every target at once from a given world position, without the
 * queue or pool. countFiring counts pooled missiles in flight for IsFiring.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;
using Zenletia.Model;
public class MagicMissileController : SingletonGameobject<MagicMissileController> {

    private IngameItemButton buttonMissile = default(IngameItemButton);
    private GameObject missleEffectObject;
    private GameObject missilePrefab;
    private bool initialized = false;
    private float lastShootTime;
    private float shootDelay = 0.1f;
    private int totalCountShoot = 0;
    /// <summary>
    /// MagicMissile.Bomb reads this to tell whether its explosion is the last one of the volley.
    /// </summary>
    public bool NoRemainMissile { get { return targetBlockQueue.Count <= 0; } }

    Queue<IBlock> targetBlockQueue = new Queue<IBlock>();

    private void FireMissileToBlock()
    {
        // The counter goes up even when no missile is fired.
        totalCountShoot++;
        // With an empty pool the target stays queued and is tried again on the next interval.
        if (missilePool.Count <= 0)
            return ;

        if (targetBlockQueue.Count <= 0)
            return;

          

        GameObject missleObject = missilePool.Dequeue();
        IBlock target = targetBlockQueue.Dequeue();
        // A target whose game object is already gone gets no missile; the missile returns to the pool.
        if (target.GameObject == null) {
            missilePool.Enqueue(missleObject);
            return;
        }

        MagicMissile missle = missleObject.GetComponent<MagicMissile>();
        // The handler drops the in-flight count when this missile explodes. These missiles are
        // destroyed afterward and never go back to the pool, so each gets the handler once.
        missle.OnBomb += ((MagicMissile m, IBlock b) =>
        {
            countFiring--;
        });
        // Marked as the last missile when its target was the final one in the queue.
        missle.Fire(target, targetBlockQueue.Count <= 0);
        countFiring++;
    }
    
    private int countFiring = 0;
    
    public bool IsFiring {
        get {
            return countFiring > 0;
        }
    }

    void ShowDimEffect()
    {
        SingletonGameobject<IngameUIManager>.instance.SetDimmed(IngameUIManager.DimmingLevel.BLOCK);
        // The dim lasts 1.2 seconds.
        Invoke("HideDimEffect", 1.2f);
    }

    void HideDimEffect()
    {
        SingletonGameobject<IngameUIManager>.instance.SetDimmed(IngameUIManager.DimmingLevel.NONE);
    }

    /// <summary>
    /// Must run before Update does anything. It also enables the pool, whose first missile appears
    /// 0.1 seconds later.
    /// </summary>
    public void Initialize()
    {
        missilePrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "MagicMissile");
        missleEffectObject = SingletonGameobject<IngameUIManager>.instance.GetItemButton(GoodsType.MISSILE_ITEM);
        spawnEnabled = true;
        prespawnedTime = Time.time + prespawnDelay;
        initialized = true;
    }

    const float COOLDOWN_TIME = 2.5f;
	public bool Fire()
	{
        // Returns false with no side effects when the board is not playing.
        if (!BoardController.instance.IsPlaying)
            return false;

        int numPairs = NGUITools.RandomRange(3, 4);

        List<IBlock> targets = new List<IBlock>();
        for (int i = 0; i < numPairs; i++) {
            // First tries for a pair of plain Block_Normal blocks (no subclasses) not yet chosen,
            // then any unchosen pair. Picking stops early when neither gives exactly two blocks.
            var block = BlockManager.instance.GetRandomBlockSet(b => b is Block_Normal && !b.GetType().IsSubclassOf(typeof(Block_Normal)) && !targets.Contains(b));
            if (block == null || block.Length != 2) {
                block = BlockManager.instance.GetRandomBlockSet(b => !targets.Contains(b));
                if (block == null || block.Length != 2) {
                    break;
                }
            }
            targets.AddRange(block);
        }

        // 미사일 아이템으로 제거된 블록들에 대한 킬BY (현재는 블럭 경험치 처리하는 부분)
        for (int i = 0; i < targets.Count; i += 2) {
            targets[i].Kill(BlockKilledBy.Missile);
            targets[i + 1].Kill(BlockKilledBy.Missile, targets[i]);
        }

        ShowDimEffect();
        BlockManager.instance.HideSelection(BlockManager.SelectionType.ByHint);
        BlockManager.instance.HideSelection(BlockManager.SelectionType.ByAutoHint);
        BoardController.instance.IngameTouchManager.DeselectBlock();

        // Only queued here; Update fires them one per interval.
        targets.ForEach(b => targetBlockQueue.Enqueue(b));

        // True when at least one pair was found.
        return targets.Count > 0;
	}

    public void Update()
    {
        if (!initialized)
            return;
        if(BoardController.instance.IsPlaying
            && targetBlockQueue.Count > 0
            && Time.time >= lastShootTime)
        {
            // Sets the next allowed shot 0.1 seconds ahead.
            lastShootTime = Time.time + shootDelay;
            FireMissileToBlock();
        }
        PrespawnMissile();
    }

    #region MissilePrespawn
    private float prespawnDelay = 0.1f;
    private int missilePrespawn = 6;
    private Queue<GameObject> missilePool = new Queue<GameObject>();
    private float prespawnedTime = 0.0f;
    private bool spawnEnabled = false;
    
    private void PrespawnMissile()
    {
        if (!spawnEnabled)
            return;
        // Caps the pool at six missiles.
        if (missilePool.Count >= missilePrespawn) {
            return;

        }
        if (Time.time < prespawnedTime)
            return;
        prespawnedTime = Time.time + prespawnDelay;
        var missle = NGUITools.AddChild(missleEffectObject, missilePrefab);
        
        missle.SetActive(false);
        missilePool.Enqueue(missle);
    }

    /// <summary>
    /// Unlike Fire, this does not check IsPlaying or dim the screen. Its missiles do not change
    /// countFiring.
    /// </summary>
    public void FireImmediately(BlockKilledBy killedBy, Vector3 worldPosition, int pairs)
    {
        List<IBlock> targets = new List<IBlock>();
        for (int i = 0; i < pairs; i++) {
            var block = BlockManager.instance.GetRandomBlockSet(b => b is Block_Normal && !b.GetType().IsSubclassOf(typeof(Block_Normal)) && !targets.Contains(b));
            if (block == null || block.Length != 2) {
                block = BlockManager.instance.GetRandomBlockSet(b => !targets.Contains(b));
                if (block == null || block.Length != 2) {
                    break;
                }
            }
            targets.AddRange(block);
        }

        // 미사일 아이템으로 제거된 블록들에 대한 킬BY (현재는 블럭 경험치 처리하는 부분)
        for (int i = 0; i < targets.Count; i += 2) {
            targets[i].Kill(killedBy);
            targets[i + 1].Kill(killedBy, targets[i]);
        }


        BlockManager.instance.HideSelection(BlockManager.SelectionType.ByHint);
        BlockManager.instance.HideSelection(BlockManager.SelectionType.ByAutoHint);
        BoardController.instance.IngameTouchManager.DeselectBlock();

        // Each target is removed before firing, so the missile for the last one gets lastMissile
        // true.
        while(targets.Count > 0)
        {
            IBlock target = targets[0];
            targets.RemoveAt(0);
            var missle = NGUITools.AddChild(missleEffectObject, missilePrefab);
    
            if (missle) {
                missle.SetActive(false);

                missle.transform.position = worldPosition;
               
                MagicMissile missileBehavior = missle.GetComponent<MagicMissile>();

                if (missileBehavior) {
                    // The start point is converted into the local space of the missile's parent,
                    // which is the object it was added under.
                    missileBehavior.FireImmediately(missleEffectObject.transform.InverseTransformPoint(worldPosition), target, targets.Count <= 0);
                }
            }
        }
    }
    #endregion
    
}
