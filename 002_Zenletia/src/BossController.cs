/*
 * Runs the boss fight on a boss stage. Initialize builds the boss, cave, vine, con and blind
 * effect under the header. After that, attacks flow through PlayerAttackBoss and BossDamaged,
 * phases through NextPhase, the climb through SetTimeProgress, and the ending through TimeOut and
 * the end animations. BossDamaged adds time, applies damage, refreshes the HP bar and counts down
 * the skill reserved at the last phase change. ingameBoss, vine, con and cave are shared by nearly
 * every method, so Initialize must run before any of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;

public class BossController : SingletonGameobject<BossController>
{
	/// <summary>
	/// Each kind maps to a tag in acornTag; GetDamageByAcorn gives Big and Thunder no HP damage.
	/// </summary>
	public enum AcornType
	{
		Normal,
		Big,
		Combo,
		Thunder
	}

	public delegate void OnBossStatusChangedEventDelegate(IngameBoss boss);

	/// <summary>
	/// Public bonus amounts matching the literals BossDamaged passes to AdditionalTime: 1 normal, 2
	/// combo, 3 thunder.
	/// </summary>
	public const int TIME_BONUS_DEFAULT = 1;
	public const int TIME_BONUS_COMBO = 2;
	public const int TIME_BONUS_STUN = 3;
	/// <summary>
	/// Bounds passed to NGUITools.RandomRange in ReserveBossSkill, which then adds one.
	/// </summary>
	private const int BOSS_SKILL_TIMER_MIN = 2;
	private const int BOSS_SKILL_TIMER_MAX = 7;
	private const int MAX_COMBO = 10;

	private BossStageInfo bossStageInfo;

	private IngameBoss ingameBoss;

	private int totalPhase;
	/// <summary>
	/// Hits left before nextSkill fires; CheckBossSkill counts down only while it is positive, so
	/// -1 means nothing is pending.
	/// </summary>
	private int skillTimer = -1;
	private BossSkillType nextSkill;

	/// <summary>
	/// Con bonus set by ConAttackPowerUp; the defaults 1 and 0 leave damage unchanged and keep OnGo
	/// from calling con.PowerUp.
	/// </summary>
	private float conAttackPowerMultiply = 1f;
	private int conAttackPowerAdded;

	private GameObject damageTextPrefab;
	private GameObject blind;

	/// <summary>
	/// Two-way lookup between acorn kinds and their tags; the reverse direction scans the values.
	/// </summary>
	private Dictionary<AcornType, string> acornTag = new Dictionary<AcornType, string>(){
		{ AcornType.Normal, "Dotori" }, { AcornType.Combo, "ComboDotori" }, { AcornType.Big, "BigDotori" }, { AcornType.Thunder, "ThunderDotori" }
	};

	/// <summary>
	/// Local offsets from the boss for the red base-damage label and the white bonus label, applied
	/// before the random jitter.
	/// </summary>
	private Vector3 defaultPosition = new Vector3(-10f, 85f);
	private Vector3 addedPosition = new Vector3(30f, 65f);

	public string GetTagByAcornType(AcornType type){ return acornTag[type]; }
	/// <summary>
	/// Unknown tags fall back to Normal instead of throwing.
	/// </summary>
	public AcornType GetAcornTypeByTag(string tag){
		foreach(var value in acornTag){
			if(value.Value == tag){
				return value.Key;
			}
		}

		return AcornType.Normal;
	}

	/// <summary>
	/// False rather than throwing when no boss has been created yet.
	/// </summary>
	public bool BossDead { get { return (ingameBoss && ingameBoss.IsDead); } }



	public OnBossStatusChangedEventDelegate OnBossStatusChangedEvent;

	#region NewAnimation

	private Transform magicCaveEntrance;
	private BossVine vine;
	private IngameCon con;
	private MagicCaveEntrance cave;

	/// <summary>
	/// Outside boss stages, or without stage info, every reference stays null.
	/// InitializeForAnimation must run before DisplayBossHP because the HP bar reads ingameBoss.
	/// </summary>
	public void Initialize()
	{
		if(MapData.instance.StageDetailType != Zenletia.Model.StageDetailType.BOSS || MapData.instance.BossStageInfo == null)
			return;

		bossStageInfo = MapData.instance.BossStageInfo;

		InitializeForAnimation();

		// 보스 HP바 표시
		DisplayBossHP();
		((IngameBossHeader)SingletonGameobject<IngameHeader>.instance).SetIngameBossStar(0);

		damageTextPrefab = ((IngameBossHeader)SingletonGameobject<IngameHeader>.instance).DamageTextPrefab;
	}

	private void CreateBoss(GameObject parent)
	{
		ingameBoss = IngameBoss.Create(bossStageInfo.bossType, parent);

		ingameBoss.Initialize(bossStageInfo);
	}

	private void CreateDecorativeStuff(GameObject parent)
	{
	}

	/// <summary>
	/// The phase is counted at once, but the vine move and the skill reservation wait two scaled
	/// seconds; PerformNextPhase drops them if the boss died in between.
	/// </summary>
	public void NextPhase()
	{
		totalPhase++;

		Invoke("PerformNextPhase", 2f);
	}

	private void PerformNextPhase()
	{
		if(BossDead){
			return;
		}

		SoundManager.instance.PlaySound("se_rope_move");
		vine.MoveVine(MapData.instance.CalculateBossSpace(4));

		ReserveBossSkill();
	}

	#endregion

	/// <summary>
	/// Overwrites rather than accumulates. Example: ConAttackPowerUp(2, 1.5f) turns a base hit of
	/// 10 into ceil(10 * 1.5 + 2) = 17.
	/// </summary>
	public void ConAttackPowerUp(int add, float mul)
	{
		conAttackPowerAdded = add;
		conAttackPowerMultiply = mul;
	}

	/// <summary>
	/// Returns {total, base, bonus}, each rounded up, with Thunder and Big all zeros. Base is the
	/// stage attack floored at 1 and doubled for Combo. Example: attack 5, Combo, multiplier 1.5,
	/// added 2 gives damage 10, k 17 and {17, 10, 7}.
	/// </summary>
	public int[] GetDamageByAcorn(AcornType acorn)
	{
		int[] ns = new int[3];

		if(acorn == AcornType.Thunder || acorn == AcornType.Big)
			return ns;

		float damage = Mathf.Max(bossStageInfo.bossBasicAttack, 1f);
		if(acorn == AcornType.Combo)
			damage *= 2f;

		float k = damage * conAttackPowerMultiply;
		k += conAttackPowerAdded;

		ns[0] = Mathf.CeilToInt(k);
		ns[1] = Mathf.CeilToInt(damage);
		ns[2] = Mathf.CeilToInt(k - damage); // 추가 누적 대미지
		return ns;
	}

	/// <summary>
	/// Big acorns only grade the clear by remaining time and return before the time bonus, damage,
	/// event and skill countdown. Other kinds add time, hit when the total is nonzero, notify
	/// listeners and count down the skill unless the boss died.
	/// </summary>
	public void BossDamaged(AcornType acorn)
	{
		// 빅도토리일 경우 특별 처리
		if(acorn == AcornType.Big){
			// remainTime에 따라서 클리어 확인
			((IngameBossHeader)SingletonGameobject<IngameHeader>.instance).SetIngameBossStar(IngameTimeManager.instance.RemainTime);
			return;
		}

		int rewardTime = (acorn == AcornType.Thunder) ? 3 : (acorn == AcornType.Combo) ? 2 : 1;
		IngameTimeManager.instance.AdditionalTime(null, rewardTime);

		int[] damages = GetDamageByAcorn(acorn);
		if(damages[0] != 0)
		{
			ingameBoss.Hit(Mathf.CeilToInt(damages[0]));
			// Negated so the labels read as losses; ShowDamageText skips the bonus label when it
			// is zero.
			ShowDamageText(-damages[1], -damages[2]);
			DisplayBossHP();
		}

		if(OnBossStatusChangedEvent != null)
			OnBossStatusChangedEvent(ingameBoss);

		if(ingameBoss.IsDead){ return; }

		CheckBossSkill();
	}

	/// <summary>
	/// Throws a Big acorn, the kind BossDamaged turns into a star grade instead of damage; TimeOut
	/// plays the cave animation with false.
	/// </summary>
	public void Continue()
	{
		cave.CaveAnimation(true);
		con.ThrowAcorn(AcornType.Big);
	}

	/// <summary>
	/// A StunBoss block yields Thunder even at max combo; otherwise max combo yields Combo, and
	/// anything else, including a null block, yields Normal.
	/// </summary>
	public void PlayerAttackBoss(IBlock block)
	{
		AcornType acorn = AcornType.Normal;
		if(block != null && block.Skill == BlockSkillType.StunBoss){
			acorn = AcornType.Thunder;
		} else if(BoardController.instance.IngameCombo.ReachMaxCombo){
			acorn = AcornType.Combo;
		}

		con.ThrowAcorn(acorn);
	}

	//----------------------------------------------------------------------- [보스 스킬]
	private void ReserveBossSkill()
	{
		// Only shuffle, blind, blink and question get a countdown; any other pick leaves
		// skillTimer at -1. The CheckBossSkill below already takes one step. Example: RandomRange
		// returns 4, so the timer becomes 5, then 4, and the skill fires on the fourth later
		// countdown made while the board is playing.
		BossSkillType skill = HeyBoss_WhatSkillDoYouWantUseToPlayer();

		skillTimer = -1;
		nextSkill = skill;
		switch(skill){
		case BossSkillType.BOSS_SKILL_SHUFFLE:
		case BossSkillType.BOSS_SKILL_BLIND:
		case BossSkillType.BOSS_SKILL_BLINK:
		case BossSkillType.BOSS_SKILL_QUESTION:
			skillTimer = 1 + NGUITools.RandomRange(BOSS_SKILL_TIMER_MIN, BOSS_SKILL_TIMER_MAX);
			break;
		}

		CheckBossSkill();
	}

	public void SetSlow()
	{
		// Touch is turned off, the boss is dimmed around, time runs at 6 percent and the BGM pitch
		// drops; SetTimeScaleNormal restores time and pitch.
		SceneManager.instance.SetTouchActivate(false);

		((IngameBossHeader)SingletonGameobject<IngameHeader>.instance).SetBossDim(ingameBoss.transform.position, true);

		Time.timeScale = 0.06f;
		// Scaling the fixed step with timeScale keeps the physics step rate in real time unchanged
		// during slow motion.
		Time.fixedDeltaTime = ingameBoss.originalFixedTime * Time.timeScale;

		var bg = SoundManager.instance.BgmAudioSource;
		if(bg){
			bg.pitch = .7f;
		}

		// Invoke counts scaled time, so the delay is multiplied by the time scale to last 2 real seconds.
		Invoke("SetTimeScaleNormal", 2f * Time.timeScale);
	}

	private void SetTimeScaleNormal()
	{
		// Restores the boss's stored base step rather than undoing the scaling.
		Time.timeScale = 1.0f;
		Time.fixedDeltaTime = ingameBoss.originalFixedTime;

		var bg = SoundManager.instance.BgmAudioSource;
		if(bg){
			bg.pitch = 1f;
		}
	}

	private void CheckBossSkill()
	{
		if(BoardController.instance.IsPlaying)
		{
			// A positive timer and a real skill are both needed, so -1 or NONE leaves this idle.
			if(skillTimer > 0 && nextSkill != BossSkillType.NONE)
			{
				if(--skillTimer == 0){
					UseBossSkill(nextSkill);
				} else {
					Zentazo.Logger.Log("BossSkillTimer : " + nextSkill.ToString() + " - " + skillTimer.ToString(), null);
				}
			}
		}
	}

	private void UseBossSkill(BossSkillType skillType)
	{
		Zentazo.Logger.LogWarning("BossSkill: " + skillType.ToString(), null);

		// The pending skill is cleared first so a later CheckBossSkill cannot fire it again.
		skillTimer = -1;
		nextSkill = BossSkillType.NONE;

		ingameBoss.UseSkill(skillType);
		SingletonGameobject<FriendsGameController>.instance.ShakeCamera();

		var causeNum = 0;

		switch(skillType){
		case BossSkillType.BOSS_SKILL_BLINK:
			causeNum = bossStageInfo.bossBlinking;
			break;
		case BossSkillType.BOSS_SKILL_QUESTION:
			causeNum = bossStageInfo.bossQuestion;
			break;
		case BossSkillType.BOSS_SKILL_SHUFFLE:
			// Shuffle and blind finish here and skip the block conversion and the
			// RecalculateMatchable call below.
			BlockManager.instance.UseShuffle(true, null);
			return;
		case BossSkillType.BOSS_SKILL_BLIND:
			// Example: bossBlind 3 keeps the blind on for 4.5 scaled seconds.
			ShowBlindEffect(bossStageInfo.bossBlind + 1.5f);
			return;
		}

		// Each pass tries one random exact Block_Normal that is neither dead nor selected; a pass
		// that finds none still uses a count, so fewer than causeNum blocks may change.
		while(causeNum > 0){
			var block = BlockManager.instance.GetRandomBlock(delegate(IBlock b) {
				return !b.IsDead && !b.IsSelected && b is Block_Normal && !b.GetType().IsSubclassOf(typeof(Block_Normal));
			});

			if(block != null){
				var trans = BlockManager.instance.TransformBlock(block, (skillType == BossSkillType.BOSS_SKILL_BLINK) ? BlockType.DOTORI_BLINK : BlockType.FOG, true);
				if(trans.newBlock != null){
					var effect = BlockBossCreateEffect.GetInstance(trans.newBlock);
					trans.newBlock.ShowWithEffect(effect, true);
				}
			}

			causeNum--;
		}

		BlockManager.instance.RecalculateMatchable(false);
	}

	public void SetTimeProgress(float t)
	{
		// Logs, but still applies the progress, when the board is not playing. Example: t 0.25
		// gives vine target 0.75.
		if(!BoardController.instance.IsPlaying) { UnityEngine.Debug.LogWarning(BoardController.instance.CurrentBoardStatus + " :: " + t); }

		float ya = Mathf.Clamp01(1f - t); // timeProgress는 남은 시간 비율이라 1에서 시작해서 0으로 끝나서 필요한 위치 처리를 위해 역으로 처리
		if(vine){ vine.SetTargetPosition(ya); }
	}

	public void TimeOut()
	{
		cave.CaveAnimation(false);

		ingameBoss.ReachTop();
	}

	public void DisplayBossHP()
	{
		((IngameBossHeader)SingletonGameobject<IngameHeader>.instance).UpdateBossHP(ingameBoss.HPRatio);
	}

	public IngameBoss IngameBoss { get { return ingameBoss; } }

	private void ShowDamageText(int damage, int additional)
	{
		CreateDamageTextObject(damage, Color.red, defaultPosition);
		if(additional != 0){
			CreateDamageTextObject(additional, Color.white, addedPosition);
		}
	}

	private void CreateDamageTextObject(int n, Color c, Vector3 offset)
	{
		// Does nothing without a prefab. The clone starts at the boss's world position, then gets
		// the local offset plus up to 30 units of random jitter on each axis.
		if(damageTextPrefab)
		{
			GameObject damageTextObject = NGUITools.AddChild(damageTextPrefab.transform.parent.gameObject, damageTextPrefab);
			damageTextObject.transform.position = ingameBoss.transform.position;
			damageTextObject.transform.localPosition += offset;
			damageTextObject.transform.localPosition += new Vector3(UnityEngine.Random.Range(-30f, 30f), UnityEngine.Random.Range(-30f, 30f));

			var label = damageTextObject.transform.FindChild("label").GetComponent<UILabel>();
			label.text = n.ToString();
			label.color = c;
			damageTextObject.SetActive(true);
		}
	}

	public void OnReady()
	{

	}

	public void OnGo()
	{
		// Shows the con power-up only when ConAttackPowerUp set a non-default bonus.
		if(conAttackPowerAdded != 0 || conAttackPowerMultiply != 1)
			con.PowerUp();
	}

	#region Utils
	private void SetHeaderBackground(BossBackGround background)
	{
	}
	#endregion



	/// <summary>
	/// 플레이어에게 보낼 보스 스킬을 결정합니다.
	/// </summary>
	private BossSkillType HeyBoss_WhatSkillDoYouWantUseToPlayer()
	{
		// Starts from every enum value except NONE, then drops blind, question or blink when the
		// stage gives them zero or less; shuffle is never dropped here. With no stage info nothing
		// is dropped. The pick is uniform, and NONE comes back only when the list ends empty.
		BossSkillType[] skillTypes = (BossSkillType[])System.Enum.GetValues(typeof(BossSkillType));
		List<BossSkillType> availables = new List<BossSkillType>(skillTypes);
		availables.Remove(BossSkillType.NONE);

		if(bossStageInfo != null){
			if(bossStageInfo.bossBlind <= 0)
				availables.Remove(BossSkillType.BOSS_SKILL_BLIND);

			if(bossStageInfo.bossQuestion <= 0)
				availables.Remove(BossSkillType.BOSS_SKILL_QUESTION);

			if(bossStageInfo.bossBlinking <= 0)
				availables.Remove(BossSkillType.BOSS_SKILL_BLINK);
		}

		if(availables.Count > 0)
		{
			int r = UnityEngine.Random.Range(0, availables.Count);
			return availables[r];
		}

		return BossSkillType.NONE;
	}

	#region Boss
	public static BossRewardInfo AttachBossStageRewardInfo(GameObject parent)
	{
		// The caller must still call Initialize on the returned component.
		GameObject prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.BOSS, "BossRewardInfo");
		GameObject bri = NGUITools.AddChild(parent, prefab);

		BossRewardInfo info = bri.AddComponent<BossRewardInfo>();

		return info;
	}
	#endregion

	#region BossAnimation
	private void InitializeForAnimation()
	{
		// Without a MagicCaveEntrance child nothing is created and the later references stay null.
		// The boss is created first because the vine and con are initialized with it, and the vine
		// is linked back to the boss.
		magicCaveEntrance = SingletonGameobject<IngameHeader>.instance.transform.FindChild("MagicCaveEntrance");

		if(!magicCaveEntrance)
			return;
		
		CreateBoss(magicCaveEntrance.gameObject);

		int bossX = MapData.instance.CalculateBossSpace(4);

		cave = magicCaveEntrance.FindChild("cave").GetComponent<MagicCaveEntrance>();
		cave.Initialize();

		vine = magicCaveEntrance.FindChild("vine").GetComponent<BossVine>();
		vine.Initialize(ingameBoss, bossX);
		ingameBoss.BossVine = vine;

		con = magicCaveEntrance.FindChild("con").GetComponent<IngameCon>();
		con.Initialize(ingameBoss);

		blind = magicCaveEntrance.FindChild("blind").gameObject;
	}

	public void GameOverAnimation()
	{
		ingameBoss.EscapeTo(cave);
	}

	public void GameClearAnimation()
	{
		SoundManager.instance.PlaySound("se_retry");

		ingameBoss.Fall();
	}

	public BossVine BossVine { get { return vine; } }

	public void ShowBlindEffect(float duration)
	{
		// Turns on every child particle system, inactive ones included, and sets it looping.
		// Cancelling the pending stop lets a new blind run its full duration instead of ending on
		// an earlier timer.
		var pss = blind.GetComponentsInChildren<ParticleSystem>(true);
		foreach(var p in pss){
			p.gameObject.SetActive(true);
			p.loop = true;
			p.Play();
		}

		CancelInvoke("StopBlindEffect");
		Invoke("StopBlindEffect", duration);
	}

	private void StopBlindEffect()
	{
		// Stops the systems but leaves their objects active; CancelInvoke covers a direct call
		// made while a stop is pending.
		CancelInvoke("StopBlindEffect");

		var pss = blind.GetComponentsInChildren<ParticleSystem>(true);
		foreach(var p in pss){
			p.Stop();
		}
	}
	#endregion

	public static string GetBossName(string bossCode){ return I2.Loc.ScriptLocalization.Get(bossCode); }
	/// <summary>
	/// Texture names are the boss code prefixed with t_.
	/// </summary>
	public static Texture2D GetBossTexture(string bossCode){ return SingletonGameobject<AssetBundleManager>.instance.LoadFrom<Texture2D>(AssetBundleManager.ASSET_BUNDLES.BOSS, "t_" + bossCode); }
}
