/*
 * Header for the Conworld stage. InitializeObjectRefs finds the fishing line, pouch parent, whale
 * pivot, counters and water effects by fixed child paths, and the properties expose them.
 * UpdatePouchCounter refreshes the counters with a pop effect, MoveWhale slides the whale to one
 * of three slots, and the water methods play their effects.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenleTia.Extensions;
using Conworld;
using Spine.Unity;

public class IngameConHeader : IngameHeader {

	ConworldFishingLine fishingLine;
	GameObject pouchParent;
	GameObject whalePivot;

	ConworldCon con;

	UILabel[] pouchLabels;

	SkeletonAnimation spineWaterdrop;
	SkeletonAnimation spineWaterdrop2;
	SkeletonAnimation spineLabel1;
	SkeletonAnimation spineLabel2;

	GameObject prefabWaterDrop;
	
	bool moving;

	public override IngameHeader Initialize(GameObject anchor)
	{
		base.Initialize(anchor);
		return this;
	}
	protected override void InitializeObjectRefs(GameObject anchor)
	{
		base.InitializeObjectRefs(anchor);
		fishingLine = transform.FindChild("FishingLine").GetComponent<ConworldFishingLine>();
		pouchParent = transform.FindChild("Pouches").gameObject;
		whalePivot = transform.FindChild("p").gameObject;
		con = transform.FindChild("p").GetComponent<ConworldCon>();
		pouchLabels = new UILabel[]{
			transform.FindChild("PouchCounter/1/count").GetComponent<UILabel>(),
			transform.FindChild("PouchCounter/2/count").GetComponent<UILabel>(),
			transform.FindChild("PouchCounter/count").GetComponent<UILabel>()
			};

		spineLabel1 = transform.FindChild("PouchCounter/1/spine").GetComponent<SkeletonAnimation>();
		spineLabel2 = transform.FindChild("PouchCounter/2/spine").GetComponent<SkeletonAnimation>();
		spineWaterdrop = transform.FindChild("effect/waterdrop").GetComponent<SkeletonAnimation>();
		spineWaterdrop2 = transform.FindChild("effect/waterdrop2").GetComponent<SkeletonAnimation>();
		prefabWaterDrop = transform.FindChild("effect/water").gameObject;
	}
	public ConworldFishingLine FishingLine{get{return fishingLine;}}
	public GameObject PouchParent{get{return pouchParent;}}
	public ConworldCon Con{get{return con;}}
	public void UpdatePouchCounter(Dictionary<PouchType,int> dic, int gather, int clear){
		// The dictionary needs Normal and Glow keys, or the lookup throws. A changed count plays
		// the label spine and spawns a copy of the new label. That copy fades out and grows to 4x
		// over 1 s, with a 1.5 s SelfDestroyObject delay.
		string prev = pouchLabels[0].text;
		pouchLabels[0].text = string.Format("{0}", dic[PouchType.Normal]);
		if(prev != pouchLabels[0].text){
			spineLabel1.state.SetAnimation(0, "pocket_clear_ui", false);
			GameObject newObj = NGUITools.AddChild(pouchLabels[0].transform.parent.gameObject, pouchLabels[0].gameObject);
			newObj.transform.position = pouchLabels[0].transform.position;
			newObj.GetComponent<UILabel>().pivot = UIWidget.Pivot.Center;
			TweenAlpha.Begin(newObj, 1f, 0f);
			TweenScale.Begin(newObj, 1f, new Vector3(4f,4f,1f));
			newObj.AddComponent<SelfDestroyObject>().defaultDelay = 1.5f;
		}

		prev = pouchLabels[1].text;
		pouchLabels[1].text = string.Format("{0}", dic[PouchType.Glow]);
		if(prev != pouchLabels[1].text){
			spineLabel2.state.SetAnimation(0, "pocket_clear_ui", false);
			GameObject newObj = NGUITools.AddChild(pouchLabels[1].transform.parent.gameObject, pouchLabels[1].gameObject);
			newObj.transform.position = pouchLabels[1].transform.position;
			newObj.GetComponent<UILabel>().pivot = UIWidget.Pivot.Center;
			TweenAlpha.Begin(newObj, 1f, 0f);
			TweenScale.Begin(newObj, 1f, new Vector3(4f,4f,1f));
			newObj.AddComponent<SelfDestroyObject>().defaultDelay = 1.5f;
		}

		// The gathered count is capped at the goal, so 7 of 5 shows 5/5, with the first number in
		// yellow NGUI color markup.
		pouchLabels[2].text = string.Format("[ffff00]{0}[-]/{1}", Mathf.Min(gather, clear), clear);
	}
	public int MoveWhale(){
		int index = AlwaysOnMonoBehaviour<Zenletia.Support.MapData>.instance.CalculateBossSpace(4);
		// Boss space 0-1 maps to slot 0, 2-4 to slot 1 and anything higher to slot 2, giving x
		// -200, 0 or 200; for example, 3 gives slot 1 at x 0. The returned slot fits the 0-2 range
		// ConworldFishingLine.SetPosition reads.
		int whalePivotPosition = index <=1?0:index<=4?1:2;
		float x = (whalePivotPosition - 1)*200;

		StartCoroutine(cMoveWhale(x));
		return whalePivotPosition;
	}
	public void WaterDrop(){
		spineWaterdrop.state.SetAnimation(0, "animation", false);
		// Each call adds a fresh copy of the water effect object under the header.
		NGUITools.AddChild(gameObject, prefabWaterDrop).SetActive(true);
		AlwaysOnMonoBehaviour<SoundManager>.instance.Play("se_octopus_burst");
	}
	public void WaterJetEffect(){
		spineWaterdrop2.state.SetAnimation(0, "animation", false);
	}
	private System.Collections.IEnumerator cMoveWhale(float x){
		moving = true;
		AlwaysOnMonoBehaviour<SoundManager>.instance.Play("se_questworld_move");
		// Moves at 250 units per second. MoveTowards lands exactly on x, so the equality check
		// ends the loop, and Moving stays true meanwhile.
		while(whalePivot.transform.localPosition.x != x){
			whalePivot.transform.SetLocalpositionX(Mathf.MoveTowards(whalePivot.transform.localPosition.x, x, Time.deltaTime*250));
			yield return null;
		}
		moving = false;
	}
	public bool Moving{get{return moving;}}
}
