/*
 * Implements a monster block with energy: each kill costs one point, and the block only dies when
 * energy reaches zero. Initialize keeps the one spine child that matches the shape number and
 * reads the energy from MapData. When a camera is given, it also builds one energy bar sprite per
 * point. An idle loop then alternates a scale tween and a Spine idle animation through Invoke.
 * While energy remains, DestroyBlock revives the monster and its partner and moves both to empty
 * cells. At zero energy it plays the death animation and particles before calling the base
 * destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using Zenletia.Support;

public class Block_Monster : Block_Moving, IBlockMission, IBlockHammer {

	UnityEngine.GameObject energybarPrefab;
	
	Spine.Unity.SkeletonAnimation spine;
	SpriteRenderer[] energybars;

	Spine.Unity.SkeletonAnimation damagedSpine;
	ParticleSystem damagedParticle;
	ParticleSystem deadParticle1;
	ParticleSystem deadParticle2;

	protected int shapeNo;

	private int energy;
	private int maxEnergy;
	private TweenScale tweenScale;

	/// <summary>
	/// Material names for the second death particle, keyed by shapeNo; a shape outside 0..5 keeps
	/// the particle's existing material.
	/// </summary>
	Dictionary<int, string> shapeDestroyParticleName = new Dictionary<int, string> {
		{0, "block_burst_particle_blue"},
		{1, "block_burst_particle_yellow"},
		{2, "block_burst_particle_pink"},
		{3, "block_burst_particle_purple"},
		{4, "block_burst_particle_green"},
		{5, "block_burst_particle_red"}
	};
	
	public override void Initialize (Camera mainCamera, BlockType blockType, int blockNo, BlockPosition position) 
	{
		// shapeNo and the spine child are set before base.Initialize runs, so the chosen child
		// already carries the name "spine" that GetObjectReference looks up.
		int sno = BlockRange.GetBlockStartNo (blockType);

		shapeNo = blockNo - sno;

		SetMonsterSprite();

		base.Initialize (mainCamera, blockType, blockNo, position);
		// Energy is at least 1, so a MissionMonsterEnergy of 0 or less still gives a monster that
		// needs one kill; maxEnergy and energy start equal.
		maxEnergy = energy = Mathf.Max (1, AlwaysOnMonoBehaviour<MapData>.instance.MissionMonsterEnergy);
		// Energy bars are built only when a camera is passed; GetBlockInstance passes null, so
		// standalone copies keep energybars null.
		if (mainCamera != null) {
			InitializeEnergy();
			DisplayEnergy();
		}
		
		StartTweener ();
				
	}

	void SetMonsterSprite () {
		// Children spine1..spine6 map to shapeNo 0..5. The matching child is activated, renamed to
		// "spine" and given a ping-pong scale tween from 50 to 47 on Y over 0.5 s. Every other
		// child that exists is destroyed.
		for (int i = 1 ; i <= 6 ; ++i) {
			Transform monster = transform.FindChild (string.Format ("frame/spine{0}", i));
			if (monster) {
				if (shapeNo + 1 != i) {
					Destroy (monster.gameObject);
				} else {
					monster.gameObject.SetActive(true);
					monster.name = "spine";
					tweenScale = monster.gameObject.AddComponent<TweenScale> ();
					tweenScale.style = UITweener.Style.PingPong;
					tweenScale.duration = 0.5f;
					tweenScale.from = new Vector3 (50f, 50f, 1f);
					tweenScale.to = new Vector3 (50f, 47f, 1f);
				}
			}
		}
	}

	void StartTweener () {
		// Both pending calls are cancelled first, so only one StartTweener/IdleAnimation cycle is
		// ever scheduled.
		CancelInvoke ("StartTweener");
		CancelInvoke ("IdleAnimation");

		if (tweenScale) {
			tweenScale.enabled = true;
			tweenScale.Play ();
		}

		if (spine && spine.skeleton != null) {
			spine.skeleton.SetToSetupPose ();
		}

		// The idle loop runs the tween for a random 1 to 1.5 s. IdleAnimation then stops the tween
		// and plays "idle" once, and StartTweener runs again 1.1 s later.
		Invoke ("IdleAnimation", UnityEngine.Random.Range(1f, 1.5f));
		
	}

	void IdleAnimation () {
		StopTweener();
		spine.skeleton.SetToSetupPose ();
		TrackEntry te = spine.state.SetAnimation(0, "idle", false);


		Invoke ("StartTweener", 1.1f);
	}

	void StopTweener () {
		CancelInvoke ("IdleAnimation");
		CancelInvoke ("StartTweener");

		if (tweenScale) {
			tweenScale.ResetToBeginning();
			tweenScale.enabled = false;
		}
	}

	protected override void GetObjectReference () {
		base.GetObjectReference ();
		frame = transform.FindChild("frame") ? transform.FindChild("frame").gameObject : null;
		energybarPrefab = transform.FindChild("energybar") ? transform.FindChild("energybar").gameObject : null;
		spine = transform.FindChild ("frame/spine").GetComponent<SkeletonAnimation>();
		damagedSpine = transform.FindChild ("damaged").GetComponent<SkeletonAnimation>();
		damagedParticle = transform.FindChild ("damagedParticle").GetComponent<ParticleSystem>();
		deadParticle1 = transform.FindChild ("deadParticle1").GetComponent<ParticleSystem>();
		deadParticle2 = transform.FindChild ("deadParticle2").GetComponent<ParticleSystem>();
	}

	/// <summary>
	/// Unlike SetDepth, this override does not call the base method; it only sets the layer of the
	/// spine mesh and the energy bars.
	/// </summary>
	protected override void SetSortingLayer (string name) {
		spine.GetComponent<MeshRenderer> ().sortingLayerName = name;

		if (energybars != null) {
			foreach (SpriteRenderer renderer in energybars) {
				if (renderer != null) {
					renderer.sortingLayerName = name;
				}
			}
		}
	}

	protected override void SetDepth (int baseDepth) {
		
		base.SetDepth (baseDepth);
		
		// The spine draws 5 orders above the base depth and the bars 6 above it, so the bars cover
		// the monster.
		spine.GetComponent<MeshRenderer> ().sortingOrder = baseDepth + 5;
		if (energybars != null) {
			foreach (SpriteRenderer renderer in energybars) {
				if (renderer != null) {
					renderer.sortingOrder = baseDepth + 6;
				}
			}
		}
	}

	private void InitializeEnergy () {
		
		float padding = 20f;
		// The existing energybar child becomes bar 0, and the other bars are cloned from it under
		// the same parent.
		energybars = new SpriteRenderer[maxEnergy];
		
		GameObject parent = energybarPrefab.transform.parent.gameObject;
		for (int i = 0 ; i < maxEnergy ; ++i) {

			GameObject energybar;
			if (i == 0) {
				energybar = energybarPrefab;
			} else {
				energybar = NGUITools.AddChild(parent, energybarPrefab);
			}
			
			// Bars are 20 apart, starting at x = 5 − 10·maxEnergy, at y -27: with maxEnergy 3, x
			// is -25, -5 and 15.
			energybar.transform.localPosition = new Vector3(5f + padding * ( 0.5f * -maxEnergy + i), -27f, 0f);
			energybars[i] = energybar.GetComponent<SpriteRenderer>();
		}
	}
	
	private void DisplayEnergy () {
		
		for (int i = 0 ; i < energybars.Length ; ++i) {
			// Bar i shows the full sprite while energy ≥ i+1 and the empty sprite otherwise:
			// energy 2 of 3 gives full, full, empty.
			energybars[i].sprite = UnitySpriteColleciton.GetSprite(energy >= i+1 ? "moster-block_hp01" : "moster-block_hp02");
		}
		
	}

	private void Damaged () {
		StopTweener();
		GameObject o = transform.FindChild("energybarRed").gameObject;
		GameObject energybarRed = NGUITools.AddChild (this.gameObject, o);
		// Energy drops by one, never below 0. The red copy is then placed over the bar at the new
		// energy index, which is the bar just lost: going from 3 to 2 covers bar 2.
		energy = Mathf.Max(0, energy-1);
		energybarRed.GetComponent<Renderer> ().sortingOrder = energybars[energy].sortingOrder + 1;
		energybarRed.transform.position = energybars [energy].transform.position;
		energybarRed.SetActive(true);

		TrackEntry te = spine.state.SetAnimation(0, "damaged", false);
		damagedParticle.Play ();
		// The damaged overlay plays the animation monsterblock_0N, where N is shapeNo+1.
		damagedSpine.state.SetAnimation (0, string.Format ("monsterblock_0{0}", (shapeNo + 1)), false);		
	}
	
	public override void Kill (BlockKilledBy by, IBlock pairBlock) {

		// A monster already marked dead ignores further kills. Otherwise each kill costs one
		// energy and chooses its sound by whether energy remains.
		if (isDead == true) {
			return;
		}
		base.Kill (by, pairBlock);

		Damaged ();
		DisplayEnergy ();

		if (energy > 0) {
			AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound ("se_monster_1");

		} else {
			AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound ("se_monster_2");
		}
	}


	public override bool DestroyBlock (UnityEngine.GameObject effectPrefab, IBlock[] blocks) {
		
		// The result follows the energy: false while the monster survives the hit, true when the
		// death sequence starts.
		if (energy > 0) {
			StartCoroutine(MoveMonster(blocks));
			return false;
		} else {
			StartCoroutine(MonsterDead(blocks));
			return true;
		}
	}

	private IEnumerator MonsterDead(IBlock[] blocks) {
		StopTweener ();
		if( shapeDestroyParticleName.ContainsKey( shapeNo )) {
			Material m = null;
			m = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<Material> (AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, shapeDestroyParticleName[shapeNo]);
			if (m) {
				deadParticle2.GetComponent<Renderer>().material = m;
			}
		}
		spine.state.SetAnimation (0, "death", false);
		
		// base.DestroyBlock runs about 1 s after the call: 0.5 s of death animation, then the
		// particles and sound, then another 0.5 s.
		yield return new WaitForSeconds (0.5f);
		deadParticle1.Play ();
		deadParticle2.Play ();
		
		AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound ("se_monster_die");
		yield return new WaitForSeconds (0.5f);

		base.DestroyBlock (null, blocks);
	}

	public override bool IsSame (IBlock other) {
		return other != null && other is Block_Monster && shapeNo == (other as Block_Monster).shapeNo;
	}

	IEnumerator MoveMonster (IBlock[] blocks) {
		isAnimating = true;
		// killedWithBlock is read before Revive. Both this block and its partner are revived, so
		// the pair that was just matched stays on the board.
		IBlock b = killedWithBlock;
		Revive();
		if (b != null && b is Block_Base) {
			(b as Block_Base).Revive();
		}
		StopTweener ();
		if (BlockSelectionBox != null) {
			Destroy(BlockSelectionBox.gameObject);
		}
		DeselectBlock();
		// After 0.4 s, MoveWith moves both blocks to empty positions. isAnimating stays true for
		// another 0.3 s, and then the idle loop restarts.
		yield return new WaitForSeconds(0.4f);
		if (b != null) {
			MoveWith(b);
		}
		yield return new WaitForSeconds(0.3f);
		isAnimating = false;
		spine.skeleton.SetToSetupPose ();
		StartTweener ();
	}


	/// <returns>A <see cref="System.String"/> that represents the current <see cref="Block_Monster"/>.</returns>
	public override string ToString () {
		return string.Format ("BlockMonster({0}/{1})", energy, maxEnergy);
	}

	/// <summary>
	/// Uses the same panel layering as the mission block, but hides the energy bar template before
	/// showing the block.
	/// </summary>
	public void MakeNormalObject () {
		
		WindowBase window = GetComponentInParent<WindowBase> ();
		UIPanel panel = null;
		if (window != null) {
			panel = window.GetComponent<UIPanel>();
		} else {
			panel = GetComponentInParent<UIPanel>();
		}
		
		if (panel != null) {
			SetSortingLayer(panel.sortingLayerName);
			SetDepth(panel.sortingOrder + 1);
		}

		energybarPrefab.SetActive (false);
		gameObject.SetActive (true);
	}

	/// <summary>
	/// Initializing with a null camera skips the energy bars; depth 950 is set after
	/// MakeNormalObject, so it replaces the panel depth.
	/// </summary>
	public static GameObject GetBlockInstance (GameObject parent, int blockNo) {
		
		GameObject go = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance (AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, "Block_Monster", parent);
		
		if (go) {
			Block_Monster block = go.GetComponent<Block_Monster> ();
			if (block != null) {
				block.Initialize (null, BlockType.Monster, blockNo, new BlockPosition (0, 0));				
				block.MakeNormalObject ();
				block.SetDepth (950);
				
				return go;
			}
		}
		return null;
	}

	public override bool IsDead {
		get {
			// IsDead depends only on energy and not on isDead, so a monster with energy left
			// counts as alive after a kill.
			return energy <= 0;
		}
	}

	public int BlockNo {
		get { return blockNo; }
	}

	public bool MissionCountable {
		get { return !IsDead; }
	}

	public bool CanDestroyByHammer () {
		return true;
	}
}
