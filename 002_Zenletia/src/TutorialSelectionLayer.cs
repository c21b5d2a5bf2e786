/*
 * Builds a menu of tutorial buttons from a fixed list of title and action pairs, and runs the
 * matching tutorial when a button is clicked. GetRefObject finds the grid, the template button and
 * the frame. Initialize creates one button per list entry, stores the entry's position on the
 * button, and sizes the frame to the row count. A click reads that position back to pick the
 * entry's action, and closing hides the layer through the scene manager.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenletia.Support;

public class TutorialSelectionLayer : WindowBase
{
    private UIGrid buttonGrid;
    private GameObject buttonPrefab;
    private UISprite frame;

    /// <summary>
    /// Each entry supplies the label text and the callback for one button. List order is both the
    /// button order and the index stored on each button, so reordering here changes which button
    /// runs which tutorial. Some entries pass several tutorial types to one ShowTutorial call.
    /// </summary>
    List<TutorialButtonInfo> buttons = new List<TutorialButtonInfo>()
    {
        new TutorialButtonInfo()
        {
            title = "기본",
            action = () => { SimpleTutorialLayer.ShowTutorial(true, Zenletia.Model.TutorialType.NORMAL); }
        },
        new TutorialButtonInfo()
        {
            title = "사용 아이템",
            action = () => { SimpleTutorialLayer.ShowTutorial(true, Zenletia.Model.TutorialType.ACTIVE_ITEM); }
        },
        new TutorialButtonInfo()
        {
            title = "장착 아이템",
            action = () => { SimpleTutorialLayer.ShowTutorial(true, Zenletia.Model.TutorialType.EQUIP_ITEM); }
        },
        new TutorialButtonInfo()
        {
            title = "보물 시스템",
            action = () => { SimpleTutorialLayer.ShowTutorial(true, Zenletia.Model.TutorialType.TREASURE); }
        },
        new TutorialButtonInfo()
        {
            title = "게임모드",
            action = () => { SimpleTutorialLayer.ShowTutorial(true, Zenletia.Model.TutorialType.THREE_SEQ_STAGE, Zenletia.Model.TutorialType.MINIMON_MISSION, Zenletia.Model.TutorialType.STEW_POT_MISSION, Zenletia.Model.TutorialType.BOSS); }
        },
        new TutorialButtonInfo()
        {
            title = "보너스 스테이지",
            action = () => { SimpleTutorialLayer.ShowTutorial(true, Zenletia.Model.TutorialType.BONUS_STAGE); }
        },
        new TutorialButtonInfo()
        {
            title = "아이템 뽑기",
            action = () => { SimpleTutorialLayer.ShowTutorial(true, Zenletia.Model.TutorialType.ITEM_GACHA); }
        },
        new TutorialButtonInfo()
        {
            title = "트릭설명",
            action = () => { SimpleTutorialLayer.ShowTutorial(true, Zenletia.Model.TutorialType.KEY_BLOCK, Zenletia.Model.TutorialType.QUESTION_BLOCK, Zenletia.Model.TutorialType.STONE_TRAP, Zenletia.Model.TutorialType.NUMBER_BLOCK, Zenletia.Model.TutorialType.BLINKING_BLOCK, Zenletia.Model.TutorialType.OCTOPUS_BLOCK, Zenletia.Model.TutorialType.DESTINY_BLOCK); }
        },
        new TutorialButtonInfo()
        {
            title = "콘 월드",
            action = () => { SimpleTutorialLayer.ShowTutorial(true, Zenletia.Model.TutorialType.CONWORLD); }
        },
    };

    public override void Initialize(params object[] param)
    {
        base.Initialize(param);
        // Buttons are created before Show, so the window opens with the grid already filled and
        // the frame already resized.
        CreateButtons();
        Show();
    }

    protected override void GetRefObject()
    {
        base.GetRefObject();
        buttonGrid = transform.FindChild("grid").GetComponent<UIGrid>();
        // The grid's existing child named 1 is used as the first button and as the template cloned
        // for all the others.
        buttonPrefab = buttonGrid.transform.FindChild("1").gameObject;
        frame = transform.FindChild("frame/middle").GetComponent<UISprite>();
    }

    void CreateButtons()
    {
        if (buttons == null) return;
        for (int i = 0; i < buttons.Count; i++)
        {
            GameObject go;
            // Index 0 reuses the template itself instead of cloning it, so with 9 entries the grid
            // ends up with the template plus 8 copies.
            if (i == 0) go = buttonPrefab;
            else go = NGUITools.AddChild(buttonGrid.gameObject, buttonPrefab);
            if (go)
            {
                go.transform.FindChild("text").GetComponent<UILabel>().text = buttons[i].title;
                // The list index is kept on the button so OnClickTutorial can map the clicked
                // object back to its entry.
                go.GetComponent<Zenletia.Common.Button>().index = i;
                go.SetActive(true);
            }
        }
        // Asks the grid for a new layout pass, because the clones were added after the grid
        // arranged its children.
        buttonGrid.repositionNow = true;
        // The frame height follows the row count plus a fixed 150: with 9 entries and a cell
        // height of 80 it becomes ceil(720) + 150 = 870.
        frame.height = Mathf.CeilToInt(buttons.Count * buttonGrid.cellHeight) + 150;
    }

    void OnClickTutorial(GameObject go)
    {
        int i = go.GetComponent<Zenletia.Common.Button>().index;
        // The index is checked against the list count before use, and entries without an action
        // are ignored.
        if (i < buttons.Count && buttons[i].action != null)
        {
            buttons[i].action.Invoke();
        }
    }

    void Close()
    {
        SceneManager.instance.HideLayer();
    }

    public override bool Closeable { get { return true; } }

    /// <summary>
    /// The close button takes the same path as Close and hides the top layer.
    /// </summary>
    public override void CloseByButton()
    {
        Close();
    }

    /// <summary>
    /// Pairs a button label with the callback that runs when that button is clicked.
    /// </summary>
    class TutorialButtonInfo
    {
        public string title;
        public System.Action action;
    }
}
