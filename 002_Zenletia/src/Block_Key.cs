/*
 * Implements a block that is either a key or a lock, depending on blockType. Key blocks can be
 * pressed and matched with keys of the same shape number. Lock blocks always report dead and
 * cannot be pressed. When a key is killed together with a pair block, every lock on the board with
 * the same shape number is removed and a padlock sound plays. The shape number is blockNo minus
 * the start number of its type, and it also picks the sprite.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 블럭_열쇠
/// </summary>
public class Block_Key : Block_Frame, IBlockHammer {
	protected bool myTurn;
	protected int shapeNo = 1;

	public override void Initialize (Camera mainCamera, BlockType blockType, int blockNo, BlockPosition position) {
		base.Initialize (mainCamera, blockType, blockNo, position);

		// shapeNo is the offset of blockNo inside its type's range: if the range starts at 40 and
		// blockNo is 41, shapeNo is 1.
		int sno = BlockRange.GetBlockStartNo (blockType);
		shapeNo = blockNo - sno;

		SetSprite ();
	}

	private void SetSprite () {
		// The sprite name uses "key" or "lock" plus shapeNo+1 clamped to 1..3, so shapeNo 1 gives
		// s_block_key_2 and any shapeNo above 2 reuses the third sprite.
		string name = string.Format ("s_block_{0}_{1}", blockType == BlockType.Key ? "key" : "lock", Mathf.Clamp (shapeNo + 1, 1, 3));
		frameSprite = UnitySpriteColleciton.GetSprite (name);
		if (frameSprite == null) {
			Zentazo.Logger.LogWarning (name, null);
		}
		if (!isFlipped) {
			OnChangeFrameSprite (9);
		}
	}
	
	public override void Kill (BlockKilledBy killedBy, IBlock pairBlock) {
		base.Kill (killedBy, pairBlock);
		
		// Locks are cleared only when the kill came with a pair block and this block is a key;
		// killing a lock does nothing extra here.
		if (pairBlock != null && blockType == BlockType.Key) {
			List<Block_Key> lockList = new List<Block_Key> ();
			// Matching locks are gathered during the traversal and removed afterwards in a single
			// RemoveBlocks call.
			SingletonGameobject<BlockManager>.instance.ForEachBlocks ((IBlock b) => {
				
				if (b is Block_Key && b.BlockType == BlockType.Lock && (b as Block_Key).shapeNo == shapeNo) {
					lockList.Add (b as Block_Key);
				}
			});
			if (lockList.Count > 0) {
				SingletonGameobject<BlockManager>.instance.RemoveBlocks (true, lockList.ToArray ());
			}
			AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound ("se_padlock_clear");
			
		}
	}

	/// <summary>
	/// 자신이 달려있을때는 죽음으로 처리
	/// </summary>
	/// <value><c>true</c> if this instance is dead; otherwise, <c>false</c>.</value>
	public override bool IsDead {
		// Because of this, a lock counts as dead even while isDead is still false.
		get { return isDead || blockType == BlockType.Lock; }
	}

	public override bool IsPressable {
		get {
			return base.IsPressable && blockType == BlockType.Key;
		}
	}

	/// <summary>
	/// 같은 블럭이 무엇인가
	/// </summary>
	/// <returns><c>true</c>, if it was same, <c>false</c> otherwise.</returns>
	/// <param name="other">Other.</param>
	public override bool IsSame (IBlock other) {
		// Only two keys with the same shapeNo match; a lock never matches anything, not even
		// another lock.
		return other != null && other is Block_Key && blockType == BlockType.Key && (other as Block_Key).blockType == BlockType.Key && shapeNo == (other as Block_Key).shapeNo;
	}

	/// <summary>
	/// 망치사용 가능여부
	/// </summary>
	/// <returns><c>true</c>, if destroy by hammer was caned, <c>false</c> otherwise.</returns>
	public bool CanDestroyByHammer () {
		// The hammer is allowed only when Any finds no block that is not a Block_Key, that is,
		// when every block on the board is a key or a lock.
		IBlock b = BlockManager.instance.Any (delegate (IBlock t) {
			return !(t is Block_Key);
		});

		return b == null;
	}
}
