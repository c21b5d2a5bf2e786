/*
 * A countdown block that explodes when its timer runs out. Initialize picks a shape from how far
 * blockNo sits past the start of its block range, reads that shape's bomb time from the current
 * phase data, and registers the block with one static manager. The manager owns a repeating
 * one-second timer on IngameTimeManager, and each tick calls Tick on every live octopus. Tick
 * lowers the time by one while the block is pressable and redraws the label. At zero, Boooom calls
 * RemoveAllSameBlocks for this block, grays the board for a while, shows a full-screen effect and
 * plays a sound.
 */
using LitJson;
using MiniJSON;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/**
 * 문어 블럭
 */
public class Block_Octopus : Block_Frame, IBlockHammer {
	/// <summary>
	/// Passed to GrayBlocks in Boooom; the fade in Haha counts it down only while the board is
	/// playing.
	/// </summary>
	const float grayEffectDuration = 6f;	// 폭탄이 터지고 특수블록 비활성화 되는 시간
	/// <summary>
	/// From 5 seconds down, UpdateTimer shows the red background and turns the label red.
	/// </summary>
	const float alertTime = 5f;				// 이 시간부터 경고 표시
	/// <summary>
	/// Used as both the first delay and the repeat interval of the manager's timer; Tick always
	/// subtracts exactly 1, so remainTime stays in seconds only while this is 1.
	/// </summary>
	const float countDelay = 1f;			// 타이머 간격

	/// <summary>
	/// Holds every octopus on the board in one list and drives all of them from a single shared
	/// timer rather than one timer per block.
	/// </summary>
	public class IngameOctopusBlockManager {
		const string tag = "OctopusBlock";
		int index = 0;
		List<Block_Octopus> octopusBlockList = new List<Block_Octopus>();

		public IngameOctopusBlockManager() {
			Zentazo.Logger.Log (tag, "OctopusBlockManager added.");
			// 이걸로 특수 시계 관리
			SingletonGameobject<IngameTimeManager>.instance.RemoveTimer (tag);
			// The RemoveTimer call just above drops any timer already under this tag, so a new
			// manager never stacks a second OnTick.
			SingletonGameobject<IngameTimeManager>.instance.AddTimer (tag, countDelay, countDelay, OnTick);
		}

		public void Add(Block_Octopus b) {
			octopusBlockList.Add (b);
		}

		void OnTick(float time) {
			// Unity's bool conversion is false for destroyed objects, so blocks already removed
			// from the scene are pruned before anything is ticked.
			octopusBlockList.RemoveAll (b => !b);
			foreach (var one in octopusBlockList) {
				one.Tick ();
			}
		}
	}

	/// <summary>
	/// Created lazily by the first octopus to initialize; nothing in this file sets it back to
	/// null, so later octopuses join the same manager.
	/// </summary>
	public static IngameOctopusBlockManager ingameOctopusBlockManager = null;	// 문어 타이머 관리 (전역)

	protected SpriteRenderer shape;
	UILabel timerLabel;		// 문어 타이머
	SpriteRenderer redAlert;
	protected int shapeNo = 1;
	string octopusSpriteName;
	/// <summary>
	/// Placeholder until SetOctopus overwrites it with the phase's bomb time.
	/// </summary>
	float remainTime = 99f;

	public Block_Octopus () {}

	public override void Initialize (Camera mainCamera, BlockType blockType, int blockNo, BlockPosition position) {
    	base.Initialize (mainCamera, blockType, blockNo, position);
		// Example: if the range starts at N and blockNo is N+1, shapeNo becomes 1, which selects
		// sprite _02 and redBombTime.
		int start = BlockRange.GetBlockStartNo (blockType);
		SetOctopus (start);

		if (ingameOctopusBlockManager == null) {
			ingameOctopusBlockManager = new IngameOctopusBlockManager ();
		}
		ingameOctopusBlockManager.Add (this);
		// Draws the starting number at once instead of waiting a second for the first tick.
		UpdateTimer ();
    }

	protected override void GetObjectReference () {
		base.GetObjectReference ();
		shape = transform.FindChild ("frame/shape").GetComponent<SpriteRenderer> ();
		timerLabel = transform.FindChild ("frame/timer").GetComponent<UILabel> ();
		redAlert = transform.FindChild ("frame/red_bg").GetComponent<SpriteRenderer> ();
	}

	/**
	 * 시간이 흐르고, 만약 시간이 0이 된다면 true를 리턴
	 */ 
	public bool Tick() {
		// A block that isn't pressable (for example, while flipped) keeps its time frozen.
		if (!IsPressable) {
			return false;
		}
		remainTime--;
		return UpdateTimer ();
	}

	/**
	 * 문어 타이머 갱신
	 *
	 * 만약 시간이 0이 된다면 true를 리턴
	 */ 	
	public bool UpdateTimer() {
		// The label floors the value: 10.99 shows "10", and 0.99 still shows "0" without
		// exploding.
		timerLabel.text = Mathf.FloorToInt (remainTime).ToString ();

		// Starting from 10.99, the eleventh tick reaches -0.01 and triggers the explosion.
		if (remainTime <= 0) {
			// 문어 터진다.
			Boooom ();
			return true;
		} else {
			// Restarts the label tween on every tick so it pulses once per second.
			var anim = timerLabel.GetComponent<UITweener> ();
			anim.ResetToBeginning ();
			anim.PlayForward ();
			// The red background stays hidden while the block is flipped, even inside the alert
			// window.
			redAlert.gameObject.SetActive (!isFlipped && remainTime <= alertTime);
			if (remainTime <= alertTime) {
				// Nothing here sets the color back, so the label stays red from this point on.
				timerLabel.color = Color.red;
			}
		}
		return false;
	}

	void Boooom() {
		// 시간이 0되면 파괴되는 로직
		SingletonGameobject<BoardController>.instance.IngameTouchManager.DeselectBlock ();
		SingletonGameobject<BlockManager>.instance.RemoveAllSameBlocks (this, true );
		SingletonGameobject<BlockManager>.instance.GrayBlocks(true, grayEffectDuration);
		var effect = SingletonGameobject<IngameUIManager>.instance.SetActiveEffect (IngameUIManager.UIEffectTypes.Octopus, true, null);
		if (effect) {
			UITweener anim = null;
			if ((anim = effect.GetComponent<UITweener> ()) != null) {
				// Hides the effect again when its tween finishes; an effect without a tween stays
				// shown.
				anim.SetOnFinished (() => SingletonGameobject<IngameUIManager>.instance.SetActiveEffect (IngameUIManager.UIEffectTypes.Octopus, false, null));
			}
		}
		AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound ("se_octopus_burst");
	}

	void SetOctopus (int i) {
		shapeNo = blockNo - i;
		// shapeNo 0, 1 and 2 map to sprites 01, 02 and 03; any other value is clamped into that
		// range.
		string sprName = string.Format("sblock09_Octopus_0{0}", Mathf.Clamp(shapeNo + 1, 1, 3));
		var playMap = AlwaysOnMonoBehaviour<Zenletia.Support.MapData>.instance.GetCurrentPhaseData ();
		// Shape 0 uses the black time, 1 uses the red time, and anything else uses the purple
		// time.
		int idx = shapeNo == 0 ? playMap.blackBombTime : shapeNo == 1 ? playMap.redBombTime : playMap.purpleBombTime;
		// At least 10 seconds; the extra 0.99 lets the floored label start at the whole number.
		remainTime = Mathf.Max(10, idx) + 0.99f;
		var spr = UnitySpriteColleciton.GetSprite (sprName);
		if (spr == null) {
			Zentazo.Logger.LogWarning (sprName);
		}
		shape.sprite = spr;
	}

	public override void OnChangeFrameSprite(int i) {
		base.OnChangeFrameSprite (i);
		// The shape and timer show only for frame sprites 1 and 9; the red alert is hidden here
		// and returns on the next UpdateTimer.
		shape.gameObject.SetActive(i == 1 || i == 9); 
		timerLabel.gameObject.SetActive(i == 1 || i == 9);
		redAlert.gameObject.SetActive (false);
	}

	protected override void SetSortingLayer(string name) {
        base.SetSortingLayer(name);
		shape.sortingLayerName = name;
		redAlert.sortingLayerName = name;
    }

	protected override void SetDepth(int baseDepth) {
        base.SetDepth(baseDepth);
		// Draw order from the bottom up: frame, red background, shape.
		redAlert.sortingOrder = baseDepth + 1;
        shape.sortingOrder = baseDepth + 2;
        return ;
    }

	public override bool IsSame (IBlock other) {
		// Octopuses match only when their shapeNo is equal, which also decides which blocks
		// RemoveAllSameBlocks takes with this one.
		return other != null && other is Block_Octopus && shapeNo == (other as Block_Octopus).shapeNo;
	}

	public override bool NeedShape { get { return false;} }

	public override void SetGray (bool gray, float duration = 0) {
		if (gray) {
			// Each gray call adds one more grayscale component and starts one more fade; ungraying
			// destroys all of those components.
			shape.gameObject.AddComponent<_2dxFX_GrayScale> ();
			StartCoroutine (Haha (duration));
		} else {
			var comps = shape.gameObject.GetComponents<_2dxFX_GrayScale> ();

			foreach (var one in comps) {
				Destroy (one);
			}
		}
	}

	/// <summary>
	/// Counts the gray time down in 0.1-second steps, pausing while the board isn't playing. It
	/// then fades the effect from 1 toward 0 in steps of 0.05 every 0.05 seconds, which takes about
	/// 20 steps or roughly one second, and finally removes the grayscale.
	/// </summary>
	IEnumerator Haha(float duration) {
		var GS = shape.GetComponent<_2dxFX_GrayScale> ();
		float value = 1f;
		// With no grayscale component present, it skips straight to ungraying.
		if (GS) {
			while (duration > 0) {
				yield return new WaitForSeconds (0.1f);
				if (SingletonGameobject<BoardController>.instance.IsPlaying) duration -= 0.1f;
			}
			while (value >= 0.01f) {
				GS._EffectAmount = value;
				yield return new WaitForSeconds (0.05f);
				value -= 0.05f;
			}
		}
		SetGray (false, 0);
	}

	public override string ToString ()
	{
		return string.Format ("BlockOctopus({0},{1})", shapeNo, Position);
	}

	public bool CanDestroyByHammer() {
		// The hammer is allowed only when BlockManager's Any, searching for a block that isn't an
		// octopus, returns null.
		return SingletonGameobject<BlockManager> .instance.Any(b => !(b is Block_Octopus)) == null;
	}
}
