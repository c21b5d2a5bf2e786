/*
 * Defines the destiny block, which rolls a random outcome when it is cleared by matching and
 * spawns new block pairs on the board from that outcome. The static destinyBlockInfo table holds
 * the outcomes, and the static IngameDestinyBlockManager is created lazily by the first Initialize
 * and shared by every destiny block. It picks an outcome by a weighted roll and holds the destroy
 * effect prefab. DestroyBlock reads the roll, asks BlockManager for pairs, plays create effects,
 * signals completion, then plays a good or bad destroy effect at the block's position. The block
 * also draws four child sprites above its frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class Block_Destiny : Block_Frame,  IBlockHammer
{
    public static IngameDestinyBlockManager ingameDestinyBlockManager;
    public enum DestinyBlockType
    {
        Case1 = 0,
        Case2,
        Case3,
        Case4,
        Case5,
        Case6,
        Case7,
    }

    /// <summary>
    /// One entry of an outcome: a block type and skill, and how many times GenerateBlockPairs is
    /// called for it.
    /// </summary>
    public class DestinyChildBlockSet
    {
        public BlockTypeSkill blockTypeSkill;   // 준블록타입
        public int pairs;                       // 블록 갯수
    }
    public class DestinyBlockInfo
    {
        public string name;                                 // 디버그용 이름
        public bool isGoodBlock;                            // 좋은 블록 여부
        public float rate;                                  // 확률
        public DestinyBlockType destinyType;                // 운명 타입       
        public List<DestinyChildBlockSet> childBlockInfo;   // 블록정보
    }
    /// <summary>
    /// Weighted outcomes, split by isGoodBlock. Within each group the rates are summed in list
    /// order by GetChildBlockSet: the five bad rates add to 1.0, and so do the two good ones.
    /// </summary>
    static List<DestinyBlockInfo> destinyBlockInfo = new List<DestinyBlockInfo>
    {
        new DestinyBlockInfo
        {
            destinyType = DestinyBlockType.Case1 , isGoodBlock = false , rate = 0.30f , name = "b1" ,
            childBlockInfo = new List<DestinyChildBlockSet>()
            {
                new DestinyChildBlockSet()
                {
                    blockTypeSkill = new BlockTypeSkill() { type = BlockType.Normal, skillType = BlockSkillType.None } , pairs = 3
                }
            }
        },
        new DestinyBlockInfo
        {
            destinyType = DestinyBlockType.Case2 , isGoodBlock = false , rate = 0.20f , name = "b2" ,
            childBlockInfo = new List<DestinyChildBlockSet>()
            {
                new DestinyChildBlockSet()
                {
                    blockTypeSkill = new BlockTypeSkill() { type = BlockType.Normal, skillType = BlockSkillType.None } , pairs = 2
                },
                new DestinyChildBlockSet()
                {
                    blockTypeSkill = new BlockTypeSkill() { type = BlockType.Blink, skillType = BlockSkillType.None } , pairs = 1
                }
            }
        },
        new DestinyBlockInfo
        {
            destinyType = DestinyBlockType.Case3 , isGoodBlock = false , rate = 0.20f , name = "b3" ,
            childBlockInfo = new List<DestinyChildBlockSet>()
            {
                new DestinyChildBlockSet()
                {
                    blockTypeSkill = new BlockTypeSkill() { type = BlockType.Normal, skillType = BlockSkillType.None } , pairs = 2
                },
                new DestinyChildBlockSet()
                {
                    blockTypeSkill = new BlockTypeSkill() { type = BlockType.Question, skillType = BlockSkillType.None } , pairs = 1
                }
            }
        },
        new DestinyBlockInfo
        {
            destinyType = DestinyBlockType.Case4 , isGoodBlock = false , rate = 0.15f , name = "b4" ,
            childBlockInfo = new List<DestinyChildBlockSet>()
            {
                new DestinyChildBlockSet()
                {
                    blockTypeSkill = new BlockTypeSkill() { type = BlockType.Normal, skillType = BlockSkillType.None } , pairs = 1
                },
                new DestinyChildBlockSet()
                {
                    blockTypeSkill = new BlockTypeSkill() { type = BlockType.Blink, skillType = BlockSkillType.None }, pairs = 2
                }
            }
        },
        new DestinyBlockInfo
        {
            destinyType = DestinyBlockType.Case5 , isGoodBlock = false , rate = 0.15f , name = "b5" ,
            childBlockInfo = new List<DestinyChildBlockSet>()
            {
                new DestinyChildBlockSet()
                {
                    blockTypeSkill = new BlockTypeSkill() { type = BlockType.Normal, skillType = BlockSkillType.None } , pairs = 1
                },
                new DestinyChildBlockSet()
                {
                    blockTypeSkill = new BlockTypeSkill() { type = BlockType.Question, skillType = BlockSkillType.None }, pairs = 2
                }
            }
        },
        new DestinyBlockInfo
        {
            destinyType = DestinyBlockType.Case6 , isGoodBlock = true , rate = 0.50f , name = "g1" ,
            childBlockInfo = new List<DestinyChildBlockSet>()
            {
                new DestinyChildBlockSet()
                {
                    blockTypeSkill =  new BlockTypeSkill() { type = BlockType.ItemBlock, skillType = BlockSkillType.TimeExpand, skillValue = 1.0f } , pairs = 1
                }
            }
        },
        new DestinyBlockInfo
        {
            destinyType = DestinyBlockType.Case7 , isGoodBlock = true , rate = 0.50f , name = "g2" ,
            childBlockInfo = new List<DestinyChildBlockSet>()
            {
                new DestinyChildBlockSet()
                {
                    blockTypeSkill =  new BlockTypeSkill() { type = BlockType.ItemBlock, skillType = BlockSkillType.Hint } , pairs = 1
                }
            }
        }
    };



    /// <summary>
    /// Holds what all destiny blocks share: the destroy effect prefab, loaded once in the
    /// constructor, and the outcome roll.
    /// </summary>
    public class IngameDestinyBlockManager
    {
        public GameObject DestroyEffectPrefab;

        public IngameDestinyBlockManager()
        {
            DestroyEffectPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "BlockDestinyDestroyEffect");
        }

        /// <summary>
        /// Rolls in two stages. The first roll picks the group, and a value of 0.7 or more (about
        /// 30%) means good. The second roll walks the group's cumulative rates. For example, with a
        /// bad group and a roll of 0.45, the bounds are 0.30 (no) and then 0.50 (yes), so b2 is
        /// chosen. isGood is written only when an entry matches.
        /// </summary>
        public List<DestinyChildBlockSet> GetChildBlockSet(ref bool isGood)
        {
            bool good = UnityEngine.Random.Range(0f, 1f) >= 0.7f;
            var range = 0.0f;
            var rand = UnityEngine.Random.Range(0f, 1f);

            var rate = destinyBlockInfo.FindAll((i) => { return i.isGoodBlock == good; });
            foreach (var r in rate)
            {
                range = range + r.rate;

                if (rand <= range)
                {
                    Zentazo.Logger.LogWarning(r.name);
                    isGood = r.isGoodBlock;
                    return r.childBlockInfo;
                }
            }

            // Reached when no cumulative bound reaches rand, such as when float rounding leaves
            // the sum a little under a roll of 1.0. The group's first entry is returned instead.
            if( rate.Count > 0 )
                return rate[0].childBlockInfo;

            return null;
        }
    }

    SpriteRenderer[] spriteRenderers;
    SpriteMask spriteMask;

    /// <summary>
    /// Set on the first DestroyBlock call, so later calls return false and spawn nothing more.
    /// </summary>
    bool destroyedAlready;

    /// <summary>
    /// Board-relative machine index, and IsSame matches on it. It is set in SetMachineSprite from
    /// blockNo minus the type's start number.
    /// </summary>
    protected int shapeNo = 1;

    public override void Initialize(Camera mainCamera, BlockType blockType, int blockNo, BlockPosition position)
    {
        base.Initialize(mainCamera, blockType, blockNo, position);

        int offset = BlockRange.GetBlockStartNo(blockType);
        SetMachineSprite(offset);

        // Created lazily once and kept in a static, so every destiny block shares the same effect
        // prefab.
        if( ingameDestinyBlockManager == null )
            ingameDestinyBlockManager = new IngameDestinyBlockManager();
    }

    protected override void GetObjectReference()
    {
        base.GetObjectReference();

        spriteMask = transform.FindChild("frame/mask").GetComponent<SpriteMask>();

        // The array order sets the draw order: SetDepth gives clover, skull, light, glass rising
        // sorting orders in that sequence.
        spriteRenderers = new SpriteRenderer[4] { 

            transform.FindChild("frame/mask/clover").GetComponent<SpriteRenderer>() ,
            transform.FindChild("frame/mask/skull").GetComponent<SpriteRenderer>() ,
            transform.FindChild("frame/light").GetComponent<SpriteRenderer>() ,
            transform.FindChild("frame/glass").GetComponent<SpriteRenderer>() ,
        };
    }

    void SetMachineSprite(int offset)
    {
        shapeNo = blockNo - offset;

        // The machine sprite index is clamped to 1 or 2. A shapeNo of 0 gives "_01", and a shapeNo
        // of 1 or more gives "_02".
        string spriteName = string.Format("spblock18_machine_0{0}", Mathf.Clamp(shapeNo + 1, 1, 2));

        frameSprite = UnitySpriteColleciton.GetSprite(spriteName);
        // Base Initialize has already set isFlipped, so the frame is swapped right away only when
        // the block is face up.
        if (!isFlipped)
            OnChangeFrameSprite((int)AnimationOfflineSprite.ShowFront);
    }

    protected override void SetDepth(int baseDepth)
    {
        base.SetDepth(baseDepth);

        // The children stack just above the frame, which sits at baseDepth. For a baseDepth of 10
        // they get 11, 12, 13 and 14.
        foreach (SpriteRenderer spriteRenderer in spriteRenderers)
        {
            spriteRenderer.sortingOrder = ++baseDepth;
        }

    }

    protected override void SetSortingLayer(string name)
    {
        base.SetSortingLayer(name);

        foreach (SpriteRenderer spriteRenderer in spriteRenderers)
        {
            spriteRenderer.sortingLayerName = name;
        }
    }

    public override void OnChangeFrameSprite(int i)
    {
        base.OnChangeFrameSprite(i);

        foreach (SpriteRenderer renderer in spriteRenderers)
        {
            // The machine parts are shown only while a front face is displayed, and are hidden for
            // back and mid-flip frames.
            renderer.gameObject.SetActive(i == (int)AnimationOfflineSprite.ShowFront || i == (int)AnimationOfflineSprite.HideFront);
        }
    }

    public override bool IsSame(IBlock other)
    {
        return other != null
            && other is Block_Destiny
            && shapeNo == ((Block_Destiny)other).shapeNo;
    }

    public override bool DestroyBlock(GameObject effectPrefab, IBlock[] blocks)
    {
        if (destroyedAlready)
            return false;
        // The flag is set before any spawning, so a reentrant call during pair generation is
        // rejected.
        destroyedAlready = true;

        // The caller's effect is discarded, and the base always gets null, because this block
        // plays its own destroy effect below.
        effectPrefab = null;

        // 도전 버튼으로 없엔 경우는 연쇄에서 제외함.
        if (killedWithBlock != null)
        {
            bool isGood = false;
            // Cleared first so the roll and spawn run only once for this kill.
            killedWithBlock = null;

            // 블록 생성
            var childSet = ingameDestinyBlockManager.GetChildBlockSet(ref isGood);
            if (childSet != null)
            { 
                // Each set calls GenerateBlockPairs pairs times. For example, Case2 makes two
                // Normal calls and one Blink call, and every block returned gets a create effect
                // tinted by isGood.
                foreach (var set in childSet)
                {
                    for (int i = 0; i < set.pairs; i++)
                    {
                        var pairBlock = SingletonGameobject<BlockManager>.instance.GenerateBlockPairs(set.blockTypeSkill);
                        if (pairBlock != null)
                        {
                            foreach (var p in pairBlock )
                            {
                                IBlockCreateEffect effect = BlockDestinyCreateEffect.GetInstance(p, isGood);
                                p.ShowWithEffect(effect, true);
                            }
                        }
                    }
                }
                // Called once after all pairs are generated, and only when an outcome list was
                // found.
                SingletonGameobject<BlockManager>.instance.BlockCreateComplete(true);
            }

            // 이펙트 출력
            var prefab = ingameDestinyBlockManager.DestroyEffectPrefab;
            if (prefab != null)
            {
                GameObject gameObject = NGUITools.AddChild(SingletonGameobject<BlockManager>.instance.Floor, prefab);
                if (gameObject)
                {
                    gameObject.transform.position = Position;
                    var effectobj = gameObject.GetComponent<BlockDestinyDestroyEffect>();
                    // Uses the same isGood as the spawned blocks, so the destroy animation matches
                    // the outcome. A skipped spawn leaves it false.
                    effectobj.ShowAnimation(isGood);
                }
            }
        }

        return base.DestroyBlock(null, blocks);
    }

    public bool CanDestroyByHammer()
    {
        // True only when BlockManager.Any, searching for a block that is not Block_Destiny,
        // returns null.
        return SingletonGameobject<BlockManager>.instance.Any((b) => { return !(b is Block_Destiny); }) == null;
    }
}
