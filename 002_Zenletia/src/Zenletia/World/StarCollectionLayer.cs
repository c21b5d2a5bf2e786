/*
 * Shows challenge stages in one of two modes chosen by the first Initialize parameter. Last-world
 * mode lists stages not cleared with grade 3 and shows the star shop entry. Event mode lists gift
 * stages the user has reached and shows the star count and remaining event time. Candidates are
 * shuffled, the first ones fill stageItems and the unused items are hidden.
 */
namespace Zenletia.World
{
  using Common;
  using I2.Loc;
  using Support;
  using System.Collections.Generic;
  using UnityEngine;
  using ZenleTia.Extensions;
  
  public class StarCollectionLayer : WindowBase
  {
    public GameObject allStageNotCleared;

    public GameObject titleLastObj;

    public GameObject titleEventObj;

    public GameObject lastDesc;

    public GameObject eventDesc;

    public UILabel eventRemainTime;

    public GameObject starShopObj;

    public GameObject starCountObj;
    public UILabel starCount;

    public StarCollectionItem[] stageItems;

    /// <summary>
    /// Set from param[0] in Initialize; Show uses it to choose between the two modes.
    /// </summary>
    bool isLastWorld;

    /// <summary>
    /// Optional param[1], in seconds; it stays 0 when not passed.
    /// </summary>
    long remainSeconds;

    public override void Initialize(params object[] param)
    {
      base.Initialize(param);
      // param[0] must be a boxed bool, and param[1], if present, a boxed long, or the casts throw.
      isLastWorld = (bool)param[0];
      if (param.Length > 1)
      {
        remainSeconds = (long)param[1];
      }
      gameObject.transform.localPosition = new UnityEngine.Vector3(0f, 10f, 0f);
      Show();
    }

    private void Show()
    {
      titleLastObj.SetActive(isLastWorld);
      titleEventObj.SetActive(!isLastWorld);

      lastDesc.SetActive(isLastWorld);
      eventDesc.SetActive(!isLastWorld);

      starShopObj.SetActive(isLastWorld);
      starCountObj.SetActive(!isLastWorld);
      starCount.text = LineGameManager.instance.GetUser().star.ToString();

      List<int> stageNums = new List<int>();
      if (isLastWorld)
      {
        // Every stage whose clear grade is anything other than 3 becomes a candidate.
        foreach (var item in AlwaysOnMonoBehaviour<SharedData>.instance.stageClearGradeDic)
        {
          if (item.Value != 3)
          {
            stageNums.Add(item.Key);
          }
        }
      }
      else 
      {
        foreach(var item in AlwaysOnMonoBehaviour<SharedData>.instance.stageSpecialEventGiftDic)
        {
          // Only gift stages at or below the user's active stage become candidates.
          if (item.Key <= LineGameManager.instance.GetUser().activeStage )
          {
            stageNums.Add(item.Key);
          }
        }
      }

      allStageNotCleared.SetActive(stageNums.Count > 0);
      // Placed lower (-324) in last-world mode than in event mode (-294).
      allStageNotCleared.transform.localPosition = new UnityEngine.Vector3(0f, isLastWorld ? -324 : -294, 0f);

      if (allStageNotCleared.activeSelf)
      {
        // A random shuffle before picking the first few.
        stageNums.Shuffle();
        // At most one stage per stageItems entry; e.g. 7 candidates and 3 items show 3 random
        // stages.
        var challengeStageCount = (int)UnityEngine.Mathf.Min(stageNums.Count, stageItems.Length);

        List<int> challengeStageNums = new List<int>();
        for (var i = 0; i < challengeStageCount; i++)
        {
          challengeStageNums.Add(stageNums[i]);
        }
        ShowChallengeStage(challengeStageNums);
      }

      string remainText = ScriptLocalization.Get("Text.StarCollection.RemainTime");
      // Hours include whole days: 90061 seconds is 1 day, 1 h, 1 min, shown as 25 hours and 1
      // minute. Seconds are dropped, and when remainSeconds is 0 only the minutes part (0) is
      // shown.
      var time = System.TimeSpan.FromSeconds(remainSeconds);
      if (time.TotalHours > 0)
      {
        remainText += (time.Days * 24 + time.Hours).ToString() + ScriptLocalization.Get("Text.Common.Hour") + " ";
      }
      remainText += time.Minutes.ToString() + ScriptLocalization.Get("Text.Common.Min");
      this.eventRemainTime.text = remainText;

      Show(null, true);
    }

    private void ShowChallengeStage(List<int> challengeStageNums)
    {
      // Clamps again so a list longer than stageItems cannot overrun it.
      var challengeStageCount = (int)UnityEngine.Mathf.Min(challengeStageNums.Count, stageItems.Length);

      for (var i = 0; i < challengeStageCount; i++)
      {
        var stageNum = challengeStageNums[i];
          stageItems[i].gameObject.SetActive(true);
          stageItems[i].Init(stageNum, isLastWorld);
      }

      // Items beyond the chosen stages are deactivated, so only the chosen stages are shown.
      for (var i = challengeStageCount; i < stageItems.Length; i++)
      {
        stageItems[i].gameObject.SetActive(false);
      }
    }

    private void OnStarShop()
    {
      // The star shop opens only when the menu's starShop object is active; otherwise a not-open
      // message is shown.
      if (SceneManager.instance.FindGameObject("Menu").GetComponent<Menu>().starShop.activeSelf)
      {
        SceneManager.instance.ShowLayer("StarShopLayer", SceneManager.HidePrevLayerType.NONE);
      }
      else
      {
        string message = ScriptLocalization.Get("Text.StarShop.NotOpen");
        SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, message, UIWidget.Pivot.Center);
      }
    }

    private void Close()
    {
      SceneManager.instance.HideLayer();
    }

    public override bool Closeable
    {
      get
      {
        return true;
      }
    }

    public override void CloseByButton()
    {
      Close();
    }
  }
}
