/*
 * Shows a tutorial layer that plays one or more tutorial prefabs from the tutorial asset bundle,
 * page by page. The static ShowTutorial opens the layer and picks an entry point. Each entry point
 * builds the prefabs inactive through CreateGameObject, sets the position to before page 1, calls
 * ShowNextPage and starts the clip-growing open animation. Pages are children of each prefab named
 * by number, with optional "complete" and "last" children mapped to 500 and 501. ShowNextPage and
 * ShowPrevPage walk these pages, step into the next or previous prefab and raise OnChangePage for
 * page scripts. Running out of pages, pressing OK, or skipping in replay mode all end in Close,
 * which may record the tutorial and report its step before the layer is hidden and OnCloseLayer is
 * raised.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;

/// <summary>
/// 간단 튜토리얼 레이어
/// 
/// hidePrevLayer = false이어야 한다!
/// 
/// 레이어 커지는 애니매이션이 있으므로 ShowTutorial은 꼭 Start() 에서 해준다. 
/// </summary>
public class SimpleTutorialLayer : WindowBase
{
    /// <summary>
    /// Page numbers for the prefab children named "complete" and "last"; numbered pages must stay
    /// below 500 so that GetObject maps them to their digit names.
    /// </summary>
    private const int CompletePage = 500;
    private const int LastPage = 501;

    /// <summary>
    /// Raised with the page number and its object each time a page is shown, going forward or back;
    /// page scripts such as SimpleTutorial_Basic subscribe to drive their own content.
    /// </summary>
    public delegate void OnChangePageDelegate(int i, GameObject page);
    /// <summary>
    /// Raised from the HideLayer callback in CloseLayer, so it fires after the layer is hidden.
    /// </summary>
    public delegate void OnCloseLayerDelegate();

    private GameObject buttonNext;
    private GameObject buttonPrev;
    private GameObject buttonOk;

    private GameObject buttonSkip;

    /// <summary>
    /// Index into tutorialObjects of the prefab whose pages are on screen; GetCurrentObject returns
    /// null once this runs past the list, which ends ShowNextPage.
    /// </summary>
    private int objectIndex = 0;
    private List<GameObject> tutorialObjects;
    /// <summary>
    /// When false, ActiveButtons hides next, previous and OK, but skip still follows its own rule.
    /// </summary>
    private bool showButtons = true;
    
    /// <summary>
    /// 0 : 정지상태
    /// 1~n(i) : 페이지 넘버 i
    /// 500 : 기존 방식 결과 페이지
    /// 501 : 기존 방식 마지막 페이지
    /// </summary>
    private int currentPage = 1;
    /// <summary>
    /// In replay mode the complete page is passed over going forward, skip closes the layer at
    /// once, and Close neither marks the tutorial shown nor calls the server.
    /// </summary>
    private bool isReplay = false;

    public OnChangePageDelegate OnChangePage;
    public OnCloseLayerDelegate OnCloseLayer;

    /// <summary>
    /// The tutorial that Close records; it is set only when a single tutorial opens outside replay,
    /// and ShowTutorials leaves it untouched.
    /// </summary>
    private TutorialType currentTutorialType = TutorialType.NONE;

    /// <summary>
    /// Maps each tutorial type to its prefab name in the tutorial asset bundle; CreateGameObject
    /// skips any type without an entry, such as NONE.
    /// </summary>
    private Dictionary<TutorialType, string> prefabNames = new Dictionary<TutorialType, string>(){
        {TutorialType.NORMAL, "SimpleTutorial_Basic"},
        {TutorialType.ACTIVE_ITEM, "SimpleTutorial_ActiveItem"},
        {TutorialType.EQUIP_ITEM, "SimpleTutorial_EquipItem"},
        {TutorialType.TREASURE, "SimpleTutorial_Treasure"},
        {TutorialType.THREE_SEQ_STAGE, "SimpleTutorial_Phases"},
        {TutorialType.MINIMON_MISSION, "SimpleTutorial_Monster"},
        {TutorialType.STEW_POT_MISSION, "SimpleTutorial_Stew"},
        {TutorialType.BOSS, "SimpleTutorial_Boss"},
        {TutorialType.BONUS_STAGE, "SimpleTutorial_Bonus"},
        {TutorialType.KEY_BLOCK, "SimpleTutorial_Key"},
        {TutorialType.QUESTION_BLOCK, "SimpleTutorial_Question"},
        {TutorialType.STONE_TRAP, "SimpleTutorial_Stone"},
        {TutorialType.NUMBER_BLOCK, "SimpleTutorial_Number"},
        {TutorialType.BLINKING_BLOCK, "SimpleTutorial_Blink"},
        {TutorialType.OCTOPUS_BLOCK, "SimpleTutorial_Octopus"},
        {TutorialType.DESTINY_BLOCK, "SimpleTutorial_Destiny"},
        {TutorialType.PET_SHOP, "SimpleTutorial_PetShop"},
        {TutorialType.PET_EXPLORER, "SimpleTutorial_PetExplorer"},
        {TutorialType.ITEM_GACHA, "SimpleTutorial_ItemGacha"},
        {TutorialType.CONWORLD, "SimpleTutorial_Conworld"},
        {TutorialType.COLLECT_BLOCK_ALPHABET, "SimpleTutorial_CollectABC"},
        {TutorialType.COLLECT_BLOCK_PUZZLE, "SimpleTutorial_CollectPuzzle"},
        {TutorialType.COLLECT_BLOCK_PIECE, "SimpleTutorial_CollectPiece"},
        {TutorialType.COLLECT_POWER, "SimpleTutorial_CollectPower"},
    };

    /// <summary>
    /// Opens the layer without hiding the previous one and routes on the number of types. A single
    /// NORMAL runs as a script tutorial and any other single type as a plain tutorial, both with
    /// the given isReplay. Two or more types run as a chained replay. An empty list also takes the
    /// chained path, finds no prefab and closes at once. The layer is returned so callers can hook
    /// OnChangePage or OnCloseLayer.
    /// </summary>
    public static SimpleTutorialLayer ShowTutorial(bool isReplay, params TutorialType[] types)
    {
        SimpleTutorialLayer layer = null;

        if (types.Length == 1)
        {
            switch (types[0])
            {
                case TutorialType.NORMAL:       // 기본, 스크립트 튜토리얼
                    layer = SceneManager.instance.ShowLayer<SimpleTutorialLayer> (
					"SimpleTutorialLayer",
					SceneManager.HidePrevLayerType.NONE
					);
                    layer.ShowScriptTutorial(TutorialType.NORMAL, isReplay);
                    break;

                // These cases all fall through to default, so every type but NORMAL takes the same
                // path.
                case TutorialType.ACTIVE_ITEM:
                case TutorialType.EQUIP_ITEM:
                case TutorialType.BOSS:
                case TutorialType.KEY_BLOCK:
                case TutorialType.QUESTION_BLOCK:
                case TutorialType.STONE_TRAP:
                case TutorialType.NUMBER_BLOCK:
                case TutorialType.BLINKING_BLOCK:
                case TutorialType.OCTOPUS_BLOCK:
                case TutorialType.DESTINY_BLOCK:
                case TutorialType.MINIMON_MISSION:
                case TutorialType.STEW_POT_MISSION:
                case TutorialType.THREE_SEQ_STAGE:
                case TutorialType.PET_SHOP:
                case TutorialType.PET_EXPLORER:
                case TutorialType.TREASURE:
                case TutorialType.BONUS_STAGE:
                case TutorialType.ITEM_GACHA:
                case TutorialType.CONWORLD:
                case TutorialType.COLLECT_BLOCK_ALPHABET:
                case TutorialType.COLLECT_BLOCK_PUZZLE:
                case TutorialType.COLLECT_BLOCK_PIECE:
                default:
                    layer = SceneManager.instance.ShowLayer<SimpleTutorialLayer> (
					"SimpleTutorialLayer",
					SceneManager.HidePrevLayerType.NONE
					);
                    layer.ShowTutorial(types[0], isReplay);
                    break;
            }
        }
        else
        {
            layer = SceneManager.instance.ShowLayer<SimpleTutorialLayer> (
			  "SimpleTutorialLayer",
			  SceneManager.HidePrevLayerType.NONE
			  );
            layer.ShowTutorials(types);
        }

        return layer;
    }

    public override void Initialize(params object[] param)
    {
        base.Initialize(param);
    }

    /// <summary>
    /// The layer prefab needs buttons/bottom/next, prev and ok and buttons/skip, because a missing
    /// child makes FindChild return null and the .gameObject access throws.
    /// </summary>
    protected override void GetRefObject()
    {
        base.GetRefObject();
        Transform buttons = transform.FindChild("buttons");

        buttonNext = buttons.FindChild("bottom/next").gameObject;
        buttonPrev = buttons.FindChild("bottom/prev").gameObject;
        buttonOk = buttons.FindChild("bottom/ok").gameObject;
        buttonSkip = buttons.FindChild("skip").gameObject;
    }

    /// <summary>
    /// Acts only outside replay. The assignment inside the if both stores the lookup and tests it
    /// through Unity's object-to-bool conversion, so a missing bg child is ignored.
    /// </summary>
    public void SetBackground(bool visible)
    {
        if (!isReplay)
        {
            Transform background = null;
            if (background = transform.FindChild("bg"))
            {
                background.gameObject.SetActive(visible);
            }
        }
    }

    /// <summary>
    /// Entry point for one tutorial with buttons; if its prefab cannot be created, the layer closes
    /// instead. The open animation is started from Show's callback.
    /// </summary>
    public void ShowTutorial(TutorialType type, bool isReplay = false, bool hideBackground = false)
    {
        if (!CreateGameObject(new TutorialType[] { type }))
        {
            Close();
            return;
        }

        SetBackground(!hideBackground);

        if (!isReplay)
        {
            currentTutorialType = type;
        }

        objectIndex = 0; ;
        currentPage = 0;
        this.isReplay = isReplay;
        // With currentPage at 0, ShowNextPage looks for a child named "0", finds none, steps to 1
        // and shows page 1.
        ShowNextPage();

        ActiveButtons();
        SceneManager.instance.SetTouchActivate(true);

        SoundManager.instance.PlayBGM("bgm_tutorial", true);

        Show(() => { StartCoroutine(ShowAnimation()); });
    }

    /// <summary>
    /// Grows the panel's clip region from 1 to at least 1700 units square at 1700 units per second,
    /// so the layer opens in about one second. It then drops clipping and enables the bg/b and bg/t
    /// sprites.
    /// </summary>
    private IEnumerator ShowAnimation()
    {
        UIPanel panel = GetComponent<UIPanel>();
        Vector4 region = panel.baseClipRegion;
        float value = 1f;

        while (value < 1700f)
        {
            value += Time.deltaTime * 1700f;
            region.z = value;
            region.w = value;
            panel.baseClipRegion = region;
            yield return null;
        }

        panel.clipping = UIDrawCall.Clipping.None;

        transform.FindChild("bg/b").GetComponent<UISprite>().enabled = true;
        transform.FindChild("bg/t").GetComponent<UISprite>().enabled = true;
    }

    /// <summary>
    /// Lets a page script hide next, previous and OK; SimpleTutorial_Script calls it from its
    /// Start.
    /// </summary>
    public void HideButtons()
    {
        showButtons = false;
        ActiveButtons();
    }

    /// <summary>
    /// Like ShowTutorial, but the buttons are hidden from the start, so pages advance only through
    /// page scripts or skip. The background keeps its prefab state, and the bg panel's sorting
    /// order is set to -50.
    /// </summary>
    public void ShowScriptTutorial(TutorialType type, bool isReplay = false)
    {
        if (!CreateGameObject(new TutorialType[] { type }))
        {
            Close();
            return;
        }

        if (!isReplay)
        {
            currentTutorialType = type;
        }

        showButtons = false;
        objectIndex = 0; ;
        currentPage = 0;
        this.isReplay = isReplay;
        ShowNextPage();

        ActiveButtons();
        SceneManager.instance.SetTouchActivate(true);

        SoundManager.instance.PlayBGM("bgm_tutorial", true);

        Show(() => { StartCoroutine(ShowAnimation()); });
        transform.FindChild("bg").GetComponent<UIPanel>().sortingOrder = -50;
    }

    /// <summary>
    /// Chains several tutorials into one run, always as a replay. Types with no prefab are dropped,
    /// and if none remain the layer closes.
    /// </summary>
    public void ShowTutorials(params TutorialType[] tutorials)
    {
        if (!CreateGameObject(tutorials))
        {
            Close();    
            return;
        }

        objectIndex = 0; ;
        currentPage = 0;
        isReplay = true;
        ShowNextPage();

        ActiveButtons();
        SceneManager.instance.SetTouchActivate(true);

        SoundManager.instance.PlayBGM("bgm_tutorial", true);

        Show(() => { StartCoroutine(ShowAnimation()); });
    }

    private void CompelteTutorial()
    {
    }

    /// <summary>
    /// A null result means the prefabs have run out, and both page walkers treat it that way.
    /// </summary>
    private GameObject GetCurrentObject()
    {
        if (objectIndex >= 0 && objectIndex < tutorialObjects.Count)
        {
            return tutorialObjects[objectIndex];
        }

        return null;
    }

    /// <summary>
    /// Maps 1–499 to their digits, 500 to "complete" and 501 to "last". A negative number, a number
    /// above 501, a missing prefab or a missing child gives null. For example, 3 looks for "3",
    /// while 502 returns null at once.
    /// </summary>
    private GameObject GetObject(int i)
    {
        if (i < 0 || i > LastPage)
        {
            return null;
        }

        GameObject parent = GetCurrentObject();
        if (parent)
        {
            string s = (i < CompletePage ? i.ToString() : (i == CompletePage ? "complete" : "last"));
            Transform t = parent.transform.FindChild(s);
            if (t)
            {
                return t.gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Hides the current page and moves to the next page that exists, in the order numbered pages,
    /// complete, last, then page 1 of the following prefab. With skip set, a numbered page jumps
    /// straight to complete. When no page is left in any prefab, the layer closes.
    /// </summary>
    public void ShowNextPage(bool skip = false)
    {
        // 현재 페이지 끄기
        GameObject parent = GetCurrentObject();
        if (parent)
        {
            // Prefabs are created inactive, so the parent must be activated before any of its
            // pages can show.
            parent.SetActive(true);
            GameObject currentObj = GetObject(currentPage);
            if (currentObj)
                currentObj.SetActive(false);
            if (skip && currentPage < CompletePage)
                currentPage = CompletePage;
            else
                currentPage++;
            while (true)
            {
                GameObject nextObj = GetObject(currentPage);
                if (nextObj)
                {
                    nextObj.SetActive(true);
                    ActiveButtons();
                    if (currentPage == CompletePage)
                    {
                        SoundManager.instance.PlaySound("se_special_chance");
                    }

                    if (OnChangePage != null)
                    {
                        OnChangePage(currentPage, nextObj);
                    }

                    return;
                }

                // A missing numbered page ends the numbered run. For example, outside replay with
                // pages 1, 2 and last: from page 2, page 3 is missing, 500 is missing, and 501 is
                // shown. In replay, the 500 step is passed over.
                if (currentPage < CompletePage)
                {
                    currentPage = (isReplay ? LastPage : CompletePage);
                }
                else if (currentPage == CompletePage)
                {
                    currentPage = LastPage;
                }
                else
                {
                    // Reached at 502 or with no "last" child: this prefab is done, so it is hidden
                    // and page 1 of the next prefab is tried.
                    parent.SetActive(false);
                    objectIndex++;
                    currentPage = 1;
                    parent = GetCurrentObject();
                    if (parent)
                    {
                        parent.SetActive(true);
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        Close();
    }

    /// <summary>
    /// Hides the current page and walks back to the nearest page that exists. Last goes to
    /// complete, complete goes to the highest numbered page, and numbered pages count down. Below
    /// page 1, the walk moves to the previous prefab's last page. Going back past page 1 of the
    /// first prefab ends the loop and closes the layer.
    /// </summary>
    private void ShowPrevPage()
    {
        GameObject parent = GetCurrentObject();
        if (parent)
        {
            // 첫 페이지가 아니면 현재 페이지 끄고 이전 페이지 
            GameObject currentObj = GetObject(currentPage);
            if (currentObj)
                currentObj.SetActive(false);
            while (currentPage > 0)
            {
                if (currentPage >= LastPage)
                {
                    currentPage = CompletePage;
                }
                else if (currentPage == CompletePage)
                {
                    // Numbered pages may have gaps, so the highest one is found by parsing child
                    // names; children 1, 2, 4 and complete give 4. If no name parses, maxPage
                    // stays 0.
                    int maxPage = 0;
                    foreach (Transform child in parent.transform)
                    {
                        int page;
                        if (int.TryParse(child.name, out page))
                        {
                            if (page > maxPage && page < CompletePage)
                            {
                                maxPage = page;
                            }
                        }
                    }
                    currentPage = maxPage;
                }
                else
                {
                    currentPage--;
                }

                // The previous prefab resumes at 501; if it has no last page, the next turn of the
                // loop steps on to complete and then to its numbered pages.
                if (currentPage <= 0 && objectIndex > 0)
                {
                    parent.SetActive(false);
                    objectIndex--;
                    currentPage = LastPage;
                    parent = GetCurrentObject();
                    if (parent)
                    {
                        parent.SetActive(true);
                    }
                    else
                    {
                        break;
                    }
                }

                GameObject obj = GetObject(currentPage);
                if (obj)
                {
                    obj.SetActive(true);
                    ActiveButtons();

                    if (OnChangePage != null)
                    {
                        OnChangePage(currentPage, obj);
                    }

                    return;
                }
            }
        }

        Close();
    }

    /// <summary>
    /// From a numbered page, true if the next number, complete or last exists; from complete, only
    /// last counts; from last, the result is false.
    /// </summary>
    private bool HasNextPage
    {
        get
        {
            if (currentPage < CompletePage)
            {
                return (GetObject(currentPage + 1) || GetObject(CompletePage) || GetObject(LastPage));
            }
            else if (currentPage == CompletePage)
            {
                return GetObject(LastPage);
            }

            return false;
        }
    }

    /// <summary>
    /// Only numbered pages look back, and only to the page directly before; on complete or last
    /// this gives false, so buttonPrev there depends on objectIndex alone.
    /// </summary>
    private bool HasPrevPage
    {
        get
        {
            if (currentPage < CompletePage)
            {
                return (GetObject(currentPage - 1));
            }

            return false;
        }
    }

    /// <summary>
    /// Next and previous also count other prefabs. Skip shows, even with showButtons false, while a
    /// later prefab remains or the page is still numbered. OK shows only on the final page of the
    /// final prefab. The bottom row is recentered because the set of visible buttons changes.
    /// </summary>
    private void ActiveButtons()
    {
        buttonNext.SetActive(showButtons && (HasNextPage || objectIndex < tutorialObjects.Count - 1));
        buttonPrev.SetActive(showButtons && (HasPrevPage || objectIndex > 0));

        buttonSkip.SetActive(objectIndex < tutorialObjects.Count - 1 || currentPage < CompletePage);
        buttonOk.SetActive(showButtons && (!HasNextPage) && (objectIndex == tutorialObjects.Count - 1));
        buttonOk.transform.parent.GetComponent<CenterAlign>().RecenterOnUpdate = true;
    }

    private void OnClickNext()
    {
        ShowNextPage();
    }

    private void OnClickPrev()
    {
        ShowPrevPage();
    }

    public void OnClickOk()
    {
        Close();
    }

    /// <summary>
    /// Outside replay, skip jumps to the current prefab's complete page, or to its last page if
    /// complete is missing; a further skip from there steps forward normally.
    /// </summary>
    public void OnClickSkip()
    {
        if (isReplay)
        {
            Close();
        }
        else
        {
            ShowNextPage(true);
        }
    }

    /// <summary>
    /// Touch is turned off here and back on in CloseLayer, which covers the server request below.
    /// Outside replay, with a user and a set type, the tutorial is marked shown. For NORMAL,
    /// ACTIVE_ITEM, EQUIP_ITEM and BOSS, the enum value is used as the step and is reported only if
    /// it exceeds user.tutorialStep.
    /// </summary>
    private void Close()
    {
        SceneManager.instance.SetTouchActivate(false);

        if (!isReplay)
        {
            User user = LineGameManager.instance.GetUser();
            if (user != null && currentTutorialType != TutorialType.NONE)
            {
                ZenleTiaUtils.SetTutorialShown(currentTutorialType);

                switch (currentTutorialType)
                {
                    case TutorialType.NORMAL:
                    case TutorialType.ACTIVE_ITEM:
                    case TutorialType.EQUIP_ITEM:
                    case TutorialType.BOSS:
                        int step = (int)currentTutorialType;
                        if (user.tutorialStep < step)
                        {
                            ApiRequest.CompleteTutorial(step).Call(onCompleteApi, onErrorApi);
                            // Closing waits for the request; the success and error callbacks both
                            // close the layer.
                            return;
                        }
                        break;
                }
            }
        }

        CloseLayer();
    }

    private void onCompleteApi(Result r)
    {
        CloseLayer();
    }

    private void onErrorApi(ApiErrorType t)
    {
        CloseLayer();
    }

    /// <summary>
    /// Restores the earlier music, re-enables touch and raises OnCloseLayer once the layer is
    /// hidden.
    /// </summary>
    private void CloseLayer()
    {
        SoundManager.instance.PlayBgmBefore();
        SceneManager.instance.SetTouchActivate(true);
        SceneManager.instance.HideLayer(() =>
        {
            if (OnCloseLayer != null)
                OnCloseLayer();
        });
    }

    /// <summary>
    /// Clears tutorialObjects and fills it with new instances of each type's prefab, parented to
    /// this layer and left inactive. Types with no name or no instance are skipped. Returns false
    /// when nothing was created, and every caller then closes the layer.
    /// </summary>
    private bool CreateGameObject(params TutorialType[] types)
    {
        if (tutorialObjects == null)
        {
            tutorialObjects = new List<GameObject>();
        }

        objectIndex = 0;
        tutorialObjects.Clear();

        foreach (TutorialType type in types)
        {
            string value = prefabNames.ContainsKey(type) ? prefabNames[type] : null;
            if (!String.IsNullOrEmpty(value))
            {
                GameObject obj = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(
                    AssetBundleManager.ASSET_BUNDLES.TUTORIAL, value, gameObject);
                if (obj)
                {
                    obj.SetActive(false);
                    tutorialObjects.Add(obj);
                }
            }
        }

        return (tutorialObjects.Count > 0);
    }
}
