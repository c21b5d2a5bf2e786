/*
 * A do-nothing IBlock that stands in for an empty board cell. It always reports itself as
 * invisible, dead and not pressable, and IsSame is always false, so it never matches or takes
 * input. Its methods ignore their arguments. Its positional properties, Shape, Depth, Skill and
 * SkillValue are plain auto-properties that just store what is assigned, and it has no GameObject.
 */
using Zenletia.Game;
using UnityEngine;

public class Block_Invisible : IBlock
{
    public bool IsPressable { get { return false; } }
    public bool IsInvisible { get { return true; } }
    public bool IsDead { get { return true; }}
    public bool IsSame(IBlock other) { return false; }

    public void Initialize(Camera mainCamera, BlockType blockType, int blockNo, BlockPosition position) { }

    public int BlockNo
    {
        // -1 marks this as no real block number.
        get { return -1; }
    }
    public bool NeedShape
    {
        get { return false; }
    }
    public BlockGroupData.BlockShapeData Shape
    {
        get;
        set;
    }
    public BlockType BlockType
    {
        get { return BlockType.Invisible; }
    }

    public BlockPosition BlockPosition { get; set; }
    public int Depth { get; set; }

    public void SetGameObjectName(string name)
    {
        
    }

    /// <summary>
    /// Null because there is no scene object, so callers must not reach into its GameObject.
    /// </summary>
    public GameObject GameObject { get { return null; } }
    public Vector3 Position { get; set; }
    public Vector3 LocalPosition { get; set; }

    public void DestroyGameobject()
    {
        
    }

    public bool IsSelected
    {
        get { return false; }
    }
    public bool IsSelectedBy(int fingerId)
    {
        return false;
    }

    public bool IsPressed
    {
        get { return false; }
    }

    public void Kill(BlockKilledBy by, IBlock pairBlock = null)
    {
        
    }
    public BlockKilledBy BlockKilledBy
    {
        get { return BlockKilledBy.Unknown; }
    }
    public IBlock KilledWith { get { return null; } }

    public float DistanceFrom(Vector3 from)
    {
        return 0f;
    }

    public void PressBlock(bool pressed, int fingerId)
    {

    }

    public void DeselectBlock()
    {

    }

    public void ClearMatchableBlocks()
    {

    }

    public void AddMatchableBlocks(System.Collections.Generic.IEnumerable<IBlock> collection)
    {

    }

    public bool IsDrawable(IBlock other)
    {
        return false;
    }

    public System.Collections.Generic.List<IBlock> MatchableBlocks
    {
        // Null, not an empty list, so code reading this has to handle null.
        get { return null; }
    }

    public BlockSelectionBox BlockSelectionBox
    {
        get;
        set;
    }

    public void Flip(bool forward, float wait, System.Action<IBlock> onCompleteFlipAction = null)
    {

    }

    public void Rolling()
    {

    }

    public void Fade(bool fadeIn)
    {

    }

    public void SetGray(bool gray, float duration = 0f)
    {

    }

    public bool DestroyBlock(GameObject effectPrefab, IBlock[] blocks)
    {
        // Reports success right away, since there is nothing to tear down.
        return true;
    }

    public void MoveTo(Vector2 position, BlockPosition blockPosition, bool spring)
    {

    }

    public void ShowWithEffect(IBlockCreateEffect effect, bool showImmediately=true)
    {

    }

    public bool ShowReservedEffect()
    {
        return false;
    }

    public BlockSkillType Skill { get; set; }
    public float SkillValue { get; set; }

    public virtual void Shake()
    {

    }
}
