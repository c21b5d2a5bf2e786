/*
 * Owns the puzzle board: a grid of IBlock indexed [x, y] that it builds from the current phase's
 * map, shapes in same-shape pairs, shuffles, and scans for pairs of same blocks joined by at most
 * three straight segments through empty or invisible cells. Initialize and PerformNextPhase run
 * creation, optional shape shuffle, special and pet blocks, then RecalculateMatchable, which
 * refreshes each block's MatchableBlocks and raises the count events. A match kills both blocks,
 * draws a line through foldingPoints left by the last CheckMatch, removes them when the line ends,
 * fires their skill and recalculates. Hint, shuffle, hammer and missile share the BoardController
 * state and isHammerMode gates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenletia.Support;
using Zenletia.Game;
using System.Diagnostics;
using Zenletia.Model;
using Vectrosity;

using BlockGroupData = Zenletia.Game.BlockGroupData;
using Logger = Zentazo.Logger;
using ZenleTia.Extensions;

public class BlockManager : SingletonGameobject<BlockManager>
{
    #region variables & delegates & events
    /// <summary>
    /// remains is the number of living blocks counted in the last recalculation; matchables is the
    /// number of disjoint same-block pairs that the greedy simplification in RecalculateMatchable
    /// could form, not the total number of matchable pairs.
    /// </summary>
    public delegate void OnRecalculatedBlocksEventDelegate(int remains, int matchables);
    /// <summary>
    /// Raised from OnRecalculatedBlocks, so only by RecalculateMatchable(false) and by
    /// ShuffleBlocks when no Block_Moving animation was started; simulated recalculations stay
    /// silent.
    /// </summary>
    public event OnRecalculatedBlocksEventDelegate OnRecalculatedBlocksEvent;
    /// <summary>
    /// Each value keys one pair of BlockSelectionBox objects in blockSelectionBoxes; ByPlayer,
    /// ByHint and ByAutoHint pairs are made in Initialize, the ByTimeOver pair only when
    /// UseHintForTimeover runs.
    /// </summary>
    public enum SelectionType
    {
        ByPlayer,
        ByHint,
        ByTimeOver,
        ByAutoHint
    }
    /// <summary>
    /// The dictionary passed is the amountOfMissionBlocks field itself, which the next
    /// recalculation clears and refills, so a listener that keeps the counts must copy them.
    /// </summary>
    public delegate void OnRecalculatedMissionBlocksEventDelegate(Dictionary<int, int> amountOfMissionBlocks);
    public OnRecalculatedMissionBlocksEventDelegate OnRecalculatedMissionBlocksEvent = null;
    #endregion

    #region AutoHint
    /// <summary>
    /// Seconds between the last match and an automatic hint; IncreaseDelay clamps it at zero.
    /// </summary>
    private float autoHintInvokeDelay = 5f;
    /// <summary>
    /// Works as a countdown in seconds rather than a timestamp: OnBlockMatched sets it and
    /// CheckAutoHint decrements it, and a value of zero or less means no auto hint is pending.
    /// </summary>
    private float lastTimeBlockMatchByUser = 0;
    /// <summary>
    /// Rearms the auto hint countdown, but only when the auto hint item was equipped and no block
    /// is currently covered by a BlockAutoHintBox, so a hint already on screen keeps the countdown
    /// stopped. Initialize passes true to add one second: with the default 5 seconds the first hint
    /// comes 6 seconds after the board appears.
    /// </summary>
    private void OnBlockMatched(bool initialize = false)
    {
        if(AlwaysOnMonoBehaviour<SharedData>.instance.gameStart_AutoHintItemEquipped == true)
        {
            // Any block covered by an auto hint box ends the method early, leaving the countdown
            // as it is.
            for(int i = 0; i < Constant.NUM_COL; i++)
            {
                for(int j = 0; j < Constant.NUM_ROW; j++)
                {
                    IBlock block = blockMap[i, j];
                    if(block != null && block.BlockSelectionBox != null && block.BlockSelectionBox is BlockAutoHintBox)
                    {
                        return;
                    }
                }
            }            
            lastTimeBlockMatchByUser = autoHintInvokeDelay;
            if(initialize == true)
            {
                lastTimeBlockMatchByUser += 1f;
            }
        }
    }

    /// <summary>
    /// Decrements the countdown by Time.deltaTime on each call, so it counts real seconds when
    /// called once per frame. It pauses while hammer mode is on and fires UseHint(ByAutoHint) once
    /// when it crosses zero; it then stays at or below zero until OnBlockMatched rearms it after
    /// the next match or after the auto hint boxes are hidden.
    /// </summary>
    public void CheckAutoHint()
    {
        if(AlwaysOnMonoBehaviour<SharedData>.instance.gameStart_AutoHintItemEquipped == true && isHammerMode == false && lastTimeBlockMatchByUser > 0)
        {
            lastTimeBlockMatchByUser -= Time.deltaTime;
            if(lastTimeBlockMatchByUser <= 0)
            {
                UseHint(true, SelectionType.ByAutoHint);
            }
        }
    }

    /// <summary>
    /// A negative argument shortens the delay, never below zero. With a delay of zero
    /// OnBlockMatched sets the countdown to zero, which CheckAutoHint ignores, so only the first
    /// call from Initialize (0 + 1 second) still produces an auto hint.
    /// </summary>
    public void IncreaseDelay(float i)
    {
        autoHintInvokeDelay = Mathf.Max(0, autoHintInvokeDelay + i);
    }

    public float CurrentAutoHintDelay { get { return autoHintInvokeDelay; } }
    #endregion     

    /// <summary>
    /// Set to 1 by every shuffle and to 0 by ResetRemainPauseBlindCount, which PauseGame calls when
    /// the game is paused; this class only writes it.
    /// </summary>
    private int remainPauseBlindCount = 1;
    public int RemainPauseBlindCount { get { return remainPauseBlindCount; } }

    public void ResetRemainPauseBlindCount()
    {
        remainPauseBlindCount = 0;
    }

    #region shuffle
    /// <summary>
    /// Shared rule for which blocks a position shuffle may move; UseShuffle also uses it to refuse
    /// a shuffle when no block qualifies.
    /// </summary>
    private System.Predicate<IBlock> shuffleTargetCondition = 
        (IBlock b) =>
        {
            return b is IBlockShuffle && ((IBlockShuffle)b).ShuffleAvailable();
        };

    /// <summary>
    /// Rearranges blocks so the board has at least requiredMatchables matchable pairs, counted by
    /// RecalculateMatchable. With shapeShuffle true it only reassigns Shape among plain normal,
    /// blink and question blocks; otherwise it moves the blocks chosen by shuffleTargetCondition
    /// between their positions. pass1 first puts same blocks on pairs of positions that cannot
    /// match, then a second pass puts same pairs on matchable positions until the count is reached.
    /// Returns true only when a Block_Moving animation was started.
    /// </summary>
    private bool ShuffleBlocks(int requiredMatchables, bool shapeShuffle = false)
    {
        remainPauseBlindCount = 1;

        // The target is at least 2 pairs, so a difficulty of 0 or 1 still asks for 2.
        requiredMatchables = Mathf.Max(requiredMatchables, 2);
        var scuffleDuration = Stopwatch.StartNew();
        List<IBlock> targetBlocks = new List<IBlock>();
        List<BlockPosition> blockPositions = new List<BlockPosition>();
        List<BlockGroupData.BlockShapeData> shapeDataList = new List<BlockGroupData.BlockShapeData>();

        if (shapeShuffle == true)
        {
            ForEachBlocks(
                (IBlock b) =>
                {
                    targetBlocks.Add(b);
                },
                (IBlock target) =>
                {
                    // GetType().IsSubclassOf excludes types derived from Block_Normal, so only the
                    // exact Block_Normal type, blink and question blocks have their shapes
                    // exchanged.
                    return (target is Block_Normal && !target.GetType().IsSubclassOf(typeof(Block_Normal))) || target is Block_Blink || target is Block_Question;
                }
             );
        }
        else
        {
            ForEachBlocks(
                (IBlock b) =>
                {
                    targetBlocks.Add(b);
                },
                shuffleTargetCondition
            );
        }

        // No candidate blocks means the board is left untouched and no recalculation event is
        // raised.
        if (targetBlocks.Count <= 0)
        {
            return false;
        }
        // The shuffled order decides which block becomes uno in each pass; positions are shuffled
        // separately below, so block order and position order no longer line up, while
        // shapeDataList follows the shuffled block order.
        targetBlocks.Shuffle();

        foreach (IBlock block in targetBlocks)
        {
            blockPositions.Add(block.BlockPosition);
            shapeDataList.Add(block.Shape);
        }
        blockPositions.Shuffle();

        var matchablePositions = new List<BlockPairPosition>();
        var noMatchablePositions = new List<BlockPairPosition>();
        var tmpMatchablePositions = new List<BlockPairPosition>();
        var tmpPositionMatchTable = new List<BlockPairPosition>();

        // For each position, tests it against every later position on the current layout,
        // collecting pairs that already have a path and pairs that do not. This costs one
        // CheckMatchPosition per pair, about n squared over two for n candidates.
        for (int i = 0; i < blockPositions.Count; i++)
        {
            tmpMatchablePositions.Clear();
            tmpPositionMatchTable.Clear();

            for (int j = i + 1; j < blockPositions.Count; j++)
            {
                BlockPosition p1 = blockPositions[i];
                BlockPosition p2 = blockPositions[j];

                if (p1 == p2) continue;

                if (CheckMatchPosition(p1, p2, false))
                {
                    tmpMatchablePositions.Add(new BlockPairPosition(p1, p2));
                }
                else
                {
                    tmpPositionMatchTable.Add(new BlockPairPosition(p1, p2));
                }
            }

            if (tmpMatchablePositions.Count > 0)
            {
                // Sorting uses BlockPairPosition's own comparison, which fixes which matchable
                // pair is taken first for this position.
                tmpMatchablePositions.Sort();
                while (tmpMatchablePositions.Count > 0)
                {
                    // Takes the first pair not already chosen; the loop ends once one is added or
                    // the list runs out. Chosen matchable pairs may still share a position, which
                    // the second pass filters out later.
                    if (matchablePositions.Any(p => p == tmpMatchablePositions[0]) == false)
                    {
                        matchablePositions.Add(tmpMatchablePositions[0]);
                        break;
                    }
                    else
                    {
                        tmpMatchablePositions.RemoveAt(0);
                    }
                }
            }

            if (tmpPositionMatchTable.Count > 0)
            {
                foreach (BlockPairPosition bp in tmpPositionMatchTable)
                {
                    // Keeps at most one non-matchable pair per position, and only one whose ends
                    // pass BlockPairPosition.Any against every pair already chosen, so pass1
                    // receives a list of pairs with no shared positions.
                    if (noMatchablePositions.Any(p => p.Any(bp.b1) || p.Any(bp.b2)) == false)
                    {
                        noMatchablePositions.Add(bp);
                        break;
                    }
                }
            }
        }

        // Random order so the second pass fills different matchable spots on each shuffle.
        matchablePositions.Shuffle();

        int swapCount = 0;
        int _rm = 0, _mm = 0;

        // 첫번째 패스
        swapCount += pass1(shapeShuffle, targetBlocks, blockPositions, noMatchablePositions, shapeDataList);
        
        // _rm and _mm receive the living block count and the matchable pair count of the layout
        // pass1 produced.
        RecalculateMatchable(ref _rm, ref _mm);

        // Example: required 4 and pass1 leaves 1 matchable pair, so 3 more pairs must be placed.
        int requiredMatchables2Pass = requiredMatchables - _mm;
        
        // Each round pairs the first remaining target with a same block (IsSame in both
        // directions) and puts them on the next matchable position pair, recalculating afterwards.
        // It stops when enough pairs exist, when the position pairs or targets run out, or when
        // the first target has no partner left.
        while( requiredMatchables2Pass > 0 && matchablePositions.Count > 0 && targetBlocks.Count > 0 )
        {
            var uno = targetBlocks[0];
            var dos = targetBlocks.Find(p => p != uno && p.IsSame(uno) && uno.IsSame(p));
            
            if (uno != null && dos != null)
            {
                var pair = matchablePositions[0];  

                matchablePositions.RemoveAt(0);

                // Both positions of the pair must still be unused in this pass; otherwise the pair
                // is dropped and the loop tries the next one without recalculating.
                if (blockPositions.Count(pos => pos == pair.b1 || pos == pair.b2) != 2)
                {
                    continue;
                }

                // Shape mode exchanges shapes: the blocks standing on the pair take the shapes of
                // uno and dos, and uno and dos take theirs, so the number of blocks with each
                // shape is unchanged.
                if (shapeShuffle == true)
                {
                    BlockGroupData.BlockShapeData tmp = blockMap[pair.b1.x, pair.b1.y].Shape;
                    BlockGroupData.BlockShapeData tmp2 = blockMap[pair.b2.x, pair.b2.y].Shape;

                    blockMap[pair.b1.x, pair.b1.y].Shape = uno.Shape;
                    blockMap[pair.b2.x, pair.b2.y].Shape = dos.Shape;
                    uno.Shape = tmp;
                    dos.Shape = tmp2;
                }
                else if (blockMap[pair.b1.x, pair.b1.y] != null && blockMap[pair.b2.x, pair.b2.y] != null)
                {
                    // SwapBlock moves uno onto the pair's first position and the block standing
                    // there into uno's old cell, and the same for dos, so the board stays fully
                    // occupied.
                    SwapBlock(uno, blockMap[pair.b1.x, pair.b1.y]);
                    SwapBlock(dos, blockMap[pair.b2.x, pair.b2.y]);
                }

                // Used blocks and positions are removed so later rounds cannot move them again.
                targetBlocks.Remove(uno);
                targetBlocks.Remove(dos);
                int removeCount = blockPositions.RemoveAll(pos => pos == pair.b1 || pos == pair.b2);
                
                requiredMatchables2Pass--;
                ++swapCount;
            }                
            else
            {
                break;
            }

            // Recounting after every placement is needed because a move can open or close paths
            // for other pairs, so the remaining target follows the real board.
            RecalculateMatchable(ref _rm, ref _mm);
            requiredMatchables2Pass = requiredMatchables - _mm;
        }

        RecalculateMatchable(ref _rm, ref _mm);

        // If the board still has no matchable pair while candidates were left, the whole shuffle
        // runs again from scratch with new random orders and the same arguments.
        if (_mm <= 0 && matchablePositions.Count > 0 && targetBlocks.Count > 0)
        {
            UnityEngine.Debug.LogError("--!!");

            return ShuffleBlocks(requiredMatchables, shapeShuffle);
        }

        // Shape mode never starts Block_Moving; in position mode InvokeBlockMoving may animate
        // pairs, and the counts are then not published here.
        bool isMoving = shapeShuffle ? false : InvokeBlockMoving();
        
        if (isMoving == false)
        {
            OnRecalculatedBlocks(_rm, _mm);
        }

        return isMoving;
    }

    private int FindBlocks()
    {
        return 0;
    }

    /// <summary>
    /// Places blocks, or in shape mode shapes, in same pairs on positions that currently cannot
    /// reach each other, then gives the leftover blocks the leftover positions or shapes in order.
    /// It works on copies of targetBlocks and blockPositions but consumes noMatchablePositions and
    /// shapeDataList in place. The main loop stops when fewer than two position pairs remain.
    /// </summary>
    private int pass1(bool shapeShuffle, List<IBlock> targetBlocks, List<BlockPosition> blockPositions, List<BlockPairPosition> noMatchablePositions, List<BlockGroupData.BlockShapeData> shapeDataList)
    {
        int swapCount = 0;
        if (noMatchablePositions.Count > 0)
        {   
            var blocks = new List<IBlock>(targetBlocks);
            var left = new List<BlockPosition>(blockPositions);
            blocks.Shuffle();
            noMatchablePositions.Shuffle();

            while (blocks.Count > 0 && noMatchablePositions.Count >= 2)
            {
                if (shapeShuffle == true)
                {
                    // Shape mode stops with an error log when the shapes run out, when the next
                    // shape has no second copy, or when either cell of the pair holds a block that
                    // is not an unassigned target.
                    if (shapeDataList.Count <= 0)
                    {
                        UnityEngine.Debug.LogError("-");
                        break;
                    }

                    BlockPairPosition pair = noMatchablePositions[0];
                    noMatchablePositions.RemoveAt(0);

                    // 2배수만큼 세팅
                    BlockGroupData.BlockShapeData tmp = shapeDataList[0];
                    // A shape is used only if at least two list entries share its type and index,
                    // because both cells of the pair receive the same shape.
                    if (shapeDataList.Count(s => s.type == tmp.type && s.index == tmp.index) < 2)
                    {
                        UnityEngine.Debug.LogError("-");
                        break;
                    }

                    IBlock block1 = blockMap[pair.b1.x, pair.b1.y];
                    IBlock block2 = blockMap[pair.b2.x, pair.b2.y];

                    if (blocks.Contains(block1) == false || blocks.Contains(block2) == false)
                    {
                        UnityEngine.Debug.LogError("-");
                        break;
                    }

                    // Both blocks get the same shape, then that entry and one other entry with the
                    // same type and index are removed, keeping the remaining shapes balanced in
                    // pairs.
                    block1.Shape = tmp;
                    block2.Shape = tmp;
                    
                    blocks.Remove(block1);
                    blocks.Remove(block2);

                    shapeDataList.Remove(tmp);

                    BlockGroupData.BlockShapeData tmp2 = shapeDataList.Find(s => s.type == tmp.type && s.index == tmp.index);
                    if (tmp2 != null)
                    {
                        shapeDataList.Remove(tmp2);
                    }
                    // Removes every remaining pair that touches either used position, so no cell
                    // is assigned twice.
                    noMatchablePositions.RemoveAll(p => p.Any(pair.b1) || p.Any(pair.b2));
                }
                else
                {
                    var uno = blocks[0];
                    // dos must be a different block with IsSame true in both directions, the same
                    // rule RecalculateMatchable uses for a pair.
                    var dos = blocks.Find(p => p != uno && p.IsSame(uno) && uno.IsSame(p));
                    if (uno != null && dos != null)
                    {
                        var pair = noMatchablePositions[0];
                        noMatchablePositions.RemoveAt(0);

                        // Skips a pair unless both its positions are still free in left; the
                        // blocks are kept for the next pair.
                        if (left.Count(pos => pos == pair.b1 || pos == pair.b2) != 2)
                        {
                            continue;
                        }

                        // The cells are overwritten without clearing the blocks' old cells; blocks
                        // and left shrink by two together, so the fill loop below gives every
                        // remaining block one remaining position and every target cell ends with
                        // one block.
                        blockMap[pair.b1.x, pair.b1.y] = uno;
                        blockMap[pair.b2.x, pair.b2.y] = dos;
                        // A cell's local position is blockPositionOffset plus blockSize scaled by
                        // (x, y): cell (2, 3) gives (-19 + 132, -62 - 231) = (113, -293), so rows
                        // go downward.
                        uno.MoveTo(blockPositionOffset + Vector2.Scale(blockSize, new Vector2(pair.b1.x, pair.b1.y)), pair.b1, false);
                        // Depth is 1000 * y + 100 * x, so cell (3, 2) gets 2300; every cell in a
                        // lower row sorts above every cell in the rows above it, and within a row
                        // by x.
                        uno.Depth = 1000 * pair.b1.y + 100 * pair.b1.x;
                        dos.MoveTo(blockPositionOffset + Vector2.Scale(blockSize, new Vector2(pair.b2.x, pair.b2.y)), pair.b2, false);
                        dos.Depth = 1000 * pair.b2.y + 100 * pair.b2.x;
                        int removedCount = left.RemoveAll(pos => pos == pair.b1 || pos == pair.b2);
                        blocks.Remove(uno);
                        blocks.Remove(dos);                     
                    }
                    else
                        break;
                }
            }

            // Shape mode: remaining blocks take the remaining shapes one by one, in list order.
            while (shapeShuffle == true && blocks.Count > 0 && shapeDataList.Count > 0)
            {
                blocks[0].Shape = shapeDataList[0];
                blocks.RemoveAt(0); 
                shapeDataList.RemoveAt(0); 
            }

            // Position mode: remaining blocks fill the remaining positions in order, updating map,
            // local position and depth just as the paired placement does.
            while (shapeShuffle == false && blocks.Count > 0 && left.Count > 0)
            {
                blockMap[left[0].x, left[0].y] = blocks[0];
                blocks[0].MoveTo(blockPositionOffset + Vector2.Scale(blockSize, new Vector2(left[0].x, left[0].y)), left[0], false);
                blocks[0].Depth = 1000 * left[0].y + 100 * left[0].x;
                blocks.RemoveAt(0);
                left.RemoveAt(0);
            }
        }
        return swapCount;
    }
    #endregion

    /// <summary>
    /// Applies the skill of a matched block. BonusCoin and BonusScore only request the destroy
    /// effect, BonusHeart bumps the heart counter, TimeExpand adds non-negative time, and Hammer,
    /// Hint, Missile and Shuffle start the free item. The Create skills turn a random plain normal
    /// pair into item blocks and fire missiles at them, or fall back to applying the bonus
    /// directly.
    /// </summary>
    public void TriggerBlockSkills(BlockSkillType skill, float skillValue, params IBlock[] sourceBlocks)
    {
        bool destructedOne = false;
        switch (skill)
        {
            // selected
            case BlockSkillType.BonusCoin:
            case BlockSkillType.BonusScore:
                destructedOne = true;
                break;
            case BlockSkillType.BonusHeart:
                BonusBlockBonus(skill);
                break;
            case BlockSkillType.Hammer:
                UseHammer(freeHammer:true);
                break;
            case BlockSkillType.Hint:
                UseHint(true, SelectionType.ByHint);
                break;
            case BlockSkillType.Missile:
                UseMissile(freeMissile:true);
                break;
            case BlockSkillType.Shuffle:
                UseShuffle(true, null);
                break;
            case BlockSkillType.TimeExpand:
                destructedOne = true;
                // A negative skill value adds zero time instead of subtracting.
                skillValue = Mathf.Max(0, skillValue);
                SingletonGameobject<IngameTimeManager>.instance.AdditionalTime(null, skillValue);
                break;
            // boss
            case BlockSkillType.StunBoss:
                break;
            // generate
            case BlockSkillType.CreateBonusCoinBlock:
                {
                    // TransformOrGenerate converts one random same pair of plain normal blocks
                    // into ItemBlocks carrying BonusCoin and this value; with two source blocks
                    // and two converted targets, one missile flies from each source to the target
                    // with the same index.
                    var targets = TransformOrGenerate(new BlockTypeSkill{type = BlockType.ItemBlock, skillType = BlockSkillType.BonusCoin, skillValue = skillValue }, false);
                    if (targets != null && targets.Count > 0)
                    {
                        FireFriendMissile(sourceBlocks, targets);
                    }
                    else
                    {
                        // No convertible pair on the board, so the bonus applies at once; the
                        // inner call sets its own destructedOne and shows the destroy effect,
                        // while this call's flag stays false.
                        TriggerBlockSkills(BlockSkillType.BonusCoin, skillValue, sourceBlocks);
                    }
                }
                break;
            case BlockSkillType.CreateBonusScoreBlock:
                {
                    var targets = TransformOrGenerate(new BlockTypeSkill { type = BlockType.ItemBlock, skillType = BlockSkillType.BonusScore, skillValue = skillValue }, false);
                    if (targets != null && targets.Count > 0)
                    {
                        FireFriendMissile(sourceBlocks, targets);
                    }
                    else
                    {
                        TriggerBlockSkills(BlockSkillType.BonusScore, skillValue, sourceBlocks);
                    }
                }
                break;
            case BlockSkillType.CreateTimeExpandBlock:
                {
                    var targets = TransformOrGenerate(new BlockTypeSkill { type = BlockType.ItemBlock, skillType = BlockSkillType.TimeExpand, skillValue = skillValue }, false);
                    if (targets != null && targets.Count > 0)
                    {
                        FireFriendMissile(sourceBlocks, targets);
                    }
                    else
                    {
                        TriggerBlockSkills(BlockSkillType.TimeExpand, skillValue, sourceBlocks);
                    }
                }
                break;

            case BlockSkillType.ConworldWaterJet:
                // Water jet and glow only act on coin stages; elsewhere these skills do nothing.
                if(AlwaysOnMonoBehaviour<MapData>.instance.StageDetailType == Zenletia.Model.StageDetailType.COIN)
                {
                    SingletonGameobject<ConworldController>.instance.InvokeEffect(ConworldController.EffectType.TakePouchImmediately);
                }
                break;

            case BlockSkillType.ConworldMakeGlow:
                if(AlwaysOnMonoBehaviour<MapData>.instance.StageDetailType == Zenletia.Model.StageDetailType.COIN)
                {
                    SingletonGameobject<ConworldController>.instance.InvokeEffect(ConworldController.EffectType.MakePouchGlow);
                }
                break;
        }

        // The special destroy effect is spawned once for each non-null source block, and only when
        // its prefab was loaded.
        if (destructedOne)
        {
            GameObject prefab = SingletonGameobject<BlockManager>.instance.GetEffectPrefab(BlockEffectTypes.SpecialBlockDestroy);
            if (prefab)
            {
                foreach (var block in sourceBlocks)
                {
                    if (block != null)
                    {
                        GameObject destroyEffect = NGUITools.AddChild(SingletonGameobject<BlockManager>.instance.Floor, prefab);
                        destroyEffect.GetComponent<SpecialBlockDestroyEffect>().Show(block);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fires only when there is exactly one target per source; mismatched counts or null arrays
    /// fire nothing. An instantiated object without a FriendMissile component is destroyed right
    /// away.
    /// </summary>
    private void FireFriendMissile(IBlock[] source, List<BlockCombi> target)
    {
        if (source != null && target != null && source.Length == target.Count)
        {
            GameObject prefab = GetEffectPrefab(BlockEffectTypes.FriendMissile);
            for (int i = 0; i < source.Length; i++)
            {
                var obj = NGUITools.AddChild(Floor, prefab);
                if (obj)
                {
                    var missile = obj.GetComponent<FriendMissile>();
                    if (missile)
                    {
                        missile.Fire(source[i], target[i]);
                    }
                    else
                    {
                        Destroy(obj);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs only when removable pairs were granted and LoadPrefabs created the IngameConsBombing
    /// component. When the animation completes, the reference and the pair count are cleared, so a
    /// second call does nothing.
    /// </summary>
    public void ConsBombingAttack()
    {
        if (AlwaysOnMonoBehaviour<SharedData>.instance.masterNpcRemovablePairs > 0 && ingameConsBombing)
        {
            SingletonGameobject<BoardController>.instance.PlayAnimation(ingameConsBombing.ShowAnimation(), BoardController.BoardStatus.Playing, () =>
            {
                ingameConsBombing = null;
                AlwaysOnMonoBehaviour<SharedData>.instance.masterNpcRemovablePairs = 0;
            });
        }
    }

    /// <summary>
    /// Makes up to amount attempts; each turns one random living blink block into a normal block
    /// with the same shape and no skill. TransformBlock destroys the original, so it is not chosen
    /// again; with one blink block and amount 2, one block changes and the second attempt finds
    /// nothing.
    /// </summary>
    private void DeleteBlinkBlock(int amount = 2)
    {
        for (; amount > 0; amount--)
        {
            IBlock block = GetRandomBlock(b => !b.IsDead && b is Block_Blink);
            if (block != null)
            {
                BlockCombi combi = TransformBlock(block, BlockType.Normal);
                if (combi.newBlock != null)
                {
                    IBlockCreateEffect effect = BlockFriendsCreateEffect.GetInstance(combi.newBlock, BlockFriendsCreateEffect.EffectType.ByTreasure);
                    combi.newBlock.Skill = BlockSkillType.None;
                    combi.newBlock.ShowWithEffect(effect);
                }
            }
        }
    }

    /// <summary>
    /// Same as DeleteBlinkBlock but for question blocks.
    /// </summary>
    private void DeleteQuestionBlock(int amount = 2)
    {
        for (; amount > 0; amount--)
        {
            IBlock block = GetRandomBlock(b => !b.IsDead && b is Block_Question);
            if (block != null)
            {
                BlockCombi combi = TransformBlock(block, BlockType.Normal);
                if (combi.newBlock != null)
                {
                    IBlockCreateEffect effect = BlockFriendsCreateEffect.GetInstance(combi.newBlock, BlockFriendsCreateEffect.EffectType.ByTreasure);
                    combi.newBlock.Skill = BlockSkillType.None;
                    combi.newBlock.ShowWithEffect(effect);
                }
            }
        }
    }

    #region public functions
    /// <summary>
    /// rebuild blocks
    /// </summary>
    public void Initialize()
    {        
        // Every block, effect and missile is created under this Floor1 object, so it must be found
        // before any creation step below.
        floor = SceneManager.instance.FindGameObject("BlockGrid/Floor1");

        if (!floor)
        {
            Assert.MARK();
        }        

		// The sprite sets must be loaded before CreateBlocks builds any block.
		UnitySpriteColleciton.LoadSprites(AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, "Block1_t2");
		UnitySpriteColleciton.LoadSprites(AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, "Block2_t2");
		UnitySpriteColleciton.LoadSprites(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "Sprite1");
        lineTexture = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<Texture2D>(AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, "line_texture2");
        lineTextureCombo = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<Texture2D>(AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, "line_texture");
        lineTextureDot = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<Texture2D>(AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, "line_texture_dot");
        // The camera must be known before CreateBlocks, which hands it to every block's
        // Initialize, and before SetFoldingPoints projects points to the screen.
        GetCamera();        
        CalculateScreenSize();
        // These run before LoadPrefabs fills ingamePrefabs, so here each box prefab is loaded
        // straight from the asset bundle.
        CreateBlockSelectionBoxes(SelectionType.ByPlayer);
        CreateBlockSelectionBoxes(SelectionType.ByHint);
        CreateBlockSelectionBoxes(SelectionType.ByAutoHint);
        LoadPrefabs();

        // Destroys any previous blocks without effects before the new phase map is built.
        ClearBlocksOnBoard();
        CreateBlocks();

        // Beginner boards keep the pairing made by ShapeBlocks; the rest get a shape shuffle
        // asking for at least the stage difficulty in matchable pairs, with a minimum of 2.
        if(AlwaysOnMonoBehaviour<MapData>.instance.GetIsBeginner() == false)
        {
            int difficulty = AlwaysOnMonoBehaviour<MapData>.instance.GetDifficulty();
            ShuffleBlocks(difficulty, true);            
        }                

        bool needRecalculation = false;
        // Each call sits on the left of ||, so both creation steps always run even after an
        // earlier one returned true.
        needRecalculation = CreateSpecialBlocks() || needRecalculation;
        needRecalculation = CreatePetSkillBlocks() || needRecalculation;
        
        if (needRecalculation == true)
        {
            RecalculateMatchable(false);
        }

        // Starts the hash coroutine whose result CountedBlock exposes.
        StartCoroutine(CountBlock());

        // Arms the first auto hint with the extra second.
        OnBlockMatched(true);
    }

    /// <summary>
    /// calculate select distance with screen size (iPhone is 320, iPad is 768).
    /// </summary>
    private void CalculateScreenSize()
    {
        // Pick radii scale with screen width: 320 pixels gives 35.2 and 41.6, 768 gives 84.48 and
        // 99.84, so a block of the selected kind is accepted from farther away than any other
        // block.
        selectDistance = Screen.width * 0.11f;
        selectDistanceSameBlock = Screen.width * 0.13f;
    }

    /// <summary>
    /// enumerate all blocks, call delegates
    /// </summary>
    /// <param name="action"></param>
    public void ForEachBlocks(System.Action<IBlock> action)
    {
        // A null action returns at once; otherwise every non-null cell is visited, dead blocks
        // included, in the array's own order (x outer, y inner).
        if (action == null)
        {
            return;
        }

        foreach (IBlock block in blockMap)
        {
            if (block != null)
            {
                action(block);
            }
        }
    }

    public string CountedBlock
    {
        get
        {
           // Holds the lowercase MD5 hex string set by CountBlock; it stays null until that
           // coroutine finishes or when the file gave no bytes.
           return blockCount;
        }
    }
    
    /// <summary>
    /// Same walk as the one-argument overload, but a block is passed to action only when predicate
    /// accepts it.
    /// </summary>
    public void ForEachBlocks(System.Action<IBlock> action, System.Predicate<IBlock> predicate)
    {
        if (action == null) { return; }
        foreach (IBlock block in blockMap)
        {
            if (block != null && predicate(block))
            {
                action(block);
            }
        }
    }

    /// <summary>
    /// Counts non-null blocks accepted by predicate; dead blocks count unless predicate excludes
    /// them.
    /// </summary>
    public int CountBlocks(System.Predicate<IBlock> predicate)
    {
        int count = 0;
        foreach (IBlock block in blockMap)
        {
            if (block != null && predicate(block))
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Collects every block whose IsSelectedBy reports the given finger id.
    /// </summary>
    public List<IBlock> FindBlocksSelectedBy(int fingerId)
    {
        List<IBlock> rc = new List<IBlock>();
        foreach (IBlock block in blockMap)
        {
            if (block != null && block.IsSelectedBy(fingerId))
            {
                rc.Add(block);
            }
        }
        return rc;
    }

    /// <summary>
    /// find nearest block (same shape + different position) from the given position.
    /// prefer same block to selected block
    /// </summary>
    /// <param name="position"></param>
    /// <param name="selectedBlock"></param>
    /// <returns></returns>
    public IBlock FindNearestBlockFrom(Vector2 screenPosition, IBlock selectedBlock, System.Func<IBlock, bool> condition)
    {
        // Two tiers: a block of the selected block's kind (IsSame both ways) that selectedBlock
        // can draw to wins within selectDistanceSameBlock; any block within selectDistance wins
        // only while no such block has been found. Example at 320 pixels width: a drawable same
        // block 40 pixels away beats an unrelated block 10 pixels away. Ties go to the block
        // visited later, because the test is <=.
        IBlock candidate1 = null;
        IBlock candidate2 = null;
        float distance = 0;
        foreach (IBlock block in blockMap)
        {
            if (block == null || !condition(block)) continue;                                          
            float d = block.DistanceFrom(screenPosition);

            // 찾는곳이 selectedBlock(마지막에 찾아진 블럭)이 중첩인 경우 && 매칭이 된다 2차판정
            if (selectedBlock != null && block.IsSame(selectedBlock) &&
                selectedBlock.IsSame(block) && selectedBlock.IsDrawable(block) && d <= selectDistanceSameBlock )
            {
                // candidate1이 안찾아졌거나 candinate1보다 가깝거나 같으면 will be changed
                if ( candidate1 == null || d <= distance)
                {
                    // Setting candidate2 too makes this block the result, and candidate1 being
                    // non-null stops the plain tier from replacing it.
                    candidate2 = candidate1 = block;
                    distance = d;
                }
            }

            // 찾은 곳이 후보 candidate1(중복 && 매칭이 되는 블럭)이 아님 && 터치 포지션에서 selectDistance(가장 일반적인 시야 범위) 안에 존재하는 블럭 (각 화면에서 터치되는 영역)
            // 3차 판정
            if (d <= selectDistance && candidate1 == null)
            {
                // candidate2가 안찾아졌거나 candidate2보다 가깝거나 같으면 will be changed
                if (candidate2 == null || d <= distance)
                {
                    candidate2 = block;
                    distance = d;                    
                }
            }
        }
        
        return candidate2;
    }

    public void CoverBlock(IBlock block, SelectionType type, bool first = true)
    {
        if (block != null)
        {
            if (block.BlockSelectionBox != null)
            {
                if (block.IsSelected)
                {
                    return;
                }
                else
                {
                    block.BlockSelectionBox.Hide();
                }
            }

            blockSelectionBoxes[type][first ? 0 : 1].CoverBlock(block);
        }
    }    

    /// <summary>
    /// Hides both boxes of the type if they exist. Hiding the auto hint boxes with trigger true
    /// rearms the auto hint countdown.
    /// </summary>
    public void HideSelection(SelectionType type, bool trigger = true)
    {
        if (blockSelectionBoxes.ContainsKey(type) == true)
        {
            foreach (BlockSelectionBox box in blockSelectionBoxes[type])
            {
                box.Hide();
            }
        }

        if(trigger == true && type == SelectionType.ByAutoHint)
        {
            OnBlockMatched(false);
        }
    }
    #endregion

    #region utils
    /// <summary>
    /// pick a random living block of the same kind
    /// </summary>
    /// <returns></returns>
    private IBlock GetRandomSameBlock(IBlock originalBlock)
    {
        // Returns a random living block of the same kind as originalBlock, other than itself, or
        // null when there is none.
        List<IBlock> temp = GetAllSameBlocks(originalBlock);
		if (temp != null && temp.Count > 0)
        {
			return temp.Shuffle() [0];
		}
        return null;
    }

    /// <summary>
    /// A block counts as the same only when IsSame holds in both directions; the original and dead
    /// blocks are left out, and a null original gives null instead of an empty list.
    /// </summary>
    private List<IBlock> GetAllSameBlocks(IBlock originalBlock)
    {
        if (originalBlock == null)
        {
            return null;
        }

        List<IBlock> tmp = new List<IBlock>();

        ForEachBlocks(
            b =>
            {
                if (b != originalBlock && b.IsDead == false && b.IsSame(originalBlock) && originalBlock.IsSame(b))
                {
                    tmp.Add(b);
                }
            }
        );

        return tmp;
    }

    /// <summary>
    /// A null predicate gives null. Dead blocks are candidates unless the predicate rejects them.
    /// </summary>
    public IBlock GetRandomBlock(System.Predicate<IBlock> predicate)
    {
        if (predicate == null)
        {
            return null;
        }

        List<IBlock> rc = new List<IBlock>();
        ForEachBlocks(
            b =>
            {
                if (predicate(b))
                {
                    rc.Add(b);
                }
            }
        );

        if (rc.Count > 0)
        {
            return rc.Shuffle()[0];
        }

        return null;
    }

    /// <summary>
    /// Finds a random pair of living, same blocks that both satisfy predicate. Candidates are tried
    /// in random order and a candidate without a partner is dropped; for example, with normal
    /// blocks A, B, C where only A and C match, drawing B first discards it and the search goes on.
    /// Returns null when no pair exists.
    /// </summary>
    public IBlock[] GetRandomBlockSet(System.Predicate<IBlock> predicate)
    {
        List<IBlock> tmp = new List<IBlock>();
        List<IBlock> rc = new List<IBlock>();

        ForEachBlocks(
            b => 
            { 
                if (b.IsDead == false && predicate(b)) 
                {
                    tmp.Add(b);
                } 
            }
        );

        tmp.Shuffle();

        while (tmp.Count >= 2)
        {
            IBlock target = tmp[0];
            tmp.RemoveAt(0);
            rc.Clear();

            ForEachBlocks(
                b =>
                {
                    if (b != target && b.IsDead == false && b.IsSame(target) && target.IsSame(b) && predicate(b))
                    {
                        rc.Add(b);
                    }
                }
            );

            if (rc.Count > 0)
            {
                return new IBlock[]{target, rc.Shuffle()[0]};
            }
        }

        return null;
    }

    /// <summary>
    /// Depends on MatchableBlocks from the last recalculation. The first block is a random living
    /// block with at least one pressable, uncovered partner; the second is a random living,
    /// uncovered block from its list. NGUITools.RandomRange has an inclusive upper bound, so any
    /// index in the list can be chosen.
    /// </summary>
    private IBlock[] GetRandomMatchableBlockSet()
    {
        List<IBlock> tmp = new List<IBlock>();
        ForEachBlocks(
            b =>
            {
                if (b.IsDead == false)
                {
                    if (b.MatchableBlocks.Find(t => t.IsPressable == true && t.BlockSelectionBox == null) != null)
                    {
                        tmp.Add(b);
                    }
                }
            }
        );

        if (tmp.Count > 0)
        {
			tmp.Shuffle();
			IBlock first = tmp[0];
			List<IBlock> list = tmp[0].MatchableBlocks.FindAll(t => t.IsDead == false && t.BlockSelectionBox == null);
			IBlock second = list[NGUITools.RandomRange(0, list.Count - 1)];
			return new IBlock[]{first, second};
        }

        return null;
    }

    /// <summary>
    /// Returns the first living match in array order, not a random one, or null.
    /// </summary>
    public IBlock Any(System.Predicate<IBlock> predicate)
    {
        foreach (IBlock o in blockMap)
        {
            if (o != null && o.IsDead == false && predicate(o))
            {
				return o;
            }
        }
		return null;
    }
    #endregion

    #region remove & move
    /// <summary>
    /// Removes o together with every living same block, then recalculates.
    /// </summary>
    public void RemoveAllSameBlocks(IBlock o, bool effect)
    {
        List<IBlock> blocks = GetAllSameBlocks(o);
        if (blocks == null)
        {
            blocks = new List<IBlock>();
        }
        blocks.Add(o);

        RemoveBlocks(effect, true, blocks.ToArray());
    }

	/// <summary>
	/// Moves the blocks in Boss World
	/// </summary>
	/// <param name="positions">Positions.</param>
	/// <param name="blocks">Blocks.</param>
	/// <param name="spring">If set to <c>true</c> spring.</param>
	public void MoveBlocks(BlockPosition[] positions, IBlock[] blocks, bool spring)
	{
		// Every move needs the block to sit at its recorded cell and the destination to be empty;
		// a failing move is logged and skipped while the rest go on. Moves run in array order, so
		// a chain works only if earlier entries vacate later destinations: to shift A from (1, 1)
		// to (2, 1) while B at (2, 1) moves to (3, 1), B must come first.
		if (positions == null || blocks == null || positions.Length < 1 || positions.Length != blocks.Length)
		{
			return;
		}

		for (int i = 0; i < positions.Length; ++i)
		{
			BlockPosition fromPosition = blocks[i].BlockPosition;
			BlockPosition toPosition = positions[i];

			if (blockMap[fromPosition.x, fromPosition.y] != blocks[i] || blockMap[toPosition.x, toPosition.y] != null)
			{
                Logger.LogError("BlockManager.MoveBlocks(): try to move to position not empty!!");
				continue;
			}

			blockMap[fromPosition.x, fromPosition.y] = null;
			blockMap[toPosition.x, toPosition.y] = blocks[i];

			blocks[i].MoveTo(blockPositionOffset + Vector2.Scale(blockSize, new Vector2(toPosition.x, toPosition.y)), toPosition, spring);
			blocks[i].Depth = 1000 * toPosition.y + 100 * toPosition.x;
		}
	}

    /// <summary>
    /// remove bllocks.
    /// </summary>
    /// <param name="blocks"></param>
    public void RemoveBlocks(GameObject effectPrefab, bool recalculate, params IBlock[] blocks)
    {
        // The reported reason is the last non-Unknown BlockKilledBy among the blocks, read before
        // Kill is called on each one. DestroyBlock receives the whole array and decides whether
        // the block leaves the map. The auto hint countdown is rearmed only for a known reason
        // other than ConBombing.
        BlockKilledBy why = BlockKilledBy.Unknown;
        foreach (IBlock block in blocks)
        {
            if (block == null) continue;

            if (block.BlockKilledBy != BlockKilledBy.Unknown)
            {
                why = block.BlockKilledBy;
            }
           
            if (block.BlockSelectionBox != null)
            {
                block.BlockSelectionBox.Hide();
            }
            block.Kill(BlockKilledBy.Unknown);

            if (block.DestroyBlock(effectPrefab, blocks))
            {
                RemoveBlockFromMap(block);            
            }
        }

        if (recalculate)
        {
            RecalculateMatchable(false);
        }

        if (why != BlockKilledBy.Unknown && why != BlockKilledBy.ConBombing)
        {
            OnBlockMatched(false);
        }
    }
    
    /// <summary>
    /// remove blocks with the normal destroy effect.
    /// </summary>
    /// <param name="blocks"></param>
    public void RemoveBlocks(bool recalculate, params IBlock[] blocks)
    {
        // This overload always uses the normal destroy effect, whatever the hammer or combo state.
        GameObject effectPrefab = GetBlockDestroyEffect(true);
        RemoveBlocks(effectPrefab, recalculate, blocks);
    }

    public void RemoveBlocks(bool effect, bool recalculate, params IBlock[] blocks)
    {
        // With effect false no prefab is passed, so blocks disappear without an effect.
        GameObject effectPrefab = effect ? GetBlockDestroyEffect() : null;
        RemoveBlocks(effectPrefab, recalculate, blocks);
    }

    private GameObject GetBlockDestroyEffect(bool forceNormalEffect = false)
    {
        // Priority: forced normal, then hammer mode, then a combo above 1, else normal; for
        // example combo 2 outside hammer mode gives the combo destroy effect.
        GameObject effectPrefab = GetEffectPrefab(
                                    forceNormalEffect ?
                                    BlockEffectTypes.NormalDestroy :
                                    SingletonGameobject<BlockManager>.instance.HammerMode ? BlockEffectTypes.HammerDestroy :
                                    SingletonGameobject<BoardController>.instance.IngameCombo.CurrentCombo > 1 ? BlockEffectTypes.ComboDestroy : BlockEffectTypes.NormalDestroy
                                    );
        return effectPrefab;
    }

    /// <summary>
    /// Looks the block up by reference rather than by its BlockPosition and clears only the first
    /// cell holding it.
    /// </summary>
    private void RemoveBlockFromMap(IBlock block)
    {
        for (int y = 0; y < Constant.NUM_ROW; y++)
        {
            for (int x = 0; x < Constant.NUM_COL; x++)
            {
                if (blockMap[x, y] == block)
                {
                    blockMap[x, y] = null;
                    return;
                }
            }
        }
    }
    #endregion

    #region DestroyWorld
    /// <summary>
    /// Immediate teardown with no effects or recalculation; the first call finds no map and does
    /// nothing.
    /// </summary>
    private void ClearBlocksOnBoard()
    {
        if (blockMap == null)
        {
            return;
        }

        for (int y = 0; y < Constant.NUM_ROW; y++)
        {
            for (int x = 0; x < Constant.NUM_COL; x++)
            {
                if (blockMap[x, y] != null)
                {
                    if (blockMap[x, y].BlockSelectionBox)
                    {
                        Destroy(blockMap[x, y].BlockSelectionBox.gameObject);
                    }
                    blockMap[x, y].DestroyGameobject();
                    blockMap[x, y] = null;
                }
            }
        }
    }

    public void DestroyBlocksOnBoard()
    {
        StartCoroutine(cDestroyBlocksOnBoard());
    }

    /// <summary>
    /// Clears the board one row at a time with destroy effects and no recalculation, waiting 0.05
    /// seconds only after rows that had a block, so ten occupied rows take about 0.5 seconds.
    /// </summary>
    private IEnumerator cDestroyBlocksOnBoard()
    {
        float delay = 0;
        float centerX = 5.5f;
        float centerY = 6f;
        bool blockDestroyed;
        for (int y = 0; y < Constant.NUM_ROW; y++)
        {
            blockDestroyed = false;
            for (int x = 0; x < Constant.NUM_COL; x++)
            {
                if (blockMap[x, y] != null)
                {
                    if (blockMap[x, y].BlockSelectionBox)
                    {
                        Destroy(blockMap[x, y].BlockSelectionBox.gameObject);
                    }
                    RemoveBlocks(true, false, blockMap[x, y]);
                    // Nulls the cell even when DestroyBlock kept the block, so the board is empty
                    // afterwards.
                    blockMap[x, y] = null;
                    blockDestroyed = true;
                }
            }
            if (blockDestroyed)
                yield return new WaitForSeconds(0.05f);
        }
    }
    #endregion

    #region Phase / CreateWorld
    /// <summary> 
    /// initialize block map and build blocks.
    /// </summary>
    private void CreateBlocks()
    {
        // The map is allocated once and reused across phases. Phase data is indexed map[y][x]
        // while blockMap is [x, y]; missing rows or columns and numbers that BlockRange maps to
        // None leave the cell null. BlockCreateComplete then assigns shapes in pairs.
        if (blockMap == null)
        {
            blockMap = new IBlock[Constant.NUM_COL, Constant.NUM_ROW];
        }

        PlayMapPhase mapData = AlwaysOnMonoBehaviour<MapData>.instance.GetCurrentPhaseData();

        if (mapData == null || mapData.map == null)
        {
            return;
        }

        for (int y = 0; y < Constant.NUM_ROW; y++)
        {
            for (int x = 0; x < Constant.NUM_COL; x++)
            {
                if (mapData.map.Length > y && mapData.map[y].Length > x)
                {
                    int blockNo = mapData.map[y][x];
                    BlockType blockType = BlockRange.GetBlockTypeByNo(blockNo);

                    if (blockType == BlockType.None)
                    {
                        continue;
                    }

                    blockMap[x, y] = CreateBlockObject(x, y, blockType, blockNo);
                    blockMap[x, y].ShowWithEffect(null);                
                }
            }
        }

        BlockCreateComplete();
    }

    /// <summary>
    /// Applies three sources in order: the lightning item turns a plain normal pair into StunBoss
    /// items on every phase, while equipped pet skills and active treasures act only in the first
    /// phase (AmountPhases == 0). Returns true when any block was created or changed, so the caller
    /// recalculates.
    /// </summary>
    private bool CreatePetSkillBlocks()
    {
        bool rc = false;
        
        if (AlwaysOnMonoBehaviour<SharedData>.instance.gameStart_LightningItemEquipped)
        {
            IBlock[] blocks = GetRandomBlockSet( b => b is Block_Normal && b.GetType().IsSubclassOf(typeof(Block_Normal)) == false);
            if (blocks != null && blocks.Length == 2)
            {
                foreach (IBlock block in blocks)
                {
                    BlockCombi combi = TransformBlock(block, BlockType.ItemBlock);
                    if (combi.newBlock != null)
                    {
                        combi.newBlock.Skill = BlockSkillType.StunBoss;
                        combi.newBlock.ShowWithEffect(null);
                        rc = true;
                    }
                }
            }
        }

        // pet으로 변경
        UserPet userPet = LineGameManager.instance.GetUser().GetEquipPet();
        if (AlwaysOnMonoBehaviour<MapData>.instance.AmountPhases == 0 && userPet != null)
        {
            PetSkill[] petSkills = PetInspector.instance.GetPetSkills(userPet.friendId, false, true);
            foreach(PetSkill skill in petSkills)
            {                
                // pet 관련 블럭 생성
                BlockSkillType filterSkill = BlockSkillType.None;

                // 최소값으로 소수점 두자리까지 포함되는 범위 조정 (1 ~ 100% -> 0.01 ~ 100.00%)
                float destinyNo = UnityEngine.Random.Range(0, 100f);
                float value = GetSkillValue(skill, userPet.level);
                // destinyNo is uniform over 0 to 100 and value is a percent: a value of 12.5 makes
                // usable true in about 12.5 percent of games. Coin, score and time skills ignore
                // usable and always apply.
                bool usable = destinyNo <= value;
                switch (skill.skillType)
                {
                    case FRIEND_SKILL_TYPE.COIN:
                        filterSkill = BlockSkillType.CreateBonusCoinBlock;
                        break;
                    case FRIEND_SKILL_TYPE.SCORE:
                        filterSkill = BlockSkillType.CreateBonusScoreBlock;
                        break;
                    case FRIEND_SKILL_TYPE.TIME:
                        filterSkill = BlockSkillType.CreateTimeExpandBlock;
                        break;
                    case FRIEND_SKILL_TYPE.HINT:
                        if (usable)
                        {
                            filterSkill = BlockSkillType.Hint;
                        }
                        break;
                    case FRIEND_SKILL_TYPE.CREATE_SHUFFLE:
                        if (usable)
                        {
                            filterSkill = BlockSkillType.Shuffle;
                        }
                        break;
                    case FRIEND_SKILL_TYPE.CREATE_HAMMER:
                        if (usable)
                        {
                            filterSkill = BlockSkillType.Hammer;
                        }
                        break;
                    case FRIEND_SKILL_TYPE.BLINKING_BLOCK:
                        if(usable)
                        {
                            // The blink manager is static and created on demand, so BlinkFast
                            // persists until OnDestroy clears it.
                            if(Block_Blink.ingameBlinkBlockManager == null)
                            {
                                Block_Blink.ingameBlinkBlockManager = new Block_Blink.IngameBlinkBlockManager();
                            }
                            Block_Blink.ingameBlinkBlockManager.BlinkFast = true;
                        }
                        break;
                    case FRIEND_SKILL_TYPE.DESTROY:
                        break;
                    case FRIEND_SKILL_TYPE.BOSS_ATTACK:
                        if(AlwaysOnMonoBehaviour<MapData>.instance.IsBossStage)
                        {
                            // Rounds the skill value up, so 2.3 raises boss attack by 3.
                            SingletonGameobject<BossController>.instance.ConAttackPowerUp(Mathf.CeilToInt(value), 1.0f);
                        }
                        break;
                }
                // Boss stages drop time skills here.
                filterSkill = FilterSkill(filterSkill);
                if (filterSkill != BlockSkillType.None)
                {
                    // Every surviving skill converts a fresh random pair of plain normal blocks;
                    // with no such pair left the list is empty and nothing is created.
                    List<BlockCombi> combis = TransformNormalBlockTo(BlockType.KakaoFriends);
                    foreach (BlockCombi combi in combis)
                    {
                        if (combi.newBlock != null)
                        {
                            IBlockCreateEffect effect = BlockFriendsCreateEffect.GetInstance(combi.newBlock, BlockFriendsCreateEffect.EffectType.ByPet);
                            combi.newBlock.Skill = filterSkill;
                            combi.newBlock.SkillValue = value;
                            combi.newBlock.ShowWithEffect(effect);
                            rc = true;
                        }
                    }
                }
            }
        }

        // 트레저
        UserTreasure[] treasures = LineGameManager.instance.GetUser().activeTreasures;
        if (AlwaysOnMonoBehaviour<MapData>.instance.AmountPhases == 0 && treasures != null)
        {            
            int i = 0;
            // 가방 3칸
            foreach (UserTreasure userTreasure in treasures)
            {
                i++;
                // trasureId를 가지지 않은 아이템 슬롯
                if (string.IsNullOrEmpty(userTreasure.treasureId)) continue;
                
                string treasureId = userTreasure.treasureId;
                int level = userTreasure.level;

                // level이 1 이상만 발동
                if (level < 1) continue;

                Treasure t = TreasureInspector.instance.GetTreasureByID(treasureId);
                TreasureEffect effect = TreasureInspector.instance.GetTreasureEffect(treasureId, level);
                if (effect == null) continue;

                BlockSkillType filterSkill = BlockSkillType.None;

                
                // 최소값으로 소수점 두자리까지 포함되는 범위 조정 (1 ~ 100% -> 0.01 ~ 100.00%)
                float destinyNo = UnityEngine.Random.Range(0, 100f);
                // effect.val is treated as a percent, compared with the same 0 to 100 roll as pet
                // skills.
                float value = (float)effect.val;
                bool usable = destinyNo <= value;
                switch (effect.skillType)
                {
                    case Zenletia.Model.TreasureSkillType.DEL_BLINKING:
                        filterSkill = BlockSkillType.None;
                        if (usable)
                        {
                            rc = true;
                            DeleteBlinkBlock(2);
                        }
                        // continue here moves on to the next treasure, skipping the transform
                        // below; treasures of any other skill type leave filterSkill as None and
                        // change nothing.
                        continue;
                    case Zenletia.Model.TreasureSkillType.DEL_QUESTION:
                        filterSkill = BlockSkillType.None;
                        if (usable)
                        {
                            rc = true;
                            DeleteQuestionBlock(2);
                        }
                        continue;
                }
                filterSkill = FilterSkill(filterSkill);
                if (filterSkill != BlockSkillType.None)
                {
                    List<BlockCombi> combis = TransformNormalBlockTo(BlockType.ItemBlock);
                    foreach (BlockCombi combi in combis)
                    {
                        if (combi.newBlock != null)
                        {
                            IBlockCreateEffect createEffect = BlockFriendsCreateEffect.GetInstance(combi.newBlock, BlockFriendsCreateEffect.EffectType.ByTreasure);
                            combi.newBlock.Skill = filterSkill;
                            combi.newBlock.SkillValue = 0;
                            combi.newBlock.ShowWithEffect(createEffect);
                            rc = true;
                        }
                    }
                }
            }
        }

        return rc;
    }

    /// <summary>
    /// value = baseFactor + levelFactor * (level - 1): base 5, factor 0.5 and level 3 give 6. A
    /// null skill or a level below 1 gives 0.
    /// </summary>
    private float GetSkillValue(Zenletia.Model.PetSkill skill, int petLevel)
    {
        if (skill == null || petLevel < 1)
        {
            return 0;
        }
        return (float)(skill.baseFactor + (skill.levelFactor * (petLevel - 1)));
    }

    /// <summary>
    /// Only on boss stages are TimeExpand and CreateTimeExpandBlock turned into None; every other
    /// skill passes unchanged.
    /// </summary>
    private BlockSkillType FilterSkill(BlockSkillType type)
    {
        if(AlwaysOnMonoBehaviour<MapData>.instance.IsBossStage)
        {
            switch(type)
            {
                case BlockSkillType.TimeExpand:
                case BlockSkillType.CreateTimeExpandBlock:
                    type = BlockSkillType.None;
                    break;
            }
        }

        return type;
    }

    /// <summary>
    /// Each section converts its own random pair of plain normal blocks. The treasure box, star
    /// pouch and collectable pairs appear only in the first phase; coin stages get a glow item pair
    /// on every phase and may get a water jet pair. Returns true when anything was converted.
    /// </summary>
    private bool CreateSpecialBlocks()
    {
        bool rc = false;
        bool firstPhase = AlwaysOnMonoBehaviour<MapData>.instance.AmountPhases == 0;       

        if (firstPhase && AlwaysOnMonoBehaviour<SharedData>.instance.ingameTreasureBoxType != TreasureBoxType.NONE)
        {
            List<BlockCombi> combis = TransformNormalBlockTo(BlockType.TreasureBlock);
            foreach (BlockCombi combi in combis)
            {
                // The cast is guarded by the type test because SetTreasureBoxType exists only on
                // Block_Treasure.
                if (combi.newBlock != null && combi.newBlock is Block_Treasure)
                {
                    ((Block_Treasure)combi.newBlock).SetTreasureBoxType(AlwaysOnMonoBehaviour<SharedData>.instance.ingameTreasureBoxType);
                    ((Block_Treasure)combi.newBlock).ShowWithEffect(null);
                    rc = true;
                }
            }
        }

        // 보석 파우치가 있으면, 
        if (firstPhase && AlwaysOnMonoBehaviour<MapData>.instance.HasStarPouch)
        {
            List<BlockCombi> combis = TransformNormalBlockTo(BlockType.StarPouch);
            foreach (BlockCombi combi in combis)
            {
                if (combi.newBlock != null && combi.newBlock is Block_StarPouch)
                {
                    combi.newBlock.ShowWithEffect(null);
                    rc = true;
                }
            }
        }

        if (AlwaysOnMonoBehaviour<MapData>.instance.StageDetailType == Zenletia.Model.StageDetailType.COIN )                                      
        {
			List<BlockCombi> combis = TransformNormalBlockTo(BlockType.ItemBlock);
			foreach (BlockCombi combi in combis)
			{
				if (combi.newBlock != null)
				{
					combi.newBlock.Skill = BlockSkillType.ConworldMakeGlow;
					combi.newBlock.SkillValue = 0;
					combi.newBlock.ShowWithEffect(null);
					rc = true;
				}
			}
        }

        if (AlwaysOnMonoBehaviour<MapData>.instance.StageDetailType == Zenletia.Model.StageDetailType.COIN                                      
            && AlwaysOnMonoBehaviour<MapData>.instance.CoinStageInfo != null 
            && AlwaysOnMonoBehaviour<MapData>.instance.CoinStageInfo.waterJetRate > 0
            && NGUITools.RandomRange(0, 100) <= AlwaysOnMonoBehaviour<MapData>.instance.CoinStageInfo.waterJetRate)
        {
            List<BlockCombi> combis = TransformNormalBlockTo(BlockType.ItemBlock);
            foreach (BlockCombi combi in combis)
            {
                if (combi.newBlock != null)
                {
                    combi.newBlock.Skill = BlockSkillType.ConworldWaterJet;
                    combi.newBlock.SkillValue = 0;
                    combi.newBlock.ShowWithEffect(null);
                    rc = true;
                }
            }
        }

        if (AlwaysOnMonoBehaviour<SharedData>.instance.gameStartResult != null && 
            firstPhase && AlwaysOnMonoBehaviour<SharedData>.instance.gameStartResult.puzzleType != PuzzleType.NONE && 
            PuzzleEvent.EventIsHolding && 
            AlwaysOnMonoBehaviour<SharedData>.instance.gameStartResult.puzzleIndex >= 0)
        {
            // The collectable index is advanced before the new collectables are created and given
            // their puzzle type and index.
            Block_Collectable.IncreaseBlockIndex();

            List<BlockCombi> combis = TransformNormalBlockTo(BlockType.Collectable);
            foreach (BlockCombi combi in combis)
            {
                if (combi.newBlock != null)
                {
                    combi.newBlock.ShowWithEffect(null);
                    rc = true;
                    ((Block_Collectable)combi.newBlock).SetCollectable(AlwaysOnMonoBehaviour<SharedData>.instance.gameStartResult.puzzleType, AlwaysOnMonoBehaviour<SharedData>.instance.gameStartResult.puzzleIndex);
                }
            }
        }

        return rc;
    }

    /// <summary>
    /// Converts one random same pair of exact Block_Normal blocks into the given type; returns an
    /// empty list when no such pair exists.
    /// </summary>
    private List<BlockCombi> TransformNormalBlockTo(BlockType type, bool destroyOriginalBlock = true)
    {
        List<BlockCombi> rc = new List<BlockCombi>();
        IBlock[] sameBlocks = GetRandomBlockSet( b => b is Block_Normal && b.GetType().IsSubclassOf(typeof(Block_Normal)) == false );
        if (sameBlocks != null && sameBlocks.Length == 2)
        {
            foreach (IBlock block in sameBlocks)
            {
                BlockCombi combi = TransformBlock(block, type, destroyOriginalBlock);
                if (combi.newBlock != null)
                {
                    rc.Add(combi);
                }
            }
        }

        return rc;
    }

    public void NextPhase()
    {
        StartCoroutine(PerformNextPhase());
    }

    /// <summary>
    /// Order matters: a short wait, the row by row teardown, reset of the shape list so ShapeBlocks
    /// starts again from the first shape, a boss check that stops if the boss died, then creation,
    /// shuffle, special blocks, recalculation, fade in and the flip that ends with play continuing.
    /// </summary>
    private IEnumerator PerformNextPhase()
    {
        yield return new WaitForSeconds(0.4f);

        yield return StartCoroutine(cDestroyBlocksOnBoard());

        currentPhaseShapeList = null;
        if (AlwaysOnMonoBehaviour<MapData>.instance.StageDetailType == Zenletia.Model.StageDetailType.BOSS)
        {
            yield return new WaitForSeconds(1.0f);
            if (SingletonGameobject<BossController>.instance.BossDead)
            {
                yield break;
            }
        }

        CreateBlocks();

        if (AlwaysOnMonoBehaviour<MapData>.instance.GetIsBeginner() == false)
        {
            int initlizeMatchables = AlwaysOnMonoBehaviour<MapData>.instance.GetDifficulty();

            if (AlwaysOnMonoBehaviour<SharedData>.instance.gameStart_EasyItemEquipped)
            {
                initlizeMatchables += 4;
            }
            
            // Example: difficulty 3 plus 4 for the easy item gives 7, and GetProbability adds 0, 1
            // or 2 from the pairs listed with weights 0.6, 0.3 and 0.1, so 7 to 9 pairs are
            // requested.
            List<KeyValuePair<float, int>> test = new List<KeyValuePair<float, int>>();
            test.Add(new KeyValuePair<float, int>(0.6f, 0));
            test.Add(new KeyValuePair<float, int>(0.3f, 1));
            test.Add(new KeyValuePair<float, int>(0.1f, 2));
            initlizeMatchables += Zenletia.Support.ZenleTiaUtils.GetProbability(test);
            

            ShuffleBlocks(initlizeMatchables, true);
        }

        bool created = false;
        created = CreateSpecialBlocks() || created;
        created = CreatePetSkillBlocks() || created;

        // 일단 무조건 재계산
        RecalculateMatchable(false);

        FadeBlocks(true);
        yield return new WaitForSeconds(0.5f);
        if (AlwaysOnMonoBehaviour<MapData>.instance.StageDetailType == Zenletia.Model.StageDetailType.BOSS)
        {
        }
        else
        {
            SingletonGameobject<IngameUIManager>.instance.SetActiveEffect(IngameUIManager.UIEffectTypes.NextPhase, true);
            SoundManager.instance.PlaySound("se_next");
            yield return new WaitForSeconds(0.5f);
        }
        FlipBlocks(false, BlockManager.FlipEffectType.Step, 0);
        SingletonGameobject<IngameUIManager>.instance.SetDimmed(IngameUIManager.DimmingLevel.NONE);
        SingletonGameobject<BoardController>.instance.ContinuePlay();

        SingletonGameobject<IngameUIManager>.instance.SetActiveEffect(IngameUIManager.UIEffectTypes.NextPhase, false);
    }

    /// <summary>
    /// Plays the sound once when at least one block showed a reserved effect.
    /// </summary>
    public void ShowBlockReservedEffects()
    {
        bool ok = false;
        ForEachBlocks(
            (IBlock b) =>
            {
                if (b.ShowReservedEffect())
                {
                    ok = true;
                }
            }
        );
        if (ok)
        {
            SoundManager.instance.PlaySound("se_skill_block_1");
        }
    }

    public void ShowSpecialBlockAnimation()
    {
        // 보물상자, 보석상자, 친구템, 알파벳, 이벤트퍼즐(만들어질때)
        int soundType = 0;
        ForEachBlocks(
            (IBlock block) => 
            {
                // Treasure and star pouch blocks get their own effect; collectables start as
                // ItemBlock and switch by the puzzle event type when one is set.
                BlockFriendsCreateEffect.EffectType type = (block is Block_Treasure) ? BlockFriendsCreateEffect.EffectType.ByTreasure : 
                                                            (block is Block_StarPouch) ? BlockFriendsCreateEffect.EffectType.ByStarPouch :  BlockFriendsCreateEffect.EffectType.ItemBlock;

                if( block is Block_Collectable)
                {
                    if(AlwaysOnMonoBehaviour<SharedData>.instance.puzzleEvent != null)
                    {
                        switch (AlwaysOnMonoBehaviour<SharedData>.instance.puzzleEvent.puzzleType)
                        {
                            case PuzzleType.ALPHABET:
                                type = BlockFriendsCreateEffect.EffectType.AlphabetEvent;
                                break;
                            case PuzzleType.JIGSAW:
                                type = BlockFriendsCreateEffect.EffectType.PuzzleEvent;
                                break;
                            case PuzzleType.SPECIAL_DAY:
                                type = BlockFriendsCreateEffect.EffectType.SpecialDay;
                                break;
                        }
                    }
                }
                IBlockCreateEffect effect = BlockFriendsCreateEffect.GetInstance(block, type);
                block.ShowWithEffect(effect, true);
                if (block is Block_Collectable)
                {
                    soundType = 2;
                }
                else
                {
                    // The sound is decided by the last matching block visited, because each visit
                    // overwrites soundType.
                    soundType = 1;
                }
            }
            ,
            (IBlock p) => { return (p is Block_Treasure || p is Block_StarPouch) || p is Block_Collectable; }
        );

        if (soundType == 1) {
            SoundManager.instance.PlaySound("se_gift_block_1");
        } else if (soundType == 2){
            SoundManager.instance.PlaySound("se_gift_block_2");
        }
    }

    /// <summary>
    /// A type without a prefab name becomes Invisible as a plain Block_Invisible object with no
    /// GameObject, or else uses the Block_None prefab. The object is named like "03x07 " followed
    /// by the block, placed at its cell and given its depth. Returns null when the prefab fails to
    /// load or lacks an IBlock component.
    /// </summary>
    private IBlock CreateBlockObject(int x, int y, BlockType blockType, int blockNo)
    {
        string blockPrefab = null;
        if (blockPrefabNames.ContainsKey(blockType))
        {
            blockPrefab = blockPrefabNames[blockType];
        }
        else
        {
            if (blockType == BlockType.Invisible)
            {
                return new Block_Invisible();
            }
            blockPrefab = blockPrefabNames[BlockType.None];
        }

        GameObject item = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, blockPrefab);
        if (item)
        {
            IBlock rc = NGUITools.AddChild(floor, item).GetComponent<IBlock>();
            if (rc != null)
            {
                rc.SetGameObjectName(string.Format("{1:D2}x{2:D02} {0}", rc, x, y));
                rc.LocalPosition = blockPositionOffset + Vector2.Scale(blockSize, new Vector2(x, y));
				rc.Initialize(mainCamera, blockType, blockNo, new BlockPosition(x,y));

                rc.Depth = 1000 * y + 100 * x;
                return rc;
            }
        }

        return null;
    }
    private GameObject GetBlockPrefab()
    {
        return null;
    }
    public GameObject Floor
    {
        get
        {
            return floor;
        }
    }
    /// <summary>
    /// Gives every block that NeedShape a shape, two blocks per shape. The shape list is fetched
    /// once per phase, and its index carries on across calls and wraps: with 10 shapes and 24
    /// blocks, the 12 pairs take shapes 0 to 9, then 0 and 1.
    /// </summary>
    private void ShapeBlocks()
    {
        if (currentPhaseShapeList == null)
        {
            currentPhaseShapeIndex = 0;
            currentPhaseShapeList = BlockGroupData.GetNormalBlockShapeList();
        }
        
        List<IBlock> blocks = new List<IBlock>();
        ForEachBlocks(
            b =>
            {
                if (b.NeedShape)
                {
                    blocks.Add(b);
                }
            }
        );

        // 홀수가 남아서 문어가 생성되지 못하는 경우가 발생하여 문제 해결.
        if (blocks.Count % 2 != 0)
        {
            // The odd block is removed before shuffling, so it is the first in array order, with
            // no effect and no recalculation.
            RemoveBlocks(false, false, blocks[0]);
            blocks.RemoveAt(0);
        }

        if (blocks.Count <= 0) return;

        blocks.Shuffle();
        // Beginner boards sort the shuffled blocks by BlockNo, so equal numbers share a shape:
        // numbers 5, 5, 7, 7 form the pairs (5, 5) and (7, 7).
        if (AlwaysOnMonoBehaviour<MapData>.instance.GetIsBeginner() == true)
        {
            blocks.Sort(delegate (IBlock x, IBlock y)
            {
                if(x == null)   return -1;  
                if(y == null)   return 1;
                return x.BlockNo.CompareTo(y.BlockNo);
            });
        }

        for (int i = 0; i < blocks.Count; i += 2)
        {
            blocks[i].Shape = currentPhaseShapeList[currentPhaseShapeIndex];
            blocks[i + 1].Shape = currentPhaseShapeList[currentPhaseShapeIndex];
            currentPhaseShapeIndex = (currentPhaseShapeIndex + 1) % currentPhaseShapeList.Count;
        }
    }

    /// <summary>
    /// Builds the replacement at the same cell with the type's start number, copies the shape and
    /// moves an existing selection box onto it before writing the map. When the original is
    /// destroyed, the returned combi holds null as the original.
    /// </summary>
    public BlockCombi TransformBlock(IBlock originalBlock, BlockType type, bool destroyOriginalBlock = true)
    {
        BlockPosition pos = originalBlock.BlockPosition;      
        int blockStartNo = BlockRange.GetBlockStartNo(type); 
        IBlock newBlock = CreateBlockObject(pos.x, pos.y, type, blockStartNo);
        newBlock.Shape = originalBlock.Shape;

        if (originalBlock.BlockSelectionBox != null)
        {
            originalBlock.BlockSelectionBox.CoverBlock(newBlock);
        }
        blockMap[pos.x, pos.y] = newBlock;

        if (destroyOriginalBlock)
        {
            originalBlock.DestroyGameobject();
            originalBlock = null;
        }
        return new BlockCombi(newBlock, originalBlock);
    }
    #endregion

    #region TIE
    /// <summary>
    /// numberOfMatch counts matches made through MatchBlocksByUser, including hammer matches;
    /// numberOfMatchHeartBlock counts BonusHeart skills triggered.
    /// </summary>
    int numberOfMatch = 0;
    int numberOfMatchHeartBlock = 0;
    public int NumberOfMatch { get { return numberOfMatch; } }
    public int NumberOfMatchHeartBlock { get { return numberOfMatchHeartBlock; } }
    #endregion

    public BlockType lastMatchedBlockType = BlockType.None;

    public void MatchBlocksByUser(BlockKilledBy killedBy, IBlock b1, IBlock b2)
    {
        if (b1 != null)
        {
            lastMatchedBlockType = b1.BlockType;
        }

        MatchBlocks(killedBy, b1, b2, true);
		numberOfMatch++;
    }

    /// <summary>
    /// Kills both blocks, covers them with the player's current boxes and starts a fresh box pair
    /// for the next selection; the old pair is destroyed together with the blocks when the line
    /// animation finishes. Then it handles combo, hammer end, block skill, recalculation, boss
    /// damage, and the free hammer at max combo.
    /// </summary>
    public void MatchBlocks(BlockKilledBy killedBy, IBlock b1, IBlock b2, bool processCombo = false)
    {
        if (b1 == null || b2 == null)
        {
            return;
        }

        b1.Kill(killedBy);
        // b2 is killed with b1 as its pair block, after b1.
        b2.Kill(killedBy, pairBlock: b1);

        CoverBlock(b1, SelectionType.ByPlayer, true);
        CoverBlock(b2, SelectionType.ByPlayer, false);

        // The old boxes are captured before CreateBlockSelectionBoxes replaces the dictionary
        // entry, so the line callback can still destroy them.
        BlockSelectionBox[] selectBoxes = blockSelectionBoxes[SelectionType.ByPlayer];
        CreateBlockSelectionBoxes(SelectionType.ByPlayer);

        // The effect is chosen now, so the hammer and combo state at match time decides it, not
        // the state when the line ends.
        GameObject destroyEffectPrefab = GetBlockDestroyEffect();

        // The line uses foldingPoints from the most recent CheckMatch, so callers must run
        // CheckMatch on this pair or clear the points before matching, as InvokeHammer does.
        gameObject.AddComponent<LineDraw>().Initialize(
            b1, b2,
            SingletonGameobject<BoardController>.instance.IngameCombo.CurrentCombo < 1 ? lineTexture : lineTextureCombo,
            lineTextureDot,
            foldingPoints,
            (d1, d2) =>
            {
                // The blocks leave the map only when the line ends, without recalculation, since
                // matching already recalculated.
                RemoveBlocks(destroyEffectPrefab, false, d1, d2);
                foreach (BlockSelectionBox box in selectBoxes)
                {
                    if (box)
                    {
                        Destroy(box.gameObject);
                    }
                }
            }
        );

        if (processCombo)
        {
            ShowComboEffect(b2);
        }

        // A match made in hammer mode ends hammer mode.
        if (HammerMode)
        {   
            StopHammer();            

            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_2hammer_item");            
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("voice_2hammer_item");
        }

        // The skill and value come from b1 only, with both blocks as missile and effect sources.
        TriggerBlockSkills(b1.Skill, b1.SkillValue, b1, b2);

        // A monster block still alive after the hit stays on the board, so recalculation is
        // skipped for it.
        if (b1 is Block_Monster == false || b1.IsDead == true)
        {
            RecalculateMatchable(false);
        }

        if (SingletonGameobject<BoardController>.instance.StageDetailType == Zenletia.Model.StageDetailType.BOSS)
        {
            SingletonGameobject<BossController>.instance.PlayerAttackBoss(b1);
        }

        if (processCombo)
        {
            // Reaching max combo grants a free hammer, and on coin stages also doubles the pouch.
            if (SingletonGameobject<BoardController>.instance.IngameCombo.ReachMaxCombo)
            {
                UseHammer(freeHammer: true);
                if (AlwaysOnMonoBehaviour<MapData>.instance.StageDetailType == Zenletia.Model.StageDetailType.COIN)
                {
                    SingletonGameobject<ConworldController>.instance.InvokeEffect( ConworldController.EffectType.DoublePouch );
                }
            }
        }
    }

    private void ShowComboEffect(IBlock b)
    {
        // AddCombo returns the new combo count; every combo of 1 or more plays its clear sound,
        // and every third one (3, 6, 9) adds a voice and a friend action.
        int combo = SingletonGameobject<BoardController>.instance.IngameCombo.AddCombo();

        if (combo >= 1)
            SoundManager.instance.Play(SoundFileName.SE_BLOCK_CLEAR(combo));
            
        if (combo%3 == 0) {
             SoundManager.instance.Play(SoundFileName.VOICE_COMBO(combo));
             SingletonGameobject<IngameUIManager>.instance.DoFriendAction();
        }

        if (SingletonGameobject<BoardController>.instance.IngameCombo.DisplayComboEffect(combo))
        {
            GameObject prefab = SingletonGameobject<BlockManager>.instance.GetEffectPrefab(BlockEffectTypes.Combo);
            if (prefab)
            {
                GameObject show = NGUITools.AddChild(floor, prefab);
                show.GetComponent<ComboAngel>().Show(b, combo);
            }
        }
    }

    /// <summary>
    /// Tries paths in order: a straight line, one corner at (p1.x, p2.y) then at (p2.x, p1.y), then
    /// two corners on columns and rows searched outward from the midpoint. For p1 = (2, 3) and p2 =
    /// (6, 8), the midpoint is (4, 5): first (2, 3)-(4, 3)-(4, 8)-(6, 8), then (2, 3)-(2, 5)-(6,
    /// 5)-(6, 8). The first open path wins, so the drawn line runs nearest the middle. Positions in
    /// exclude count as empty.
    /// </summary>
    private bool CheckMatchPosition(BlockPosition p1, BlockPosition p2, bool buildFoldingPoints, List<BlockPosition> exclude = null)
    {
        if (p1.x == p2.x || p1.y == p2.y)
        {
            if (IsEmptyBetween(exclude, p1, p2))
            {
                if (buildFoldingPoints)
                {
                    SetFoldingPoints(p1, p2);
                }
                return true;
            }
        }

        BlockPosition c1, c2;
        if (IsEmptyBetween(exclude, p1, c1 = new BlockPosition(p1.x, p2.y), p2))
        {
            if (buildFoldingPoints)
            {
                SetFoldingPoints(p1, c1, p2);
            }
            return true;
        }

        if (IsEmptyBetween(exclude, p1, c1 = new BlockPosition(p2.x, p1.y), p2))
        {
            if (buildFoldingPoints)
            {
                SetFoldingPoints(p1, c1, p2);
            }
            return true;
        }

        int cx = (p1.x + p2.x) / 2;
        int cy = (p1.y + p2.y) / 2;
        // d runs 0 to 12 in each direction from the midpoint, with out-of-grid columns and rows
        // skipped, so paths never leave the board.
        for (int d = 0; d < 13; d++)
        {
            // for 3 folds matching
            int x = cx + d;
            // Columns equal to p1.x or p2.x are skipped because they reduce to the one-corner
            // paths already tested.
            if (x >= 0 && x < Constant.NUM_COL && x != p1.x && x != p2.x)
            {
                if (IsEmptyBetween(exclude, p1, c1 = new BlockPosition(x, p1.y), c2 = new BlockPosition(x, p2.y), p2))
                {
                    if (buildFoldingPoints)
                    {
                        SetFoldingPoints(p1, c1, c2, p2);
                    }
                    return true;
                }
            }

            x = cx - d;
            if (x >= 0 && x < Constant.NUM_COL && x != p1.x && x != p2.x)
            {
                if (IsEmptyBetween(exclude, p1, c1 = new BlockPosition(x, p1.y), c2 = new BlockPosition(x, p2.y), p2))
                {
                    if (buildFoldingPoints)
                    {
                        SetFoldingPoints(p1, c1, c2, p2);
                    }
                    return true;
                }
            }

            int y = cy + d;
            if (y >= 0 && y < Constant.NUM_ROW && y != p1.y && y != p2.y)
            {
                if (IsEmptyBetween(exclude, p1, c1 = new BlockPosition(p1.x, y), c2 = new BlockPosition(p2.x, y), p2))
                {
                    if (buildFoldingPoints)
                    {
                        SetFoldingPoints(p1, c1, c2, p2);
                    }
                    return true;
                }
            }

            y = cy - d;
            if (y >= 0 && y < Constant.NUM_ROW && y != p1.y && y != p2.y)
            {
                if (IsEmptyBetween(exclude, p1, c1 = new BlockPosition(p1.x, y), c2 = new BlockPosition(p2.x, y), p2))
                {
                    if (buildFoldingPoints)
                    {
                        SetFoldingPoints(p1, c1, c2, p2);
                    }
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Fails at once unless IsSame holds in both directions. Folding points are cleared first, so a
    /// failed check leaves an empty list instead of an older path.
    /// </summary>
    public bool CheckMatch(IBlock b1, IBlock b2, bool buildFoldingPoints = true)
    {
        if (b1 == null || b2 == null || !b1.IsSame(b2) || !b2.IsSame(b1))
        {
            return false;
        }
        BlockPosition p1 = b1.BlockPosition;
        BlockPosition p2 = b2.BlockPosition;

        ClearFoldingPoints();

        return CheckMatchPosition(p1, p2, buildFoldingPoints);
    }

    /// <summary>
    /// A cell counts as passable when it is null, listed in exclude, or holds an IsInvisible block;
    /// dead blocks still standing in the map block paths.
    /// </summary>
    private bool IsInvisible(BlockPosition p, List<BlockPosition> exclude)
    {
        return blockMap[p.x, p.y] == null || (exclude != null && exclude.Contains(p)) || blockMap[p.x, p.y].IsInvisible;
    }

    /// <summary>
    /// Every interior point must itself be passable and every consecutive segment clear; the two
    /// end points are never tested. For (p1, c1, c2, p2), c1 and c2 are checked, then p1-c1, c1-c2
    /// and c2-p2.
    /// </summary>
    private bool IsEmptyBetween(List<BlockPosition> exclude, params BlockPosition[] pos)
    {
        for (int i = 0; i < pos.Length; i++)
        {
            if (i > 0 && i < pos.Length - 1 && !IsInvisible(pos[i], exclude))
            {
                return false;
            }
            if (pos.Length > i + 1 && !IsEmptyBetween(exclude, pos[i], pos[i + 1]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Checks only the cells strictly between the two points: (1, 2) to (1, 6) tests y = 3, 4, 5,
    /// and neighbouring cells pass with no test. Equal points pass; points on neither a shared row
    /// nor a shared column fail.
    /// </summary>
    private bool IsEmptyBetween(List<BlockPosition> exclude, BlockPosition p1, BlockPosition p2)
    {
        if (p1 == p2)
        {
            return true;
        }

        if (p1.x == p2.x)
        {
            for (int max = Mathf.Max(p1.y, p2.y), y = Mathf.Min(p1.y, p2.y) + 1; y < max; y++)
            {
                if (!IsInvisible(new BlockPosition(p1.x, y), exclude))
                {
                    return false;
                }
            }
            return true;
        }
        else if (p1.y == p2.y)
        {
            for (int max = Mathf.Max(p1.x, p2.x), x = Mathf.Min(p1.x, p2.x) + 1; x < max; x++)
            {
                if (!IsInvisible(new BlockPosition(x, p1.y), exclude))
                {
                    return false;
                }
            }
            return true;
        }

        return false;
    }
    #region RECALCULATE
    /// <summary>
    /// Returns the matchable pair count; simulated true skips storing the counts and raising the
    /// events.
    /// </summary>
    public int RecalculateMatchable(bool simulated = false)
    {        
        int remain = 0;
        int matchables = 0;
        RecalculateMatchable(ref remain, ref matchables);
        if (!simulated)
        {
            OnRecalculatedBlocks(remain, matchables);
        }
        return matchables;
    }

    /// <summary>
    /// Clears every block's match list, then compares each living block with every later cell in
    /// row-major order, so each pair is tested once and recorded in both directions. Blocks
    /// rejected by condition are not counted as remaining, but can still be partners of other
    /// blocks. The matchable count is a greedy disjoint pairing: three mutually matchable same
    /// blocks give 1, four give 2.
    /// </summary>
    public void RecalculateMatchable(ref int numberOfRemainBlocks, ref int numberOfMatchableBlocks, System.Predicate<IBlock> condition = null)
    {
        Stopwatch test = Stopwatch.StartNew();

        amountOfMissionBlocks.Clear();
        numberOfRemainBlocks = 0;
        numberOfMatchableBlocks = 0;
        Dictionary<IBlock, List<IBlock>> matchTable = new Dictionary<IBlock, List<IBlock>>();

        // initialize
        ForEachBlocks(
            (block) =>
            {
                block.ClearMatchableBlocks();
            }
        );

        // build match table by comparing : O(N / 2) << O(N)
        IBlock b1, b2;
        for (int y = 0; y < Constant.NUM_ROW; y++)
        {   
            for (int x = 0; x < Constant.NUM_COL; x++)
            {
                b1 = blockMap[x, y];
                if (b1 == null || b1.IsDead == true)
                {
                    continue;
                }

                // HasCondition in case of b1
                if (condition != null && condition(b1) == false)
                {
                    // 이런 블럭들은 자기만 상태변화가 가능함으로 그냥 넘어가면됨
                    continue;
                }

                // Mission blocks are counted per BlockNo when they report MissionCountable.
                if (b1 is IBlockMission && ((IBlockMission)b1).MissionCountable == true)
                {
                    int blockNo = ((IBlockMission)b1).BlockNo;
                    if (amountOfMissionBlocks.ContainsKey(blockNo) == true)
                    {
                        amountOfMissionBlocks[blockNo]++;
                    }
                    else
                    {
                        amountOfMissionBlocks.Add(blockNo, 1);
                    }
                }

                numberOfRemainBlocks++;

                for (int di = y; di < Constant.NUM_ROW; di++)
                {
                    for (int dj = 0; dj < Constant.NUM_COL; dj++)
                    {
                        // In the first row scanned only cells to the right of b1 are taken, so no
                        // pair is compared twice.
                        if (y == di && dj <= x)
                        {
                            continue;
                        }

                        b2 = blockMap[dj, di];
                        if (b2 == null || b2.IsDead == true || !b1.IsSame(b2) || !b2.IsSame(b1))
                        {
                            continue;
                        }
                        
                        if (CheckMatchPosition(new BlockPosition(x, y), new BlockPosition(dj, di), false))
                        {
                            if (matchTable.ContainsKey(b1) == false)
                            {
                                matchTable.Add(b1, new List<IBlock>());
                            }
                            matchTable[b1].Add(b2);

                            if (matchTable.ContainsKey(b2) == false)
                            {
                                matchTable.Add(b2, new List<IBlock>());
                            }
                            matchTable[b2].Add(b1);
                        }
                    }
                }
            }
        }

        ForEachBlocks(
            (IBlock b) =>
            {
                // A block with no partner receives null rather than an empty list.
                b.AddMatchableBlocks(matchTable.ContainsKey(b) ? matchTable[b] : null);
            }
        );

        // simplify match table
        while (matchTable.Count > 0)
        {
            // Pairs the first key with its first partner still in the table with partners, removes
            // both everywhere and counts one pair; a key with no such partner is removed without
            // counting.
            KeyValuePair<IBlock, List<IBlock>> pair = matchTable.First();

            foreach (IBlock target in pair.Value)
            {
                if (target != pair.Key && matchTable.ContainsKey(target) && matchTable[target].Count > 0)
                {
                    foreach (KeyValuePair<IBlock, List<IBlock>> dp in matchTable)
                    {
                        dp.Value.Remove(target);
                    }
                    matchTable.Remove(target);
                    numberOfMatchableBlocks++;
                    break;
                }
            }

            foreach (KeyValuePair<IBlock, List<IBlock>> dp in matchTable)
            {
                dp.Value.Remove(pair.Key);
            }

            matchTable.Remove(pair.Key);
        }
    }

    /// <summary>
    /// Stores the published counts; when the phase's matchRemovableBlocks is still zero or less, it
    /// is seeded with the current remaining count, so the first publish of a phase records its
    /// starting block count.
    /// </summary>
    private void OnRecalculatedBlocks(int remains, int matchables)
    {
        remainBlocks = remains;
        remainMatches = matchables;
        if (AlwaysOnMonoBehaviour<MapData>.instance.GetCurrentPhaseData().matchRemovableBlocks <= 0)
        {
            AlwaysOnMonoBehaviour<MapData>.instance.GetCurrentPhaseData().matchRemovableBlocks = remainBlocks;
        }
        if (OnRecalculatedBlocksEvent != null)
        {
            OnRecalculatedBlocksEvent(remains, matchables);
        }

        if (OnRecalculatedMissionBlocksEvent != null)
        {
            OnRecalculatedMissionBlocksEvent(amountOfMissionBlocks);
        }
    }
    #endregion

    /// <summary>
    /// Places two new blocks of the given type on random empty cells with block number 0 and the
    /// given skill. Nothing is shown or recalculated here, and a failed creation leaves that cell
    /// holding null and a shorter array.
    /// </summary>
    public IBlock[] GenerateBlockPairs(BlockTypeSkill typeSkill)
    {
        BlockPosition[] pos = GetRandomEmptyBlockPositions();
        if (pos != null && pos.Length == 2)
        {
            List<IBlock> rc = new List<IBlock>();
            foreach (BlockPosition p in pos)
            {
                IBlock newBlock = blockMap[p.x, p.y] = CreateBlockObject(p.x, p.y, typeSkill.type, 0);
                if (newBlock != null)
                {
                    newBlock.Skill = typeSkill.skillType;
                    newBlock.SkillValue = typeSkill.skillValue;
                    rc.Add(newBlock);
                }
            }
            return rc.ToArray();
        }

        return null;
    }

    /// <summary>
    /// Shapes must be assigned before a recalculation can compare blocks.
    /// </summary>
    public void BlockCreateComplete(bool recalculate = false)
    {
        ShapeBlocks();
        if (recalculate)
        {
            RecalculateMatchable(false);
        }
    }

    /// <summary>
    /// Only inner cells are considered, x from 1 to 10 and y from 1 to 11, so the grid must be at
    /// least 11 columns by 12 rows. Returns the first two entries after Shuffle, or null when fewer
    /// than two cells are empty.
    /// </summary>
    public BlockPosition[] GetRandomEmptyBlockPositions()
    {
        BlockPosition p;
        List<BlockPosition> blankList = new List<BlockPosition>();
        for (int y = 1; y < 12; y++)
        {
            for (int x = 1; x < 11; x++)
            {
                if (blockMap[x, y] != null)
                {// can't bomb the invisiable
                    continue;
                }

                p = new BlockPosition(x, y);
                blankList.Add(p);
            }
        }

        if (blankList.Count >= 2)
        {
            return new BlockPosition[] { blankList.Shuffle()[0], blankList[1] };
        }

        return null;
    }

    /// <summary>
    /// Treats empty cells and those in exclude as free. For each free cell it lists the free cells
    /// it cannot reach, then picks a random cell with such a partner: forceMatchable takes a free
    /// cell that is not on that list, otherwise a random unreachable one. If neither works, it
    /// falls back to the first two free cells and logs the elapsed time. About 110 cells mean
    /// roughly 12,000 path checks.
    /// </summary>
    public BlockPosition[] GetEmptyBlockPositions(bool forceMatchable, List<BlockPosition> exclude)
    {
        Stopwatch test = Stopwatch.StartNew();  
        BlockPosition p1, p2;
        List<BlockPosition> blankList = new List<BlockPosition>();
        Dictionary<BlockPosition, List<BlockPosition>> candidates = new Dictionary<BlockPosition, List<BlockPosition>>();
        for (int y = 1; y < 12; y++)
        {
            for (int x = 1; x < 11; x++)
            {
                p1 = new BlockPosition(x, y);
                if (blockMap[x, y] != null && (exclude == null || !exclude.Contains(p1)))
                {// can't bomb the invisiable
                    continue;
                }
                blankList.Add(p1);
                for (int targetY = 1; targetY < 12; targetY++)
                {
                    for (int targetX = 1; targetX < 11; targetX++)
                    {
                        if (y == targetY && targetX == x)
                        {
                            continue;
                        }

                        p2 = new BlockPosition(targetX, targetY);
                        if (blockMap[targetX, targetY] != null && (exclude == null || !exclude.Contains(p2)))
                        {
                            continue;
                        }

                        if (!CheckMatchPosition(p1, p2, false, exclude))
                        {
                            if (candidates.ContainsKey(p1))
                            {
                                if (!candidates[p1].Contains(p2))
                                {
                                    candidates[p1].Add(p2);
                                }
                            }
                            else
                            {
                                candidates.Add(p1, new List<BlockPosition> { p2 });
                            }
                        }
                    }
                }
            }
        }

        blankList.Shuffle();

        BlockPosition b = blankList.Find(p => candidates.ContainsKey(p) && candidates[p].Count > 0);
        if (b != null)
        {
            BlockPosition c = null;
            if (forceMatchable)
            {
                c = blankList.Find(p => p != b && !candidates[b].Contains(p));
            }
            else
            {
                c = candidates[b].Shuffle()[0];
            }
            if (c != null)
            {
                return new BlockPosition[] { b, c };
            }
        }

        if (blankList.Count >= 2)
        {
            UnityEngine.Debug.LogWarning("GetEmptyBlockPositions(): " + test.Elapsed.ToString());
            return new BlockPosition[] { blankList[0], blankList[1] };
        }

        return null;
    }

    /// <summary>
    /// swap block and update map.
    /// </summary>
    /// <param name="b1"> exist block </param>
    /// <param name="b2"> new position of b1 </param> 
    private void SwapBlock(IBlock b1, IBlock b2)
    {
        // Exchanges the two map cells and moves both blocks to each other's cell without spring,
        // updating depth; passing the same block twice does nothing.
        if (b1 == b2)
        {
            return;
        }

        BlockPosition pos1 = b1.BlockPosition;
        BlockPosition pos2 = b2.BlockPosition;

        blockMap[pos1.x, pos1.y] = b2;
        blockMap[pos2.x, pos2.y] = b1;

        b1.MoveTo(blockPositionOffset + Vector2.Scale(blockSize, new Vector2(pos2.x, pos2.y)), pos2, false);
        b1.Depth = 1000 * pos2.y + 100 * pos2.x;
        b2.MoveTo(blockPositionOffset + Vector2.Scale(blockSize, new Vector2(pos1.x, pos1.y)), pos1, false);
        b2.Depth = 1000 * pos1.y + 100 * pos1.x;
    }

    private void ClearFoldingPoints()
    {
        foldingPoints.Clear();
    }

    /// <summary>
    /// Turns grid positions into screen points for the match line. A straight pair one or two cells
    /// apart gets no points: (3, 4)-(4, 4) gives none, (3, 4)-(5, 4) gives two. Each point goes
    /// from floor-local to world to screen space through mainCamera.
    /// </summary>
    private void SetFoldingPoints(params BlockPosition[] pos)
    {
        ClearFoldingPoints();

        if (pos.Length < 2 || (pos.Length == 2 && ((pos[0].y == pos[1].y && Mathf.Abs(pos[0].x - pos[1].x) < 2) || (pos[0].x == pos[1].x && Mathf.Abs(pos[0].y- pos[1].y) <2))))
        {
            return;
        }

        for (int i = 0; i < pos.Length; i++)
        {
            BlockPosition o = pos[i];
            if (o == null)
            {
                continue;
            }

            Vector2 target = blockPositionOffset + Vector2.Scale(blockSize, new Vector2(o.x, o.y));
            Vector3 worldToScreenPoint = mainCamera.WorldToScreenPoint(floor.transform.TransformPoint(target));

            if (i == 0 || i == pos.Length - 1)
            {
                // The first and last points move half of blockSize along the segment toward their
                // neighbour; since blockSize.y is negative, a point lower in the grid moves up on
                // screen.
                BlockPosition o1 = i == 0 ? pos[i + 1] : pos[i - 1];
                if (o.x == o1.x)
                {
                    worldToScreenPoint.y += blockSize.y / 2 * (o.y > o1.y ? -1 : 1);
                }
                else if (o.y == o1.y)
                {
                    worldToScreenPoint.x += blockSize.x / 2 * (o.x > o1.x ? -1 : 1);	
                }
            }

            // Only x is clamped, with a margin of 1.7 percent of screen width: 5.44 pixels at 320.
            float guard = Screen.width * 0.017f;

            worldToScreenPoint.x = Mathf.Clamp(worldToScreenPoint.x, guard, Screen.width - guard);
            
            Vector2 fp = new Vector2(worldToScreenPoint.x, worldToScreenPoint.y);
            foldingPoints.Add(fp);
        }
    }

    #region Block Effects : Show(or Hide) Blocks and other dynamic effects (i.e. gravity, shake, object replace, and hint etc)
    public enum FlipEffectType
    {
        None,
        Step,
        UpToDown,
        LeftToRight,
        RightToLeft,
        CenterToBorder,
        BorderToCenter
    }

    /// <summary>
    /// Flips every block forward at once (delay -1) and clears the player's current selection.
    /// </summary>
    public void FlipBlocksimmediately()
    {
        for (int i = 0; i < Constant.NUM_ROW; i++)
        {
            for (int j = 0; j < Constant.NUM_COL; j++)
            {
                if (null != blockMap[j, i])
                    blockMap[j, i].Flip(true, -1);
            }
        }
        SingletonGameobject<BoardController>.instance.IngameTouchManager.DeselectBlock();
    }

    /// <summary>
    /// flip all blocks
    /// </summary>
    /// <param name="forward">front or back</param>
    /// <param name="stepEffect">flip animation effect</param>
    /// <param name="baseDelay">base delay before flip operation starts</param>
    /// <returns></returns>
    public float FlipBlocks(bool forward, FlipEffectType stepEffect = FlipEffectType.Step, float baseDelay = 0)
    {
        // 0.01 / 0.015 / 0.02f
        float delay = 0;
        float unitStepDelay = 0.015f;

        SingletonGameobject<BoardController>.instance.IngameTouchManager.DeselectBlock();
        // for startBlock calculate

        float centerX = 5.5f;
        float centerY = 6f;

        for (int y = 0; y < Constant.NUM_ROW; y++)
        {   
            for (int x = 0; x < Constant.NUM_COL; x++)
            {
                
                if( blockMap[x,y] != null )
                {
                    delay = baseDelay + (stepEffect == BlockManager.FlipEffectType.None           ? 0 :
                                         stepEffect == BlockManager.FlipEffectType.LeftToRight    ? unitStepDelay * x :
                                         stepEffect == BlockManager.FlipEffectType.RightToLeft    ? unitStepDelay * (12 - x) :
                                         stepEffect == BlockManager.FlipEffectType.UpToDown       ? unitStepDelay * y :
                                         stepEffect == BlockManager.FlipEffectType.Step           ? unitStepDelay * x  + unitStepDelay * y :
                                         stepEffect == BlockManager.FlipEffectType.CenterToBorder ? unitStepDelay * Mathf.Abs(centerX - x) + unitStepDelay * Mathf.Abs(centerY - y) :
                                         stepEffect == BlockManager.FlipEffectType.BorderToCenter ? unitStepDelay * (centerX - Mathf.Abs(centerX - x)) + unitStepDelay * (centerY - Mathf.Abs(centerY - y)) :
                                         0);
                    blockMap[x,y].Flip(forward, delay);
                }                
            }
        }

        return delay;
    }

    /// <summary>
    ///blocks appear or disappear as fade effect
    /// </summary>
    /// <param name="fadeIn">in or out</param>
    public void FadeBlocks(bool fadeIn)
    {
        // Fades every block in the map, dead ones included, in or out.
        ForEachBlocks(
            (IBlock b) =>
            {
                b.Fade(fadeIn);
            }
        );
    }

    /// <summary>
    /// show grey effect all blocks
    /// </summary>
    /// <param name="value"> gray or not gray</param>
    /// <param name="duration"> effect duration </param>
    public void GrayBlocks(bool value, float duration = 0f)
    {
        // Sets or clears the gray look on every block over the given duration.
        ForEachBlocks(
           (IBlock b) =>
           {
               b.SetGray(value, duration);
           }
       );
    }

    /// <summary>
    /// select hint blocks(2) and show selection effect.
    /// </summary>
    /// <returns></returns>
    private bool PerformHint(SelectionType selectionType)
    {
        // Uses match lists from the last recalculation. It clears the player's selection and hides
        // earlier boxes of this type without rearming the auto hint, then covers the pair.
        // Time-over hints also force question and blink blocks to show their face. Returns false
        // when no matchable pair exists.
        IBlock[] matchableBlocks = GetRandomMatchableBlockSet();
        if (matchableBlocks != null)
        {
            SingletonGameobject<BoardController>.instance.IngameTouchManager.DeselectBlock();
            HideSelection(selectionType, false);
            CoverBlock(matchableBlocks[0], selectionType, true);
            CoverBlock(matchableBlocks[1], selectionType, false);

            if (selectionType == SelectionType.ByTimeOver)
            {
                foreach (IBlock block in matchableBlocks)
                {
                    if (block is Block_Question)
                    {
                        ((Block_Question)block).ForceShowBlock(true);
                    }
                    else if (block is Block_Blink)
                    {
                        ((Block_Blink)block).ForceShowBlock(true);
                    }
                }
            }

            if (selectionType == SelectionType.ByAutoHint)
            {
                AlwaysOnMonoBehaviour<SoundManager>.instance.Play("se_autohint");
            }
            else
            {
                AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_hint_2-0511");
            }

            return true;
        }
        return false;
    }

    public bool UseHintForTimeover()
    {
        // A fresh ByTimeOver box pair is made on each call before the hint; unlike UseHint, this
        // path does not check whether the board is playing.
        CreateBlockSelectionBoxes(SelectionType.ByTimeOver);

        bool rc = PerformHint(SelectionType.ByTimeOver);

        return rc;
    }

    public bool UseHint(bool freeHint = false, SelectionType type = SelectionType.ByHint)
    {
        // Hints are refused while hammer mode is on or the board is not playing.
        if (SingletonGameobject<BoardController>.instance.IsPlaying && !isHammerMode)
        {
            bool rc = PerformHint(type);            
            return rc;
        }

        return false;
    }
    #endregion

    #region Action Items    
    public bool UseShuffle(bool freeShuffle, System.Action onComplete = null)
    {
        // Allowed while playing or when the board reports no matchables, and only with blocks
        // left, something to shuffle and hammer mode off. The animation runs under the current
        // board status, and onComplete is handed to PlayAnimation.
        if (SingletonGameobject<BoardController>.instance.IsPlaying || SingletonGameobject<BoardController>.instance.CurrentBoardStatus == BoardController.BoardStatus.NoMatchables)
        {
            if (remainBlocks > 0 && CountBlocks(shuffleTargetCondition) > 0 && !isHammerMode)
            {
                SingletonGameobject<BoardController>.instance.PlayAnimation(PerformShuffle(freeShuffle), SingletonGameobject<BoardController>.instance.CurrentBoardStatus, onComplete);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Hides hint and auto hint boxes (rearming the auto hint), flips all blocks over with a random
    /// pair of flip patterns, shuffles positions while they are turned, then flips them back. Free
    /// shuffles request 2, 3 or 4 pairs with weights 0.6, 0.35, 0.5; paid ones 3, 4 or 5 with 0.1,
    /// 0.6, 0.3.
    /// </summary>
    private IEnumerator PerformShuffle(bool isFree)
    {
        HideSelection(SelectionType.ByHint, true);
        HideSelection(SelectionType.ByAutoHint, true);

        List<FlipEffectType[]> effects = new List<FlipEffectType[]>{ new FlipEffectType[2]{ FlipEffectType.CenterToBorder, FlipEffectType.BorderToCenter },
                                                                                new FlipEffectType[2]{ FlipEffectType.LeftToRight, FlipEffectType.RightToLeft },
                                                                                new FlipEffectType[2]{ FlipEffectType.UpToDown, FlipEffectType.UpToDown },
                                                                                new FlipEffectType[2]{ FlipEffectType.Step, FlipEffectType.Step }
                                        };
        // Random.Range with an int upper bound excludes it, so any of the four pattern pairs can
        // be chosen.
        FlipEffectType[] ft = effects[UnityEngine.Random.Range(0, effects.Count)];


        AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_shuffle_item");
        float delay = FlipBlocks(true, ft[0], 0);
        // The extra 0.3 seconds lets the last block finish flipping before the blocks are moved.
        yield return new WaitForSeconds(delay + 0.3f);       

        int matchables = 3;
        if (isFree)
        {
            matchables = Zenletia.Support.ZenleTiaUtils.GetProbability(new List<KeyValuePair<float, int>>(){new KeyValuePair<float, int>(0.6f,2),
                                                                                     new KeyValuePair<float, int>(0.35f,3),
                                                                                     new KeyValuePair<float, int>(0.5f,4)});
        }
        else
        {
            matchables = Zenletia.Support.ZenleTiaUtils.GetProbability(new List<KeyValuePair<float, int>>(){new KeyValuePair<float, int>(0.1f,3),
                                                                                     new KeyValuePair<float, int>(0.6f,4),
                                                                                     new KeyValuePair<float, int>(0.3f,5)});
        }
        
        ShuffleBlocks(matchables);

        AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_shuffle_item");
        delay = FlipBlocks(false, ft[1], 0);
        yield return new WaitForSeconds(delay + 0.2f);
    }

    public bool UseHammer(bool freeHammer = false)
    {
        // Hammer can start while playing, with no matchables, or during a phase switch; it needs
        // blocks left unless it is free. Returns false when hammer mode is already on, and starts
        // the hammer sound looping.
        if (SingletonGameobject<BoardController>.instance.IsPlaying || 
            SingletonGameobject<BoardController>.instance.CurrentBoardStatus == BoardController.BoardStatus.NoMatchables ||
            SingletonGameobject<BoardController>.instance.CurrentBoardStatus == BoardController.BoardStatus.PhaseSwitch)
        {
            if (remainBlocks > 0 || freeHammer)            
            {
                if (!isHammerMode)
                {
                    isHammerMode = true;
                    SingletonGameobject<BoardController>.instance.IngameTouchManager.DeselectBlock();
                    SingletonGameobject<IngameUIManager>.instance.SetActiveEffect(IngameUIManager.UIEffectTypes.Hammer, true);
                    AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_1hammer_item", true);
                    return true;
                }
            }
        }
        return false;
    }

    public bool UseMissile(bool freeMissile = false)
    {
        // Missiles fire only while playing and outside hammer mode; the result is whatever
        // MagicMissileController.Fire reports.
        if (SingletonGameobject<BoardController>.instance.IsPlaying && !isHammerMode)
        {
            return SingletonGameobject<MagicMissileController>.instance.Fire();
        }
        return false;
    }

    /// <summary>
    /// Ends hammer mode, stops the looping hammer sound and hides the hammer UI effect; MatchBlocks
    /// calls it after a hammer match.
    /// </summary>
    public void StopHammer()
    {        
        isHammerMode = false;
        AlwaysOnMonoBehaviour<SoundManager>.instance.StopSound("se_1hammer_item");
        SingletonGameobject<IngameUIManager>.instance.SetActiveEffect(IngameUIManager.UIEffectTypes.Hammer, false);
    }

    /// <summary>
    /// Remove matched block(2) and other same blocks.
    /// </summary>
    /// <param name="trigger"></param>
    /// <returns></returns>
    public bool InvokeHammer(IBlock trigger)
    {
        // While any living block can be destroyed by hammer, a trigger that cannot be is refused,
        // so those blocks must be hit first. Otherwise the trigger is matched with a random living
        // same block, as a hammer kill, and the folding points are cleared so the line runs
        // straight between them. Returns false outside hammer mode or when no partner exists.
        if (isHammerMode)
        {   
            bool triggerCanDestroyByHammer = trigger is IBlockHammer && ((IBlockHammer)trigger).CanDestroyByHammer();            
            if (triggerCanDestroyByHammer == false)
            {   
                if(Any(p => p is IBlockHammer && ((IBlockHammer)p).CanDestroyByHammer()) != null)
                {
                    return false;
                }
            }

            IBlock target = GetRandomSameBlock(trigger);
            if (target != null)
            {
                ClearFoldingPoints();
                MatchBlocksByUser(BlockKilledBy.Hammer, target, trigger);                
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Repeatedly takes the first living Block_Moving not yet handled and moves it with a random
    /// same block; both are marked handled, so each pair moves once and the loop ends. Returns true
    /// when any moving block was found, even one without a partner.
    /// </summary>
    private bool InvokeBlockMoving()
    {
        List<IBlock> moved = new List<IBlock>();
        IBlock mover = null;
        while ((mover = Any(p => p is Block_Moving && !moved.Contains(p))) != null)
        {
            moved.Add(mover);
            IBlock pair = GetRandomSameBlock(mover);
            if (pair != null)
            {
                moved.Add(pair);
                ((Block_Moving)mover).MoveWith(pair);
            }
        }
        return moved.Count > 0;
    }

    public bool HammerMode { get { return isHammerMode; } }

    #endregion

    #region etc

    /// <summary>
    /// Only BonusHeart changes state here, raising the heart match counter.
    /// </summary>
    private void BonusBlockBonus(BlockSkillType skill)
    {
        switch(skill)
        {
            case BlockSkillType.BonusHeart:
                numberOfMatchHeartBlock++;
                break;
        }
    }
    #endregion

    #region select box

    /// <summary>
    /// Replaces the dictionary entry with a new pair of boxes without destroying the old ones;
    /// MatchBlocks keeps and destroys the old player pair itself. The boxes are parented to the
    /// floor's parent rather than the floor. If the prefab fails to load, the entry stays null.
    /// </summary>
    private void CreateBlockSelectionBoxes(SelectionType type)
    {
        if (blockSelectionBoxes.ContainsKey(type))
        {
            blockSelectionBoxes[type] = null;
        }
        else
        {
            blockSelectionBoxes.Add(type, null);
        }

        string prefabName = null;
        switch (type)
        {
            case SelectionType.ByPlayer:
                prefabName = "BlockSelectionBox";
                break;
            case SelectionType.ByHint:
                prefabName = "BlockHintBox";
                break;
            case SelectionType.ByAutoHint:
                prefabName = "BlockAutoHintBox";
                break;
            case SelectionType.ByTimeOver:
                prefabName = "BlockHintBoxForTimeover";
                break;
        }
        if (!string.IsNullOrEmpty(prefabName))
        {
            GameObject prefab = ingamePrefabs.ContainsKey(prefabName) == true ? ingamePrefabs[prefabName] : SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, prefabName);
            if (prefab)
            {
                BlockSelectionBox[] boxes = new BlockSelectionBox[2];
                for (int i = 0; i < 2; i++)
                {
                    boxes[i] = NGUITools.AddChild(floor.transform.parent.gameObject, prefab).GetComponent<BlockSelectionBox>();
                    boxes[i].Initialize();
                }
                blockSelectionBoxes[type] = boxes;
            }
        }
    }
    #endregion

    #region game state
    /// <summary>
    /// Pausing resets the pause blind count; the looping hammer sound is stopped on pause and
    /// restarted on resume while hammer mode is on.
    /// </summary>
    public void PauseGame(bool paused)
    {
        if (paused == true)
        {
            ResetRemainPauseBlindCount();
        }

        if (isHammerMode == true)
        {
            if (paused == true)
                AlwaysOnMonoBehaviour<SoundManager>.instance.StopSound("se_1hammer_item");
            else { 
                AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_1hammer_item", true);
            }
        }
    }

    /// <summary>
    /// Prefers Camera.main and falls back to the first Camera found in the scene.
    /// </summary>
    private void GetCamera()
    {
        Camera c = Camera.main;
        if (c == null)
        {
            c = FindObjectOfType(typeof(Camera)) as Camera;
        }
        mainCamera = c;
    }
    #endregion

    #region effect prefabs
    /// <summary>
    /// Returns null for types not loaded yet, including the three entries that start as null before
    /// LoadPrefabs.
    /// </summary>
    public GameObject GetEffectPrefab(BlockEffectTypes types)
    {
        if (effectPrefabs.ContainsKey(types))
        {
            return effectPrefabs[types];
        }
        return null;
    }

    /// <summary>
    /// Effect prefabs are set through the indexer, but ingamePrefabs uses Add, which throws
    /// ArgumentException on a repeated key, so this must run only once per instance. The cons
    /// bombing object is created under Floor only when removable pairs were granted.
    /// </summary>
    private void LoadPrefabs()
    {
        effectPrefabs[BlockEffectTypes.Combo] = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, "ComboAngel");
        effectPrefabs[BlockEffectTypes.ComboDestroy] = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "BlockDestroyEffectWithCombo");
        effectPrefabs[BlockEffectTypes.NormalDestroy] = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "BlockDestroyEffect");
        effectPrefabs[BlockEffectTypes.HammerDestroy] = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "BlockDestroyHammerEffect");
        effectPrefabs[BlockEffectTypes.SpecialBlockDestroy] = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, "SpecialBlockDestroyEffect");
        effectPrefabs[BlockEffectTypes.FriendMissile] = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "FriendMissile");
        
        ingamePrefabs.Add("BlockSelectionBox", SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, "BlockSelectionBox"));
        ingamePrefabs.Add("BlockHintBox", SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, "BlockHintBox"));
        ingamePrefabs.Add("BlockAutoHintBox", SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, "BlockAutoHintBox"));
        ingamePrefabs.Add("BlockHintBoxForTimeover", SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, "BlockHintBoxForTimeover"));

        if (AlwaysOnMonoBehaviour<SharedData>.instance.masterNpcRemovablePairs > 0)
        {
            GameObject prefab = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "IngameConsBombing", Floor);

            if (prefab)
            {
                ingameConsBombing = prefab.GetComponent<IngameConsBombing>();
            }
            if (ingameConsBombing)
            {
                ingameConsBombing.Initialize();
            }
        }
    }

    /// <summary>
    /// Only converts an existing pair of plain normal blocks and never places new ones, so a board
    /// without such a pair gives an empty list and a warning. Converted item blocks are marked
    /// CreateByFriend and shown with the given skill and value.
    /// </summary>
    private List<BlockCombi> TransformOrGenerate(BlockTypeSkill ts, bool destroyOriginalBlock)
    {
        List<BlockCombi> rc = TransformNormalBlockTo(ts.type, destroyOriginalBlock);
        if (rc != null && rc.Count > 0)
        {
            foreach (BlockCombi combi in rc)
            {
                if (combi == null || combi.newBlock == null)
                {
                    continue;
                }
                if (combi.newBlock is Block_Item)
                {
                    ((Block_Item)combi.newBlock).CreateByFriend = true;
                }
                combi.newBlock.Skill = ts.skillType;
                combi.newBlock.SkillValue = ts.skillValue;
                combi.newBlock.ShowWithEffect(null, true);
            }
        }
        else
        {
            Logger.LogWarning("T_T");
        }
        return rc;
    }
    #endregion

    /// <summary>
    /// The per-type block managers are static, so clearing them here keeps their state from
    /// carrying into the next board.
    /// </summary>
    private void OnDestroy()
    {
        Block_Number.ingameNumberBlockManager = null;
        Block_Octopus.ingameOctopusBlockManager = null;
        Block_Blink.ingameBlinkBlockManager = null;
        Block_Destiny.ingameDestinyBlockManager = null;
    }
    void Start()
    {
        // Vectrosity's shared line canvas gets sorting order -1, so it sorts below canvases left
        // at the default 0.
        Vectrosity.VectorLine.canvas.sortingOrder = -1; 
    }

        /// <summary>
        /// Reads the file at streamingAssetsPath/bin/Data/Managed/Assembly-CSharp.dll through WWW
        /// and, when any bytes arrived, stores their MD5 hash as 32 lowercase hex characters
        /// without dashes in blockCount.
        /// </summary>
        private IEnumerator CountBlock()
        {          
            var filename = System.IO.Path.Combine(Application.streamingAssetsPath, "bin/Data/Managed/Assembly-CSharp.dll");
            WWW www = new WWW(filename);
            yield return www;
            if ( www.bytesDownloaded  > 0)
            {
                using (var md5 = System.Security.Cryptography.MD5.Create())
                {
                    blockCount = System.BitConverter.ToString(md5.ComputeHash(www.bytes)).ToLower().Replace("-",string.Empty);
                }

            }
        }

#region field
    #region constant
        public const string FloorLayerName = "BoardFloor1";
        public const string SelectedLayerName = "Selected";
        /// <summary>
        /// Cell step in floor space; the negative y puts each following row 77 units lower.
        /// </summary>
        public static readonly Vector2 blockSize = new Vector2(66, -77);
        /// <summary>
        /// Local position of cell (0, 0); other cells add blockSize scaled by their indices.
        /// </summary>
        public static readonly Vector2 blockPositionOffset = new Vector2(-19, -62);
    #endregion
    #region blockMap
        /// <summary>
        /// Touch pick radii in pixels, set from screen width by CalculateScreenSize.
        /// </summary>
        private float selectDistance;
        private float selectDistanceSameBlock;

        private GameObject floor;
        private Camera mainCamera;
    #endregion
    #region special blocks..
        /// <summary>
        /// Indexed [x, y] with NUM_COL columns and NUM_ROW rows; null marks an empty cell, and the
        /// array is allocated once by CreateBlocks.
        /// </summary>
        private IBlock[,] blockMap;

        /// <summary>
        /// Set by UseHammer and cleared by StopHammer; while set, hints, shuffles, missiles and
        /// auto hint countdown are blocked.
        /// </summary>
        private bool isHammerMode;
        private string blockCount = null;
        /// <summary>
        /// Two boxes per selection type: index 0 covers the first block of a pair, index 1 the
        /// second.
        /// </summary>
        private Dictionary<SelectionType, BlockSelectionBox[]> blockSelectionBoxes = new Dictionary<SelectionType, BlockSelectionBox[]>();
    #endregion
    
    #region mission
    /// <summary>
    /// Mission block counts keyed by BlockNo, rebuilt on every recalculation and handed to
    /// OnRecalculatedMissionBlocksEvent.
    /// </summary>
    private Dictionary<int, int> amountOfMissionBlocks = new Dictionary<int, int>();
    #endregion

    #region effects
    private IngameConsBombing ingameConsBombing = null;
    #endregion
#endregion

#region phase strategy
    /// <summary>
    /// Lock shares the Key prefab; Invisible has no entry, so CreateBlockObject builds it without a
    /// prefab.
    /// </summary>
    private Dictionary<BlockType, string> blockPrefabNames = new Dictionary<BlockType, string>
        {
            {   BlockType.None,        "Block_None"       } ,
            {   BlockType.Normal,      "Block_Normal"     } ,
            {   BlockType.Obstacle,    "Block_Obstacle"   } ,
            {   BlockType.Octopus,     "Block_Octopus"    } ,
            {   BlockType.Blink,       "Block_Blink"      } ,
            {   BlockType.Number,      "Block_Number"     } ,
            {   BlockType.Question,    "Block_Question"   } ,
            {   BlockType.Key,         "Block_Key"        } ,
            {   BlockType.Lock,        "Block_Key"        } ,
            {   BlockType.Destiny,     "Block_Destiny"    },
            {   BlockType.Monster,     "Block_Monster"    },
            {   BlockType.Mission,     "Block_Mission"    },
            {   BlockType.ItemBlock,   "Block_Item"       },
            {   BlockType.TreasureBlock, "Block_Treasure" },
            {   BlockType.StarPouch,   "Block_StarPouch"  },
            {   BlockType.KakaoFriends, "Block_KakaoFriends" },
            {   BlockType.Collectable, "Block_Collectable" },
        };

    #region block shape
        /// <summary>
        /// Shape list for the current phase and the next index into it; PerformNextPhase nulls the
        /// list so the next phase fetches it again.
        /// </summary>
        private List<BlockGroupData.BlockShapeData> currentPhaseShapeList = null;
        private int currentPhaseShapeIndex = 0;
    #endregion

    #region statistics
        /// <summary>
        /// Counts from the last published recalculation; remainBlocks gates UseShuffle and
        /// UseHammer.
        /// </summary>
        private int remainBlocks = 0;
        private int remainMatches = 0;
    #endregion

    #region line draw
        /// <summary>
        /// Screen points of the last path found by CheckMatch with buildFoldingPoints; an empty
        /// list means a straight or very short line.
        /// </summary>
        private List<Vector2> foldingPoints = new List<Vector2>();
    #endregion

#endregion

    #region other effects
        /// <summary>
        /// Starts with null entries for three types, so lookups return null until LoadPrefabs fills
        /// them.
        /// </summary>
        private Dictionary<BlockEffectTypes, GameObject> effectPrefabs = new Dictionary<BlockEffectTypes, GameObject>{{BlockEffectTypes.Combo, null}, {BlockEffectTypes.NormalDestroy, null}, {BlockEffectTypes.ComboDestroy, null}};
        private Dictionary<string, GameObject> ingamePrefabs = new Dictionary<string, GameObject>();
        /// <summary>
        /// Normal and combo line textures chosen by combo count in MatchBlocks, plus the dot
        /// texture passed to every line.
        /// </summary>
        private Texture2D lineTexture = null;
        private Texture2D lineTextureCombo = null;
        private Texture2D lineTextureDot = null;
    #endregion
}
