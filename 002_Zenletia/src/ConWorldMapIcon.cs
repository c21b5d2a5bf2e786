/*
 * Drives one icon on a world map: Awake caches child objects by path, Init fixes the icon's
 * position index and stage number, and SetState redraws the lock, coin counter, highlight, light,
 * completion mark and click area from progress values and SharedData flags. Icons whose index is
 * below ConWorldMainLayer.stageCount store their stage in SharedData and open the stage info layer
 * when clicked; icons at or beyond it open the slot machine layer instead. When that layer closes,
 * its remaining count is fed back into SetState while a coroutine flies coin sprites to the parent
 * layer's coin object and credits the shared reward coin.
 */
using System.Collections;
using UnityEngine;
using Zenletia.Common;
using Zenletia.Support;

public class ConWorldMapIcon : MonoBehaviour
{
    // Reference Object below
    ConWorldMainLayer parentLayer;
    UISprite icon;
    GameObject lockObj;
    GameObject coinObj;
    UILabel coinAmount;
    BoxCollider btnCollider;
    UISprite iconOn;
    GameObject lightObj;
    GameObject completeObj;

    /// <summary>
    /// index is the icon's position on the map, stageNum the stage it opens, and currentIndex the
    /// last value passed to SetState before any adjustment.
    /// </summary>
    int index;
    int stageNum;
    int currentIndex;

    /// <summary>
    /// Suffixes appended to the stage sprite name for open and locked icons.
    /// </summary>
    readonly string tagNormal = "normal";
    readonly string tagDisable = "disable";

    void Awake()
    {
        this.btnCollider = this.transform.GetComponent<BoxCollider>();

        this.icon = this.transform.Find("Icon").GetComponent<UISprite>();
        this.lockObj = this.transform.Find("Lock").gameObject;
        this.coinObj = this.transform.Find("Coin").gameObject;
        this.coinAmount = this.transform.Find("Coin/Amount").GetComponent<UILabel>();
        this.iconOn = this.transform.Find("On").GetComponent<UISprite>();
        this.lightObj = this.transform.Find("Light").gameObject;
        this.completeObj = this.transform.Find("Complete").gameObject;
    }

    public void Init(ConWorldMainLayer p, int startNum, int index)
    {
        this.parentLayer = p;
        this.index = index;
        // Example: startNum 10 and index 2 give stage 12.
        this.stageNum = startNum + index;
    }

    IEnumerator PlayCoinLightEffect()
    {
        var coinEffectSpine = this.transform.Find("CoinEffect/Spine").GetComponent<Spine.Unity.SkeletonAnimation>();

        coinEffectSpine.gameObject.SetActive(true);
        // Plays the clip once on track 0 and waits for it to complete before hiding the effect
        // again.
        var tracker = coinEffectSpine.state.SetAnimation(0, "animation", false);
        yield return new Spine.Unity.WaitForSpineAnimationComplete(tracker);
        coinEffectSpine.gameObject.SetActive(false);
    }

    public IEnumerator PlayCoinEffect(GameObject endPoint)
    {
        var coinEffectObj = this.transform.Find("CoinEffect").gameObject;
        var coinEffectTrail = this.transform.Find("CoinEffect/Trail").gameObject;
        coinEffectObj.SetActive(true);
        // The trail object is only a template cloned below, so it stays hidden itself.
        coinEffectTrail.SetActive(false);

        if (SharedData.instance.isOpenNextStage)
        {
            this.iconOn.GetComponent<TweenAlpha>().enabled = true;
            this.iconOn.transform.Find("particle").gameObject.SetActive(false);
        }

        if (endPoint != null)
        {
            SoundManager.instance.PlaySound("se_starpocket_open");

            // Ten copies of the trail are spawned under the template's parent, each flying from
            // the coin effect to endPoint.
            for (var i = 0; i < 10; ++i)
            {
                var go = NGUITools.AddChild(coinEffectTrail.transform.parent.gameObject, coinEffectTrail) as GameObject;
                if (go)
                {
                    go.SetActive(true);

                    var missile = go.AddComponent<ObjectMissile>();
                    float delay = 0f;
                    // Each copy flies for a random 1 to 2 seconds and destroys itself after that
                    // same time.
                    var duration = Random.Range(1f, 2f);
                    go.AddComponent<SelfDestroyObject>().ResetTimer(duration);

                    // The fade starts 0.3 seconds before arrival so each copy is invisible when it
                    // lands; with duration 1.6 it fades from 1.3 to 1.6 seconds.
                    TweenAlpha.Begin(go.transform.FindChild("Icon/Icon").gameObject, 0.3f, 0f).delay = duration - 0.3f;
                    missile.Fire(coinEffectObj.transform.position, endPoint.transform.position, duration, () =>
                    {
                    }, delay, 0.6f);
                }
            }
            // The wait is fixed at 1.5 seconds, so copies with longer flights may still be moving
            // when the caller continues.
            yield return new WaitForSeconds(1.5f);
        }
    }

    public void ShowOpenEffect()
    {
        StartCoroutine(this.PlayOpenEffect());
    }

    IEnumerator PlayOpenEffect()
    {
        var openParticleObj = this.transform.Find("OpenParticle").gameObject;
        if (openParticleObj)
        {
            openParticleObj.SetActive(true);
        }

        SoundManager.instance.PlaySound("se_treasure_slot_unlock");
        // The lock animation runs in parallel; it and this wait both last 0.5 seconds, so the lock
        // disappears about when the open clip starts.
        this.StartCoroutine(this.PlayLockOpenEffect());
        yield return new WaitForSeconds(0.5f);

        var openSpine = this.transform.Find("OpenSpine").GetComponent<Spine.Unity.SkeletonAnimation>();
        if (openSpine)
        {
            openSpine.gameObject.SetActive(true);
            SoundManager.instance.PlaySound("se_stage_open");

            var tracker = openSpine.state.SetAnimation(0, "animation", false);
            yield return new Spine.Unity.WaitForSpineAnimationComplete(tracker);
        }

        // 별표시 이펙트 출력
        var upPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "StageUpParticle");
        var upParticle = NGUITools.AddChild(this.gameObject, upPrefab);
        upParticle.transform.localPosition = new Vector3(0f, 0f, 0f);

        // Inside a window, the particle renderer takes the window's sorting layer with an order 50
        // above the window's highest, so it draws over the window's content.
        var winbase = this.GetComponentInParent<WindowBase>();
        if (winbase)
        {
            var upParticleRenderer = upParticle.transform.Find("particle_up").GetComponent<Renderer>();
            upParticleRenderer.sortingLayerName = winbase.SortingLayerName;
            upParticleRenderer.sortingOrder = winbase.SortingOrderMax + 50;
        }

        // The particle is kept for two seconds, then hidden and destroyed.
        yield return new WaitForSeconds(2f);

        upParticle.SetActive(false);
        Object.Destroy(upParticle);
    }

    IEnumerator PlayLockOpenEffect()
    {
        var lockPositionTween = this.lockObj.GetComponent<TweenPosition>();
        if (lockPositionTween)
        {
            // Enabling the tweens starts them; the lock is hidden after half a second whether or
            // not they have finished.
            lockPositionTween.enabled = true;
        }

        var lockRotationTween = this.lockObj.GetComponent<TweenRotation360>();
        if (lockRotationTween)
        {
            lockRotationTween.enabled = true;
        }

        yield return new WaitForSeconds(0.5f);
        this.lockObj.SetActive(false);
    }

    public void SetState(int currentIndex = 0, int progressCount = 0, int totalCount = 0, bool isStageInfo = false)
    {
        // The field keeps the value as passed, while the parameter is lowered by one below when a
        // next stage is pending; OnStage and its slot machine callback use the field.
        this.currentIndex = currentIndex;

        // 현재 진행중인 탑 오픈 확인
        if (SharedData.instance.isOpenNextStage)
        {
            if (currentIndex > 0)
            {
                // Example: currentIndex 3 with a pending next stage gives 2, so icon 2 counts as
                // current and icon 3 stays locked in this call.
                currentIndex -= 1;
            }
        }

        var iconStageClear = index >= ConWorldMainLayer.stageCount;
        var iconStageCurrent = currentIndex == index;
        var iconStageOpen = currentIndex >= index;
        // Regular icons are complete once progressCount reaches totalCount, so the default 0 and 0
        // already mark them complete; icons at or beyond stageCount are complete only while
        // current with progressCount zero.
        var statusClear = iconStageClear ? iconStageCurrent && !(progressCount > 0) : progressCount >= totalCount;

        // NGUI colour markup draws progress and total in two colours, for example 2 and 5 giving
        // 2/5.
        this.coinAmount.text = string.Format("[FFD02EFF]{0}[-][D5CDCDFF]/{1}[-]", progressCount, totalCount);
        this.lockObj.SetActive(!iconStageOpen);
        this.coinObj.SetActive((index < ConWorldMainLayer.stageCount) && iconStageOpen);
        // Example: an open icon at index 0 uses conworld_stage_01_normal, and disable replaces
        // normal when locked.
        this.icon.spriteName = string.Format("conworld_stage_0{0}_{1}", (index + 1), iconStageOpen ? this.tagNormal : this.tagDisable);
        this.icon.MakePixelPerfect();
        this.completeObj.SetActive(statusClear);

        // This reduces to: no next stage pending, or a reward coin amount above zero; otherwise
        // the light and the highlight are both hidden.
        if (!SharedData.instance.isOpenNextStage || (SharedData.instance.isOpenNextStage && SharedData.instance.conWorldRewardCoin > 0))
        {
            if (iconStageClear)
            {
                this.lightObj.SetActive(iconStageCurrent && progressCount > 0);
                this.iconOn.gameObject.SetActive(false);
            }
            else
            {
                this.iconOn.spriteName = string.Format("conworld_stage_0{0}_on", (index + 1));
                this.iconOn.MakePixelPerfect();
                // On the map the highlight uses a fixed 4.4 scale, while the stage info layout
                // below uses four times its own factor.
                this.iconOn.transform.localScale = new Vector3(4.4f, 4.4f, 1f);
                this.iconOn.gameObject.SetActive(iconStageCurrent);
                this.lightObj.SetActive(false);
            }
        }
        else
        {
            this.lightObj.SetActive(false);
            this.iconOn.gameObject.SetActive(false);
        }

        // Recentring comes after the count text is set so the alignment uses the new text.
        if (this.coinObj.activeSelf)
        {
            this.coinObj.GetComponent<CenterAlign>().Recenter();
        }

        // 스테이지 선택 레이어 아이콘 세팅
        if (isStageInfo)
        {
            // 처음, 3, 4번째 아이콘 일 경우 반전
            var isFlip = index == 0 || index == 2 || index == 3;
            // Index 0 is scaled to 0.9 and every other index to 0.75; the highlight gets four
            // times that, such as 3.6 for index 0.
            var scaleFactor = index == 0 ? 0.9f : 0.75f;
            this.icon.flip = this.iconOn.flip = isFlip ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing; ;
            this.icon.transform.localScale = new Vector3(scaleFactor, scaleFactor, 1f);
            this.iconOn.transform.localScale = new Vector3(scaleFactor * 4f, scaleFactor * 4f, 1f);
        }
        else
        {
            // Regular icons are clickable whenever open; icons at or beyond stageCount also need
            // to be incomplete.
            this.btnCollider.enabled = iconStageClear ? iconStageOpen && !statusClear : iconStageOpen;
        }  
    }

    void OnStage()
    {
        if (index < ConWorldMainLayer.stageCount)
        {
            // 이미 모두 획득했다면
            if (this.completeObj != null && this.completeObj.activeSelf)
            {
                // The error key is chosen by whether the stored currentIndex is below stageCount.
                var msg = I2.Loc.ScriptLocalization.Get(this.currentIndex < ConWorldMainLayer.stageCount ? "Text.ConWorld.Disable.Error" : "Text.ConWorld.DisableAll.Error");
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, msg, UIWidget.Pivot.Center, null);
                return;
            }

            SharedData.instance.stage = this.stageNum;
            SceneManager.instance.ShowLayer("StageInfo_Layer", SceneManager.HidePrevLayerType.NONE);
        }
        else
        {
            var layer = SceneManager.instance.ShowLayer("ConWorldSlotMachineLayer", SceneManager.HidePrevLayerType.NONE);
            if (layer && layer is ConWorldSlotMachineLayer)
            {
                ConWorldSlotMachineLayer conWorldSlotMachineLayer = layer as ConWorldSlotMachineLayer;
                // When the slot machine closes, the coin effect starts first and SetState then
                // redraws this icon with the stored currentIndex, the remaining count as progress
                // and total 0.
                conWorldSlotMachineLayer.OnCloseSlotMachine = (remainCount) =>
                {
                    // StartCoroutine runs the coroutine up to its first wait at once, so with no
                    // reward coin the amount is zeroed before SetState reads it.
                    StartCoroutine(TempSlotmachineClearCoinEffect());
                    SetState(currentIndex, remainCount);
                };
            }
        }
    }

    IEnumerator TempSlotmachineClearCoinEffect()
    {
        if (parentLayer && SharedData.instance.conWorldRewardCoin > 0)
        {
            // Touch input stays off from the start of the coin flight until the total is updated.
            SceneManager.instance.SetTouchActivate(false);
            yield return new WaitForSeconds(0.2f);

            yield return StartCoroutine(this.PlayCoinEffect(parentLayer.CoinObject));
            parentLayer.UpdateTotalCoin(SharedData.instance.conWorldRewardCoin);

            SceneManager.instance.SetTouchActivate(true);
        }

        // The reward amount is cleared whether or not the effect ran, so it is not credited twice.
        SharedData.instance.conWorldRewardCoin = 0;
    }
}
