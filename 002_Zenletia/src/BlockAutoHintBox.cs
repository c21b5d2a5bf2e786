/*
 * Shows a selection box for an automatic hint with two frame sprites from the sprite collection,
 * and makes the alternate-sprite switch and both transitions do nothing.
 */
using UnityEngine;

public class BlockAutoHintBox : BlockSelectionBox
{
	protected override void SetSprites()
	{
		playTweenOnEnable = GetComponent<PlayTweenOnEnable>();
		spriteRenderer = transform.FindChild("sprite").GetComponent<SpriteRenderer>();
		sprites = new Sprite[]
		{
			UnitySpriteColleciton.GetSprite("magic_hint_block_select_01"),
			UnitySpriteColleciton.GetSprite("magic_hint_block_select_02")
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
