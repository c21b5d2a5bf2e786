/*
 * A contract for one block on the board. Initialize sets it up with a camera, a type, a number and
 * a grid position, and each block is backed by a Unity GameObject. The block is pressed and
 * selected per finger id, keeps a list of matchable blocks, and is killed with a recorded cause
 * and an optional partner. It also covers visual actions, such as shake, flip, rolling, fade, gray
 * and moving to a new grid slot, and it carries a skill with a float value.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using Zenletia;
using Zenletia.Game;
using UnityEngine;

public interface IBlock {

    void Initialize(Camera mainCamera, BlockType blockType, int blockNo, BlockPosition position);

    int BlockNo { get; }

    bool NeedShape { get; }

    BlockGroupData.BlockShapeData Shape { get; set; }

    BlockType BlockType { get; }

    BlockPosition BlockPosition { get; set; }

    int Depth { get; set; }

    void SetGameObjectName(string name);

    GameObject GameObject { get; }

    Vector3 Position { get; set; }

    Vector3 LocalPosition { get; set; }

    void DestroyGameobject();

    void Shake();

    bool IsSelected { get; }

    bool IsSelectedBy(int fingerId);

    bool IsPressed { get; }

    /// <summary>
    /// pairBlock is marked CanBeNull and defaults to null, so a block can be killed without a
    /// partner.
    /// </summary>
    void Kill(BlockKilledBy killedBy, [CanBeNull] IBlock pairBlock = null);

    IBlock KilledWith { get; }

    bool IsDead { get; }

    bool IsPressable { get; }

    bool IsInvisible { get; }

    BlockKilledBy BlockKilledBy { get; }

    float DistanceFrom(Vector3 from);

    void PressBlock(bool pressed, int fingerId);

    void DeselectBlock();

    void ClearMatchableBlocks();

    void AddMatchableBlocks(IEnumerable<IBlock> collection);

    bool IsDrawable(IBlock other);

    List<IBlock> MatchableBlocks { get; }

    BlockSelectionBox BlockSelectionBox { get; set; }

    /// <summary>
    /// The completion callback is optional, takes an IBlock and defaults to null.
    /// </summary>
    void Flip(bool forward, float wait, Action<IBlock> onCompleteFlipAction = null);

    void Rolling();

    void Fade(bool fadeIn);

    void SetGray(bool gray, float duration = 0.0f);

    bool DestroyBlock(GameObject effectPrefab, IBlock[] blocks);

    bool IsSame(IBlock other);

    void MoveTo(Vector2 position, BlockPosition blockPosition, bool spring);

    void ShowWithEffect(IBlockCreateEffect effect, bool showImmediately = true);

    bool ShowReservedEffect();

    BlockSkillType Skill { get; set; }
    float SkillValue { get; set; }

}
