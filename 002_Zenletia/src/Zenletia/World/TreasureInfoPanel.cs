/*
 * Pages through one tab's treasure list and keeps a page label, arrow buttons, the large item
 * viewer, the piece gauge and a story window in step with a single current index. Awake must run
 * before Init because it finds the children under SpineTop and attaches the gauge, viewer, story
 * window and button components. Init picks the list, subscribes to the viewer's page callback and
 * opens the first entry. A page changes in one of two ways. SetTreasure also scrolls the viewer,
 * while the viewer's callback after a drag updates everything else without scrolling again. Both
 * paths then raise onChangedItem with the new item id.
 */
using System;
using Zenletia.Common;
using Zenletia.Model;
using UnityEngine;

namespace Zenletia.World
{
	public class TreasureInfoPanel : MonoBehaviour
	{
        public delegate void __onChangedItem( string sItemCode );
        /// <summary>
        /// Raised with the item id after every page change made by SetTreasure or by the viewer's
        /// callback.
        /// </summary>
        public __onChangedItem onChangedItem;

		private UILabel pageLabel;

		private Button			btnPrev;
		private Button			btnNext;

		private UIPanel			spineTop;
        private TreasureItemMain treasureViewer;
		private TreasureGuage	treasureGague;
        private TreasureStoryWindow _treasureStory;

        #region datas
        private System.Collections.Generic.List<Treasure>	treasureList;
		private int 							            currentIndex;
        #endregion

		public void Init( TreasureTabType tabType )
		{
            // The panel and its viewer each pick the list the same way, so their indices refer to
            // the same treasures.
            treasureList = tabType == TreasureTabType.Magic ?
					TreasureInspector.instance.magicTreasureList : 
					TreasureInspector.instance.rewardTreasureList;

			treasureViewer.Init( tabType );
			// Assigning rather than adding replaces any earlier subscriber, so calling Init again
			// does not stack handlers.
			treasureViewer.OnMovePage = new TreasureItemMain.__OnMovePage( _onMovePage );

			SetTreasure( 0 );

            // 상위 윈도우가 있다면 Story 창을 그 윈도우의 Sorting Layer 위에 뜨도록 함
            Support.WindowBase windowBase = base.GetComponentInParent<Support.WindowBase>();
            if( windowBase != null )
            {
                // Placing the story window 50 above the parent's highest order keeps it over the
                // viewer's lock panel, which the viewer sets to 40 above.
                this._treasureStory.GetComponent<UIPanel>().sortingLayerName = windowBase.SortingLayerName;
                this._treasureStory.GetComponent<UIPanel>().sortingOrder = windowBase.SortingOrderMax + 50;
            }
        }

		public void Awake()
		{
            Transform findTransform = this.transform.Find( "SpineTop" );

            UIPanel SpineTop = findTransform.gameObject.GetComponent< UIPanel >();

			spineTop			= SpineTop;
			// The components are added at runtime, so each named child must exist under SpineTop
			// when Awake runs.
			treasureGague		= SpineTop.transform.Find( "ContainerItemMain/Guage"			).gameObject.AddComponent< TreasureGuage >();
			treasureViewer		= SpineTop.transform.Find( "ContainerItemMain"					).gameObject.AddComponent< TreasureItemMain >();
            this._treasureStory = SpineTop.transform.Find( "ContainerStory"                    ).gameObject.AddComponent< TreasureStoryWindow >();
			btnPrev				= SpineTop.transform.Find( "BtnPrev"							).gameObject.AddComponent< Button >();
			btnNext				= SpineTop.transform.Find( "BtnNext"							).gameObject.AddComponent< Button >();
			pageLabel			= SpineTop.transform.Find( "LabelPage"							).GetComponent< UILabel >();

            this._treasureStory.visible		= false;
		}

        /// <summary>
        /// 보물 도감에서 아이템을 선택하면 해당 보물을 표시하는 코드
        /// </summary>
        /// <param name="sItemCode"></param>
		public void SetTreasure( string sItemCode )
		{
			// Scans the whole list, so the last matching id wins; an id that is not found falls
			// back to page 0.
			int pageNum = 0;

			for( int i = 0; i < this.treasureList.Count; ++i )
			{
				if( this.treasureList[i].id == sItemCode)
				{
					pageNum = i;
				}
			}

		    // The argument is an int, so this calls the private overload rather than recursing.
		    SetTreasure( pageNum );
		}

		public void Deactivate()
		{
		    // Puts the viewer back in the normal state for the current treasure, which also clears
		    // the dimming applied while the story was open.
		    string itemCode			= treasureList[ currentIndex ].id;

            treasureViewer.SetTreasureId(itemCode);

            this._treasureStory.visible = false;
        }

		public void SetEnable( bool enable )
		{
			btnNext.enable	= enable;
			btnPrev.enable	= enable;
		}

		public void ResetPanel()
		{
            string itemCode = this.treasureList[ currentIndex ].id;

            treasureViewer.SetTreasureId( itemCode );

            this._treasureStory.visible = false;
        }

		public void HideUI( bool visible )
		{
            // Deactivating the object directly skips the slide-in tween that the visible setter
            // starts.
            this._treasureStory.gameObject.SetActive( false );
            treasureViewer.HideUI( visible );
		}

		public void ShowEffect( bool visible )
		{
            this._treasureStory.gameObject.SetActive( false );
            treasureViewer.ShowEffect( visible );
		}

		#region private
		private void SortTreasure( System.Collections.Generic.List<Treasure> treasures )
		{
			// The list is sorted in place by order with a bubble sort; after pass i, the i largest
			// orders sit at the end.
			System.Collections.Generic.List<Treasure>	tmpTreasureList = treasures;
			Treasure									tmpTreasure;

			int iIndex1	= 0;
			int iIndex2	= 0;

			for( int i = 0; i < tmpTreasureList.Count; ++i )
			{
				for( int j = 0; j < tmpTreasureList.Count - i - 1; ++j )
				{
					iIndex1 = tmpTreasureList[j].order;
					iIndex2 = tmpTreasureList[j + 1].order;

					if( iIndex1 > iIndex2 )
					{
						tmpTreasure					= tmpTreasureList[j];
						tmpTreasureList[j]			= tmpTreasureList[j + 1];
						tmpTreasureList[j + 1]		= tmpTreasure;
					}
				}
			}
		}

		private void UpdateArrowBtns()
		{
			// With 5 treasures, index 0 hides Prev and index 4 hides Next.
			btnPrev.gameObject.SetActive( currentIndex > 0);
			btnNext.gameObject.SetActive( currentIndex < treasureList.Count - 1 );
		}
		#endregion

		#region Event Handler
		private void _onMovePage( int nIndex )
		{
			// Indices out of range are ignored, and an unchanged index returns early, so a snap
			// back to the same page raises nothing.
			if( 0 > nIndex || treasureList.Count - 1 < nIndex )
				return;

			if( currentIndex == nIndex ) return;

			currentIndex							= nIndex;
			// Shown one-based, so index 2 of 5 reads "3/5".
			pageLabel.text							= (currentIndex + 1) + "/" + treasureList.Count;

            string itemCode							= treasureList[ currentIndex ].id;

            _treasureStory.visible = false;

            // The viewer is already scrolling to this page, so only its labels are refreshed here
            // and movePage is not called.
            treasureViewer.SetTreasureId(itemCode);

			treasureGague.treasureID				= itemCode;

			UpdateArrowBtns();

            if( onChangedItem != null )
            {
                onChangedItem( treasureList[ currentIndex ].id );
            }
        }

		private void SetTreasure( int treasureIndex )
		{
            currentIndex							= treasureIndex;
            pageLabel.text							= (treasureIndex + 1) + "/" + treasureList.Count;

			string itemCode							= treasureList[ treasureIndex ].id;

            _treasureStory.visible                  = false;

            treasureViewer.SetTreasureId( itemCode );
			// movePage scrolls without raising OnMovePage, so this path does not come back through
			// _onMovePage.
			treasureViewer.movePage( treasureIndex );

			treasureGague.treasureID				= itemCode;

			UpdateArrowBtns();

            if( onChangedItem != null )
            {
                onChangedItem( treasureList[ treasureIndex ].id );
            }
        }

		private void OnNextPage()
		{
            // Stops at the last page instead of wrapping around.
            if (currentIndex + 1 < treasureList.Count) SetTreasure(currentIndex + 1);
		}

		private void OnPrevPage()
		{
            // Stops at the first page instead of wrapping around.
            if (currentIndex - 1 >= 0) SetTreasure(currentIndex - 1);
		}

		private void OnToggleTip()
		{
            Treasure sutable                = this.treasureList[ this.currentIndex ];

            this._treasureStory.treasureID  = sutable.id;
            // Toggles the story window. When it opens, the viewer's images are dimmed. When it
            // closes, SetTreasure reloads the current page, which restores dimming from ownership
            // and raises onChangedItem again.
            this._treasureStory.visible     = !this._treasureStory.visible;

            SoundManager.instance.PlaySound("se_treasure_story");

            if (this._treasureStory.visible)
            {
                this.treasureViewer.dimTreasure = true;
            }
            else
            {
                this.SetTreasure( this.currentIndex );
            }
		}
		#endregion
	}
}
