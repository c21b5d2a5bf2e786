/*
 * Boss-stage header. It finds its child objects and shows the stage's time grades as
 * IngameBossStar objects hung on the boss vine instead of a timer bar. Time progress goes to
 * BossController, and HP goes to the boss clear info. SetIngameBossStar builds one star for each
 * time grade, OnGo makes the stars appear one after another, and CheckLastGrade alarms or drops
 * them as the remaining time falls. The header also keeps a damage-text template and a dim overlay
 * that is shown behind the boss.
 */
using System.Collections.Generic;
using Spine.Unity;
using ZenleTia.Extensions;
using UnityEngine;

public class IngameBossHeader : IngameHeader
{
    private Transform magicCaveEntrance;
    private GameObject damageTextPrefab;
    private GameObject bossDimm;

    public IngameBossHeader()
    {
    }

    public override IngameHeader Initialize(GameObject anchor)
    {
        this.InitializeObjectRefs(anchor);
        this.InitializeIcons();
        this.InitializeClearInfo();
        this.SetFriend();
        return this;
    }

    protected override void InitializeObjectRefs(GameObject anchor)
    {
        // Returns early on later calls, so the child lookups and the border-effect table are built
        // only once.
        if (this.isInitialized)
            return;
        base.gameObject.SetActive(true);
        this.parentWidget = base.GetComponent<UIWidget>();
        if (this.parentWidget)
        {
            this.parentWidget.updateAnchors = UIRect.AnchorUpdate.OnEnable;
            // Uses NGUI relative anchors: left at 0, and bottom, right and top at 1. This pins the
            // widget to the anchor's top edge, stretched across its width, and anchors are
            // refreshed only when the widget is enabled.
            this.parentWidget.SetAnchor(anchor, 0.0f, 0, 1f, 0, 1f, 0, 1f, 0);
        }
        this.magicCaveEntrance = base.transform.FindChild("MagicCaveEntrance");
        this.iconSpineAnimation_GameStart = base.transform.FindChild("Items/spine").GetComponent<SkeletonAnimation>();
        this.iconPlaceholder = base.transform.FindChild("Items/placeholder").gameObject;
        this.characterBorderParticle = base.transform.FindChild("Character/borderEffects/particle").gameObject;
        this.characterBorderParticle.SetActive(false);
        this.characterBorderSpineEffects = new Dictionary<IngameHeader.CharacterBorderSpineEffectType, IngameHeader.CharacterBorderSpineEffect>();
        this.characterBorderSpineEffects.Add(IngameHeader.CharacterBorderSpineEffectType.Default, new IngameHeader.CharacterBorderSpineEffect()
        {
            spine = base.transform.FindChild("Character/borderEffects/spine").GetComponent<SkeletonAnimation>(),
            spineAnimaitonName = "ingame_scene_ready_eazymode_effect_01",
            useParticle = true
        });
        this.characterBorderSpineEffects.Add(IngameHeader.CharacterBorderSpineEffectType.BlockDestroyEffect, new IngameHeader.CharacterBorderSpineEffect()
        {
            spine = base.transform.FindChild("Character/borderEffects/spineClearBlock").GetComponent<SkeletonAnimation>(),
            spineAnimaitonName = "skilleffect_clearblock",
            useParticle = false
        });
        // Found under MagicCaveEntrance, so that child must exist before this lookup.
        this.damageTextPrefab = this.magicCaveEntrance.FindChild("damageText").gameObject;
        this.bossDimm = base.transform.FindChild("DimForBoss/p").gameObject;
        this.bossDimm.SetActive(false);
        this.isInitialized = true;
    }

    public override void OnGo()
    {
        base.OnGo();
        // Each star that exists appears 0.3 seconds after the previous one, giving delays of 0,
        // 0.3, 0.6 and so on. Empty slots don't use up a delay step.
        int order = 0;
        foreach (GameObject stageGradationObject in this.stageGradationObjects)
        {
            if (stageGradationObject)
            {
                IngameBossStar component = stageGradationObject.GetComponent<IngameBossStar>();
                if (!(component == null))
                    component.Appear((float) order++ * 0.3f);
            }
        }
    }

    public override void OnReady()
    {
        base.OnReady();
    }

    /// <summary>
    /// Has no body, so no timer marks are drawn on the boss stage.
    /// </summary>
    public override void MarkTimerGradation()
    {
    }

    /// <summary>
    /// Has no body; the boss stage shows no time text.
    /// </summary>
    public override void SetTimeLabel(string t)
    {
    }

    /// <summary>
    /// Scans stars from index 0 up to lastGradeIndex. The first star whose grade is at least remain
    /// drops, lastGradeIndex moves below it (never under 0), and the scan stops, so one call drops
    /// at most one star. Stars within 3 of their grade alarm, and the others go back to idle.
    /// Example with grades {10,30,60}: at remain 62, star 2 alarms because 60+3 ≥ 62; at remain 60,
    /// star 2 drops and lastGradeIndex becomes 1.
    /// </summary>
    protected override void CheckLastGrade(int remain)
    {
        for (int index = 0; index <= this.lastGradeIndex; ++index)
        {
            // Skips empty slots and stars that were already destroyed after dropping.
            if (this.stageGradationObjects[index])
            {
                if (remain <= this.stageTimeGrade[index])
                {
                    this.stageGradationObjects[index].GetComponent<IngameBossStar>().Drop();
                    this.lastGradeIndex = Mathf.Max(index - 1, 0);
                    break;
                }
                if (this.stageTimeGrade[index] + 3 >= remain)
                    this.stageGradationObjects[index].GetComponent<IngameBossStar>().SetAlarm();
                else
                    this.stageGradationObjects[index].GetComponent<IngameBossStar>().Idle();
            }
        }
    }

    public override void SetTimeProgressbarValue(float t)
    {
        SingletonGameobject<BossController>.instance.SetTimeProgress(t);
    }

    public void SetIngameBossStar(int remainTime = 0)
    {
        // Uses remainTime when it is positive; otherwise uses the map's time limit, at least 1, so
        // the division below never uses zero.
        this.stageTimeLimit = remainTime <= 0 ? Mathf.Max(AlwaysOnMonoBehaviour<Zenletia.Support.MapData>.instance.GetTime(), 1) : remainTime;
        this.stageTimeGrade = AlwaysOnMonoBehaviour<Zenletia.Support.MapData>.instance.GetTimeGrade();
        this.lastGradeIndex = this.stageTimeGrade.Length - 1;
        BossVine bossVine = SingletonGameobject<BossController>.instance.BossVine;
        // Destroys the stars from an earlier call before rebuilding, so stars don't pile up.
        if (this.stageGradationObjects != null)
        {
            for (int index = 0; index < this.stageGradationObjects.Length; ++index)
            {
                if (this.stageGradationObjects[index])
                {
                    UnityEngine.Object.Destroy(this.stageGradationObjects[index]);
                    this.stageGradationObjects[index] = null;
                }
            }
        }
        this.stageGradationObjects = new GameObject[this.stageTimeGrade.Length];
        for (int index = 0; index < this.stageTimeGrade.Length; ++index)
        {
            int grade = this.stageTimeGrade[index];
            float y = 0.0f;
            // t is the fraction of the time limit already used when the grade is reached, and it
            // gives the star's place on the vine. With a limit of 60, grade 30 gives t = 0.5, and
            // grade 0 is raised to 0.1, giving t ≈ 0.998.
            float t = 1f - Mathf.Max((float) grade, 0.1f) / (float) this.stageTimeLimit;
            Rigidbody2D rigidBody = bossVine.GetVineTStar(t, ref y);
            // A grade above the limit leaves a null slot, and OnGo and CheckLastGrade skip null
            // slots. The vine lookup above still runs for that grade.
            if (grade <= this.stageTimeLimit)
            {
                this.stageGradationObjects[index] = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.BOSS, "IngameBossStar", this.magicCaveEntrance.gameObject);
                // The joint ties the star to the vine's rigidbody, so the star hangs from the
                // vine; y sets the local height of the star's visual.
                this.stageGradationObjects[index].GetComponent<DistanceJoint2D>().connectedBody = rigidBody;
                this.stageGradationObjects[index].GetComponent<IngameBossStar>().Initialize(y);
            }
            else
                this.stageGradationObjects[index] = null;
        }
        this.SetRemainTime(null, this.stageTimeLimit);
    }

    protected override void SetGradation(int i)
    {
    }

    public void UpdateBossHP(float t)
    {
        // Does nothing unless the clear info is the boss subtype.
        IngameHeaderBossClearInfo headerBossClearInfo = this.ingameHeaderClearInfo as IngameHeaderBossClearInfo;
        if (!headerBossClearInfo)
            return;
        headerBossClearInfo.UpdateHP(t);
    }

    public GameObject DamageTextPrefab
    {
        get
        {
            return this.damageTextPrefab;
        }
    }

    protected override void InitializeClearInfo()
    {
        GameObject gameObject = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.BOSS, "BossClearInfo", this.gameObject);
        if (!gameObject)
            return;
        this.ingameHeaderClearInfo = gameObject.GetComponent<IngameHeaderBossClearInfo>();
        // If the prefab lacks IngameHeaderBossClearInfo, the field is left null and only a warning
        // is logged.
        if (this.ingameHeaderClearInfo)
            this.ingameHeaderClearInfo.Initialize();
        else
            Zentazo.Logger.LogWarning("-_-");
    }

    public void SetBossDim(Vector3 position, bool enabled)
    {
        // Shows the dim at the given world position, raised 25 local units.
        if (enabled)
        {
            this.bossDimm.transform.position = position;
            this.bossDimm.transform.SetLocalpositionY(this.bossDimm.transform.localPosition.y + 25f);
            this.bossDimm.SetActive(true);
        }
        else
        {
            // Hides the dim by playing its alpha tween in reverse and deactivates it only when the
            // tween finishes.
            TweenAlphaExtend component = this.bossDimm.GetComponent<TweenAlphaExtend>();
            component.SetOnFinished(new EventDelegate.Callback(() =>
            {
                this.bossDimm.SetActive(false);
            }));
            component.Play(false);
        }
    }
}
