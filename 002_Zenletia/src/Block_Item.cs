/*
 * Defines an item block: a normal block whose look and destroy effect come from its skill. Setting
 * Skill picks a shape sprite and a frame sprite from lookup tables. The frame table depends on
 * whether the block was made by a friend (the default) or by treasure. Item blocks always allow
 * shuffle and hammer use. Two items match only when both their skill and their origin agree.
 */
using System.Collections.Generic;
using UnityEngine;


public class Block_Item : Block_Normal ,  IBlockShuffle, IBlockHammer
{
    private bool createByFriend;

    private Dictionary<BlockSkillType, string> frameName;

    private Dictionary<BlockSkillType, string> shapeName;

    private Dictionary<BlockSkillType, string> frameNameByTreasure;

    _2dxFX_Shiny_Reflect _effect;

    /// <summary>
    /// createByFriend starts true, so frameName is used unless the flag is cleared before Skill is
    /// assigned.
    /// </summary>
    public Block_Item()
    {
        createByFriend = true;

        frameName = new Dictionary<BlockSkillType, string>()
        {
            {BlockSkillType.BonusCoin, "s_block_friends_02"},
            {BlockSkillType.BonusHeart, "s_block_add_heart"},
            {BlockSkillType.BonusScore, "s_block_friends_03"},
            {BlockSkillType.TimeExpand, "s_block_friends_01"},
            {BlockSkillType.StunBoss, "s_block_lightning"},
            {BlockSkillType.Hammer, "s_block_item"},
            {BlockSkillType.Hint, "s_block_item"},
            {BlockSkillType.Missile, "s_block_item"},
            {BlockSkillType.Shuffle, "s_block_item"},
            {BlockSkillType.ConworldWaterJet, "s_block_conworld_01"},
            {BlockSkillType.ConworldMakeGlow, "s_block_conworld_02"},
        };

        shapeName = new Dictionary<BlockSkillType, string>()
        {
            {BlockSkillType.BonusCoin, "s_block_friends_con"},
            {BlockSkillType.BonusScore, "s_block_score_01"},
            {BlockSkillType.TimeExpand, "s_block_friends_time"},
            {BlockSkillType.BonusHeart, "s_block_item_01"},
            {BlockSkillType.Hammer, "s_block_item_02"},
            {BlockSkillType.Hint, "s_block_item_03"},
            {BlockSkillType.Shuffle, "s_block_item_04"},
            {BlockSkillType.Missile, "s_block_item_05"},
        };

        frameNameByTreasure = new Dictionary<BlockSkillType, string>()
        {
            {BlockSkillType.BonusCoin, "s_block_add_gold_02"},
            {BlockSkillType.BonusHeart, "s_block_add_heart"},
            {BlockSkillType.BonusScore, "s_block_add_score_02"},
            {BlockSkillType.StunBoss, "s_block_lightning"},
            {BlockSkillType.Hammer, "s_block_item"},
            {BlockSkillType.Hint, "s_block_item"},
            {BlockSkillType.Missile, "s_block_item"},
            {BlockSkillType.Shuffle, "s_block_item"},
            {BlockSkillType.TimeExpand, "s_block_item"},
        };
    }

    // 블럭 친구에 의해 생성?
    public bool CreateByFriend
    {
        get { return createByFriend; }
        set { createByFriend = value; } 
    }

    /// <summary>
    /// The sprites are rebuilt only here. Set CreateByFriend before Skill, because changing the
    /// flag later does not refresh the frame.
    /// </summary>
    public override BlockSkillType Skill
    {
        get
        {
            return base.Skill;
        }
        set
        {
            base.Skill = value;

            SetShapeSprite();
            SetFrameSprite();
        }
    }

    protected override void GetObjectReference()
    {
        base.GetObjectReference();
        _effect = this.frame.GetComponent<_2dxFX_Shiny_Reflect>();
    }

    public override void OnChangeFrameSprite(int i)
    {
        // The shiny reflection runs only while the block shows its front face.
        if (_effect)
            _effect.enabled = i == (int)AnimationOfflineSprite.ShowFront;
        base.OnChangeFrameSprite(i);
    }

    public override bool IsSame(IBlock other)
    {
        return other != null
            && other is Block_Item
            && Skill == other.Skill
            && CreateByFriend == ((Block_Item)other).CreateByFriend;
    }

    void SetShapeSprite()
    {
        // Skills missing from shapeName, such as StunBoss or the Conworld skills, leave the shape
        // empty.
        shapeSprite = shapeName.ContainsKey(Skill) ? UnitySpriteColleciton.GetSprite(shapeName[Skill]) : null;
        shape.sprite = shapeSprite;
    }

    void SetFrameSprite()
    {
        // The origin flag chooses the table. For example, ConworldWaterJet is in frameName but not
        // in frameNameByTreasure, so a treasure-made water jet block takes the else branch.
        var table = createByFriend ? frameName : frameNameByTreasure;

        if (table.ContainsKey(Skill))
        {
            frameSprite = UnitySpriteColleciton.GetSprite(table[Skill]);
            if (frameSprite == null)
            {
                Zentazo.Logger.LogError("no skill sprite");
            }
            if (!isFlipped)
                OnChangeFrameSprite(9);
        }
        else
        {
            // A skill with no frame in the chosen table logs an error and destroys the block right
            // away, inside the Skill setter.
            Zentazo.Logger.LogError("no skill sprite");
            DestroyBlock(null, null);
        }
    }

    public override bool DestroyBlock(GameObject effectPrefab, IBlock[] blocks)
    {
        // The two Conworld skills replace the caller's effect with their own prefab from the asset
        // bundle. All other skills pass the caller's effect through unchanged.
        switch (Skill)
        {
            case BlockSkillType.ConworldWaterJet:
                effectPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "BlockWaterjetDestroyEffect");
                break;
            case BlockSkillType.ConworldMakeGlow:
                effectPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "BlockGoldPouchDestroyEffect");
                break;
            default:
                break;
        }

		return base.DestroyBlock(effectPrefab, blocks);
    }

    public override bool NeedShape
    {
        get { return false; }
    }

    public override bool ShuffleAvailable()
    {
        // 아이템은 활성화 가능
        return true;
    }

    public bool CanDestroyByHammer()
    {
        return true;
    }
}
