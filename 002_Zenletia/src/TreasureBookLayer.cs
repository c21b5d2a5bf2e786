/*
 * Treasure book window. It lists every book treasure in a list view and pads the list with
 * placeholder entries to fill the last row of three. The list is sorted in a direction that can be
 * toggled. Clicking an owned treasure opens its details, and clicking one that isn't owned shows a
 * popup. While the scroll button is held, the list scrolls every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenletia.Support;
using Zenletia.Common;
using I2.Loc;
using Zenletia.Model;
using ZenleTia.Extensions;

public class TreasureBookLayer : WindowBase {

	int deviceHeight;

	public CUIListView treasureListView;

    private UISprite sortArrow;
    private List<Treasure> treasures = new List<Treasure>();
	private bool bButtonScroll;
    private bool isAscend = false;


	public override void Initialize (params object[] param)
	{
		base.Initialize (param);

		Show();
	}

	protected override void GetRefObject ()
	{
        sortArrow = this.transform.Find("Background/Top/Sort/Button/Arrow").GetComponent<UISprite>();

		base.GetRefObject ();
	}

	void Show()
	{
		UIRoot uiRoot = SceneManager.instance.GetComponent<UIRoot>();

		deviceHeight = uiRoot.activeHeight;

		ChangeOrderButton();	

		if (TreasureInspector.instance.treasureBookList != null)
		{
			for(int i=0;i<TreasureInspector.instance.treasureBookList.Length;i++)
				this.treasures.Add(TreasureInspector.instance.treasureBookList[i]);

            // Example: 7 treasures get 3 - 1 = 2 placeholders, making 9. A count already divisible
            // by three still gets 3 placeholders.
            int num = 3 - this.treasures.Count % 3;
            for (int i = 0; i < num; i++)
            {
                Treasure treasure = new Treasure();

                treasure.id = "COMING_SOON";
                treasure.name = "COMING_SOON" + i;
                // Placeholders share the id "COMING_SOON", which OnClickItem ignores. Their names
                // differ so that each entry is distinct.
                treasure.order = -1;

                this.treasures.Add(treasure);
            }

            if (isAscend)
            {
                this.treasures.Sort(TreasureInspector.ComparisionAscend);
            }
            else
            {
                this.treasures.Sort(TreasureInspector.ComparisionDescend);
            }
		}
		else
		{
			// Without book data the window closes and the list view is never set up.
			OnBack();
			return;
		}

		// The callbacks are set before Init so the list view can use them while building its
		// items.
		treasureListView.OnGetItemCount = this.OnGetItemCount;
		treasureListView.OnUpdateItem = this.OnUpdateItem;
		treasureListView.Init();

        Show(null, true);
	}

	void OnUpdateItem(int index, GameObject go)
	{
		TreasureBookItem treasureBookItem = go.GetComponent<TreasureBookItem>();	
		treasureBookItem.UpdateItem(this.treasures[index]);
	}

	int OnGetItemCount()
	{
		return treasures.Count;
	}

	public void OnClickItem(GameObject sender)
	{
		Treasure treasure = sender.GetComponent<TreasureBookItem>().GetTreasure();

        if (string.Equals(treasure.id,"COMING_SOON")) { return; }

        UserTreasure userTreasure = TreasureInspector.instance.GetMyTreasure(treasure.id);
        // Only treasures with level above 0 count as owned. The id and level are passed on to
        // TreasureInfoLayer.
        if (userTreasure != null && userTreasure.level > 0)
        {
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_select_button");
            SceneManager.instance.ShowLayer("TreasureInfoLayer", SceneManager.HidePrevLayerType.NONE, treasure.id, userTreasure.level);
        }
        else
        {
            string locKey = "Text.Treasure.NotOwn";
            string message = I2.Loc.ScriptLocalization.Get(locKey);

            // 범용 알림 팝업
            SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, message, UIWidget.Pivot.Center);
        }
	}

    /// <summary>
    /// Flips the direction, updates the arrow, sorts again, and refreshes the list so the items
    /// show the new order.
    /// </summary>
    private void ChangeOrder()
    {
        isAscend = !isAscend;

        ChangeOrderButton();

        if (isAscend)
        {
            this.treasures.Sort(TreasureInspector.ComparisionAscend);
        }
        else
        {
            this.treasures.Sort(TreasureInspector.ComparisionDescend);
        }

        this.treasureListView.Refresh();
    }

    private void ChangeOrderButton()
    {
        if (isAscend)
        {
            sortArrow.spriteName = "treasure_book_grade_icon_up";
        }
        else
        {
            sortArrow.spriteName = "treasure_book_grade_icon_down";
        }
    }

    void OnBack()
    {
        isAscend = false;

        SceneManager.instance.HideLayer();

    }

    public override bool Closeable
    {
        get { return true; }
    }

    public override void CloseByButton()
    {
        this.OnBack();
    }

    /// <summary>
    /// Hides this layer and, once that finishes, hides one more layer.
    /// </summary>
    void OnClose()
    {
        isAscend = false;

        SceneManager.instance.HideLayer(delegate ()
        {
            SceneManager.instance.HideLayer();
        });
    }

    /// <summary>
    /// The press and release handlers set the flag that LateUpdate reads.
    /// </summary>
    private void PressScrollButton()
    {
        bButtonScroll = true;
    }

    private void ReleaseScrollButton()
    {
        bButtonScroll = false;
    }

    private void LateUpdate()
    {
        if (bButtonScroll)
        {
            // Scrolls by -10 times the frame time, so the speed holds steady at any frame rate.
            treasureListView.m_ItemList.GetComponent<UIScrollView>().Scroll(-Time.deltaTime * 10f);
        }
    }
}
