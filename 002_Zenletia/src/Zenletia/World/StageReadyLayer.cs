/*
 * Builds the pre-stage ready window. Initialize fetches the product map and calls Show, which sets
 * the boss or normal title, adds a friends-info panel, fills the buy and equip item boards and
 * draws the heart-mileage gauge toward a bonus stage. Pressing start goes through StartGame, which
 * may ask for confirmation when a timed world or event has 300 seconds or less left;
 * StartGameAction then checks hearts and runs GoToIngameScene. The isReadyButtonClick flag, shared
 * by these methods and Close, blocks repeated starts and closing while a start is pending. The
 * equipped choices are copied into SharedData before the Ingame scene loads.
 */
namespace Zenletia.World
{
  using Common;
  using I2.Loc;
  using Model;
  using Support;
  using System.Collections;
  using System.Collections.Generic;
  using ZenleTia.Extensions;
  using UnityEngine;

  public class StageReadyLayer : WindowBase
  {
    public GameObject child;

    public UnityEngine.GameObject itemButtonObj;

    public UnityEngine.GameObject friendsInfoObj;

    GameObject titleNormal;

    GameObject titleBoss;

    GameObject buyBoard;

    GameObject equipBoard;

    UILabel equipCount;

    UILabel progressCount;
    UISprite progressBarSprite;

    GameObject heartObj;

    Spine.Unity.SkeletonAnimation heartSpine;

    /// <summary>
    /// Slot count for both boards. The buy order fills all four slots, but the equip order fills
    /// only three, so the last equip slot is left empty.
    /// </summary>
    readonly int itemCountMax = 4;

    /// <summary>
    /// Local x of the first slot. Slots are 134 units apart, so x runs -199, -65, 69, 203.
    /// </summary>
    readonly int startPosX = -199;

    GoodsType[] buyItemOrder = new GoodsType[]
    {
      GoodsType.HINT_ITEM,
      GoodsType.SHUFFLE_ITEM,
      GoodsType.HAMMER_ITEM,
      GoodsType.MISSILE_ITEM
    };

    /// <summary>
    /// Refilled on each UpdateEquipItemInfo call, because slot 1 depends on whether the current
    /// stage is a boss stage.
    /// </summary>
    GoodsType[] equipItemOrder = new GoodsType[3];

    ItemButton[] buyItemButtons;

    ItemButton[] equipItemButtons;

    public UISprite slashSprite;

    public UIPanel slidePanel;

    public Texture2D gaugeMask;

    public Texture2D gaugeMaskSmall;

    public UnityEngine.GameObject starBgLight;

    public UISprite bonusStarBadgeSprite;

    /// <summary>
    /// Bar width at full mileage (144). SetBonusStageProgress scales it by current over required
    /// mileage.
    /// </summary>
    readonly int progressSpriteWidthMax = 114 + 30;
    /// <summary>
    /// Range the slash sprite width cycles through in LoopLoadingSlash: it shrinks toward 158 and
    /// jumps back to 310.
    /// </summary>
    readonly int minSlashWidth = 158;
    readonly int maxSlashWidth = 310;

    FriendsInfo friendsInfo;

    /// <summary>
    /// Replaced in Initialize by the shared out-of-play product map and passed to every item
    /// button.
    /// </summary>
    Dictionary<string, List<Product>> productsMap = new Dictionary<string, List<Product>>();

    /// <summary>
    /// Set while a start is in progress. StartGame ignores repeat clicks and Close returns early
    /// while it is true. It is cleared by ReleaseButtonClick after 3 s, by the heart-lack path or
    /// by a cancel callback.
    /// </summary>
    bool isReadyButtonClick;

    /// <summary>
    /// Resolves the child widgets by path under child. The paths must match the prefab hierarchy,
    /// or Find returns null and the following member access throws.
    /// </summary>
    protected override void GetRefObject()
    {
      titleNormal = child.transform.Find("Top/Title/Normal").gameObject;
      titleBoss = child.transform.Find("Top/Title/Boss").gameObject;
      buyBoard = child.transform.Find("Top/BuyBoard/ItemList").gameObject;
      equipBoard = child.transform.Find("Top/EquipBoard/ItemList").gameObject;
      equipCount = child.transform.Find("Top/EquipBoard/Title/Count").GetComponent<UILabel>();
      
      progressCount = child.transform.Find("Start/Progress/Text").GetComponent<UILabel>();
      progressBarSprite = child.transform.Find("Start/Progress/Bar").GetComponent<UISprite>();
      heartObj = child.transform.Find("Start/Heart").gameObject;
      heartSpine = child.transform.Find("Start/Heart/Spine").GetComponent<Spine.Unity.SkeletonAnimation>();
    }

    public override void Initialize(params object[] param)
    {
      base.Initialize(param);

      // Places the window 600 units above center in local space before showing it.
      transform.localPosition = new UnityEngine.Vector3(0f, 600f, 0f);
      productsMap = AlwaysOnMonoBehaviour<SharedData>.instance.outplayProducts;
      Show();
    }

    private void Show()
    {
      child.SetActive(true);

      // A boss stage is one whose number, as a string, is a key in bossStages; a null map counts
      // as not boss.
      var isBossStage = AlwaysOnMonoBehaviour<SharedData>.instance.bossStages != null && AlwaysOnMonoBehaviour<SharedData>.instance.bossStages.ContainsKey(AlwaysOnMonoBehaviour<SharedData>.instance.stage.ToString());
      titleBoss.SetActive(isBossStage);
      titleNormal.SetActive(!isBossStage);

      GameObject go = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI,
          "FriendsInfo");
      // The FriendsInfo prefab is loaded from the world UI asset bundle and parented under
      // friendsInfoObj. It is then initialised with this window's panel and with the local user's
      // ID and equipped pet.
      friendsInfo = NGUITools.AddChild(friendsInfoObj, go).GetComponent<FriendsInfo>();
      friendsInfo.transform.localPosition = new Vector3(0, 6, 0);
      friendsInfo.Init(GetComponent<UIPanel>());
      friendsInfo.SetActiveFriends(SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID),
                                   LineGameManager.instance.GetUser().GetEquipPet(),
                                   isMe: true);

      ShowReadyInfo();

      // The mileage gauge only appears while bonusStageCount is below the maximum; otherwise the
      // progress block is hidden and the start text is moved.
      if (AlwaysOnMonoBehaviour<SharedData>.instance.bonusStageCount < AlwaysOnMonoBehaviour<SharedData>.instance.bonusStageInfo.maxBonusStageCount)
      {
        // Remembers the stage the player entered from while bonus stages are still available.
        AlwaysOnMonoBehaviour<SharedData>.instance.bonusStageEntryStageNum = AlwaysOnMonoBehaviour<SharedData>.instance.stage;

        var mileage = LineGameManager.instance.GetUser().DailyHeartMileage;

        // Progress sets the bar width first, and status then reads that width to choose the clip
        // mask, so this order matters.
        SetBonusStageProgress(mileage);
        SetBonusStageStatus(mileage);
      }
      else
      {
        HideHeartMileageProgress();
      }
     
      Show(null, true);
    }

    public void ShowReadyInfo()
    {
      UpdateBuyItemInfo();
      UpdateEquipItemInfo();
    }

    private void UpdateBuyItemInfo()
    {
      // Buttons are created once and reused; later calls only refresh their item info.
      if (buyItemButtons == null)
      {
        buyItemButtons = new ItemButton[itemCountMax];
      }

      for (int i = 0; i < itemCountMax; i++)
      {
        if (buyItemButtons[i] == null)
        {
          GameObject go = UnityEngine.GameObject.Instantiate(itemButtonObj) as GameObject;
          go.transform.parent = buyBoard.transform;
          go.transform.localPosition = new UnityEngine.Vector3(startPosX + 134 * i, 0f, 0f);
          go.transform.localScale = UnityEngine.Vector3.one;
          go.name = "Item" + (i + 1);
          buyItemButtons[i] = go.GetComponent<ItemButton>();
          // false marks these as purchase buttons, while the equip board passes true.
          buyItemButtons[i].Initialize(this, false);
        }

        // buyItemOrder has four entries for four slots, so every buy slot gets an item here.
        if (i < buyItemOrder.Length)
        {
          buyItemButtons[i].SetItemInfo(productsMap, buyItemOrder[i]);
        }
        else
        {
          buyItemButtons[i].SetEmpty();
        }
      }
    }

    private void UpdateEquipItemInfo()
    {
      if (equipItemButtons == null)
      {
        equipItemButtons = new ItemButton[itemCountMax];
      }

      var isBossStage = AlwaysOnMonoBehaviour<SharedData>.instance.bossStages != null && AlwaysOnMonoBehaviour<SharedData>.instance.bossStages.ContainsKey(AlwaysOnMonoBehaviour<SharedData>.instance.stage.ToString());
      // Slot 1 holds the lightning item on boss stages and the +3 second item otherwise.
      equipItemOrder[0] = GoodsType.EASY_ITEM;
      equipItemOrder[1] = isBossStage ? GoodsType.LIGHTNING_ITEM : GoodsType.PLUS_3_SEC_ITEM;
      equipItemOrder[2] = GoodsType.AUTO_HINT_ITEM;

      for (int i = 0; i < itemCountMax; i++)
      {
        if (equipItemButtons[i] == null)
        {
          GameObject go = UnityEngine.GameObject.Instantiate(itemButtonObj) as GameObject;
          go.transform.parent = equipBoard.transform;
          go.transform.localPosition = new UnityEngine.Vector3(startPosX + 134 * i, 0f, 0f);
          go.transform.localScale = UnityEngine.Vector3.one;
          go.name = "Item" + (i + 1);
          equipItemButtons[i] = go.GetComponent<ItemButton>();
          equipItemButtons[i].Initialize(this, true);
          // Each selection toggle refreshes the equipped count label.
          equipItemButtons[i].onSelectedChanged = UpdateEquipCount;
        }

        if (i < equipItemOrder.Length)
        {
          equipItemButtons[i].SetItemInfo(productsMap, equipItemOrder[i]);
        }
        else
        {
          // The fourth equip slot has no entry in equipItemOrder and is shown empty.
          equipItemButtons[i].SetEmpty();
        }
      }

      UpdateEquipCount();
    }

    private void UpdateEquipCount()
    {
      // Shown as selected over ordered items, e.g. 2/3. The numerator counts across every equip
      // button, and the denominator is the length of equipItemOrder.
      equipCount.text = string.Format("{0}/{1}", GetItemEquippedCount(), equipItemOrder.Length);
    }

    /// <summary>
    /// Switches the gauge visuals between full and in-progress. The background light, slash shine,
    /// badge scale tween and full sprites are used only when current mileage equals the
    /// requirement. Because this is an equality test, any other value gets the in-progress look.
    /// </summary>
    private void SetBonusStageStatus(int currentMileage)
    {
      starBgLight.SetActive(currentMileage == AlwaysOnMonoBehaviour<SharedData>.instance.bonusStageInfo.requireHeartMileage);
      progressBarSprite.spriteName = currentMileage == AlwaysOnMonoBehaviour<SharedData>.instance.bonusStageInfo.requireHeartMileage ? "prep_gauge" : "prep_gauge_02";
      bonusStarBadgeSprite.spriteName = currentMileage == AlwaysOnMonoBehaviour<SharedData>.instance.bonusStageInfo.requireHeartMileage ? "prep_bonus02" : "prep_bonus";
      slashSprite.enabled = currentMileage == AlwaysOnMonoBehaviour<SharedData>.instance.bonusStageInfo.requireHeartMileage;
      bonusStarBadgeSprite.GetComponent<TweenScale>().enabled = currentMileage == AlwaysOnMonoBehaviour<SharedData>.instance.bonusStageInfo.requireHeartMileage;

      // Picks the smaller mask texture when the bar is under minWidth + 50 wide. This relies on
      // the width already set by SetBonusStageProgress.
      if (progressBarSprite.width < progressBarSprite.minWidth + 50)
      {
        slidePanel.clipTexture = gaugeMaskSmall;
      }
      else
      {
        slidePanel.clipTexture = gaugeMask;
      }
    }

    private void SetBonusStageProgress(int currentMileage)
    {
      // Label reads current over required, e.g. 2/5.
      progressCount.text = string.Format("{0}/{1}",
                                         currentMileage,
                                         AlwaysOnMonoBehaviour<SharedData>.instance.bonusStageInfo.requireHeartMileage);

      // Integer width proportional to progress. With a 144 maximum, 2 of 5 gives floor(144 * 2 /
      // 5) = floor(57.6) = 57.
      var progressWidth = (int)Mathf.FloorToInt((float)progressSpriteWidthMax * currentMileage / AlwaysOnMonoBehaviour<SharedData>.instance.bonusStageInfo.requireHeartMileage);
      // A bar no wider than half the sprite's minimum is hidden along with the slash. A wider bar
      // is drawn at least minWidth + 10 wide.
      if (progressWidth > progressBarSprite.minWidth / 2)
      {
        progressBarSprite.enabled = true;
        progressBarSprite.width = Mathf.Max(progressBarSprite.minWidth + 10, progressWidth);
      }
      else
      {
        progressBarSprite.enabled = false;
        slashSprite.enabled = false;
      }

      // At zero mileage the whole bar object is deactivated, whatever its width.
      progressBarSprite.gameObject.SetActive(currentMileage > 0);
    }

    void Update()
    {
      // The slash only animates while its sprite is enabled.
      if (slashSprite.enabled)
      {
        LoopLoadingSlash();  
      }
    }

    void LoopLoadingSlash()
    {
      if (slashSprite == null)
      {
        return;
      }

      // Shrinks the width by the floor of deltaTime * 100 each frame, e.g. 1 unit at 60 fps where
      // that is about 1.67. Once the next step would reach 158 or less, the width snaps back to
      // 310, giving a repeating sweep.
      if (slashSprite.width - Mathf.FloorToInt(Time.deltaTime * 100) > minSlashWidth)
      {
        slashSprite.width -= Mathf.FloorToInt(Time.deltaTime * 100);
      }
      else
      {
        slashSprite.width = maxSlashWidth;
      }      
    }

    private void HideHeartMileageProgress()
    {
      // Hides the mileage progress block when no more bonus stages can be earned.
      child.transform.Find("Start/Progress/").gameObject.SetActive(false);

      // 위치 강제 조정
      child.transform.Find("Start/Text").localPosition = new Vector3(0, 2, 0);
    }

    private void StartGame()
    {
      // Ignores repeat presses until the flag is cleared.
      if (isReadyButtonClick)
      {
        return;
      }

      isReadyButtonClick = true;

      // Bonus world: an info layer is shown first, and its callback continues with
      // StartGameAction; none of the remaining-time checks run.
      if (ZenleTiaUtils.IsBonusWorld())
      {
        SceneManager.instance.ShowLayer("MoleGameInfoLayer", SceneManager.HidePrevLayerType.NONE, new System.Action(() =>
          StartGameAction()));

        return;
      }
      else if (ZenleTiaUtils.IsQuestWorld() == true &&
               AlwaysOnMonoBehaviour<SharedData>.instance.questWorldRemainSeconds <= 300)
      {
        // Quest world with 300 seconds or less left: the player must confirm before starting.
        // Cancelling calls Close and then clears the click flag.
        SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM,
                                        SceneManager.HidePrevLayerType.NONE,
                                        ScriptLocalization.Get("Text.QuestWorld.Close.Warning"),
                                        UIWidget.Pivot.Center,
                                        new System.Action(() => StartGameAction()),
                                        new System.Action(() =>
                                          {
                                            Close();
                                            isReadyButtonClick = false;
                                          }));

        return;
      }
      else if (ZenleTiaUtils.IsConWorld() == true &&
               AlwaysOnMonoBehaviour<SharedData>.instance.conWorld != null &&
               AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.remainSeconds > 0 &&
               AlwaysOnMonoBehaviour<SharedData>.instance.conWorld.remainSeconds <= 300)
      {
        // Same confirmation for the con world, but only when its data exists and its remaining
        // time is above 0 and at most 300 seconds.
        SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM,
                                        SceneManager.HidePrevLayerType.NONE,
                                        ScriptLocalization.Get("Text.ConWorld.Close.Warning"),
                                        UIWidget.Pivot.Center,
                                        new System.Action(() => StartGameAction()),
                                        new System.Action(() =>
                                          {
                                            Close();
                                            isReadyButtonClick = false;
                                          }));
        
        return;
      }
      else if (AlwaysOnMonoBehaviour<SharedData>.instance.starEventRemainTime > 0 &&
               AlwaysOnMonoBehaviour<SharedData>.instance.starEventRemainTime <= 300)
      {
        // Same again for a star event ending within 300 seconds. The checks run in order, so only
        // the first matching warning is shown.
        SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM,
                                        SceneManager.HidePrevLayerType.NONE,
                                        ScriptLocalization.Get("Text.StarEvent.Close.Warning"),
                                        UIWidget.Pivot.Center,
                                        new System.Action(() => StartGameAction()),
                                        new System.Action(() =>
                                          {
                                            Close();
                                            isReadyButtonClick = false;
                                          }));

        return;
      }
      else
      {
        // No warning applies, so the game starts directly.
        StartGameAction();
      }
    }

    private void StartGameAction()
    {
      // Input is blocked during the start sequence. ReleaseButtonClick clears the click flag after
      // 3 s whatever happens next.
      SceneManager.instance.DisableTouchScreen();

      StartCoroutine(ReleaseButtonClick());

      // With no hearts and no free-pass period, the start is aborted. Touch and the flag are
      // restored, and a popup offers the heart shop or closes the window.
      if (LineGameManager.instance.GetUser().totalHeart == 0 &&
          LineGameManager.instance.GetUser().heartFreePassPeriod == false)
      {
        SceneManager.instance.EnableTouchScreen();
        isReadyButtonClick = false;
        SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM,
                                        SceneManager.HidePrevLayerType.NONE,
                                        ScriptLocalization.Get("Text.HeartLack"),
                                        UIWidget.Pivot.Center, new System.Action(() => {
                                        SceneManager.instance.ShowLayer("ShopLayer",
                                                                        SceneManager.HidePrevLayerType.NONE,
                                                                        ProductGroup.HEART);
                                        }),
                                        new System.Action(() => {
                                          Close();
                                        }));
      }
      else 
      {
        // false means a regular stage, not the tutorial.
        StartCoroutine(GoToIngameScene(false));
      }
    }

    IEnumerator GoToIngameScene(bool isTutorial)
    {
      if (!isTutorial)
      {
        // Previews the gauge as it will stand after this play.
        if (AlwaysOnMonoBehaviour<SharedData>.instance.bonusStageCount < AlwaysOnMonoBehaviour<SharedData>.instance.bonusStageInfo.maxBonusStageCount)
        {
          // The next mileage wraps within the requirement. With a requirement of 5, a daily
          // mileage of 3 gives 3 % 5 + 1 = 4, while 5 gives 0 + 1 = 1.
          var mileage = (AlwaysOnMonoBehaviour<SharedData>.instance.dailyHeartMileage % AlwaysOnMonoBehaviour<SharedData>.instance.bonusStageInfo.requireHeartMileage) + 1;
          SetBonusStageProgress(mileage);

          // When this play completes the requirement (daily 4 with requirement 5 gives 5), the
          // status call is skipped. Only the bar width and label change, and the other visuals
          // keep their current state.
          if (mileage != AlwaysOnMonoBehaviour<SharedData>.instance.bonusStageInfo.requireHeartMileage)
          {
            SetBonusStageStatus(mileage);
          }
        }
        else
        {
          HideHeartMileageProgress();
        }
      }

      heartObj.SetActive(true);
      // The heart shows for 0.5 s. Then the sound and the burst animation play, and after 1 s more
      // touch is re-enabled.
      yield return new WaitForSeconds(0.5f);

      AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_game_start");
      heartSpine.state.SetAnimation(0, "burst", false);
      yield return new WaitForSeconds(1f);

      SceneManager.instance.EnableTouchScreen();

      // Equip choices are copied into SharedData after the animation and before the scene change.
      // A type that no button reports is stored as false.
      AlwaysOnMonoBehaviour<SharedData>.instance.gameStart_EasyItemEquipped = IsItemEquipped(GoodsType.EASY_ITEM);
      AlwaysOnMonoBehaviour<SharedData>.instance.gameStart_Plus3SecItemEquipped = IsItemEquipped(GoodsType.PLUS_3_SEC_ITEM);
      AlwaysOnMonoBehaviour<SharedData>.instance.gameStart_LightningItemEquipped = IsItemEquipped(GoodsType.LIGHTNING_ITEM);

      AlwaysOnMonoBehaviour<SharedData>.instance.gameStart_AutoHintItemEquipped = IsItemEquipped(GoodsType.AUTO_HINT_ITEM);

      if (isTutorial)
      {
        SceneManager.instance.GoToScene("Tutorial");
      }
      else
      {
        // The scene load is given a loader that calls the StartGame API with the stage number. The
        // load callback runs only on success. A LACK_OF_HEART error shows a popup whose two
        // buttons both go to the World scene, and other errors invoke nothing here.
        Hashtable ht = new Hashtable();
        ht.Add("stageNum", AlwaysOnMonoBehaviour<SharedData>.instance.stage);
        SceneManager.instance.GoToScene("Ingame",
                                        (callback) => ApiRequest.StartGame(ht).Call((result) =>
                                          {
                                            if (callback != null)
                                            {
                                              callback();
                                            }                                
                                          }, (ApiErrorType apiErrorType) =>
                                          {
                                            if (apiErrorType == ApiErrorType.LACK_OF_HEART)
                                            {
                                              SceneManager.instance.ShowPopup(PopupLayer.PopupType.CONFIRM,
                                                                              SceneManager.HidePrevLayerType.NONE,
                                                                              ScriptLocalization.Get("Text.HeartLack"),
                                                                              UIWidget.Pivot.Center, 
                                                                              new System.Action(() => 
                                                                              {
                                                                                SceneManager.instance.GoToScene("World");
                                                                              }),
                                                                              new System.Action(() => 
                                                                              {
                                                                                SceneManager.instance.GoToScene("World");
                                                                              }));
                                            }
                                          }));
      }
    }

    /// <summary>
    /// Counts selected buttons across all four equip slots, including the empty one.
    /// </summary>
    private int GetItemEquippedCount()
    {
      int count = 0;

      for (int i = 0; i < equipItemButtons.Length; i++)
      {
        if (equipItemButtons[i].GetEquipSelected())
        {
          count++;
        }
      }

      return count;
    }

    /// <summary>
    /// Returns the selection state of the first button whose item type matches, or false if none
    /// matches.
    /// </summary>
    private bool IsItemEquipped(GoodsType type)
    {
      for (int i = 0; i < equipItemButtons.Length; i++)
      {
        if (equipItemButtons[i].GetItemType() == type)
        {
          return equipItemButtons[i].GetEquipSelected();
        }
      }
      return false;
    }

    /// <summary>
    /// Releases the click lock 3 seconds after a start attempt.
    /// </summary>
    IEnumerator ReleaseButtonClick()
    {
      yield return new WaitForSeconds(3);
      isReadyButtonClick = false;
    }

    public void OnClickClose()
    {
      Close();
    }

    /// <summary>
    /// Does nothing while a start is pending. After the layer hides, if the loaded level is Ingame,
    /// the player goes back to the quest world or the main world.
    /// </summary>
    void Close()
    {
      if (isReadyButtonClick)
      {
        return;
      }

      SceneManager.instance.HideLayer(() =>
      {
        if (UnityEngine.Application.loadedLevelName == "Ingame")
        {
          if (ZenleTiaUtils.IsQuestWorld())
          {
            SceneManager.instance.GoToScene("QuestWorld");
          }
          else 
          { 
            SceneManager.instance.GoToScene("World");
          }
        }
      });
    }

    /// <summary>
    /// Always reports closable. CloseByButton routes through OnClickClose to Close and so still
    /// respects the pending-start lock.
    /// </summary>
    public override bool Closeable 
    {
      get
      {
        return true;
      }
    }

    public override void CloseByButton()
    {
      OnClickClose();
    }
  }
}
