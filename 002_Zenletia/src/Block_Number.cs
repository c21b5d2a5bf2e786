/*
 * Implements numbered blocks that must be cleared in order. A static manager shared by all of them
 * tracks the current number. Only blocks whose shape number is at or below that number are
 * pressable, matchable and hammerable. Killing a block moves the current number past its shape and
 * switches every registered block between the active and inactive sprite.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 블럭_번호
/// </summary>
public class Block_Number : Block_Frame, IBlockHammer {
	
	protected bool myTurn;
	protected int shapeNo = 1;
	
	public override void Initialize (Camera mainCamera, BlockType blockType, int blockNo, BlockPosition position) {
		base.Initialize (mainCamera, blockType, blockNo, position);
		
		int sno = BlockRange.GetBlockStartNo (blockType);
		shapeNo = blockNo - sno;
		
		// The first block creates the static manager. Every Add resets the current number to 0, so
		// adding a block restarts the sequence.
		if (ingameNumberBlockManager == null) {
			ingameNumberBlockManager = new Block_Number.IngameNumberBlockManager();
		} 
		ingameNumberBlockManager.Add(this);
		
		SetNextNumber (ingameNumberBlockManager.CurrentNumber);
	}
	
	public void SetNextNumber (int i){
		// With current number 2, shapes 0..2 are on turn and shape 3 shows the inactive sprite.
		myTurn = shapeNo <= i;
		SetNumberSprite (myTurn);
	}

	private void SetNumberSprite (bool myTurn) {
		// The sprite index is shapeNo+1 clamped to 1..9, with an _Inactive suffix when the block
		// is not on turn.
		string name = string.Format ("s_block_number_{0}{1}", Mathf.Clamp (shapeNo + 1, 1, 9), myTurn ? string.Empty : "_Inactive");
		frameSprite = UnitySpriteColleciton.GetSprite (name);
		if (frameSprite == null) {
			Zentazo.Logger.LogWarning (name, null);
		}
		if (!isFlipped) {
			OnChangeFrameSprite (9);
		}
	}
	
	public override bool IsPressable {
		get {
			return myTurn && base.IsPressable;
		}
	}
	
	public override bool IsSame (IBlock other) {
		// A match also requires this block to be on turn; the other block's turn is not checked
		// here.
		return other != null && other is Block_Number && shapeNo == (other as Block_Number).shapeNo && myTurn;
	}
	
	public override void Kill(BlockKilledBy by, IBlock pairBlock) {
		base.Kill (by, pairBlock);
		ingameNumberBlockManager.ClearNumber(shapeNo);
	}

	public override bool DestroyBlock (GameObject effectPrefab, IBlock[] blocks) {
		return base.DestroyBlock (effectPrefab, blocks);
	}

	public bool CanDestroyByHammer () {
		return IsPressable;
	}
	
	public static IngameNumberBlockManager ingameNumberBlockManager;
	
	public class IngameNumberBlockManager {
		private const string tag = "NumberBlock";
		
		List<Block_Number> blockList = new List<Block_Number>();
		int currentNumber = 0;
		
		public int CurrentNumber {
			get {
				return currentNumber;
			}
		}
		
		public void ClearNumber (int i) {
			// The current number only grows: killing shape 3 when it is 1 makes it 4, and then
			// killing shape 0 leaves it at 4.
			if( i >= currentNumber ) currentNumber = i + 1;
			blockList.RemoveAll(delegate(Block_Number b) { 
				// Drops entries whose Unity objects have been destroyed, which convert to false,
				// before the remaining blocks are refreshed.
				return ! (b);
			});
			foreach (Block_Number b in blockList) {
				b.SetNextNumber( currentNumber );
			}
		}
		
		public void Add (Block_Number b) {
			blockList.Add( b );
			currentNumber = 0;
		}
	}

}
