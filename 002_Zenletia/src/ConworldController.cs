/*
 * Runs the coin-stage whale game on top of the block board. Pairs of cleared blocks, taken from
 * BlockManager recalculation events, fill the whale's gauge; when the gauge reaches the water-jet
 * height, TakePouch makes Con jump and catch the pouch on the fishing line. Initialize must be
 * called first, since it reads stage progress, wires up the header's line, pouch parent and whale,
 * subscribes to the block event and starts the first phase. countClearBlocks is shared by Update,
 * the block event, Jump and the effects, and playingAnimation keeps pouch sequences to one at a
 * time. When caught pouches plus earlier ones reach the limit, all blocks are cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Conworld;

using ZenleTia.Extensions;
using Zenletia.Support;
public class ConworldController : SingletonGameobject<ConworldController>
{
	const int MaxPouches = 5;
	
	public enum EffectType{
		DoublePouch,
		
		TakePouchImmediately,
		
		MakePouchGlow
	}
	
	ConworldFishingLine fishingLine;
	GameObject pouchParent;
	ConworldCon con;
	IngameConHeader header;
	
	int countClearBlocks;
	int remainsPrev;
	int pouchCount;
	int pouchTaken;
	int pouchLimit = 50;
	
	List<PouchType> acquiredPouch = new List<PouchType>();
	bool playingAnimation;

	bool done;
	bool waterJetBlockEffect;
	
	int waterJetHeight = 3;
	float paneltyTime = 5;
	float lineSpeed = 3;
	
	int whaleIndex = 1;
	float tiredTime;
	bool conTakePouch;
	
	/// <summary>
	/// Catch counts by pouch type; WaterBomb catches are counted here but not in pouchCount.
	/// </summary>
	Dictionary<PouchType, int> dic = new Dictionary<PouchType, int>(){
		{PouchType.Normal, 0},
		{PouchType.Glow, 0},
		{PouchType.WaterBomb, 0},
	};
	
	public void Initialize () {
		
		if (SharedData.instance.conWorld != null) {
			var stageIndex = SharedData.instance.stage - SharedData.instance.conWorld.minStageNum;
			// Earlier results come from per-stage lists indexed by the stage minus the world's
			// first stage, so stage 12 with a minimum of 10 reads index 2; a missing or short list
			// gives 0.
			pouchTaken = SharedData.instance.conWorld.clearGrades != null && SharedData.instance.conWorld.clearGrades.Count > stageIndex ? SharedData.instance.conWorld.clearGrades[stageIndex] : 0;
			pouchLimit = SharedData.instance.conWorld.rewardsCoinPouchList != null && SharedData.instance.conWorld.rewardsCoinPouchList.Count > stageIndex ? SharedData.instance.conWorld.rewardsCoinPouchList[stageIndex] : 0;
		}
		
		header = SingletonGameobject<IngameHeader>.instance as IngameConHeader;
		
		if (!(bool)header) {
			throw new UnityException("No IngameConHeader");
		}
		
		pouchParent = header.PouchParent;
		fishingLine = header.FishingLine;
		con = header.Con;
		
		fishingLine.Initialize(pouchParent);
		con.Initialize();
		con.OnConTakePouch = OnConTakePouch;
		
		if (MapData.instance.CoinStageInfo != null) {
			waterJetHeight = MapData.instance.CoinStageInfo.waterJetHeight;
			paneltyTime = MapData.instance.CoinStageInfo.waterJetReduceSec;
			lineSpeed = MapData.instance.CoinStageInfo.lineSpeed;
		}
		
		fishingLine.PouchTick = lineSpeed;
		header.UpdatePouchCounter(dic, pouchCount + pouchTaken, pouchLimit);
		
		
		BlockManager.instance.OnRecalculatedBlocksEvent += OnRecalculatedBlocksEvent;
		NextPhase();
	}
	
	void Update(){
		// Jump checks and the decay timer run only while no pouch sequence is playing, the board
		// is playing and the whale is not moving.
		if (!playingAnimation && BoardController.instance.IsPlaying && !header.Moving) {
			if (countClearBlocks >= waterJetHeight) { Jump(); }
			
			if (tiredTime > 0) {
				tiredTime -= Time.deltaTime;
				
				// After paneltyTime seconds with no new clears, the gauge drops by one and the
				// timer restarts while anything is left, so a count of 2 empties after two
				// periods.
				if (tiredTime <= 0) {
					con.Release();
					countClearBlocks = Mathf.Max(0, countClearBlocks - 1);
					con.SetCounter(countClearBlocks, waterJetHeight);
					
					if (countClearBlocks > 0) {
						tiredTime = paneltyTime;
					}
				}
			}
		}
	}

	void Jump ()
	{
		// The height is subtracted at once so the next frame does not start a second jump for the
		// same clears. Any excess stays, so a count of 5 with a height of 3 leaves 2.
		countClearBlocks -= waterJetHeight;
		
		StartCoroutine(TakePouch());
	}
	
	void OnRecalculatedBlocksEvent (int remains, int matchables) {
		// Each two blocks removed count as one: going from 20 to 15 remaining adds 2. The odd
		// block is dropped because remainsPrev takes the new value, and an increase gives a
		// negative count that adds nothing.
		int cnt = Mathf.FloorToInt((remainsPrev - remains)/2f);
		if (cnt > 0) {
			tiredTime = paneltyTime;
			countClearBlocks += cnt;
			con.SetCounter(countClearBlocks, waterJetHeight);
			
			// The whale takes its ready pose when the count is one step short of a jump.
			if (countClearBlocks + 1 == waterJetHeight) {
				con.Tension();
			}
		}
		remainsPrev = remains;
	}
	
	void OnConTakePouch () {
		conTakePouch = true;
	}
	
	IEnumerator TakePouch (){
		
		// Waiting here queues jumps that arrive while another sequence or a whale move is running.
		while (playingAnimation || con.Jumping || header.Moving) { yield return null; }
		playingAnimation = true;
		
		fishingLine.Pause(true);
		fishingLine.PreparePouch();
		yield return StartCoroutine( fishingLine.WaitForPouchArrive() );
		
		// Cleared before the jump so that only the OnConTakePouch call raised by this jump ends
		// the wait below.
		conTakePouch = false;
		con.Jump(waterJetBlockEffect);
		
		if (waterJetBlockEffect) {
			SoundManager.instance.Play("se_waterjet");
			header.WaterJetEffect();
		} else {
			SoundManager.instance.Play("se_whalewater");	
		}
		
		waterJetBlockEffect = false;
		
		while (!conTakePouch) { yield return null; }
		
		var pouch = fishingLine.GetPouch();
		if (pouch != null) {
			var cnt = pouch.DoublePouch ? 2 : 1;
			// The catch is capped at the space left under the limit: with a limit of 50, 40
			// pouches from earlier and 9 caught, a double pouch adds 1.
			cnt = Mathf.Min(cnt, pouchLimit - pouchTaken - pouchCount);
			dic[pouch.PouchType] += cnt;
			if (pouch.PouchType == PouchType.WaterBomb) {
				header.WaterDrop();
			} else {
				pouchCount += cnt;
				pouchCount = Mathf.Min(pouchCount, pouchLimit - pouchTaken);
				header.UpdatePouchCounter(dic, pouchCount + pouchTaken, pouchLimit);
				SoundManager.instance.Play("se_changepocket");
			}
			con.SetCounter(countClearBlocks, waterJetHeight);
			pouch.Taken();
		}
		
		if (pouchCount + pouchTaken >= pouchLimit) {
			BoardController.instance.ClearAllBlocks();
		}
		
		yield return new WaitForSeconds(0.2f);
		// The line resumes only after the boat has landed.
		while (con.Jumping) { yield return null; }
		
		fishingLine.Pause(false);
		playingAnimation = false;
	}
	
	public int PouchLimit {
		get {return pouchLimit;}
	}
	
	public int PouchTaken {
		get {return pouchCount + pouchTaken;}
	}

	IEnumerator Clear(){
		yield return null;
		
		if (!done) {
			done = true;
			
			foreach (var kv in dic) {
				Debug.LogError(kv.Key.ToString() + kv.Value.ToString());
			}
			
			BoardController.instance.ClearAllBlocks();
		}

	}
	
	public string GetAcquiredPouch () {
		return string.Format("{0},{1}", dic[PouchType.Glow], dic[PouchType.Normal]);
	}
	
	public int GetPouchCount (PouchType pouchType) {
		return dic.ContainsKey(pouchType) ? dic[pouchType] : 0;
	}
	
	public void NextPhase () {
		StartCoroutine(cNextPhase());
	}
	
	IEnumerator cNextPhase () {
		
		// Waits while a jump is due or under way, so the phase change does not interrupt a pouch
		// sequence.
		while (countClearBlocks >= waterJetHeight || con.Jumping) {
			yield return new WaitForSeconds(1);
		}

		BoardController.instance.ProceedNextPhase();
		
		whaleIndex = header.MoveWhale();
		con.SetCounter(countClearBlocks, waterJetHeight);		
		// The gauge is dimmer when the whale is anywhere other than position 1.
		con.SetAlpha(whaleIndex == 1 ? 0.45f : 0.25f );
		fishingLine.SetPosition(whaleIndex);
		StartCoroutine(fishingLine.WaitForPouchArrive());
	}
	
	public void ToggleFishingLine () {
		fishingLine.ToggleDirection();
	}
	
	bool additionalPouch;
	public void ReserveAdditionalPouch () {
		additionalPouch = true;
	}
	
	public void InvokeEffect(EffectType effect){
		switch(effect){
		case EffectType.TakePouchImmediately:
			waterJetBlockEffect = true;
			// Sets the gauge one short of the height, so the next cleared pair triggers a jump,
			// and that jump plays the water jet effect.
			countClearBlocks = waterJetHeight - 1;
			break;
			
		case EffectType.DoublePouch:
			SoundManager.instance.Play("se_changepocket");
			fishingLine.MakePouchDouble();
			break;

		case EffectType.MakePouchGlow:
			SoundManager.instance.Play("se_changepocket");
			fishingLine.MakePouchGlow();
			break;
		}
	}
}

/// <summary>
/// Of these fields, waterJetHeight, waterJetReduceSec and lineSpeed are read by
/// ConworldController.Initialize.
/// </summary>
public class CoinStageInfo
{
	public int waterJetRate;
	public int waterJetHeight;
	public int waterJetReduceSec;
	public int lineSpeed;
}
