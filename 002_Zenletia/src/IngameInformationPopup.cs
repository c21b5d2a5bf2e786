/*
 * Pre-stage information popup. Start reads the stage detail type from MapData, activates only the
 * child panel registered for that type, then sets the frame height and fills that panel: play time
 * for normal stages, the boss texture for boss stages, and a coin-pouch count for coin stages.
 * Mission stages also get a condition display added under "root/p". PlayAnimationTween drives the
 * root tweener forward or backward.
 */
using UnityEngine;
using System.Collections.Generic;

public class IngameInformationPopup : MonoBehaviour 
{
	private UITweener tweener;
	private Dictionary<Zenletia.Model.StageDetailType, GameObject> go = new Dictionary<Zenletia.Model.StageDetailType, GameObject>();
	private Zenletia.Model.StageDetailType stageDetailType;
	private UISprite frame;
	
	private void Start () 
	{
		// Must run first: it fills the panel map and reads the stage type used below.
		GetObjectReference();
		
		foreach(KeyValuePair<Zenletia.Model.StageDetailType, GameObject> item in go)
		{
			// A type with no registered panel leaves every panel hidden and the frame height
			// unchanged.
			item.Value.SetActive(stageDetailType == item.Key);
		}
		
		switch(stageDetailType)
		{
		case Zenletia.Model.StageDetailType.NORMAL:
			NormalStageInfomation();
			break; 
			
		case Zenletia.Model.StageDetailType.BOSS:
			BossInformation();
			break;
			
		case Zenletia.Model.StageDetailType.MISSION_MONSTER:
			MissionMonsterInformation();
			break;
			
		case Zenletia.Model.StageDetailType.MISSION_BLOCK:			
			MissionBlockInformation();
			break;
		case Zenletia.Model.StageDetailType.COIN:			
			CoinWorldInformation();
			break;
		}
		
		if(AlwaysOnMonoBehaviour<Zenletia.Support.MapData>.instance.IsMissionStage)
		{
			MissionConditionDisplayer.Create(transform.FindChild("root/p").gameObject).Initialize(1.3f);
		}
	}
	
	private void GetObjectReference()
	{
		tweener = transform.FindChild("root").GetComponent<UITweener>();
		stageDetailType = AlwaysOnMonoBehaviour<Zenletia.Support.MapData>.instance.StageDetailType;
		
		frame = transform.FindChild("root/frame/middle").GetComponent<UISprite>();
		
		go.Add(Zenletia.Model.StageDetailType.NORMAL, transform.FindChild("root/normal").gameObject);
		go.Add(Zenletia.Model.StageDetailType.MISSION_MONSTER, transform.FindChild("root/monster").gameObject);
		go.Add(Zenletia.Model.StageDetailType.MISSION_BLOCK, transform.FindChild("root/block").gameObject);
		go.Add(Zenletia.Model.StageDetailType.BOSS, transform.FindChild("root/boss").gameObject);
		go.Add(Zenletia.Model.StageDetailType.COIN, transform.FindChild("root/con").gameObject);
	}
	
	private void MissionMonsterInformation()
	{
		frame.height = 350;
	}

	private void MissionBlockInformation()
	{
		frame.height = 350;
	}

	private void CoinWorldInformation()
	{
		// The stage's offset within the coin world indexes both lists; e.g. stage 12 with
		// minStageNum 10 gives index 2, and a null list or an index past its end reads as 0.
		int idx = AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.stage - AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.conWorld.minStageNum;
		int baseNum = (AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.conWorld.clearGrades != null && AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.conWorld.clearGrades.Count > idx) ? AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.conWorld.clearGrades[idx] : 0;
		int count = (AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.conWorld.rewardsCoinPouchList != null && AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.conWorld.rewardsCoinPouchList.Count > idx) ? AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.conWorld.rewardsCoinPouchList[idx] : 0;
		// The label shows the pouch entry minus the clear-grade entry at that index.
		count-= baseNum;
		Transform parent = go[Zenletia.Model.StageDetailType.COIN].transform;

		frame.height = 300;
		UILabel timeText = parent.FindChild("time").GetComponent<UILabel>();
		if(timeText)
		{
			timeText.text = count+"";
		}
	}
	
	private void BossInformation()
	{
		frame.height = 510;
		BossStageInfo bossInfo = AlwaysOnMonoBehaviour<Zenletia.Support.MapData>.instance.BossStageInfo;
		// Without a boss type, or when no texture is found, the panel keeps its prefab texture.
		if(bossInfo != null && !string.IsNullOrEmpty(bossInfo.bossType))
		{
			UITexture boss = go[Zenletia.Model.StageDetailType.BOSS].transform.FindChild("texture").GetComponent<UITexture>();
			Texture2D bossTexture = BossController.GetBossTexture(bossInfo.bossType);
			if(bossTexture)
			{
				boss.mainTexture = bossTexture;
				boss.MakePixelPerfect();
				boss.pivot = UIWidget.Pivot.Bottom;
				boss.transform.localScale = new Vector3(1.05f, 1.05f, 1f);
			}
		}
	}
	
	private void NormalStageInfomation()
	{
		Transform parent = go[Zenletia.Model.StageDetailType.NORMAL].transform;
		frame.height = 300;
		UILabel timeText = parent.FindChild("time").GetComponent<UILabel>();
		System.TimeSpan t = System.TimeSpan.FromSeconds(AlwaysOnMonoBehaviour<Zenletia.Support.MapData>.instance.GetTime());
		// Shows only the minutes component and zero-padded seconds; e.g. 95 seconds reads "1 :
		// 35", and hours are dropped.
		timeText.text = string.Format("{0}{1:D2}", string.Format("{0} : ", t.Minutes), t.Seconds);
	}
	
	public void PlayAnimationTween(bool forward)
	{
		tweener.Play(forward);
	}
}
