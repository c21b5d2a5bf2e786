/*
 * Drives one boss on a climbing stage: Create builds it from the BOSS asset bundle, Initialize
 * wires it up, and from then on it reacts to acorn hits, skill use, reaching the top, escaping and
 * dying. A single BossStatus field decides what may happen next, and ChangeStatusTo refuses every
 * change once the status is Dead, so death is final. HP is kept twice: virtualHp is reserved ahead
 * of time through prepareDamaged and recoverPreparedDamage, while hp only drops in Hit. Timed
 * steps run as coroutines or Invoke callbacks that re-check the status before acting, and Spine
 * track callbacks push the rigidbody upward while climbing. Initialize must run before any other
 * member, because it finds the child objects and creates the joints they use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using ZenleTia.Extensions;
using Spine;

public class IngameBoss : MonoBehaviour {
	/// <summary>
	/// Each value is a key into animationName, so DoAction can turn it into a Spine animation.
	/// </summary>
	public enum BossAction : int
	{
		Idle = 0,
		MoveUp,
		MoveLeft,
		MoveRight,
		Stun,
		Damaged,
		Dead,
		Continue,
		Escape,
		Skill,
	}

	/// <summary>
	/// The boss state that CanMove, CanDown, the damage handlers and the delayed callbacks check
	/// before acting.
	/// </summary>
	public enum BossStatus : int
	{
		Idle = 0,
		Damaged,
		Climbing,
		Dead,
		Stun,
		WaitingForEscape,
		Falling,
		Escaping,
		UsingSkill,
	}

	public AudioClip soundDead;
	public AudioClip soundSkill;
	public AudioClip soundDamaged;
	/// <summary>
	/// Spine animation names per action; every BossAction value has an entry, so the indexer
	/// lookups in this class do not miss.
	/// </summary>
	private Dictionary<BossAction, string> animationName = new Dictionary<BossAction, string> (){
		{BossAction.Idle, "idle"},
		{BossAction.MoveUp, "move-up"},
		{BossAction.MoveLeft, "move_L"},
		{BossAction.MoveRight, "move_R"},
		{BossAction.Stun, "stun"},
		{BossAction.Damaged, "damaged"},
		{BossAction.Dead, "clear"},
		{BossAction.Continue, "continue"},	
		{BossAction.Escape, "failed"},	
		{BossAction.Skill, "boss-skill"},	
	};

	/// <summary>
	/// Returns null when the bundle gives no object; adds the component when the prefab lacks one,
	/// and the caller must still call Initialize.
	/// </summary>
	public static IngameBoss Create(string bossName, GameObject parent){
		string name = bossName;
		GameObject go = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance( AssetBundleManager.ASSET_BUNDLES.BOSS, name, parent);	
		if( go){	
			IngameBoss boss = go.GetComponent<IngameBoss>();
			if( !boss){
				boss = go.AddComponent<IngameBoss>();
			}
			return boss;
		}
		return null;
	}
		
	/// <summary>
	/// hp is the real health, lowered only by Hit; virtualHp is the predicted health after damage
	/// that has been reserved but not yet applied.
	/// </summary>
	private int hp;
	private int virtualHp;
	private int maxHp;
	/// <summary>
	/// Saved in Initialize and written back by cDead, together with a timeScale of 1.
	/// </summary>
	public float originalFixedTime;
	private BossStatus bossStatus;
	private HingeJoint2D arm;
	private FixedJoint2D foot;
	private Rigidbody2D bossRigidbody;
	private SkeletonAnimation spine;

	private GameObject spineDamaged;
	private GameObject spineThunder;
	private GameObject bossSkillIconPrefab;
	private GameObject bossSkillParticlePrefab;
	private GameObject bossSkillFirePrefab;
	private GameObject bossFallEffectPrefab;

	private Transform collidedChain;
	private bool moving;
	private bool escape;
	/// <summary>
	/// Target and SmoothDamp velocity for the escape move that Update performs while escape is
	/// true.
	/// </summary>
	private Vector3 escapePosition;
	private Vector3 velocity;
	private GameObject particleDust;

	private BossVine vine;

	/// <summary>
	/// Children are found by fixed names, so a prefab without spine, spine_damaged, spine_thunder
	/// or particle_dust fails here. The arm joint and the foot joint are created without anchors,
	/// which SetCollidedChain fills in later. HP is clamped to at least 1, so a bossHp of 0 or less
	/// starts all three counters at 1. The object is activated before RegistEvent starts, because a
	/// coroutine cannot start on an inactive object.
	/// </summary>
	public IngameBoss Initialize(BossStageInfo stageInfo){
		originalFixedTime = Time.fixedDeltaTime;
		spine = transform.FindChild("spine").GetComponent<SkeletonAnimation>();
		spineDamaged = transform.FindChild("spine_damaged").gameObject;
		spineThunder = transform.FindChild("spine_thunder").gameObject;
		particleDust = transform.FindChild("particle_dust").gameObject;
		bossSkillIconPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.BOSS, "BossSkillIcon");
		bossSkillParticlePrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.BOSS, "BossSkillParticle");
		bossSkillFirePrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.BOSS, "BossSkillFire");
		bossFallEffectPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.BOSS, "BossFaillingEffect");
		bossRigidbody = GetComponent<Rigidbody2D>();
		arm = gameObject.AddComponent<HingeJoint2D>();
		arm.autoConfigureConnectedAnchor = false;
		foot = AddHinge();
		maxHp = virtualHp = hp = Mathf.Max(stageInfo.bossHp, 1);
		gameObject.SetActive(true);
		StartCoroutine(RegistEvent());
		return this;
	}

	public BossVine BossVine{
		set{
			vine = value;
		}
	}

	/// <summary>
	/// Only a boss that is Idle or Climbing may start to move or be knocked into the Damaged state.
	/// </summary>
	public bool CanMove{
		get{
			return bossStatus == BossStatus.Idle || bossStatus == BossStatus.Climbing;
		}
	}

	public bool CanDown{
		get{
			return bossStatus != BossStatus.WaitingForEscape && bossStatus != BossStatus.Stun;
		}
	}

	public int HP{
		get{
			return hp;
		}
	}

	/// <summary>
	/// With maxHp 120 and hp 30 this gives 0.25; the guard only matters before Initialize, which
	/// sets maxHp to at least 1.
	/// </summary>
	public float HPRatio{
		get{
			if( maxHp > 0){
				return (float)hp / (float)maxHp;
			}
			return 0f;
		}
	}

	/// <summary>
	/// Undoes an earlier prepareDamaged by adding the same acorn's first damage value back, with no
	/// upper clamp.
	/// </summary>
	public void	recoverPreparedDamage(BossController.AcornType acorn)
	{
		int[] damage = SingletonGameobject<BossController>.instance.GetDamageByAcorn(acorn);
		virtualHp = virtualHp + damage[0];
	}
	/// <summary>
	/// Returns -1 when nothing is left to reserve; otherwise returns the predicted HP, clamped at
	/// 0. For example, virtualHp 5 and damage 8 give 0.
	/// </summary>
	public int prepareDamaged(BossController.AcornType acorn)
	{

		int[] damage = SingletonGameobject<BossController>.instance.GetDamageByAcorn(acorn);
		if( virtualHp == 0){
			return -1;
		}

		virtualHp = Mathf.Max(0, virtualHp - damage[0]);
		return virtualHp;
	}

	/// <summary>
	/// Sets Dead directly instead of through ChangeStatusTo; the status change is what makes IsDead
	/// true and blocks later changes.
	/// </summary>
	public int Hit(int damage){
		hp = Mathf.Max(0, hp - damage);
		if( hp <= 0)
		{
			bossStatus = BossStatus.Dead;
		}
		return hp;
	}

	public BossStatus Status{
		get{
			return bossStatus;
		}
	}

	public bool IsDead{
		get{
			return bossStatus == BossStatus.Dead;
		}
	}
	
	private void ChangeStatusTo(BossStatus s)
	{
		if( bossStatus == IngameBoss.BossStatus.Dead)
			return;

		bossStatus = s;
	}

	/// <summary>
	/// A Big acorn knocks the boss into Falling with the looping continue animation and schedules
	/// ResetFallingToIdle after 2 s. Thunder stuns it, and cancelling any pending recovery first
	/// means a repeated hit restarts the full 3 s. Other acorns only play the damaged animation
	/// when the boss is Idle, Climbing or already Damaged, so a stun, skill or escape is not cut
	/// short. Every hit also spawns an overlay effect and reports to BossController.
	/// </summary>
	private void Damaged( BossController.AcornType acorn)
	{
		if( !IsDead){
			if( acorn == BossController.AcornType.Big)
			{
				AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_retry");
				ChangeStatusTo(BossStatus.Falling);

				DoAction (BossAction.Continue, true);
				Invoke("ResetFallingToIdle", 2.0f);
			}
			else if( acorn == BossController.AcornType.Thunder)
			{
				ChangeStatusTo(BossStatus.Stun);

				AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_stun_3");
				spine.state.ClearTracks();
				spine.skeleton.SetToSetupPose();
				spine.state.SetAnimation(0, animationName[BossAction.Stun], true);
				CancelInvoke("RecoverFromStun");
				Invoke("RecoverFromStun", 3.0f);
			}
			else
			{
				if( CanMove || bossStatus == IngameBoss.BossStatus.Damaged)
				{
					ChangeStatusTo(BossStatus.Damaged);
					DoAction(BossAction.Damaged);
				}
			}
			StartCoroutine(cDamageAnimation(acorn));
			SingletonGameobject<BossController>.instance.BossDamaged(acorn);
		}
	}

	/// <summary>
	/// The status check keeps a late timer from overriding a state entered while the boss was
	/// stunned.
	/// </summary>
	private void RecoverFromStun()
	{
		CancelInvoke("RecoverFromStun");
		if( bossStatus == BossStatus.Stun)
		{
			ChangeStatusTo(IngameBoss.BossStatus.Idle);
			DoAction(BossAction.Idle, true);
		}
	}

	/// <summary>
	/// Adds a fixed impulse of (2, 2) while the skill animation plays; cUseSkill later sets the
	/// status back to Idle.
	/// </summary>
	public void UseSkill( BossSkillType skill)
	{
		if( !IsDead){
			ChangeStatusTo(BossStatus.UsingSkill);
			AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_skill");
			DoAction (BossAction.Skill);
			bossRigidbody.AddForce (Vector2.one * 2.0f, ForceMode2D.Impulse);
			StartCoroutine (cUseSkill (skill));
		}
	}
	public void ReachTop()
	{
		ChangeStatusTo(IngameBoss.BossStatus.WaitingForEscape);
	}

	public void EscapeTo(MagicCaveEntrance cave)
	{
		ChangeStatusTo(BossStatus.Escaping);
		StartCoroutine(cEscapeTo(cave));
	}

	public void Fall()
	{
		ChangeStatusTo(IngameBoss.BossStatus.Dead);
		StartCoroutine(cDead());
	}

	/// <summary>
	/// The icon goes under the boss's parent at HeadPosition, the fire effect appears at once and
	/// the particles after 0.5 s. The status returns to Idle 1.5 s after the start, unless the boss
	/// is Dead by then. A skill type with no case in the switch gets the prefab's default sprite.
	/// </summary>
	IEnumerator cUseSkill (BossSkillType skill)
	{
		if( bossSkillIconPrefab)	{	
			GameObject go = NGUITools.AddChild ( gameObject.transform.parent.gameObject, bossSkillIconPrefab);
			if( go){
				string spritename = null;
				switch( skill){
					case BossSkillType.BOSS_SKILL_BLIND: spritename = "boss_skillicon_leaf"; break;
					case BossSkillType.BOSS_SKILL_BLINK: spritename = "boss_skillicon_blind"; break;
					case BossSkillType.BOSS_SKILL_QUESTION: spritename = "boss_skillicon_question"; break;
					case BossSkillType.BOSS_SKILL_SHUFFLE: spritename = "boss_skillicon_shuffle"; break;
				}
				if( !string.IsNullOrEmpty(spritename)){
					go.transform.FindChild("p/icon").GetComponent<SpriteRenderer>().sprite = UnitySpriteColleciton.GetSprite(spritename);
				}
				go.transform.position = HeadPosition;
				go.SetActive(true);
			}
		}
		if( bossSkillFirePrefab)	{
			GameObject go = NGUITools.AddChild ( gameObject, bossSkillFirePrefab);
			go.SetActive (true);
		}
		yield return new WaitForSeconds (0.5f);
		if( bossSkillParticlePrefab)	{
			GameObject go = NGUITools.AddChild ( gameObject, bossSkillParticlePrefab);
			go.SetActive (true);
		}
		yield return new WaitForSeconds (1f);
		ChangeStatusTo( BossStatus.Idle);
	}

	/// <summary>
	/// Setting true marks the boss as Climbing and queues one move-up. Setting false returns it to
	/// Idle, and first resets a Falling boss to the looping idle animation.
	/// </summary>
	public bool Moving{
		get{
			return moving;
		}
		set{
			moving = value;
			if( moving)
			{
				// Goes through ChangeStatusTo, so this assignment is ignored once the boss is Dead.
				ChangeStatusTo(BossStatus.Climbing);
				TrackEntry tracker = spine.state.GetCurrent(0);
				// Turning off the loop lets the current animation end, so the queued move-up plays
				// right after it; move-up is not queued again while it is already playing.
				if( tracker != null)
				{
					tracker.Loop = false;
					if( tracker.Animation.Name != "move-up"){
						spine.state.AddAnimation(0, "move-up", false, 0f);
					}
				}
				else{
					spine.state.SetAnimation(0, "move-up", false);
				}
			}
			else
			{
				if( bossStatus == BossStatus.Falling)
				{
					spine.state.ClearTracks();
					spine.skeleton.SetToSetupPose();
					spine.state.SetAnimation(0, "idle", true);
					ChangeStatusTo(IngameBoss.BossStatus.Idle);
				}

				ChangeStatusTo(IngameBoss.BossStatus.Idle);
			}
		}
	}
	public float PositionOnVine{
		get;set;
	}

	FixedJoint2D AddHinge()
	{
		FixedJoint2D hinge = gameObject.AddComponent<FixedJoint2D>();
		hinge.autoConfigureConnectedAnchor = false;
		return hinge;
	}
	/// <summary>
	/// The anchors are fixed local offsets matched to the boss and chain sprites; the arm hangs
	/// from t1 and the foot is fixed to t2.
	/// </summary>
	public void SetCollidedChain( Transform t1, Transform t2)
	{
		collidedChain = t1;

		arm.connectedBody = t1.GetComponent<Rigidbody2D>();
		arm.anchor = new Vector2( 70f, 25f);
		arm.connectedAnchor = new Vector2( 12f, 40f);

		foot.connectedBody = t2.GetComponent<Rigidbody2D>();
		foot.anchor = new Vector2( 35f, -60f);
		foot.connectedAnchor = new Vector2( -11, 11f);
	}

	public void	SetSpinePositionY( float y){
		spine.transform.SetLocalpositionY(y);
	}
	/// <summary>
	/// Clones the thunder or the damaged overlay next to its template, plays one non-looping hit
	/// animation, then destroys the clone.
	/// </summary>
	IEnumerator cDamageAnimation(BossController.AcornType  acorn)
	{
		GameObject prefab = acorn == BossController.AcornType.Thunder ? spineThunder : spineDamaged;
		GameObject go = NGUITools.AddChild(spineDamaged.transform.parent.gameObject, prefab);
		if( go)
		{
			go.transform.position = prefab.transform.position;
			go.transform.localScale = prefab.transform.localScale;
			go.SetActive(true);

			SkeletonAnimation spine = go.GetComponent<SkeletonAnimation>();
			// A freshly activated SkeletonAnimation may not have its state yet, so the coroutine
			// waits frame by frame.
			while( spine.state == null){
				yield return null;
			}
			string animationName = null;
			switch( acorn)
			{
				case BossController.AcornType.Normal:  	AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_damage_1");  animationName = "normal"; break;
				case BossController.AcornType.Combo: 		AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_damage_2");   animationName = "combo"; break;
				case BossController.AcornType.Big: 		AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_damage_2");   animationName = "continue"; break;
				case BossController.AcornType.Thunder: 	AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_damage_1");	animationName = "thunderbolt"; break;
			}

			SingletonGameobject<FriendsGameController>.instance.ShakeCamera();

			if( !string.IsNullOrEmpty(animationName))
			{
				TrackEntry tracker = spine.state.SetAnimation(0, animationName, false);
				yield return new WaitForSpineAnimationComplete(tracker);
			}

			Destroy(go);
			// The boss returns to Idle only if no stun, fall or skill has replaced the hit state
			// while the overlay played.
			if (CanMove || bossStatus == IngameBoss.BossStatus.Damaged)
			{
				ChangeStatusTo(BossStatus.Idle);
			}
		}
	}

	/// <summary>
	/// The contact rays are drawn only for debugging. One of the four acorn tags damages the boss;
	/// a Big acorn is kept but untagged so it cannot hit a second time. Any other contact,
	/// including an acorn after death, disables the other object's collider.
	/// </summary>
	void OnCollisionEnter2D(Collision2D c)
	{
		foreach(ContactPoint2D contact in c.contacts) {
			Debug.DrawRay(contact.point, contact.normal, Color.magenta, 1f);
		}
		if( !IsDead && (c.gameObject.CompareTag("Dotori") ||c.gameObject.CompareTag("BigDotori") ||c.gameObject.CompareTag("ComboDotori") ||c.gameObject.CompareTag("ThunderDotori")) )
		{
			BossController.AcornType acorn = SingletonGameobject<BossController>.instance.GetAcornTypeByTag(c.gameObject.tag);
			Damaged(acorn);
			if( acorn != BossController.AcornType.Big){
				Destroy(c.gameObject);
			}
			else{
				c.gameObject.tag = "Untagged";
			}
		}
		else
		{
			c.collider.enabled = false;
		}
	}	

	/// <summary>
	/// A fixed local point near the head, turned into world space; cUseSkill places its icon here.
	/// </summary>
	public Vector3 HeadPosition{
		get{
			return transform.TransformPoint( -13, 68, 0);	
		}
	}

	/// <summary>
	/// Waits until the Spine state exists before hooking its callbacks.
	/// </summary>
	IEnumerator RegistEvent()
	{
		while( spine.state == null){ 
			yield return null;
		}
		spine.state.Start += new AnimationState.StartEndDelegate(Spine_state_Start);
		spine.state.Complete += new AnimationState.CompleteDelegate(Spine_state_Complete);
		spine.state.Event += new AnimationState.EventDelegate(Spine_state_Event);
		spine.state.End += new AnimationState.StartEndDelegate(Spine_state_End);
	}

	/// <summary>
	/// Every start of move-up gives a small upward impulse of 1; Spine_state_Complete adds 3 more
	/// when the animation finishes, which makes the climb step.
	/// </summary>
	void Spine_state_Start (AnimationState state, int trackIndex)
	{
		if( state.GetCurrent(trackIndex).Animation.Name == "move-up"){
			bossRigidbody.AddForce (Vector2.up * 1f, ForceMode2D.Impulse);
		}
	}
	/// <summary>
	/// No event names are handled yet, so each one is only logged as a warning.
	/// </summary>
	void Spine_state_Event (AnimationState state, int trackIndex, Spine.Event e)
	{
		switch( e.Data.Name){
			default:
				Debug.LogWarning(e.Data.Name);
			break;
		}
	}

	void Spine_state_Complete (AnimationState state, int trackIndex, int loopCount)
	{
		if( state.GetCurrent(trackIndex).Animation.Name == "move-up"){
			bossRigidbody.AddForce (Vector2.up * 3f, ForceMode2D.Impulse);
		}
	}

	void Spine_state_End (AnimationState state, int trackIndex)
	{
	}

	public void DoAction(BossAction action, bool loop = false)
	{
		StartCoroutine(cDoAction(action, loop));
	}

	/// <summary>
	/// A non-looping action plays once, and after it completes and the frame ends the track is
	/// cleared back to the looping idle. A looping action keeps playing until another animation
	/// replaces it.
	/// </summary>
	IEnumerator cDoAction(BossAction action, bool loop = false)
	{
		spine.skeleton.SetToSetupPose();
		TrackEntry tracker = spine.state.SetAnimation(0, animationName[action], loop);

		if( !loop)
		{
			yield return new WaitForSpineAnimationComplete(tracker);
			yield return new WaitForEndOfFrame();

			spine.state.ClearTracks();
			spine.skeleton.SetToSetupPose();
			spine.state.SetAnimation(0, animationName[BossAction.Idle], true);
		}		
	}

	public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Impulse)
	{
		bossRigidbody.AddForce(force, mode);
	}

	/// <summary>
	/// Makes the body kinematic and turns off both joints so the boss no longer hangs on the vine;
	/// a boss that is not dead is also drawn on the Selected layer together with its vine.
	/// </summary>
	void DetachBoss()
	{
		bossRigidbody.isKinematic = true;
		foot.enabled = arm.enabled = false;

		if( !IsDead)
		{
			SetSortingLayerName( "Selected");
			vine.SetSortingLayer( "Selected", 500);
		}		
	}

	/// <summary>
	/// The escape sequence: undim the UI, detach, play the escape sound, dim around the boss, play
	/// the failed animation after 0.5 s and remove the dim after 0.6 s. Update then glides the boss
	/// into the cave, and the cave effect and the scale tween follow.
	/// </summary>
	IEnumerator cEscapeTo(MagicCaveEntrance cave)
	{
		SingletonGameobject<IngameUIManager>.instance.SetDimmed(IngameUIManager.DimmingLevel.NONE);
		DetachBoss();
		escapePosition = cave.EntrancePosition;
		((IngameBossHeader)SingletonGameobject<IngameHeader>.instance).SetBossDim( spine.transform.position, true);

		AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_escape");


		yield return new WaitForSeconds(0.5f);

		spine.state.ClearTracks();
		spine.skeleton.SetToSetupPose();
		spine.state.SetAnimation(0, animationName[BossAction.Escape], false);

		yield return new WaitForSeconds(0.6f);
		((IngameBossHeader)SingletonGameobject<IngameHeader>.instance).SetBossDim( transform.position, false);

		velocity = Vector3.zero;
		// When the cave is to the right, the skeleton is mirrored and shifted 120 units so that it
		// faces and starts toward the entrance.
		if( transform.position.x < escapePosition.x){
			spine.skeleton.FlipX = true;
			transform.SetLocalpositionX( transform.localPosition.x + 120.0f);
		}
		escape = true;
		particleDust.SetActive(true);
		// Update clears escape once the boss is within 0.002 units of the entrance.
		while( escape){
			yield return null;
		}
		cave.ShowEffect();
		GetComponent<TweenScale>().PlayForward();

		yield return new WaitForSeconds(1.0f);
		yield return null;
	}

	/// <summary>
	/// The death sequence plays the clear animation with the die sound at pitch 0.7. It restores
	/// time scale, fixed step and pitches, waits, detaches the boss, lets it drop under gravity
	/// with a fall effect, and finally destroys the boss and reports the game as cleared.
	/// </summary>
	IEnumerator cDead()
	{
		AudioSource audioSource = AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_die");;
		if( audioSource){
			audioSource.pitch = 0.7f;
		}
		spine.state.ClearTracks();
		spine.skeleton.SetToSetupPose();
		spine.state.SetAnimation(0, animationName[BossAction.Dead], false);
		yield return new WaitForSeconds(0.022f);
		Time.timeScale = 1f;
		Time.fixedDeltaTime = originalFixedTime;

		AudioSource source = AlwaysOnMonoBehaviour<SoundManager>.instance.BgmAudioSource;
		if( audioSource){
			audioSource.pitch = 1f;
		}
		if( source){
			source.pitch = 1f;
		}
		yield return new WaitForSeconds(1.1f);
		((IngameBossHeader)SingletonGameobject<IngameHeader>.instance).SetBossDim( transform.position, false);
		yield return new WaitForSeconds(0.5f);

		// 보스가 뚝 떨어짐
		DetachBoss();
		// DetachBoss made the body kinematic, so physics is switched back on here to let the boss
		// tumble down.
		bossRigidbody.isKinematic = false;
		bossRigidbody.mass = 0.5f;
		bossRigidbody.gravityScale = 0.6f;
		bossRigidbody.drag = 0f;
		bossRigidbody.constraints = RigidbodyConstraints2D.None;
		bossRigidbody.AddTorque( 0.01f, ForceMode2D.Impulse);
		bossRigidbody.AddForce( new Vector2( -0.2f, 1f), ForceMode2D.Impulse);

		GameObject go = NGUITools.AddChild ( gameObject.transform.parent.gameObject, bossFallEffectPrefab);
		go.transform.position = transform.position;
		go.SetActive (true);
		yield return new WaitForSeconds(1f);
		vine.SetSortingLayer( "Top", 500);
		// Destroy takes effect at the end of the frame, so the GameClear call below still runs.
		Destroy(gameObject);
		SingletonGameobject<BoardController>.instance.GameClear();
	}

	/// <summary>
	/// Invoked 2 s after a Big acorn hit, and it acts only if the boss is still Falling.
	/// </summary>
	void ResetFallingToIdle()
	{
		if( bossStatus == BossStatus.Falling)
		{
			spine.state.ClearTracks();
			spine.skeleton.SetToSetupPose();
			spine.state.SetAnimation(0, "idle", true);
			ChangeStatusTo(IngameBoss.BossStatus.Idle);
		}
	}

	void SetSortingLayerName( string name)
	{
		// Passing true includes renderers on inactive children, so they also switch layers.
		Renderer[] renderers = GetComponentsInChildren<Renderer>( true);
		foreach( var renderer in renderers){
			renderer.sortingLayerName = name;
		}
	}

	void Update()
	{
		if( escape)
		{
			// SmoothDamp with a 0.1 s smoothing time; the distance check then snaps the boss
			// exactly onto the target and ends the move.
			transform.position = Vector3.SmoothDamp( transform.position, escapePosition, ref velocity, 0.1f);
			if( Vector3.Distance(transform.position, escapePosition) <= 0.002f)
			{
				transform.position = escapePosition;
				velocity = Vector3.zero;
				escape = false;	
			}	
		}
	}
}
