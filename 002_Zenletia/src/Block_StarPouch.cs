/*
 * A frame block drawn with the star pack sprite. It can be shuffled and hammered. When destroyed,
 * it detaches its frame onto the Popup layer, scales it up and fades it out, and then hands off to
 * the base destruction.
 */
using UnityEngine;

public class Block_StarPouch : Block_Frame, IBlockShuffle, IBlockHammer {

	/// <summary>
	/// Guards DestroyBlock so the fly-out and sound run only on the first call.
	/// </summary>
	bool destroyedAlready = false;

	public Block_StarPouch () {}

	/**
	 * 초기화
	 */ 
	public override void Initialize(Camera mainCamera, BlockType blockType, int blockNo, BlockPosition position) {
		base.Initialize(mainCamera, blockType, blockNo, position);
		SetPouchSprite ();
	}

	void SetPouchSprite() {
		frameSprite = UnitySpriteColleciton.GetSprite ("s_block_starpack");
		if (!isFlipped) {
			// Switches to the front-facing frame only when the block isn't flipped.
			this.OnChangeFrameSprite (9);
		}
	}

	public override bool DestroyBlock(GameObject effectPrefab, IBlock[] blocks) {
		if(destroyedAlready) return false;
		destroyedAlready = true;

		if (killedWithBlock != null) {
			// A special icon is added only when another block killed this one.
			SingletonGameobject<BoardController>.instance.AddSpecialIcon (this);
		}

		frame.GetComponent<Renderer>().sortingLayerName = "Popup";
		// Moves the frame to the parent so its animation keeps running after this block is
		// destroyed.
		frame.gameObject.transform.parent = transform.parent;
		// Over one second the frame grows to twice its size and fades to transparent;
		// SelfDestroyObject then cleans up the detached frame.
		TweenScale scaleTw = TweenScale.Begin(frame.gameObject, 1, new Vector3(2, 2, 1));
		scaleTw.method = UITweener.Method.EaseIn;
		TweenAlpha alphaTw = TweenAlpha.Begin(frame.gameObject, 1, 0);
		alphaTw.method = UITweener.Method.EaseIn;
		frame.gameObject.AddComponent<SelfDestroyObject>();
		AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound ("se_friends_mission");

		return base.DestroyBlock (effectPrefab, blocks);
	}
	#region IBlockShuffle implementation

	public bool ShuffleAvailable ()
	{
		return true;
	}

	#endregion

	#region IBlockHammer implementation

	public bool CanDestroyByHammer ()
	{
		return true;
	}

	#endregion
}
