/*
 * Plays the treasure level-up reward scene inside a RewardWindow, with the same setup and touch
 * flow as the unlock scene but with two queued Spine clips. Initialize checks the
 * TreasurePieceResult and treasure, caches child objects, layers the renderers and fills labels,
 * gauge and the before and after skill texts. Show blocks touch, plays scene_base, queues
 * scene_maxlevel when level equals nextLevel and scene_upgrade otherwise, then keeps the treasure
 * image in slot tr_3. Spine_Start reacts to whichever queued clip begins. Spine_Event fades the
 * old info out, reveals the new level, gauge and skill, and holds a loop until touch or the Ok
 * button.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules;
using Zenletia.Model;
using ZenleTia.Extensions;
using UnityEngine;

// 보물 레벨 올리는 거.
public class RewardFrom_TreasureUpgrade : MonoBehaviour, IRewardFrom
{
    // --------------------------------------------
    // Inspector
    // --------------------------------------------
    SkeletonAnimation spine;

    /// <summary>
    /// Full gauge width in pixels. Widths are computed against it with integer division, so they
    /// round down.
    /// </summary>
    readonly int progressWidthMax = 242;

    // --------------------------------------------
    // Private instance members
    // --------------------------------------------
    RewardWindow rewardWindow;

    /// <summary>
    /// Set only from a TreasurePieceResult parameter. Its level, nextLevel and piece counts drive
    /// every label, the gauge and the choice of clip.
    /// </summary>
    TreasurePieceResult treasurePieceResult;

    Treasure treasure;

    /// <summary>
    /// Time of the loop_start_button_on event. loop_end rewinds track 0 to it.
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
    UILabel treasureSkill2;
    UILabel gaugeLabel;
    UISprite gaugefg;
    GameObject gaugebg1;
    GameObject gaugebg2;
    GameObject gaugeHighlight;
    GameObject gaugeHighlight2;
    /// <summary>
    /// Filled in child order particle1 to particle6. Index 4 is for the second box-light event and
    /// index 5 for the max-level clip.
    /// </summary>
    ParticleSystem[] particles;

    /// <summary>
    /// Skeleton under spine_maxlevel. It is activated only when scene_maxlevel starts for a result
    /// whose level equals nextLevel.
    /// </summary>
    SkeletonAnimation spineUpgradeMax;
    GameObject maxlevel;
    /// <summary>
    /// Counts sfx_box_light events over the object's life and is never reset, so only the second
    /// event plays particles[4].
    /// </summary>
    int countBoxLight;

    public IRewardFrom Initialize(RewardWindow rewardWindow, object parameter)
    {
        this.rewardWindow = rewardWindow;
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

        // Must run before the sorting lines, which use spineUpgradeMax and particles.
        this.GetObjectReference();

        PopupManager.SetSortingLayer(this.gameObject, this.rewardWindow.SortingLayerName, this.rewardWindow.SortingOrderMax, this.rewardWindow.DepthMax);
        // Stacks the renderers: spine/0 at min - 5, spineUpgradeMax at min - 4, particle6 at min -
        // 3, and spine/1 at min + 5, above the window's lowest order.
        this.transform.FindChild("spine/0").GetComponent<Renderer>().sortingOrder = this.rewardWindow.SortingOrderMin - 5;
        this.transform.FindChild("spine/1").GetComponent<Renderer>().sortingOrder = this.rewardWindow.SortingOrderMin + 5;
        spineUpgradeMax.GetComponent<Renderer>().sortingOrder = this.rewardWindow.SortingOrderMin - 4;
        if (particles.Length >= 6 && particles[5] != null)
        {
            particles[5].GetComponent<Renderer>().sortingOrder = this.rewardWindow.SortingOrderMin - 3;
        }

        this.SetTreasureInformation();
        return this;
    }

    public void Hide()
    {
        // Turns off every direct child except one named nextTitle, which is turned on.
        foreach (Transform child in this.transform)
        {
            child.gameObject.SetActive(child.name == "nextTitle");
        }
    }

    public void Destroy()
    {
        // Skips the call once the object reads as destroyed under Unity's bool conversion.
        if (this.gameObject)
            GameObject.Destroy(this.gameObject);
    }


    private void OnDisable()
    {
        // Runs on every disable, so the window stops calling this component.
        if (this.rewardWindow != null)
        {
            this.rewardWindow.OnClickTouch -= this.OnClickTouch;
        }
    }
    
    private void SetTreasureInformation()
    {
        // On a level-up above level 1, the labels start one level lower. For example, level 3 and
        // nextLevel 4 show Lv 2 and Lv 3 until eff_gauge/star_start writes the unshifted values.
        int addLevel = 0;
        if (this.treasurePieceResult.levelUpgrade && this.treasurePieceResult.level > 1)
        {
            addLevel = -1;
        }
        
        this.currentLevel.text = string.Format("Lv {0}", this.treasurePieceResult.level + addLevel);
        this.nextLevel.text = string.Format("Lv {0}", this.treasurePieceResult.nextLevel + addLevel);

        // With max 10, gain 5 and piece 2, this is 10 - 3 = 7. This label shows the full 7 / 10,
        // and 242 / 10 * 7 gives width 168. An oldLevelMaxPiece of 0 throws.
        var currentLevelPiece = this.treasurePieceResult.oldLevelMaxPiece - (this.treasurePieceResult.gainPieceCount > 0 ? this.treasurePieceResult.gainPieceCount - this.treasurePieceResult.piece : 1);
        this.gaugeLabel.text = string.Format("{0} / {1}", Mathf.Max(currentLevelPiece, 0), this.treasurePieceResult.oldLevelMaxPiece);
        this.gaugefg.width = this.progressWidthMax / this.treasurePieceResult.oldLevelMaxPiece * currentLevelPiece;

        this.treasureName.text = TreasureInspector.instance.GetTreasureNameString(this.treasure.id);
        this.treasureGrade.spriteName = TreasureInspector.instance.GetGradeSpriteName(this.treasure.grade, false);
        this.treasureGrade.MakePixelPerfect();
        // The old skill text uses level - 1, clamped to at least 1, and the new one uses level, so
        // at level 1 both show the level-1 text.
        this.treasureSkill.text = TreasureInspector.instance.GetTreasureSkillString(this.treasure.id, Mathf.Max(this.treasurePieceResult.level - 1, 1));
        this.treasureSkill2.text = TreasureInspector.instance.GetTreasureSkillString(this.treasure.id, this.treasurePieceResult.level);
        // The arrow is an optional child of treasure_skill2. When present, it is hidden only for
        // REWARD-type treasures.
        if (null != this.treasureSkill2.transform.FindChild("treasure_skill_arrow"))
        {
            this.treasureSkill2.transform.FindChild("treasure_skill_arrow").gameObject.SetActive(this.treasure.type != TreasureType.REWARD);
        }

        // Level labels, highlights and the second skill start hidden; text_star reveals the second
        // skill later.
        this.currentLevel.gameObject.SetActive(false);
        this.nextLevel.gameObject.SetActive(false);
        this.gaugeHighlight.SetActive(false);
        this.gaugeHighlight2.SetActive(false);
        this.gaugebg1.SetActive(true);
        this.gaugebg2.SetActive(false);
        this.treasureSkill.gameObject.SetActive(true);
        this.treasureSkill2.gameObject.SetActive(false);
    }

    // --------------------------------------------
    // Etc. methods
    // --------------------------------------------

    public IEnumerator Show()
    {
        SceneManager.instance.SetTouchActivate(false);
        gameObject.SetActive(true);

        while (spine.state == null)
        {
            yield return null;
        }

        spine.state.Event += this.Spine_Event;
        spine.state.Start += this.Spine_Start;
        spine.state.SetAnimation(0, "scene_base", false);
        // Equal level and nextLevel means the treasure was already at max. In that case
        // scene_maxlevel follows scene_base instead of scene_upgrade, and Spine_Start handles
        // whichever clip begins.
        if (treasurePieceResult.nextLevel == treasurePieceResult.level)
        {
            spine.state.AddAnimation(0, "scene_maxlevel", false, 0.0f);
        }
        else
        {
            spine.state.AddAnimation(0, "scene_upgrade", false, 0.0f);
        }
        AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_treasure_upgrade_1");

        // 사용할 slot을 미리 만들어둔 다음, 그 slot을 계속 새로만든 sprite로 초기화 한다.
        var tSlot = this.spine.Skeleton.FindSlot("tr_3");
        while (tSlot.Attachment == null)
        {
            yield return null;
        }
        var tex = TreasureInspector.instance.GetTextureLarge(this.treasure.id) as Texture2D;
        RegionAttachment att = null;
        if (tex)
        {
            var treasureSprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 1.0f);
            att = SpriteAttachmentExtensions.ToRegionAttachment(treasureSprite, "Unlit/Transparent Colored", true);
            tSlot.Attachment = att;
        }

        // Here the gauge and level labels are shown at once. eff_gauge/star_start hides the labels
        // again before text_star brings them back.
        this.ui.gameObject.SetActive(true);
        this.gaugefg.gameObject.SetActive(true);
        this.currentLevel.gameObject.SetActive(true);
        this.nextLevel.gameObject.SetActive(true);
        this.limited.SetActive(this.treasure != null && this.treasure.limited);

        this.rewardWindow.HidePrevReward();

        this.canClose = false;
        // Never ends by itself. Each frame it restores the treasure attachment if the slot
        // changed; when no texture was found, att is null and the slot is kept empty.
        while (true)
        {
            if (tSlot.Attachment != att)
            {
                tSlot.Attachment = att;
            }
            yield return null;
        }
    }
    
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
        return;
    }
    
    void Spine_Start(Spine.AnimationState state, int trackIndex)
    {
        // Start can fire with no usable entry, so those calls are ignored.
        if (state == null || state.GetCurrent(trackIndex) == null || state.GetCurrent(trackIndex).Animation == null)
        {
            return;
        }

        // Fires for every entry that starts, so scene_base falls through to the default case.
        switch (state.GetCurrent(trackIndex).Animation.Name)
        {
            case "scene_maxlevel":
                if (this.treasurePieceResult.level == this.treasurePieceResult.nextLevel)
                {
                    AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_treasure_upgrade_max");
                    this.particles[5].Play();
                    // Shows the max-level skeleton and marker and hides the level labels, since
                    // there is no next level to show.
                    this.spineUpgradeMax.gameObject.SetActive(true);
                    this.maxlevel.SetActive(true);
                    this.currentLevel.gameObject.SetActive(false);
                    this.nextLevel.gameObject.SetActive(false);
                }
                break;

            case "scene_upgrade":
                AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_treasure_upgrade_2");
                break;
            default:
                break;
        }
    }


    void Spine_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        switch (e.Data.Name)
        {
            // Named here so this event does not reach the default warning.
            case "sfx_coupon":
                break;

            // Fades the name, grade and old skill by playing their TweenAlpha backwards, and hides
            // the labels and the limited marker. It also writes the real levels (level 3, next 4
            // gives Lv 3 and Lv 4) so that text_star reveals the new values.
            case "eff_gauge/star_start":
                particles[0].Play();
                this.gaugeHighlight.SetActive(true);
                this.gaugeHighlight.GetComponent<UITweener>().Play(true);
                this.gaugeHighlight2.SetActive(true);
                this.gaugeHighlight2.GetComponent<UITweener>().Play(true);
                this.gaugefg.gameObject.SetActive(true);
                this.gaugefg.GetComponent<UITweener>().Play(true);
                this.treasureName.GetComponent<TweenAlpha>().Play(false);
                this.treasureGrade.GetComponent<TweenAlpha>().Play(false);
                this.treasureSkill.GetComponent<TweenAlpha>().Play(false);
                this.currentLevel.gameObject.SetActive(false);
                this.nextLevel.gameObject.SetActive(false);
                this.limited.SetActive(false);
                this.currentLevel.text = string.Format("Lv {0}", this.treasurePieceResult.level);
                this.nextLevel.text = string.Format("Lv {0}", this.treasurePieceResult.nextLevel);
                break;

            case "sfx_box_light": 
                ++countBoxLight;
                if (countBoxLight == 2)
                {
                    // 만렙 보물의 레벨업 상황
                    particles[4].Play();
                }
                break;

            case "text_star": // 텍스트와 별 파티클 재생, **다음 레벨 세팅을 여기서 초기화 합니다. 꼭 기억할 것**
                particles[2].Play();

                // At max level, the first gauge background stays and the gauge keeps its old
                // values. Otherwise the second background is shown and the gauge is refilled.
                bool maxLevel = treasurePieceResult.level == treasurePieceResult.nextLevel;
                this.gaugebg1.SetActive(maxLevel);
                this.gaugebg2.SetActive(!maxLevel);
                if (!maxLevel)
                {
                    this.currentLevel.gameObject.SetActive(true);
                    this.nextLevel.gameObject.SetActive(true);

                    // 강제로 분신시킴 :(
                    var towardy = new GameObject[]
                    {
                        NGUITools.AddChild(this.currentLevel.transform.parent.gameObject, this.currentLevel.gameObject).SetPositionSame(this.currentLevel.gameObject),
                        NGUITools.AddChild(this.nextLevel.transform.parent.gameObject, this.nextLevel.gameObject).SetPositionSame(this.nextLevel.gameObject)
                    };
                    // Copies are added under the labels' parent. Only group-1 tweens run on them,
                    // and each copy gets a SelfDestroyObject with a 1.5 timer while the originals
                    // stay.
                    foreach (var item in towardy)
                    {
                        var tweens = item.GetComponents<UITweener>();
                        foreach (var tween in tweens)
                        {
                            if (tween.tweenGroup == 1) {
                                tween.Play(true);
                                tween.gameObject.AddComponent<SelfDestroyObject>().ResetTimer(1.5f);
                            }
                        }
                    }
                    
                    this.gaugefg.alpha = 1.0f;
                    // With piece 2 and nextRemainPiece 8, the width is 242 / 10 * 2 = 48 and the
                    // label reads 2 / 10. A zero sum throws.
                    this.gaugefg.width = this.progressWidthMax / (this.treasurePieceResult.piece + this.treasurePieceResult.nextRemainPiece) * this.treasurePieceResult.piece;
                    this.gaugeLabel.text = string.Format("{0} / {1}", Mathf.Max(this.treasurePieceResult.piece, 0), this.treasurePieceResult.piece + this.treasurePieceResult.nextRemainPiece);
                }

                // Fades the name and grade back in and shows the new skill text.
                this.treasureName.GetComponent<TweenAlpha>().Play(true);
                this.treasureGrade.GetComponent<TweenAlpha>().Play(true);
                this.treasureSkill2.gameObject.SetActive(true);
                this.treasureSkill2.GetComponent<TweenAlpha>().Play(true);
                // Restores the limited marker that eff_gauge/star_start hid.
                this.limited.SetActive(this.treasure != null && this.treasure.limited);
                break;

            case "loop_start_button_on":
                // The loop has been reached: the time is recorded for loop_end, touch is enabled
                // and the Ok button is shown.
                this.loopStart = e.Time;
                SceneManager.instance.SetTouchActivate(true);
                this.rewardWindow.ShowButtons(RewardWindow.RewardWindowButton.Ok);
                this.canClose = true;
                break;

            case "loop_end":
                // Rewinding to the loop start repeats the segment until a touch moves the entry or
                // the track changes.
                state.GetCurrent(trackIndex).Time = this.loopStart;
                break;

            default:
                // Logs the name of any event this scene does not handle.
                Debug.LogWarning(e.Data.name);
                break;
        }
    }
    
    /// <summary>
    /// All paths are relative to this object. A missing child makes FindChild return null, and the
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
        this.treasureSkill2 = this.ui.FindChild("treasure_skill2").GetComponent<UILabel>();
        this.gaugeLabel = this.ui.FindChild("gauge_fg/gauge_label").GetComponent<UILabel>();
        this.gaugefg = this.ui.FindChild("gauge_fg").GetComponent<UISprite>();
        this.gaugeHighlight = this.ui.FindChild("gauge_fg_highlight").gameObject;
        this.gaugeHighlight2 = this.ui.FindChild("gauge_fg_highlight2").gameObject;
        this.gaugebg1 = this.ui.FindChild("gauge_bg_01").gameObject;
        this.gaugebg2 = this.ui.FindChild("gauge_bg_02").gameObject;

        var particlesTransform = this.transform.FindChild("particles");
        this.particles = new ParticleSystem[] {
            particlesTransform.FindChild("particle1").GetComponent<ParticleSystem>(),
            particlesTransform.FindChild("particle2").GetComponent<ParticleSystem>(),
            particlesTransform.FindChild("particle3").GetComponent<ParticleSystem>(),
            particlesTransform.FindChild("particle4").GetComponent<ParticleSystem>(),
            particlesTransform.FindChild("particle5").GetComponent<ParticleSystem>(),
            particlesTransform.FindChild("particle6").GetComponent<ParticleSystem>(),
        };

        this.spine = this.transform.FindChild("spine").GetComponent<SkeletonAnimation>();
        this.spineUpgradeMax = this.transform.FindChild("spine_maxlevel").GetComponent<SkeletonAnimation>();
        this.maxlevel = this.transform.FindChild("maxlevel").gameObject;
    }
}
