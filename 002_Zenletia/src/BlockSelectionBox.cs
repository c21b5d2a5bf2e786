/*
 * Shows an animated frame over one block at a time, switching between two sprites every 0.1
 * seconds. Initialize must run first to find the child objects and load the sprites; CoverBlock
 * then moves the frame onto a block and links the block back to it, and Hide removes that link.
 * While a combo is active the alt frames play. A timer set to the remaining combo time then
 * switches back to the normal frames with a transition effect and a sound.
 */
using UnityEngine;

public class BlockSelectionBox : MonoBehaviour
{	
	protected PlayTweenOnEnable playTweenOnEnable;
	
	protected SpriteRenderer spriteRenderer;
	protected GameObject transition;
	protected Sprite[] sprites;
	protected Sprite[] spritesAlt;
	
	protected int spritesIndex = 0;
	protected float time = 0;
	protected float delay = 0.1f;
	
	private bool useAlt = false;
	
	private bool isEnabled = false;
	
	IBlock blockCovered = null;
	
	public virtual void Initialize()
	{
		gameObject.SetActive(false);

		SetSprites();

		isEnabled = true;
	}


	protected virtual void SetSprites()
	{
		playTweenOnEnable = transform.GetComponent<PlayTweenOnEnable>();
		// Needs children named "transition" and "sprite"; if either is missing, the chained call
		// throws.
		transition = transform.FindChild("transition").gameObject;
		transition.SetActive(false);
		spriteRenderer = transform.FindChild("sprite").GetComponent<SpriteRenderer>();
		sprites = new Sprite[] {
			UnitySpriteColleciton.GetSprite("hint_frame_01"),
			UnitySpriteColleciton.GetSprite("hint_frame_02"),
		};

		spritesAlt = new Sprite[] {
			UnitySpriteColleciton.GetSprite("block_select_01"),
			UnitySpriteColleciton.GetSprite("block_select_02"),
		};

	}
	
	void Update()
	{
		if(isEnabled && Time.time > time)
		{
			Sprite[] s = useAlt ? spritesAlt : sprites;
			spriteRenderer.sprite = s[spritesIndex];
			// The index wraps by the length of the set in use, so with two sprites the frames go
			// 0, 1, 0, 1.
			spritesIndex = (spritesIndex + 1) % s.Length;
			
			time = Time.time + delay;
		}
	}
	
	public void CoverBlock(IBlock block)
	{
		// Cancels any transition still scheduled from the previous block so it cannot fire on this
		// one.
		HideTransition();
		
		blockCovered = block;
		block.BlockSelectionBox = this;
		
		transform.position = block.Position;
		gameObject.SetActive(true);
		
		if(playTweenOnEnable)
		{
			playTweenOnEnable.PlayTweeners();
		}
		
		// A current combo of 1 or more selects the alt frames.
		SetUseAlt(SingletonGameobject<BoardController>.instance.IngameCombo.CurrentCombo >= 1);
		
		isEnabled = true;
	}
	public void Hide()
	{
		if(blockCovered != null)
		{
			blockCovered.BlockSelectionBox = null;
			blockCovered = null;
		}
		
		HideTransition();
		
		gameObject.SetActive(false);
		
		isEnabled = false;
	}
	
	protected virtual void SetUseAlt(bool b)
	{
		useAlt = b;
		
		if(useAlt)
		{
			float time = SingletonGameobject<BoardController>.instance.IngameCombo.RemainComboTime;
			// With 0.01 seconds or less left, the combo counts as over and the normal frames are
			// used at once.
			if(time > 0.01f)
			{
				Invoke("DoTransition", SingletonGameobject<BoardController>.instance.IngameCombo.RemainComboTime);
			}
			else
			{
				useAlt = false;
			}
		}
	}
	
	protected virtual void DoTransition()
	{		
		if(useAlt)
		{
			useAlt = false;
			// Restarts the normal animation at its first frame.
			spritesIndex = 0;
			transition.SetActive(true);
			
			AlwaysOnMonoBehaviour<SoundManager>.instance.Play("se_cancel_button");
		}
	}
	
	protected virtual void HideTransition()
	{
		// Invoke and CancelInvoke take the method name as a string, so it must match DoTransition
		// exactly.
		CancelInvoke("DoTransition");
		transition.SetActive(false);
	}
}
