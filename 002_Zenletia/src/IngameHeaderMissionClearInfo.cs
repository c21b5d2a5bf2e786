/*
 * Mission-stage header that shows one row per mission block number with its remaining count.
 * Initialize and NextPhase both fetch default counts from MapData and rebuild the rows by cloning
 * the "missionBlock" template under "p", keyed by block number. UpdateRemainMissionBlocks then
 * adds the live amount and the default amount for each key and hands the sum to that row's
 * MissionBlockRemainInfo, which updates its label, done mark, sprite and effects.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
public class IngameHeaderMissionClearInfo : IngameHeaderClearInfo {
	private Dictionary<int, int> defaultMissionBlocks;
	private Dictionary<int, MissionBlockRemainInfo> remainBlocks = new Dictionary<int, MissionBlockRemainInfo>();

	public override void Initialize()
	{
		labelNumberOfMatchPairs = transform.FindChild("RemainMatches/child/text").GetComponent<UILabel>();
		centerer = transform.FindChild("RemainMatches/child").GetComponent<CenterAlign>();
		gameObject.SetActive(true);
		// Left null off mission stages; CreateMissionBlocks then adds no rows, so the update loop
		// never reads it.
		defaultMissionBlocks = AlwaysOnMonoBehaviour<Zenletia.Support.MapData>.instance.IsMissionStage ? AlwaysOnMonoBehaviour<Zenletia.Support.MapData>.instance.CalculateMissionBlocks(false) : null;
		CreateMissionBlocks();
	}

	public override void UpdateNumberOfMatchesPairs (int remains)
	{
		base.UpdateNumberOfMatchesPairs(remains);
		
		if(centerer)
		{
			centerer.RecenterOnUpdate = true;
		}
	}
	
	public void UpdateRemainMissionBlocks(Dictionary<int, int> amountOfMissionBlocks)
	{
		// Only keys that were built as rows are updated; keys found only in the argument are
		// ignored, and a key missing from either dictionary adds 0.
		foreach(KeyValuePair<int, MissionBlockRemainInfo> item in remainBlocks)
		{
			int count = 0;
			if(amountOfMissionBlocks.ContainsKey(item.Key))
			{
				count += amountOfMissionBlocks[item.Key];
			}
			if(defaultMissionBlocks.ContainsKey(item.Key))
			{
				count += defaultMissionBlocks[item.Key];
			}
			
			item.Value.UpdateRemains(count);
		}
	}

	public override void NextPhase()
	{
		defaultMissionBlocks = AlwaysOnMonoBehaviour<Zenletia.Support.MapData>.instance.IsMissionStage ? AlwaysOnMonoBehaviour<Zenletia.Support.MapData>.instance.CalculateMissionBlocks(false) : null;
		CreateMissionBlocks();
	}
	
	private void CreateMissionBlocks()
	{
		remainBlocks.Clear();
		if(AlwaysOnMonoBehaviour<Zenletia.Support.MapData>.instance.IsMissionStage)
		{
			GameObject parent = transform.FindChild("p").gameObject;
			GameObject go = transform.FindChild("p/missionBlock").gameObject;
			// Removes clones from an earlier build while keeping the template to copy from.
			for(int i=0; i<parent.transform.childCount; i++)
			{
				Transform child = parent.transform.GetChild(i);
				if(child.gameObject.name != "missionBlock")
				{
					Object.Destroy(child.gameObject);
				}
			}
			
			int index = 0;
			Dictionary<int, int> amounts = AlwaysOnMonoBehaviour<Zenletia.Support.MapData>.instance.CalculateMissionBlocks(true);
			foreach(KeyValuePair<int, int> item in amounts)
			{
				index ++;
				BlockType blockType = BlockRange.GetBlockTypeByNo(item.Key);
				int blockStartNo = BlockRange.GetBlockStartNo(blockType);
				// e.g. a monster key 3 above its type's start number gives listNo 3 and the prefix
				// "block_monster_04_s_".
				int listNo = item.Key - blockStartNo; //00~

				GameObject mission = NGUITools.AddChild(parent, go);
				MissionBlockRemainInfo blockInfo = new MissionBlockRemainInfo()
				{
					spriteNamePrefix = blockType == BlockType.Monster ? string.Format("block_monster_{0:D2}_s_", listNo+1) : string.Format("stew_{0}_", listNo+1),
					sprite = mission.transform.FindChild("sprite").GetComponent<UISprite>(),
					label = mission.transform.FindChild("label").GetComponent<UILabel>(),
					spine = blockType == BlockType.Mission ? mission.transform.FindChild("spine_mission").GetComponent<SkeletonAnimation>() : null,
					particle = blockType == BlockType.Monster ? mission.transform.FindChild("particle_monster").GetComponent<ParticleSystem>() : null,
				};
				
				blockInfo.UpdateRemains(item.Value);
				remainBlocks.Add(item.Key, blockInfo);
				mission.SetActive(true);
			}
			
			parent.GetComponent<UIGrid>().repositionNow = true;
		}
	}
	
	/// <summary>
	/// Per-row view state; prev holds the last shown count and starts at 0, so the first positive
	/// count is treated as a change.
	/// </summary>
	private class MissionBlockRemainInfo
	{
		private GameObject done;
		private int prev;
		[HideInInspector]public UILabel label;
		[HideInInspector]public UISprite sprite;
		[HideInInspector]public SkeletonAnimation spine;
		[HideInInspector]public ParticleSystem particle;
		[HideInInspector]public string spriteNamePrefix;

		public void UpdateRemains(int remains)
		{
			// The done mark is found under the label on first use and cached.
			if(!done)
			{
				done = label.transform.FindChild("sprite").gameObject;
			}
			remains = Mathf.Max(0, Mathf.CeilToInt(remains));
			label.text = remains > 0 ? remains.ToString() : string.Empty;
			done.SetActive(remains <= 0);
			// The sound plays on every call with a count of 0 or less, not only when the count
			// first reaches 0.
			if(remains <= 0)
			{
				AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_mission_count");
			}

			// Effects fire only on a change: the spine clear animation on mission-block stages,
			// and the monster particle when the count drops to 0.
			if(prev != remains)
			{
				if(AlwaysOnMonoBehaviour<Zenletia.Support.MapData>.instance.StageDetailType == Zenletia.Model.StageDetailType.MISSION_BLOCK && spine && spine.state != null)
				{
					spine.state.SetAnimation(0, "stew_ui_eff_clear", false);
				}
				
				if(particle && remains <= 0)
				{
					particle.Play();
				}
				
				prev = remains;
			}

			if(sprite)
			{
				// Suffix "n" while blocks remain and "d" when done, e.g. "stew_2_n" then
				// "stew_2_d".
				sprite.spriteName = spriteNamePrefix + ((remains > 0) ? "n" : "d");
				sprite.MakePixelPerfect();
			}
		}
	}
}
