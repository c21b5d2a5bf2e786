/*
 * Plays the treasure-unlock reward scene inside a RewardWindow. Initialize accepts only a
 * TreasurePieceResult, looks up its treasure, caches child objects, sets sorting orders and fills
 * the labels and piece gauge. Show is a coroutine that blocks touch, starts the Spine clip
 * "animation", puts the treasure's large texture into slot tr_3 and keeps it there every frame.
 * Spine events then drive the rest: particle bursts, the gauge refill for the new level,
 * level-label clones, and a loop between loop_start and loop_end that holds the scene once the Ok
 * button is shown. Initialize must return non-null before Show is started, and window touches
 * reach OnClickTouch until the object is disabled.
 */
using Spine;
using Spine.Unity;
using Spine.Unity.Modules;
using System.Collections;
using Zenletia.Model;
using ZenleTia.Extensions;
using UnityEngine;

// 보물 획득할 때 보여주는 UI.
public class RewardFrom_TreasureUnlock : MonoBehaviour, IRewardFrom
{
    // --------------------------------------------
    // Inspector
    // --------------------------------------------
    readonly int progressWidthMax = 242;

    /// <summary>
    /// Skeleton on the "spine" child. Its state is null until the component has initialized, so
    /// Show polls for it.
    /// </summary>
    SkeletonAnimation spine;

    // --------------------------------------------
    // Private instance members
    // --------------------------------------------
    RewardWindow rewardWindow;

    /// <summary>
    /// Set only when the Initialize parameter is a TreasurePieceResult. It supplies the levels and
    /// piece counts for the labels and gauge.
    /// </summary>
    TreasurePieceResult treasurePieceResult;

    Treasure treasure;

    /// <summary>
    /// Track time at which the loop_start event fired. loop_end rewinds track 0 to this time.
    /// </summary>
    float loopStart;

    /// <summary>
    /// When nonzero, a touch moves track 0's current entry to this time.
    /// </summary>
    float loopEnd;

    bool readyToShow = false;

    bool canClose = false;

    Transform ui;
    UILabel currentLevel;
    UILabel nextLevel;
    UILabel treasureName;
    UISprite treasureGrade;
    GameObject limited;
    UILabel treasureSkill;
    GameObject treasureSkillArrow;
    UILabel gaugeLabel;
    UISprite gaugefg;
    GameObject gaugebg1;
    GameObject gaugebg2;
    GameObject gaugeHighlight;
    /// <summary>
    /// Filled in child order particle1 to particle6, so index 0 is particle1. This scene plays
    /// indices 0 to 3.
    /// </summary>
    ParticleSystem[] particles;
    // --------------------------------------------
    // Unity methods
    // --------------------------------------------


    public IRewardFrom Initialize(RewardWindow rewardWindow, object parameter)
    {
        this.rewardWindow = rewardWindow;
        // Any other parameter type leaves the result null, and Initialize then returns null.
        if (parameter is TreasurePieceResult)
        {
            this.treasurePieceResult = parameter as TreasurePieceResult;
        }

        if (this.treasurePieceResult == null || this.rewardWindow == null)
        {
            return null;
        }

        // The handler is attached before the treasure lookup, so it stays attached even when null
        // is returned below. OnDisable detaches it.
        this.rewardWindow.OnClickTouch += this.OnClickTouch;

        this.treasure = TreasureInspector.instance.GetTreasureByID(this.treasurePieceResult.treasureId);
        if (this.treasure == null)
        {
            return null;
        }

        // References must be cached first, because the sorting calls and SetTreasureInformation
        // read them.
        this.GetObjectReference();
        PopupManager.SetSortingLayer(this.gameObject, this.rewardWindow.SortingLayerName, this.rewardWindow.SortingOrderMax, this.rewardWindow.DepthMax);
        // spine/0 draws five orders below the window's lowest order and spine/1 five above it, so
        // the two skeleton renderers sit on either side of that order.
        this.transform.FindChild("spine/0").GetComponent<Renderer>().sortingOrder = this.rewardWindow.SortingOrderMin - 5;
        this.transform.FindChild("spine/1").GetComponent<Renderer>().sortingOrder = this.rewardWindow.SortingOrderMin + 5;
        this.SetTreasureInformation();
        return this;
    }

    public void Hide()
    {
        // Turns off every direct child except one named nextTitle, which is turned on whatever its
        // earlier state.
        foreach (Transform child in this.transform)
        {
            child.gameObject.SetActive(child.name == "nextTitle");
        }
    }

    public void Destroy()
    {
        // Unity's bool conversion is false for a destroyed object, so the call is skipped once the
        // object reads as destroyed.
        if (this.gameObject)
            GameObject.Destroy(this.gameObject);
    }
    private void OnDisable()
    {
        // Runs on every disable, including before destruction, so the window stops calling this
        // component.
        if (this.rewardWindow != null)
        {
            this.rewardWindow.OnClickTouch -= this.OnClickTouch;
        }
    }

    private void SetTreasureInformation()
    {
        // On a level-up above level 1, both labels show one less than the stored values. For
        // example, level 3 and nextLevel 4 appear as Lv 2 and Lv 3.
        int addLevel = 0;
        if (this.treasurePieceResult.levelUpgrade && this.treasurePieceResult.level > 1)
        {
            addLevel = -1;
        }

        this.currentLevel.text = string.Format("Lv {0}", this.treasurePieceResult.level + addLevel);
        this.nextLevel.text = string.Format("Lv {0}", this.treasurePieceResult.nextLevel + addLevel);

        // Computes the pieces held before the gain: oldLevelMaxPiece minus (gainPieceCount -
        // piece), or minus 1 when nothing was gained. With max 10, gain 5 and piece 2, this gives
        // 10 - 3 = 7.
        var currentLevelPiece = this.treasurePieceResult.oldLevelMaxPiece - (this.treasurePieceResult.gainPieceCount > 0 ? this.treasurePieceResult.gainPieceCount - this.treasurePieceResult.piece : 1);
        // The label shows one less, clamped at 0, so the example reads 6 / 10.
        this.gaugeLabel.text = string.Format("{0} / {1}", Mathf.Max(currentLevelPiece - 1, 0), this.treasurePieceResult.oldLevelMaxPiece);
        // Integer division runs first: 242 / 10 = 24, times 7 gives a width of 168. An
        // oldLevelMaxPiece of 0 throws DivideByZeroException.
        this.gaugefg.width = this.progressWidthMax / this.treasurePieceResult.oldLevelMaxPiece * currentLevelPiece;

        this.treasureName.text = TreasureInspector.instance.GetTreasureNameString(this.treasure.id);
        this.treasureGrade.spriteName = TreasureInspector.instance.GetGradeSpriteName(this.treasure.grade, false);
        this.treasureGrade.MakePixelPerfect();
        this.treasureSkill.text = TreasureInspector.instance.GetTreasureSkillString(this.treasure.id, this.treasurePieceResult.level);

        // The level labels, highlight and second gauge background stay hidden until Spine events
        // reveal them. text_start swaps gauge_bg_01 for gauge_bg_02.
        this.currentLevel.gameObject.SetActive(false);
        this.nextLevel.gameObject.SetActive(false);
        this.gaugeHighlight.SetActive(false);
        this.gaugebg1.SetActive(true);
        this.gaugebg2.SetActive(false);
        this.treasureSkill.gameObject.SetActive(true);
        this.treasureSkillArrow.SetActive(false);
    }

    public IEnumerator Show()
    {
        // Touch stays blocked until the loop_start event enables it again.
        SceneManager.instance.SetTouchActivate(false);
        gameObject.SetActive(true);

        // The Spine state exists only after the SkeletonAnimation initializes, so frames are
        // skipped until it does before subscribing.
        while (spine.state == null)
        {
            yield return null;
        }

        spine.state.Event += this.Spine_Event;
        spine.state.SetAnimation(0, "animation", false);
        AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_treasure_unlock");

        // 사용할 slot을 미리 만들어둔 다음, 그 slot을 계속 새로만든 sprite로 초기화 한다.
        var tSlot = this.spine.Skeleton.FindSlot("tr_3");
        // Waits until the animation has given the slot an attachment before replacing it.
        while (tSlot.Attachment == null)
        {
            yield return null;
        }

        var tex = TreasureInspector.instance.GetTextureLarge(this.treasure.id) as Texture2D;
        RegionAttachment att = null;
        if (tex)
        {
            // Uses the whole texture with a centred pivot at one pixel per unit.
            var treasureSprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 1.0f);
            att = SpriteAttachmentExtensions.ToRegionAttachment(treasureSprite, "Unlit/Transparent Colored", true);
            tSlot.Attachment = att;
        }

        this.ui.gameObject.SetActive(true);
        this.limited.SetActive(this.treasure != null && this.treasure.limited);

        // Hides the previous reward now that this scene's UI is visible.
        this.rewardWindow.HidePrevReward();

        this.canClose = false;
        // Never ends by itself; it stops only when the coroutine is stopped or the object is
        // disabled or destroyed. Each frame it restores the treasure attachment if anything
        // changed the slot. When no texture was found, att is null and the slot is kept empty.
        while (true)
        {
            if (tSlot.Attachment != att)
            {
                tSlot.Attachment = att;
            }
            yield return null;
        }
    }

    // --------------------------------------------
    // Etc. methods
    // --------------------------------------------

    void OnClickTouch()
    {
        this.readyToShow = true;
        // Skipping needs a nonzero loopEnd and a current entry on track 0. It then jumps that
        // entry, hides the touch prompt and blocks touch again.
        if (this.loopEnd != 0.0f)
        {
            var referent = this.spine.state.GetCurrent(0);
            if (referent != null)
            {
                referent.Time = this.loopEnd;
                this.rewardWindow.ShowTouch(false);
                SceneManager.instance.SetTouchActivate(false);
            }
        }
    }

    void Spine_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        switch (e.Data.Name)
        {
            // eff_unlock_star_start 이벤트에 별 파티클 전부 Play()하려다가, 레벨업 시에는, 이벤트가 다르니까 어쩔 수 없는 코드...
            case "eff_gauge/star_start":
                // The first particle burst plays, then the highlight and gauge foreground tweens
                // play forward.
                this.particles[0].Play();
                this.gaugeHighlight.SetActive(true);
                this.gaugeHighlight.GetComponent<UITweener>().Play(true);
                this.gaugefg.gameObject.SetActive(true);
                this.gaugefg.GetComponent<UITweener>().Play(true);
                break;
            case "eff_unlock_star_start":
                this.particles[1].Play();
                break;

            // Switches the gauge to the next level. With piece 2 and nextRemainPiece 8, the width
            // is 242 / 10 * 2 = 48 and the label reads 2 / 10. A zero sum throws.
            case "text_start":
                particles[2].Play();
                particles[3].Play();

                this.gaugebg1.SetActive(false);
                this.gaugebg2.SetActive(true);

                this.currentLevel.gameObject.SetActive(true);
                this.nextLevel.gameObject.SetActive(true);
                this.gaugefg.alpha = 1.0f;
                this.gaugefg.width = this.progressWidthMax / (this.treasurePieceResult.piece + this.treasurePieceResult.nextRemainPiece) * this.treasurePieceResult.piece;
                this.gaugeLabel.text = string.Format("{0} / {1}", Mathf.Max(this.treasurePieceResult.piece, 0), this.treasurePieceResult.piece + this.treasurePieceResult.nextRemainPiece);

                // 강제로 분신시킴 :(
                var towardy = new GameObject[]
                {
                    NGUITools.AddChild(this.currentLevel.transform.parent.gameObject, this.currentLevel.gameObject).SetPositionSame(this.currentLevel.gameObject),
                    NGUITools.AddChild(this.nextLevel.transform.parent.gameObject, this.nextLevel.gameObject).SetPositionSame(this.nextLevel.gameObject),
                };
                // Copies are added under the labels' parent. Only group-1 tweens run on them, and
                // each copy gets a SelfDestroyObject with a 1.5 timer, while the original labels
                // stay.
                foreach (var item in towardy)
                {
                    var tweens = item.GetComponents<UITweener>();
                    foreach (var tween in tweens)
                    {
                        if (tween.tweenGroup == 1)
                        {
                            tween.Play(true);
                            tween.gameObject.AddComponent<SelfDestroyObject>().ResetTimer(1.5f);
                        }
                    }
                }
                break;

            case "loop_start":
                // The loop has been reached: the time is recorded for loop_end, touch is enabled
                // and the Ok button is shown.
                this.loopStart = e.Time;
                SceneManager.instance.SetTouchActivate(true);
                this.rewardWindow.ShowButtons(RewardWindow.RewardWindowButton.Ok);
                this.canClose = true;
                break;

            case "loop_end":
                // Rewinding to the loop_start time repeats the segment between the two events
                // until a touch moves the entry or the track changes.
                state.GetCurrent(trackIndex).Time = this.loopStart;
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// All paths are relative to this object. If a child is missing, FindChild returns null and the
    /// call after it throws NullReferenceException.
    /// </summary>
    void GetObjectReference()
    {
        this.ui = this.transform.FindChild("ui");
        this.currentLevel = this.ui.FindChild("currentLevel").GetComponent<UILabel>();
        this.nextLevel = this.ui.FindChild("nextLevel").GetComponent<UILabel>();
        this.treasureName = this.ui.FindChild("treasure_name").GetComponent<UILabel>();
        this.treasureGrade = this.ui.FindChild("treasure_grade").GetComponent<UISprite>();
        this.limited = this.ui.FindChild("limited").gameObject;
        this.treasureSkill = this.ui.FindChild("treasure_skill").GetComponent<UILabel>();
        this.treasureSkillArrow = this.ui.FindChild("treasure_skill_arrow").gameObject;
        this.gaugeLabel = this.ui.FindChild("gauge_fg/gauge_label").GetComponent<UILabel>();
        this.gaugefg = this.ui.FindChild("gauge_fg").GetComponent<UISprite>();
        this.gaugeHighlight = this.ui.FindChild("gauge_fg_highlight").gameObject;
        this.gaugebg1 = this.ui.FindChild("gauge_bg_01").gameObject;
        this.gaugebg2 = this.ui.FindChild("gauge_bg_02").gameObject;

        var particlesTransform = this.transform.FindChild("particles");
        this.particles = new ParticleSystem[]
        {
            particlesTransform.FindChild("particle1").GetComponent<ParticleSystem>(),
            particlesTransform.FindChild("particle2").GetComponent<ParticleSystem>(),
            particlesTransform.FindChild("particle3").GetComponent<ParticleSystem>(),
            particlesTransform.FindChild("particle4").GetComponent<ParticleSystem>(),
            particlesTransform.FindChild("particle5").GetComponent<ParticleSystem>(),
            particlesTransform.FindChild("particle6").GetComponent<ParticleSystem>(),
        };

        spine = transform.FindChild("spine").GetComponent<SkeletonAnimation>();
    }
}
