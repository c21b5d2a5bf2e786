/*
 * Shows the treasure book as a vertical endless list of treasures, padded with placeholder entries
 * and sortable by order. Initialize runs Show, which copies TreasureInspector's book list, adds
 * placeholders, sorts it with the static Order comparer and hands it to the scroll view. Choosing
 * a real item stores its id in param and closes the layer. The sort direction lives in a static
 * flag that persists between instances and is reset to false whenever the layer closes. While a
 * scroll button is held, LateUpdate pushes the list along each frame, clamped at the list end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using Spine.Unity;

using Zenletia.Common;
using Zenletia.Support;
using Zenletia.Model;

namespace Zenletia.World
{
	public class TreasureScrollLayer : WindowBase {
		private Transform topArea;
		private UISprite background;
		
		private List<Treasure> treasures = new List<Treasure>();
		private EndlessScrollView scrollView;

		private bool bButtonScroll = false;
		private UIPanel uipanel;
		private float fOrgPos_UIPanel;

		/// <summary>
		/// Shared by every instance and read by the static Order comparer; false sorts lowest order
		/// first, true sorts highest first.
		/// </summary>
		private static bool isAscend = false;
		private UISprite sortArrow;
		private static Action axs;
		int deviceHeight;


		public override void Initialize(params object[] param) {
			base.Initialize(param);
			Show();
		}

		protected override void GetRefObject() {
			var root = this.transform;
			topArea = root.Find("Top");
			background = root.Find("Background").GetComponent<UISprite>();
			scrollView = root.Find("Background/List/Panel").GetComponent<EndlessScrollView>();
			sortArrow = root.Find("Background/Top/Sort/Button/Arrow").GetComponent<UISprite>();
			uipanel = root.Find("Background/List/Panel").GetComponent<UIPanel>();
			// Resting y of the list panel, used in LateUpdate as the base of the button-scroll
			// clamp.
			fOrgPos_UIPanel = uipanel.transform.localPosition.y;
		}

		private void Show() {
			UIRoot uiRootSceneManager = ((SceneManager)SceneManager.instance).GetComponent<UIRoot>();
			UIPanel uiPanel = scrollView.GetComponent<UIPanel>();

			deviceHeight = uiRootSceneManager.activeHeight;
			int iMinscreenHeight = 1080;
			int Addscreenheight = deviceHeight - iMinscreenHeight;
			var mindisplayheight = uiPanel.baseClipRegion.w;

			ChangeOrderButton();
			if (TreasureInspector.instance.treasureBookList != null) {
				for (int i = 0; i < TreasureInspector.instance.treasureBookList.Length; i++) {
					treasures.Add(TreasureInspector.instance.treasureBookList[i]);
				}

				// Pads the list with one to three placeholders, and adds three when the count is
				// already a multiple of three. Example: 7 treasures give 3 - 1 = 2 placeholders
				// for 9 entries, while 9 treasures give 3 for 12.
				int comingSoonTreasuresCount = 3 - (treasures.Count % 3);
				for (int i = 0; i < comingSoonTreasuresCount; i++) {
					Treasure dummy = new Treasure();
					dummy.id = "COMING_SOON";
					dummy.name = "COMING_SOON" + i;
					// Order -1 marks a placeholder, which Order keeps at the end in either sort
					// direction.
					dummy.order = -1;
					treasures.Add(dummy);
				}

				treasures.Sort(Order);
				scrollView.List = treasures;
				scrollView.OnClickItem = OnClickItem;
				scrollView.Refresh(30);
				scrollView.movement = UIScrollView.Movement.Vertical;
			}else {
				// Without a book list the layer closes at once and skips the final Show call.
				OnBack();
				return;
			}

			Show(null, false);
		}
		private void BackgroundScrollDown() {
			TweenPosition _tp = background.gameObject.GetComponent<TweenPosition>();
			_tp.from = new Vector3(0, background.transform.localPosition.y, 0);
			_tp.to = new Vector3(0, deviceHeight/2, 0);
			_tp.PlayForward();

			// The sound waits for the tween's start delay so that it begins with the movement.
			Invoke("PlaySoundScrollDown", _tp.delay);
		}

		private void PlaySoundScrollDown() {
			SoundManager.instance.PlaySound("se_treasure_story", false);
		}

		private void OnClickItem(GridItemBase gridItemBase) {
			if (gridItemBase.model != null) {
				Treasure item = (Treasure)gridItemBase.model;

				// Placeholder entries are ignored, so only real treasures close the layer with an
				// id.
				if (!string.Equals(item.id, "COMING_SOON")) {
					base.param = item.id;
					OnBack();
				}
			}
		}

		private void ScrollUpDown() {
			scrollView.scrollV = treasures.Count;
		}
		private void pressScrollButton() {
			bButtonScroll = true;
		}
		private void releaseScrollButton() {
			bButtonScroll = false;
		}
		public void LateUpdate() {
			if (bButtonScroll) {
				Vector2 viewsize = uipanel.GetViewSize();

				// Distance the panel can travel: rows (count divided by three, rounded up) times
				// cell height, minus the visible height. Example: 12 items, cell height 200 and
				// view height 600 give 4 rows, so 800 - 600 = 200.
				float _scroll_bottom = (scrollView.grid.cellHeight * (treasures.Count / 3 + (treasures.Count % 3 > 0 ? 1 : 0))) - viewsize.y;
				// Covers the whole travel distance in about a quarter second; with a distance of
				// 200 and deltaTime 0.016 the step is 12.8.
				float _scroll_speed = (_scroll_bottom * (Time.deltaTime)) * 4;

				// Shortens the last step so the panel stops exactly at its resting y plus the
				// travel distance.
				if (uipanel.transform.localPosition.y + _scroll_speed > fOrgPos_UIPanel + _scroll_bottom) {

					_scroll_speed = (fOrgPos_UIPanel + _scroll_bottom) - uipanel.transform.localPosition.y;
				}

				scrollView.buttonScroll(_scroll_speed);
			}
		}

		private void ChangeOrder() {
			isAscend = !isAscend;
			ChangeOrderButton();
			treasures.Sort(Order);
			scrollView.Refresh();
		}

		private void ChangeOrderButton() {
			if (isAscend) {
				sortArrow.spriteName = "treasure_book_grade_icon_up";
				transform.Find("Background/Top/Sort/Button").GetComponent<Button>().soundOnClick = "treasure_grade1";
			} else {
				sortArrow.spriteName = "treasure_book_grade_icon_down";
				transform.Find("Background/Top/Sort/Button").GetComponent<Button>().soundOnClick = "treasure_grade2";
			}
		}

		/// <summary>
		/// Rewrites the order field of the items it compares, swapping -1 and 100000 to whichever
		/// value sorts last in the current direction, so placeholders stay at the end both ways.
		/// With isAscend false lower orders come first; with true higher orders come first.
		/// </summary>
		private static int Order(Treasure item1, Treasure item2) {

			if (isAscend) {
				if (item1.order == 100000)
					item1.order = -1;

				if(item2.order == 100000)
					item2.order = -1;
			} else {
				if (item1.order == -1)
					item1.order = 100000;

				if (item2.order == -1)
					item2.order = 100000;
			}

			if (item1.order < item2.order) {
				if (isAscend)
					return 1;

				return -1;
			} else if (item1.order == item2.order) {
				return 0;
			} else {
				if (isAscend)
					return -1;

				return 1;
			}
		}

		private void OnBack() {
			isAscend = false;
			SceneManager.instance.HideLayer(null);
		}

		private void OnClose() {
			isAscend = false;
			// Hides two layers: this one, then another from the completion callback.
			SceneManager.instance.HideLayer(() => SceneManager.instance.HideLayer(null));
		}
	}
}
