/*
 * Shows a lazily created panel with the time left in the current world data and one map icon per
 * stage slot. The instance getter loads the prefab from an asset bundle and attaches it next to
 * the topmost layer. InitAndShow then finds child references, lifts its panel depths above the
 * caller's layer, fills the countdown once, and creates or reuses each icon before setting its
 * state from clear grades and coin pouch rewards. Hide only hides the content, while Close clears
 * the static reference and destroys the object so the next access builds a fresh one.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using Zentazo;
using Zenletia.Support;

public class ConWorldStageInfo : MonoBehaviour
{
    /// <summary>
    /// Cached instance; it stays null until first access and returns to null after Close.
    /// </summary>
    private static ConWorldStageInfo _instance;

    public static ConWorldStageInfo instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.QUESTWORLD, "ConWorldStageInfo");
                // Both a missing prefab and a missing top layer lead to the same logged error and
                // a null result, so callers must handle null.
                if (prefab != null && SceneManager.instance.GetToppestLayer() != null)
                {
                    // The copy is parented to the top layer's parent, so it sits beside that layer
                    // rather than inside it.
                    GameObject obj = NGUITools.AddChild(SceneManager.instance.GetToppestLayer().transform.parent.gameObject, prefab);
                    _instance = obj.GetComponent<ConWorldStageInfo>();
                    return _instance;
                }
                else
                {
                    Zentazo.Logger.LogError("There is no ConWorldStageInfo in bundle");
                    return null;
                }
            }
            else
            {
                return _instance;
            }
        }
    }

    private UISprite bg;
    private GameObject contentObj;
    private UILabel remainTime;

    private GameObject mapIconObj;

    /// <summary>
    /// Index 0 holds the template icon found under slot "0"; every higher index holds a clone
    /// created on first show.
    /// </summary>
    private ConWorldMapIcon[] mapIcons = new ConWorldMapIcon[ConWorldMainLayer.stageCount + 1];
    /// <summary>
    /// Set after the first InitAndShow, so the position and countdown text are applied only once
    /// per instance.
    /// </summary>
    private bool initialized;
    /// <summary>
    /// Depth offset applied by the last RefreshPanelDepth, kept so the next call can remove it
    /// before adding the new one.
    /// </summary>
    private int addedDepth;

    /// <summary>
    /// Every other method relies on these references, and InitAndShow calls this on every show; a
    /// missing child path throws here.
    /// </summary>
    private void InitRef()
    {
        bg = transform.Find("Bg").GetComponent<UISprite>();
        contentObj = transform.Find("Content").gameObject;

        remainTime = transform.FindChild("Content/RemainTime").GetComponent<UILabel>();

        mapIconObj = transform.Find("Content/MapIcons/0/MapIcon").gameObject;
    }

    public void InitAndShow(UIPanel currentLayerPanel)
    {
        InitRef();
        RefreshPanelDepth(currentLayerPanel);
        if (initialized == false)
        {
            // Only the first show sets this position; later shows keep whatever position the panel
            // has by then.
            transform.localPosition = new Vector3(0, -1080, 0);
            if (SharedData.instance.conWorld != null)
            {
                // Integer division truncates, e.g. 200000 seconds gives day 2 and hour 27200/3600
                // = 7; 5000 seconds gives hour 1 and min 1400/60 = 23.
                int day = SharedData.instance.conWorld.remainSeconds / (24 * 3600);
                if (day > 0)
                {
                    int hour = (SharedData.instance.conWorld.remainSeconds % (24 * 3600)) / 3600;
                    remainTime.text = string.Format(ScriptLocalization.Get("Text.QuestWorld.LeftTime1"), day, hour);
                }
                else
                {
                    int hour = SharedData.instance.conWorld.remainSeconds / 3600;
                    int min = (SharedData.instance.conWorld.remainSeconds % 3600) / 60;
                    remainTime.text = string.Format(ScriptLocalization.Get("Text.QuestWorld.LeftTime2"), hour, min);
                }
            }
            initialized = true;
        }

        contentObj.SetActive(true);
        gameObject.SetActive(true);
        GetComponent<UIPanel>().enabled = true;

        // Without world data the panel is shown with icons left as they were.
        if (SharedData.instance.conWorld == null)
            return;

        int clearCount = 0;

        // The last grade entry counts as cleared only if it reaches the coin pouch value at the
        // same index. With grades [3,1] and pouches [2,2], clearCount is 1; with grades [3,2], it
        // is 2.
        if (SharedData.instance.conWorld.clearGrades.Count > 0)
        {
            int lastClearedStage = SharedData.instance.conWorld.clearGrades.Count - 1;
            if (SharedData.instance.conWorld.rewardsCoinPouchList.Count > lastClearedStage && SharedData.instance.conWorld.clearGrades[lastClearedStage] >= SharedData.instance.conWorld.rewardsCoinPouchList[lastClearedStage])
                clearCount = SharedData.instance.conWorld.clearGrades.Count;
            else
                clearCount = SharedData.instance.conWorld.clearGrades.Count - 1;
        }
        // Clones are made from this template afterwards, so they carry the component too.
        if (mapIconObj.GetComponent<ConWorldMapIcon>() == null)
            mapIconObj.AddComponent<ConWorldMapIcon>();

        for (int i = 0; i < ConWorldMainLayer.stageCount + 1; i++)
        {
            // Slot 0 reuses the template in place; every later slot gets a clone, made once, under the
            // matching numbered MapIcons child, reset to unit scale and the origin.
            GameObject obj = mapIcons[i] != null ? mapIcons[i].gameObject : mapIconObj;
            // A clone is made once per slot and stored in mapIcons, so later shows reuse it
            // instead of instantiating again.
            if (i > 0 && mapIcons[i] == null)
            {
                obj = Instantiate(mapIconObj);
                obj.transform.parent = transform.Find("Content/MapIcons/" + i).transform;
                obj.transform.localScale = new Vector3(1f, 1f, 1f);
                obj.transform.localPosition = new Vector3(0f, 0f, 0f);
                obj.name = "MapIcon";
            }

            mapIcons[i] = obj.GetComponent<ConWorldMapIcon>();
            mapIcons[i].Init(null, SharedData.instance.conWorld.minStageNum, i);

            // Slots past the end of either list fall back to 0 for pouch and grade.
            int coinPouch = 0;
            if (SharedData.instance.conWorld.rewardsCoinPouchList != null && SharedData.instance.conWorld.rewardsCoinPouchList.Count > i)
                coinPouch = SharedData.instance.conWorld.rewardsCoinPouchList[i];

            int grade = 0;
            if (SharedData.instance.conWorld.clearGrades != null && SharedData.instance.conWorld.clearGrades.Count > i)
                grade = SharedData.instance.conWorld.clearGrades[i];

            mapIcons[i].SetState(clearCount, grade, coinPouch, true);
        }
    }

    /// <summary>
    /// Finds the highest depth among all panels under the caller's base panel, including inactive
    /// ones, and never below 0. It then shifts every own panel by that amount after removing the
    /// previous shift. Example: an own depth of 5 with max 10 becomes 15; a later max of 20 gives
    /// 15 - 10 + 20 = 25.
    /// </summary>
    public void RefreshPanelDepth(UIPanel currentLayerBasePanel)
    {
        List<UIPanel> layerPanels = new List<UIPanel>();
        int depth = 0;
        currentLayerBasePanel.GetComponentsInChildren(true, layerPanels);
        for (int i = 0; i < layerPanels.Count; i++)
        {
            if (layerPanels[i].depth > depth)
                depth = layerPanels[i].depth;
        }
        UIPanel[] panels = GetComponentsInChildren<UIPanel>(true);
        foreach (UIPanel pan in panels)
        {
            pan.depth = pan.depth - addedDepth;
            pan.depth = pan.depth + depth;
        }
        addedDepth = depth;
    }

    /// <summary>
    /// Only the content is hidden; the object, its panel and the cached instance remain.
    /// </summary>
    public void Hide()
    {
        contentObj.SetActive(false);
    }

    public void Close()
    {
        // Clearing the reference first lets the next instance access load a new copy instead of
        // returning the destroyed one.
        _instance = null;
        Destroy(gameObject);
    }
}
