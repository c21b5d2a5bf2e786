/*
 * Shows a selection box for a hint with two frame sprites from the sprite collection, and makes
 * the alternate-sprite switch and both transitions do nothing.
 */
using UnityEngine;

public class BlockHintBox : BlockSelectionBox
{
	protected override void SetSprites()
	{
		playTweenOnEnable = GetComponent<PlayTweenOnEnable>();
		spriteRenderer = transform.FindChild("sprite").GetComponent<SpriteRenderer>();
		sprites = new Sprite[]
		{
			UnitySpriteColleciton.GetSprite("hint_frame_01"),
			UnitySpriteColleciton.GetSprite("hint_frame_02")
		};
	}

	protected override void SetUseAlt (bool b)
	{
	
	}

	protected override void DoTransition ()
	{

	}

	protected override void HideTransition ()
	{

	}
}
