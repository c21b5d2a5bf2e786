/*
 * A normal block whose face is hidden under a cover sprite. The cover shows only on frame sprites
 * 1 and 9 and hides while the block is selected or flipped. ForceShowBlock can override it and
 * keep the face visible. The block can always be shuffled.
 */
using UnityEngine;

/**
 * 특수블록 문제(물음표) 블록
 */ 
public class Block_Question : Block_Normal {
    private SpriteRenderer cover;
	/// <summary>
	/// When true, the cover stays hidden regardless of frame or selection state.
	/// </summary>
	private bool forceUncover = false;

	public Block_Question ()
	{
	}

	protected override void GetObjectReference () {
		base.GetObjectReference();
		cover = transform.FindChild("frame/cover").GetComponent<SpriteRenderer>();
	}

	protected override void SetDepth (int baseDepth) {
		base.SetDepth (baseDepth);
		// Keeps the cover drawn above the block's face.
		cover.sortingOrder = baseDepth + 2;
	}

	public override void OnChangeFrameSprite (int i) {
		base.OnChangeFrameSprite(i);
		cover.gameObject.SetActive((i == 1 || i == 9) && !forceUncover);
	}

	protected override void SetSortingLayer (string name) {
		base.SetSortingLayer (name);
		cover.sortingLayerName = name;
	}

	protected override void SelectionAnimation () {
		base.SelectionAnimation ();
		// Runs after the base animation so the cover follows the new selection state.
		cover.gameObject.SetActive(!IsSelected && !isFlipped && !forceUncover);
	}

	public void ForceShowBlock (bool show)
	{
		forceUncover = show;
		// Reapplies visibility with frame index 1 so the new setting takes effect immediately.
		OnChangeFrameSprite (1);
	}

	#region IBlockShuffle implementation

	public override bool ShuffleAvailable ()
	{
		return true;
	}

	#endregion
}
