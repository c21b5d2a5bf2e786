/*
 * Base header for stage clear goals: Initialize binds the remaining-blocks and remaining-matches
 * labels, and the update methods write counts into them, clamped at 0.
 */
using UnityEngine;

public class IngameHeaderClearInfo : MonoBehaviour 
{
	protected UILabel labelNumberOfRemainBlocks;
	protected UILabel labelNumberOfMatchPairs;
	protected CenterAlign centerer;
	public virtual void Initialize()
	{
		labelNumberOfRemainBlocks = transform.FindChild("RemainBlocks/child/text").GetComponent<UILabel>();
		labelNumberOfMatchPairs = transform.FindChild("RemainMatches/text").GetComponent<UILabel>();
		centerer = transform.FindChild("RemainBlocks/child").GetComponent<CenterAlign>();
		gameObject.SetActive(true);
	}
	
	public virtual void UpdateNumberOfRemainBlocks(int remains)
	{
		if(labelNumberOfRemainBlocks)
		{
			remains = Mathf.Max(0, remains);
			labelNumberOfRemainBlocks.text = remains.ToString();
		}
		if(centerer)
		{
			// Requests a re-center of the blocks group on every update, even when the label is
			// missing.
			centerer.RecenterOnUpdate = true;
		}
	}
	
	public virtual void UpdateNumberOfMatchesPairs(int remains)
	{
		if(labelNumberOfMatchPairs)
		{
			remains = Mathf.Max(0, remains);
			labelNumberOfMatchPairs.text = remains.ToString();
		}
	}

	/// <summary>
	/// Empty here; the mission header overrides it to rebuild its rows.
	/// </summary>
	public virtual void NextPhase()
	{
	}
}
