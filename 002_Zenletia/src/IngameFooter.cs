/*
 * Builds the in-game footer. It anchors its widget, wraps each of four grid children in an
 * IngameItemButton bound to one item type with the user's owned count, and hooks the pause button.
 * Item clicks go to BoardController.TryUseItem, and UpdateItemAmount refreshes a button by item
 * type. Initialize must run first, because the button map is filled there.
 */
using UnityEngine;

using System.Collections.Generic;
using Zenletia.Support;
using Zenletia.Model;

public class IngameFooter : MonoBehaviour
{
    UIWidget parentWidget;
    UIGrid itemButtonGrid;
    GameObject pauseButton;

    GoodsType[] buttonGoodsTypes = new GoodsType[] { GoodsType.HINT_ITEM, GoodsType.SHUFFLE_ITEM, GoodsType.HAMMER_ITEM, GoodsType.MISSILE_ITEM };
    Dictionary<GoodsType, IngameItemButton> buttonList = new Dictionary<GoodsType, IngameItemButton>();

    const int numberOfButtons = 4;

    public IngameFooter Initialize(GameObject anchor)
    {
        InitializeObjectRefs(anchor);

        return this;
    }

    public bool OnClickItemButton(GoodsType itemType)
    {
        return BoardController.instance.TryUseItem(itemType);
    }

    public void UpdateItemAmount(GoodsType itemType, int remains)
    {
        if (buttonList.ContainsKey(itemType))
        {
            buttonList[itemType].UpdateStatus(remains);
        }
    }

    void OnPressPauseButton(GameObject go, bool state)
    {
        // onPress fires on both press and release; only the press pauses the board.
        if (state == false) {
            return;
        }

        BoardController.instance.Pause();
    }

    private void InitializeObjectRefs(GameObject anchor)
    {
        parentWidget = GetComponent<UIWidget>();
        if (parentWidget) {
            // Anchors are recomputed only when the widget is enabled, not every frame.
            parentWidget.updateAnchors = UIRect.AnchorUpdate.OnEnable;
            parentWidget.SetAnchor(anchor, 0f, 0, 0f, -3, 1f, 0, 0f, 0);
        }

        itemButtonGrid = GetComponentInChildren<UIGrid>(true);
        pauseButton = transform.FindChild("Pause").gameObject;
        
        // Without exactly four children, setup stops here with no buttons and no pause hook.
        if (itemButtonGrid.transform.childCount != numberOfButtons)
        {
            Zentazo.Logger.Log("wtf");
            return;
        }

        User user = LineGameManager.instance.GetUser();
        if (user == null)
        {
            Zentazo.Logger.Log("wtf");
            return;
        }

        // Grid child i gets buttonGoodsTypes[i], so the child order must match hint, shuffle,
        // hammer, missile.
        for (int i = 0; i < numberOfButtons; ++i)
        {
            buttonList.Add(buttonGoodsTypes[i],
                    itemButtonGrid.GetChild(i).gameObject.AddComponent<IngameItemButton>()
                        .Initialize(this, buttonGoodsTypes[i], user.GetOwnItemCount(buttonGoodsTypes[i])));
        }

        var pause = UIEventListener.Get(pauseButton);
        pause.onPress += OnPressPauseButton;
    }

    public GameObject GetItemButton(GoodsType type)
    {
        // Returns null for a type that has no button.
        return buttonList.ContainsKey(type) ? buttonList[type].gameObject : null;
    }
}
