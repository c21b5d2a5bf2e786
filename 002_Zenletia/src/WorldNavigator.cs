/*
 * Builds and drives a sliding popup list of worlds. Initialize waits for WorldInitializer data,
 * finds the child objects, fills worldInfos with each world's stars and friends, clones the item
 * prefab into a pool of wrap-grid items and hooks a press handler to openIcon. OnPressToggle flips
 * between open and closed and then runs Slide, which waits for the pool to get indexes, scrolls
 * toward the user's active world when opening and slides the items. The grid calls
 * HandleOnInitializeItem to bind a pooled item to a world, and a chosen item sends the user to
 * that world.
 */
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.World;
using UnityEngine;

public class WorldNavigator : MonoBehaviour
{
    /// <summary>
    /// Data bound to one list item. gatheredStars is the sum of clear grades over the world's
    /// stages, and gameFriends gathers the friend entries located in those stages;
    /// InitializeWorldInfos fills both.
    /// </summary>
    public class WorldNavigateInfo
    {
        public int worldNum;
        public int gatheredStars;
        public bool isFirstWorld;
        public bool isLastWorld;
        public List<GameFriend> gameFriends; 
    };

    // constants
    const int NumberOfItems = 10;

    // components & structure
    BoxCollider childCollider;
    UIPanel basePanel;
    GameObject background;
    UIScrollView scrollView;
    UIWrapContentExtend grid;
    GameObject itemPrefab;
    GameObject openIcon;
    GameObject bottomCloud;

    // fields
    bool showing;
    Dictionary<int, WorldNavigateInfo> worldInfos;

    
    // getters
    void GetObjectReference()
    {
        childCollider = transform.FindChild("child").GetComponent<BoxCollider>();
        childCollider.enabled = false;
        
        basePanel = transform.FindChild("child/basePanel").GetComponent<UIPanel>();
        basePanel.gameObject.SetActive(false);
        
        scrollView = basePanel.GetComponent<UIScrollView>();
        grid = basePanel.transform.FindChild("grid").GetComponent<UIWrapContentExtend>();
        itemPrefab = grid.transform.FindChild("item").gameObject;
        
        openIcon = transform.FindChild("child/frames/cloud").gameObject;
        bottomCloud = transform.FindChild("child/frames/opened").gameObject;
        background = transform.FindChild("child/background").gameObject;
    }


    // activation
    void OnEnable()
    {
        // Only schedules Initialize while basePanel is still unset, so enabling again after setup
        // keeps the built list.
        if (!basePanel)
        {
            Invoke("Initialize", 0.1f);
        }
    }

    // run after EVERYTHING initialized
    IEnumerator Start()
    {
        while (!basePanel)
        {
            yield return null;
        }
    }

    // self initialize
    void Initialize()
    {
        // Retries every 0.1 s, with no limit, until the WorldInitializer instance and its stage
        // grade dictionary both exist, because the world info is built from them.
        if (WorldInitializer.instance == null || WorldInitializer.instance.GetStageClearGradeDic() == null)
        {
            Invoke("Initialize", 0.1f);
            return;
        }

        // Order matters: references are needed before InitializeWorldInfos sets the grid bounds,
        // and worldInfos must be filled before CreateItems lets the grid call
        // HandleOnInitializeItem.
        GetObjectReference();
        InitializeWorldInfos();
        
        CreateItems();
        CreateToggleButton();
    }

    void CreateToggleButton()
    {
        var component = openIcon.AddComponent<UIEventTrigger>();
        EventDelegate.Set(component.onPress, OnPressToggle);

        var sp = SpringPosition.Begin(openIcon, new Vector3(25, openIcon.transform.localPosition.y, 0), 2);
        sp.onFinished = delegate
        {

        };
    }

    void OnPressToggle()
    {
        if(showing) { return; }
        showing = true;

        // Open or close is chosen from the panel's current state, so one handler serves both
        // directions.
        var toShow = !basePanel.gameObject.activeSelf;
        if (toShow)
        {
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_select_button");
        }
        else
        {
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_cancel_button");
        }
        bottomCloud.GetComponent<TweenAlpha>().Play(toShow);
        background.SetActive(toShow);
        childCollider.enabled = toShow;

        var ic = openIcon.transform.FindChild("icon").GetComponent<TweenPosition>();
        ic.from = new Vector3(toShow ? -20 : 0, 20, 0);
        ic.to = new Vector3(toShow ? -10 : 10, 30, 0);

        if (toShow)
        {
            // Only opening moves every child panel to the Popup sorting layer here; Slide returns
            // them to UI after a close finishes.
            SetSortingLayer(toShow ? "Popup" : "UI");
        }
        else
        {
            scrollView.DisableSpring();
        }
        SingletonGameobject<PopupManager>.instance.SetDimming(toShow);
        SingletonGameobject<PopupManager>.instance.SetDimmingDepth(toShow? 299 : -1);

        StartCoroutine(Slide(toShow));
    }

    IEnumerator ResetScrollView()
    {
        while (scrollView.panel == null)
        {
            yield return null;
        }

        scrollView.DisableSpring();

        var user = LineGameManager.instance.GetUser();
        if (scrollView.panel != null && user != null)
        {
            // The scroll offset comes from the active world clamped to 3..maxNum. For example,
            // activeWorld 5 with lastWorldNo 20 gives maxNum 18 and height 195 * 3 + 30 = 615,
            // while activeWorld 1 clamps to 3 and gives 225; the move leaves the view's local y at
            // -height.
            var maxNum = Mathf.Max(8, AlwaysOnMonoBehaviour<SharedData>.instance.lastWorldNo - 2); 
            var height = 195 * (Mathf.Clamp(user.activeWorld, 3, maxNum) - 2) + 30;
            scrollView.MoveRelative(new Vector3(0, -(scrollView.transform.localPosition.y + height), 0));
        }

        // 무한 스크롤 초기화
        yield return null;
        // After one frame, WrapContent rebinds the pooled items to the indexes now in view.
        grid.WrapContent();
    }

    void OnClickBackground()
    {
        if (basePanel.gameObject.activeSelf)
        {
            OnPressToggle();
        }
    }

    void SetSortingLayer(string name)
    {
        var panels = transform.GetComponentsInChildren<UIPanel>(true);
        foreach (var p in panels)
        {
            p.sortingLayerName = name;
        }
    }

    IEnumerator Slide(bool slideIn)
    {
        if (slideIn)
        {
            basePanel.gameObject.SetActive(true);
        }
        
        // 모두 생성될때까지 잠시 대기
        var waiting = true;
        // Loops each frame until the first grid child has a non-negative Index; a negative Index
        // on that child breaks out before waiting is cleared.
        while (waiting)
        {
            var trans = grid.transform;
            foreach (Transform t in trans)
            {
                var item = t.GetComponent<WorldNavigatorItem>();
                if (item.Index < 0) break;   
                waiting = false;
            }
            yield return null;
        }
        
        if (slideIn)
        {
            yield return StartCoroutine(ResetScrollView());
        }

        // items
        float delay = 0;
        foreach (Transform t in grid.transform)
        {
            var item = t.GetComponent<WorldNavigatorItem>();
            delay = 0;
            item.Slide(slideIn, delay);
        }
        yield return new WaitForSeconds(delay + 0.7f);
       
        if (!slideIn)
        {
            // On close, the panel is hidden only after the items finish sliding out.
            basePanel.gameObject.SetActive(false);
            SetSortingLayer(slideIn ? "Popup" : "UI");
        }
        
        showing = false;
        yield break;
    }
    
    void InitializeWorldInfos()
    {
        var lastW = WorldInitializer.instance.worldInfos.Find((w) => w.IsLastWorld());
        if (lastW == null)
        {
            // Without a last world there is nothing to list, so the navigator object is destroyed.
            Destroy(gameObject);
            return;
        }

        grid.minIndex = 1;
        grid.maxIndex = lastW.num;

        
        if (worldInfos == null)
        {
            worldInfos = new Dictionary<int, WorldNavigateInfo>();
        }
        worldInfos.Clear();

        // minWorldNum부터 maxWorldNum 까지 정보 취합 시작
        for (int i = lastW.num; i >= 1; i--)
        {
            worldInfos.Add(i, new WorldNavigateInfo()
            {
                worldNum = i,
                gameFriends = new List<GameFriend>(),
                isLastWorld = (i == lastW.num),
                isFirstWorld = (i == 1)
            });
        }


        // 월드에 있는 친구들 정리
        if (WorldInitializer.instance.GetFriendsLocationDic() != null)
        {
            foreach (var location in WorldInitializer.instance.GetFriendsLocationDic())
            {
                int stageNum;
                if (int.TryParse(location.Key, out stageNum))
                {
                    // Stages up to 15 belong to world 1, and each later group of 15 stages belongs
                    // to the next world. Stage 15 gives ceil(0 / 15) + 1 = 1, stage 16 gives
                    // ceil(1 / 15) + 1 = 2, and stage 31 gives ceil(16 / 15) + 1 = 3. Keys that
                    // are not integers and worlds past the last are skipped.
                    int worldNum = Mathf.CeilToInt(Mathf.Max((stageNum - 15), 0) / 15f) + 1;
                    if (worldNum <= lastW.num && worldNum > 0)
                    {
                        worldInfos[worldNum].gameFriends.AddRange(location.Value);
                    }
                }
            }
        }

        if (WorldInitializer.instance.GetStageClearGradeDic() != null)
        {
            foreach (var grade in WorldInitializer.instance.GetStageClearGradeDic())
            {
                // Uses the same stage-to-world mapping as for friends; each stage's grade is added
                // to its world's star total.
                int worldNum = Mathf.CeilToInt(Mathf.Max((grade.Key - 15), 0) / 15f) + 1;
                if (worldNum <= lastW.num && worldNum > 0)
                {
                    worldInfos[worldNum].gatheredStars += grade.Value;
                }
            }
        }
    }

    // 전체 월드 목록 생성
    void CreateItems()
    {
        var n = NumberOfItems;

        // The prefab itself stays in the grid as item01, and nine copies are added as item02 to
        // item10, so the pool holds NumberOfItems objects.
        itemPrefab.name = "item01";
        for (var i = 0; i < n - 1; i++)
        {
            var item = NGUITools.AddChild(grid.gameObject, itemPrefab);
            item.name = string.Format("item{0}", (i+2).ToString("D2"));
        }

        grid.onInitializeItem = HandleOnInitializeItem;

        foreach (Transform t in grid.transform)
        {
            var w = t.GetComponent<WorldNavigatorItem>();
            w.onClickNavigateItem = OnClickNavigateItem;
        }
    }

    void OnClickNavigateItem(WorldNavigateInfo info)
    {
        WorldInitializer.instance.GoWorld(info.worldNum);
        
        if (this.basePanel.gameObject.activeSelf)
        {
            OnPressToggle();
        }
    }

    void HandleOnInitializeItem(GameObject go, int wrapIndex, int realIndex)
    {
        // Indexes outside 1 to the last world clear the item with UpdateData(0, 0, null).
        if (worldInfos.ContainsKey(realIndex) && realIndex > 0)
        {
            go.GetComponent<WorldNavigatorItem>().UpdateData(wrapIndex, realIndex, worldInfos[realIndex]);
        }
        else
        {
            go.GetComponent<WorldNavigatorItem>().UpdateData(0, 0, null);
        }
    }
}
