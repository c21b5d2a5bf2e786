/*
 * Drives the coin world screen. Initialize locks touch, asks the server for progress and starts
 * Show, which polls every 0.1 s until the server callback has stored the data in SharedData and
 * set isInit. Show then builds the stage icons, starts the countdown, the first-entry intro, the
 * background loop and the music. After the window's own show finishes, it unlocks touch and may
 * play a gift layer and then the clear effect. The clear effect consumes
 * SharedData.conWorldRewardCoin and isOpenNextStage, which are set elsewhere, and adds the reward
 * back into the coin total.
 */
using System.Collections;
using I2.Loc;
using Spine.Unity;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;
using UnityEngine;
using Valrinor.Audio;

public class ConWorldMainLayer : WindowBase
{
    /// <summary>
    /// Number of regular stages; the map holds stageCount + 1 icons, and the last one is the slot
    /// machine entry.
    /// </summary>
    public static readonly int stageCount = 5;

    /// <summary>
    /// Index of the stage the player is currently on, derived from the server's clear grades; each
    /// icon gets it in SetState.
    /// </summary>
    private int currentIndex = 0;
    /// <summary>
    /// Set only by the successful server callback. If the request fails, Show keeps polling until
    /// the layer is closed.
    /// </summary>
    private bool isInit = false;
    
    private GameObject introObj;
    private GameObject introBg;
    private GameObject introConObj;
    private SkeletonAnimation introConSpine;
    private GameObject introCommentTop;
    private UILabel introCommentTopText;
    private GameObject introSlotMachineObj;
    private GameObject introCommentBottom;
    private UILabel introCommentBottomText;

    private GameObject titleParticleObj;
    
    private SkeletonAnimation bgSpine;

    private UILabel timer;
    private UILabel totalCoin;
    private GameObject totalCoinIcon;
    private GameObject mapIconObj;

    private Menu worldMenu;

    /// <summary>
    /// Indexed 0..stageCount; the slot at stageCount is the slot machine icon.
    /// </summary>
    private ConWorldMapIcon[] mapIcons = new ConWorldMapIcon[stageCount + 1];

    /// <summary>
    /// Extra slot machine purchases from the server; shown as the coin count of the last icon.
    /// </summary>
    private int slotMachineCount = 0;

    /// <summary>
    /// Coin total on display. It starts as the server total minus any reward not yet animated, so
    /// the clear effect can add that reward back.
    /// </summary>
    private int totalCoinAmount = 0;

    /// <summary>
    /// Taken from param[0] and consumed once in Show, where it opens the gift layer before the
    /// clear effect.
    /// </summary>
    private bool masterHeartGift = false;
    
    /// <summary>
    /// Touch stays off until Show's window-show callback turns it back on. The request and the
    /// coroutine start together, and Show waits for the reply.
    /// </summary>
    public override void Initialize(params object[] param)
    {
        SceneManager.instance.SetTouchActivate(false);

        base.Initialize(param);

        // The parameter is optional; any missing or non-bool first argument leaves the gift flag
        // false.
        if (param != null && param.Length > 0 && param[0] is bool)
            masterHeartGift = (bool) param[0];

        CallConWorldInfo();

        StartCoroutine(Show());
    }

    /// <summary>
    /// Registers the "Menu" child with CoinManager while the layer is active; OnDisable removes the
    /// same instance, so the two calls stay paired.
    /// </summary>
    private void OnEnable()
    {
        Transform menuTransform = transform.FindChild("Menu");
        if (menuTransform)
            worldMenu = menuTransform.GetComponent<Menu>();

        if (CoinManager.instance && worldMenu)
        {
            CoinManager.instance.AddMenu(worldMenu);
            CoinManager.instance.UpdateCoins();
        }
    }

    private void OnDisable()
    {
        if (CoinManager.instance && worldMenu)
            CoinManager.instance.RemoveMenu(worldMenu);
    }

    /// <summary>
    /// Every path must exist in the prefab; a missing one makes Find return null and the chained
    /// GetComponent or gameObject call throw.
    /// </summary>
    protected override void GetRefObject()
    {
        bgSpine = transform.Find("Bg/Spine").GetComponent<SkeletonAnimation>();
        timer = transform.Find("Top/RemainTime/Text").GetComponent<UILabel>();
        totalCoin = transform.Find("Top/TotalCoin/Amount").GetComponent<UILabel>();
        totalCoinIcon = transform.Find("Top/TotalCoin/Icon").gameObject;
        mapIconObj = transform.Find("Map/MapIcons/0/MapIcon").gameObject;
        titleParticleObj = transform.Find("Top/Title/Particle").gameObject;
        introObj = transform.Find("Intro").gameObject;
        introBg = transform.Find("Intro/Bg").gameObject;
        introConObj = transform.Find("Intro/Con").gameObject;
        introConSpine = transform.Find("Intro/Con/Spine").GetComponent<SkeletonAnimation>();
        introCommentTop = transform.Find("Intro/CommentTop").gameObject;
        introCommentTopText = transform.Find("Intro/CommentTop/Text").GetComponent<UILabel>();
        introSlotMachineObj = transform.Find("Intro/SlotMachine").gameObject;
        introCommentBottom = transform.Find("Intro/CommentBottom").gameObject;
        introCommentBottomText = transform.Find("Intro/CommentBottom/Text").GetComponent<UILabel>();
        
    }

    /// <summary>
    /// On success, stores the world data in SharedData and sets currentIndex, the coin label and
    /// isInit. Both the unavailable and the error paths show the same popup, whose confirm closes
    /// the layer.
    /// </summary>
    private void CallConWorldInfo()
    {
        ApiRequest.ConWorld()
        .Call((result) =>
        {
            if (result.coinWorld != null && result.coinWorld.available)
            {
                //콘월드 진행정보 저장
                AlwaysOnMonoBehaviour<SharedData>.instance.conWorld = result.coinWorld;
                slotMachineCount = result.coinWorldSlotMachineExtraBuyCount;

                //임시로 가장 높은 스테이지 인덱스 확인.
                currentIndex = 0;
                // Example: clearGrades [3,2] with rewardsCoinPouchList [3,3,…] gives lastIndex 1;
                // 2 < 3, so currentIndex is 1. With grades [3,3] the last stage meets its
                // requirement, so currentIndex becomes 2.
                if (result.coinWorld.clearGrades.Count > 0)
                {
                    int lastIndex = result.coinWorld.clearGrades.Count - 1;
                    if (result.coinWorld.rewardsCoinPouchList.Count > lastIndex && result.coinWorld.clearGrades[lastIndex] >= result.coinWorld.rewardsCoinPouchList[lastIndex])
                    {
                        currentIndex = result.coinWorld.clearGrades.Count;
                    }
                    else
                    {
                        currentIndex = result.coinWorld.clearGrades.Count - 1;
                    }
                }

                //초기화하면서 콘 처리
                totalCoinAmount = result.coinWorldTotalCoin;
                // Example: a server total of 500 with a pending reward of 40 shows 460;
                // PlayClearEffect later calls UpdateTotalCoin(40) to reach 500.
                if (AlwaysOnMonoBehaviour<SharedData>.instance.conWorldRewardCoin > 0)
                {
                    totalCoinAmount -= AlwaysOnMonoBehaviour<SharedData>.instance.conWorldRewardCoin;
                }
                totalCoin.text = totalCoinAmount.ToString();

                isInit = true;
            }
            else
            {
                string str = ScriptLocalization.Get("Text.ConWorld.Close.Error");
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, str, UIWidget.Pivot.Center, () => { Close(); }, null);
            }
        }, (errorType) =>
        {
            string str = ScriptLocalization.Get("Text.ConWorld.Close.Error");
            SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, str, UIWidget.Pivot.Center, () => { Close(); }, null);
        });
    }

    /// <summary>
    /// Must not build icons before the callback fills SharedData.conWorld, hence the isInit wait at
    /// the top.
    /// </summary>
    private IEnumerator Show()
    {
        //콘월드 정보를 가져올때까지 대기
        while (!isInit)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // The component is added to the template before the loop so every clone made from it
        // already carries a ConWorldMapIcon.
        mapIconObj.AddComponent<ConWorldMapIcon>();
        for (int i = 0; i <= stageCount; i++)
        {
            GameObject iconObj = mapIconObj;
            // Icon 0 reuses the template in place; the others are clones reparented under
            // Map/MapIcons/i with scale and position reset.
            if (i > 0)
            {
                iconObj = Object.Instantiate(mapIconObj);
                iconObj.transform.parent = transform.Find("Map/MapIcons/" + i).transform;
                iconObj.transform.localScale = new Vector3(1, 1, 1);
                iconObj.transform.localPosition = new Vector3(0, 0, 0);
                iconObj.name = "MapIcon";
            }
            mapIcons[i] = iconObj.GetComponent<ConWorldMapIcon>();
            mapIcons[i].Init(this, AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.minStageNum, i);
            int coinCond = 0;
            if (AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.rewardsCoinPouchList != null && AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.rewardsCoinPouchList.Count > i)
            {
                coinCond = AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.rewardsCoinPouchList[i];
            }

            int coinCount = 0;
            // Regular stages show their clear grade, or 0 if not reached; the final icon shows the
            // slot machine count instead.
            if (i < stageCount)
            {
                if (AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.clearGrades != null && AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.clearGrades.Count > i)
                {
                    coinCount = AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.clearGrades[i];
                }
            }
            else
            {
                coinCount = slotMachineCount;
            }
            mapIcons[i].SetState(currentIndex, coinCount, coinCond, false);
        }

        // Started by name, so it can be stopped with StopCoroutine using the same string.
        StartCoroutine("PlayConWorldTimer");

        //첫입장시만 보여주자
        bool isShowIntroAnim = false;
        // The intro plays only while no stage has a grade and the flag is 0. Playing it sets the
        // flag to 1, and any entry with grades resets it to 0, so an empty grade list later shows
        // the intro again.
        if (AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.clearGrades == null || AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.clearGrades.Count == 0)
        {
            if (PlayerPrefs.GetInt("conWorldIntroSkip", 0) == 0)
            {
                PlayerPrefs.SetInt("conWorldIntroSkip", 1);
                PlayerPrefs.Save();
                isShowIntroAnim = true;
            }
        }
        else
        {
            PlayerPrefs.SetInt("conWorldIntroSkip", 0);
            PlayerPrefs.Save();
        }

        if (isShowIntroAnim)
        {
            introCommentTopText.text = ScriptLocalization.Get("Text.ConWorld.Intro.CommentTop");
            introCommentBottomText.text = ScriptLocalization.Get("Text.ConWorld.Intro.CommentBottom");
            StartCoroutine(PlayIntroAnim());
        }

        titleParticleObj.SetActive(true);
        bgSpine.gameObject.SetActive(true);
        StartCoroutine(PlayBgAnim());

        AlwaysOnMonoBehaviour<SoundManager>.instance.PlayBGM("bgm_conworld", true);
        
        // This callback runs after the window's show, which is where touch locked in Initialize is
        // released.
        Show(delegate
        {
            SceneManager.instance.SetTouchActivate(true);

            WindowBase effectLayer = null;
            // With a gift pending, the clear effect waits until this layer is activated again
            // after the gift layer; otherwise it runs at once, but only if a reward coin is
            // pending.
            if (masterHeartGift)
            {
                masterHeartGift = false;
                effectLayer = SceneManager.instance.ShowLayer("CheeringGiftLayer", SceneManager.HidePrevLayerType.NONE, this, null);
                effectLayer.OnActivatedFromBack = () => { StartCoroutine(PlayClearEffect()); };
            }
            else if (AlwaysOnMonoBehaviour<SharedData>.instance.conWorldRewardCoin > 0)
            {
                StartCoroutine(PlayClearEffect());
            }
        }, false);
    }

    /// <summary>
    /// Locks touch for the whole sequence and unlocks it at the end. It zeroes the pending reward
    /// so the coin animation does not replay on a later entry.
    /// </summary>
    private IEnumerator PlayClearEffect()
    {
        SceneManager.instance.DisableTouchScreen();

        yield return new WaitForSeconds(0.2f);

        //코인보상있을때만
        if (AlwaysOnMonoBehaviour<SharedData>.instance.conWorldRewardCoin > 0)
        {
            // When a new stage was opened, currentIndex already points past the cleared stage, so
            // the coins fly from the previous icon.
            int clearIndex = AlwaysOnMonoBehaviour<SharedData>.instance.isOpenNextStage ? currentIndex - 1 : currentIndex;
            //클리어한 stage 아이콘에서 코인이 날라간다
            yield return StartCoroutine(mapIcons[clearIndex].PlayCoinEffect(totalCoinIcon));

            //보유 코인 보여지는 곳에 이팩트
            UpdateTotalCoin(AlwaysOnMonoBehaviour<SharedData>.instance.conWorldRewardCoin);
        }
        //코인 보상 완료처리
        AlwaysOnMonoBehaviour<SharedData>.instance.conWorldRewardCoin = 0;

        GameObject upPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "StageUpParticle");
        GameObject upParticle = NGUITools.AddChild(totalCoin.gameObject, upPrefab);
        upParticle.transform.localPosition = new Vector3(-20f, 0f, 0f);
        // The particle's renderer is put in the window's sorting layer, 50 above its highest
        // order, so it draws over the window's widgets.
        var winbase = GetComponentInParent<WindowBase>();
        if (winbase != null)
        {
            Renderer upParticleRenderer = upParticle.transform.Find("particle_up").GetComponent<Renderer>();
            upParticleRenderer.sortingLayerName = winbase.SortingLayerName;
            upParticleRenderer.sortingOrder = winbase.SortingOrderMax + 50;
        }

        yield return new WaitForSeconds(0.3f);

        //스테이지 진행됫을때만
        if (AlwaysOnMonoBehaviour<SharedData>.instance.isOpenNextStage)
        {
            // currentIndex is the newly opened stage; after its open effect the icon is given its
            // state again, computed the same way as in Show.
            ConWorldMapIcon openIcon = mapIcons[currentIndex];
            openIcon.ShowOpenEffect();

            yield return new WaitForSeconds(1.0f);

            // Cleared before the icon is redrawn, so a later entry does not replay the open
            // effect.
            AlwaysOnMonoBehaviour<SharedData>.instance.isOpenNextStage = false;

            int coinCond = 0;
            if (AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.rewardsCoinPouchList != null && AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.rewardsCoinPouchList.Count > currentIndex)
            {
                coinCond = AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.rewardsCoinPouchList[currentIndex];
            }

            int coinCount = 0;
            if (currentIndex < stageCount)
            {
                if (AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.clearGrades != null && AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.clearGrades.Count > currentIndex)
                {
                    coinCount = AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.clearGrades[currentIndex];
                }
            }
            else
            {
                coinCount = slotMachineCount;
            }
            openIcon.SetState(currentIndex, coinCount, coinCond, false);

            yield return new WaitForSeconds(0.5f);
        }

        SceneManager.instance.EnableTouchScreen();
    }

    /// <summary>
    /// After a 3.3 s delay, plays "action" once, switches to looping "idle" and waits 6.7 s between
    /// plays. It stops once bgSpine has been destroyed.
    /// </summary>
    private IEnumerator PlayBgAnim()
    {
        yield return new WaitForSeconds(3.3f);

        while (bgSpine)
        {
            var tracker = bgSpine.state.SetAnimation(0, "action", false);
            yield return new WaitForSpineAnimationComplete(tracker);
            bgSpine.state.SetAnimation(0, "idle", true);
            yield return new WaitForSeconds(6.7f);
        }
    }

    /// <summary>
    /// Counts down the shared remainSeconds once per second and keeps running while the value is 0.
    /// Example: 90061 s gives day 1 and hour (90061 % 86400) / 3600 = 1 for LeftTime1. 3700 s gives
    /// hour 1 and minute (3700 % 3600) / 60 = 1 for LeftTime2.
    /// </summary>
    private IEnumerator PlayConWorldTimer()
    {
        while (AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.remainSeconds > -1)
        {
            int day = AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.remainSeconds / 86400;
            int hour;
            if (day > 0)
            {
                hour = (AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.remainSeconds % 86400) / 3600;
                timer.text = string.Format(ScriptLocalization.Get("Text.QuestWorld.LeftTime1"), day, hour);
            }
            else
            {
                hour = AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.remainSeconds / 3600;
                int min = (AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.remainSeconds % 3600) / 60;
                timer.text = string.Format(ScriptLocalization.Get("Text.QuestWorld.LeftTime2"), hour, min);
            }
            // Decrements the value stored in SharedData itself, so the remaining time read there
            // elsewhere also goes down.
            AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.remainSeconds--;
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Timed sequence of about 5.5 s with touch locked. Parts appear in order: background,
    /// character, top comment, slot machine, bottom comment. The comments fade, the background
    /// fades out while the character and slot machine slide apart, and the intro hides.
    /// </summary>
    private IEnumerator PlayIntroAnim()
    {
        //터치잠금
        SceneManager.instance.DisableTouchScreen();

        introBg.SetActive(false);
        introConObj.SetActive(false);
        introCommentTop.SetActive(false);
        introSlotMachineObj.SetActive(false);
        introCommentBottom.SetActive(false);
        introObj.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        introBg.SetActive(true);

        yield return new WaitForSeconds(0.1f);
        introConObj.SetActive(true);

        yield return new WaitForSeconds(0.3f);

        introConSpine.state.SetAnimation(0, "idle_01", false);

        yield return new WaitForSeconds(0.3f);
        introCommentTop.SetActive(true);

        yield return new WaitForSeconds(1.0f);
        introSlotMachineObj.SetActive(true);

        yield return new WaitForSeconds(0.3f);
        introCommentBottom.SetActive(true);

        yield return new WaitForSeconds(2.5f);
        // Only enables the TweenAlpha components; their from and to values come from the prefab.
        introCommentTop.GetComponent<TweenAlpha>().enabled = true;
        introCommentBottom.GetComponent<TweenAlpha>().enabled = true;

        yield return new WaitForSeconds(0.2f);
        // From and to values are set here and the tweens are reset before Play, so each run starts
        // from the same pose.
        TweenAlpha bgAlpha = introBg.GetComponent<TweenAlpha>();
        if (bgAlpha)
        {
            bgAlpha.from = 1.0f;
            bgAlpha.to = 0.0f;
            bgAlpha.ResetToBeginning();
            bgAlpha.Play();
        }
        TweenPosition conTween = introConObj.GetComponent<TweenPosition>();
        if (conTween)
        {
            conTween.from = new Vector3(0f, 0f, 0f);
            conTween.to = new Vector3(-420f, 0f, 0f);
            conTween.animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            conTween.ResetToBeginning();
            conTween.Play();
        }
        TweenPosition slotTween = introSlotMachineObj.GetComponent<TweenPosition>();
        if (slotTween)
        {
            slotTween.from = new Vector3(210f, 46f, 0f);
            slotTween.to = new Vector3(520f, 46f, 0f);
            slotTween.animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            slotTween.ResetToBeginning();
            slotTween.Play();
        }

        yield return new WaitForSeconds(0.3f);
        // Hidden 0.3 s after the tweens start, which assumes they finish by then.
        introObj.SetActive(false);

        //터치해제
        SceneManager.instance.EnableTouchScreen();
    }
    
    private void OnTip()
    {
        SimpleTutorialLayer.ShowTutorial(false, TutorialType.CONWORLD);
    }

    /// <summary>
    /// Restores the shared stage to the user's active stage before leaving.
    /// </summary>
    private void Close()
    {
        AlwaysOnMonoBehaviour<SharedData>.instance.stage = LineGameManager.instance.GetUser().activeStage;
        // When opened over the World scene, it restores the previous music and hides only this
        // layer; from any other scene it loads World.
        if (Application.loadedLevelName == "World")
        {
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlayBgmBefore();
            SceneManager.instance.HideLayer(null);
        }
        else
        {
            SceneManager.instance.GoToScene("World", null);
        }
    }

    public override bool Closeable
    {
        get { return true; }
    }

    public override void CloseByButton()
    {
        Close();
    }

    /// <summary>
    /// Exposes the coin icon, which the clear effect uses as the target of the flying coins.
    /// </summary>
    public GameObject CoinObject {
        get { return totalCoinIcon; }
    }

    /// <summary>
    /// Adds to the running total and refreshes the label; a negative amount lowers it.
    /// </summary>
    public void UpdateTotalCoin(int amount)
    {
        totalCoinAmount += amount;
        totalCoin.text = string.Format("{0}", totalCoinAmount);
    }
}
