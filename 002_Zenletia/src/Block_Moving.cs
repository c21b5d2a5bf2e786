/*
 * Base class for blocks that can be relocated. MoveWith moves this block and a partner to empty
 * board positions and recalculates which blocks can match. The pressed state lifts the frame.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenletia.Game;

public class Block_Moving : Block_Base {
	
	protected GameObject frame;
	
	public virtual void Move () {
		

	}
	
	#region Block functions
	public virtual void MoveWith (IBlock b2) {
		
		// Unity's overloaded == makes this == null true once the object has been destroyed.
		if (this == null || b2 == null) {
			return;
		}

		List<BlockPosition> previousPosition = new List<BlockPosition>() { this.BlockPosition, b2.BlockPosition };
		
		int loopCount = 2;
		int innerLoopCount = 0;
		int innerTotalLoop = 0;
		// There are at most two attempts: the first passes false to GetEmptyBlockPositions and the
		// second passes true. The loop stops early once RecalculateMatchable reports
		// innerLoopCount above zero, and each success passes the positions just used as the
		// previous ones.
		while (innerLoopCount <= 0 && loopCount > 0) {
			loopCount--;
			BlockPosition[] newPositions = BlockManager.instance.GetEmptyBlockPositions (loopCount <= 0, previousPosition);

			if (newPositions != null && newPositions.Length == 2) {
				BlockManager.instance.MoveBlocks (newPositions, new IBlock[]{this, b2 }, true);
				BlockManager.instance.RecalculateMatchable (ref innerTotalLoop, ref innerLoopCount);
				previousPosition.Clear ();
				previousPosition.AddRange (newPositions);
			} else {
				Zentazo.Logger.LogError ("Block_Moving:MoveWith():no empty positions!", null);
			}
		}

		BlockManager.instance.RecalculateMatchable (false);
	}
	#endregion

	/// <summary>
	/// 선택결과 애니메이션 유틸
	/// </summary>
	protected override void SelectionAnimation ()
	{
		if(pressed) 
		{
			if (frame) {
				// Pressing lifts the frame 60 units; releasing returns it to the origin.
				frame.transform.localPosition = new Vector3 (0f, 60f, 0f);
			}
		} 
		else 
		{
			if (frame) {
				frame.transform.localPosition = new Vector3 (0f, 0f, 0f);
			}

		}

		base.SelectionAnimation();
	}
}
