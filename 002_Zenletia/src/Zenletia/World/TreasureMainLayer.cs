/*
 * Runs the treasure screen, which has a Magic tab with three equip slots and a Reward tab with a
 * strip of fragment rewards, each tab backed by its own TreasureInfoPanel. GetRefObject clones the
 * info panel template once per tab, and Initialize requests the player's treasure data. The
 * success callback stores the treasure book and the slot products, then calls Show, which builds
 * the slots and picks the first tab or item. Tab switches play a box animation with touch
 * disabled, slot clicks open the inventory or the purchase flow, and picking a reward item
 * refreshes the fragment strip.
 */
using LitJson;
using I2.Loc;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Zentazo;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.Common;

namespace Zenletia.World
{
	public class TreasureMainLayer: WindowBase {
        /// <summary>
        /// Number of equip slots; each slot n above 0 is priced by products[n - 1].
        /// </summary>
        private readonly int    magicSlotMax = 3;

        private RadioButton[]           btnTab;
        private TreasureInfoPanel[]     treasurePanel;

        private TreasureSlot[]              magicSlots;
        private GridItemForTreasureFragment[]   rewardSlots;

		private Spine.Unity.SkeletonAnimation   spineBox;
		private GameObject						magicSlotView;
        private UIScrollView                    rewardSlotScroll;
        private TreasureTipWindow               containerTip;

		private TreasureTabType                 currentTabType;
		/// <summary>
		/// Stays -1 until a slot is clicked. It is remembered so the purchase callback opens the
		/// right slot.
		/// </summary>
		private int                             selectSlotIndex  = -1;
        /// <summary>
        /// Slot products from the treasure request. UpdateMagicSlots and ShowBuySlotLayer index
        /// them from 0, starting with slot 1.
        /// </summary>
        private List<Product>                   products;
        /// <summary>
        /// An empty string means no item was requested through Initialize.
        /// </summary>
        private string                          selectedTreasureId = string.Empty;

		public void OnDestroy () {
			OnDeactivated           = null;
			OnActivatedFromBack     = null;
            // Resets the radio button registry that the tab buttons were added to in GetRefObject.
            MGRRadioButtons.Reset();
		}

		public override void Initialize(params object[] param) {
			base.Initialize(param);
            
			InitTreasureList();
            // Show runs from the request's success callback and reads selectedTreasureId, which is
            // taken here from an optional string param[0].
            if (param != null && param.Length > 0 && param[0] is string) {
                selectedTreasureId = (string)param[0];
            }

        }

		protected override void SetActiveStatus() {
			// The slot view, tip and box stay hidden until Show has built and filled them.
			magicSlotView.SetActive(false);
			containerTip.gameObject.SetActive(false);
			spineBox.gameObject.SetActive(false);
		}

        public void Show() {
            InitMagicSlots();
            InitRewardSlots();

            // Panel 0 is Magic and panel 1 is Reward; the enum values also serve as array indices.
            for(int n = 0; n < 2; n++) {
				treasurePanel[n].Init((TreasureTabType)n);
            }

            UpdateMagicSlots();

            containerTip.gameObject.SetActive(true);
            spineBox.gameObject.SetActive(true);

            // The first selection is chosen in order: an id passed to Initialize, then a new
            // treasure flagged by TreasureInspector, then the Magic tab.
            if (selectedTreasureId != string.Empty) {
                SelectItem(selectedTreasureId);
            } else if (TreasureInspector.IsNewTreasureExists && TreasureInspector.NewTreasureID != null) {
                SelectItem(TreasureInspector.NewTreasureID);
            } else {
                SelectTab(TreasureTabType.Magic);
            }

			// The treasure tutorial is offered in the callback passed to the base Show.
			Show(new System.Action (() => {
				if(ZenleTiaUtils.CheckTutorial(Model.TutorialType.TREASURE)) {
					SimpleTutorialLayer.ShowTutorial(false, new Model.TutorialType[] {Model.TutorialType.TREASURE});
				}
			}), false);
        }

		protected override void GetRefObject() {
            treasurePanel   = new TreasureInfoPanel[2];
            btnTab          = new RadioButton[2];

            GameObject cloneObj = this.transform.Find("ContainerInfoPanel").gameObject;
            // Each tab n gets a button at ContainerTab/n in the shared radio group and its own
            // clone of the panel template. The template is destroyed once both copies exist.
            for(int n = 0; n < 2; n++) {
                btnTab[n]               = this.transform.Find("ContainerTab/" + n).gameObject.AddComponent<RadioButton>();
                MGRRadioButtons.Add("ContainerInfoPanel", btnTab[n]);

                treasurePanel[n]        = GameObject.Instantiate(cloneObj).AddComponent<TreasureInfoPanel>();
                treasurePanel[n].gameObject.layer    = cloneObj.gameObject.layer;
				treasurePanel[n].transform.parent    = cloneObj.transform.parent;
                treasurePanel[n].transform.localScale = Vector3.one;
                treasurePanel[n].name                 = n == 0 ? "PanelMagic" : "PanelReward";
            }
            // Only the Reward panel reports item changes, and each change rebuilds the fragment
            // strip.
            treasurePanel[1].onChangedItem  = UpdateRewardSlots;
            GameObject.Destroy(cloneObj);

			spineBox                        = transform.Find("SpBG/BoxSpine").GetComponent<Spine.Unity.SkeletonAnimation>();
			magicSlotView                   = transform.Find("ContainerBottom/ContainerMagicSlots").gameObject;
			rewardSlotScroll                = transform.Find("ContainerBottom/ScrollViewFragments").GetComponent<UIScrollView>();
            containerTip                    = transform.Find("ContainerTip").gameObject.AddComponent<TreasureTipWindow>();
		}

		private void ShowTutorial() {
			SimpleTutorialLayer layer = SceneManager.instance.ShowLayer<SimpleTutorialLayer>("SimpleTutorialLayer");
			layer.ShowTutorial(Zenletia.Model.TutorialType.TREASURE);
		}

		#region Click events
		private void OnTab(GameObject btn) {
			TreasureTabType tabType = (TreasureTabType)btn.GetComponent<Zenletia.Common.Button> ().index;

			// Clicking the active tab does nothing, so no animation restarts.
			if(tabType == currentTabType) {
				return;
			}

			// Touch stays disabled for the whole switch, about one second across the three waits,
			// and is turned back on only at the end of PlaySwitchTab.
			SceneManager.instance.DisableTouchScreen();

			this.StartCoroutine(PlaySwitchTab(tabType));
		}

		private IEnumerator PlaySwitchTab(TreasureTabType tabType) {
			// Relies on Magic and Reward being the two panel indices; whichever tab is not chosen
			// is the one deactivated.
			int activeTabIndex = (byte)tabType == (byte)TreasureTabType.Magic ? (byte)TreasureTabType.Magic : (byte)TreasureTabType.Reward;
			int deactiveTabIndex = (byte)tabType == (byte)TreasureTabType.Magic ? (byte)TreasureTabType.Reward : (byte)TreasureTabType.Magic;

			// Both panels hide their UI while the box opening animation and sound play. The panels
			// swap after 0.5 s, and the UI returns 0.2 s after the new panel's effect starts.
			treasurePanel[activeTabIndex].HideUI(false);
			treasurePanel[deactiveTabIndex].HideUI(false);
            treasurePanel[deactiveTabIndex].ShowEffect(false);

            spineBox.state.SetAnimation(0, "animation", false);

			AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_treasure_box_open");

			yield return new WaitForSeconds(0.5f);

			SelectTab(tabType);

            treasurePanel[activeTabIndex].ShowEffect(true);

			yield return new WaitForSeconds(0.2f);

			treasurePanel[activeTabIndex].HideUI(true);
			treasurePanel[deactiveTabIndex].HideUI(true);
			yield return new WaitForSeconds(0.3f);

			SceneManager.instance.EnableTouchScreen();
		}

		private void SelectTab(TreasureTabType tabType) {
			int nIndex          = (byte)tabType;

			// SelectTab resets the chosen panel, whereas SelectItem below keeps the panel as it is
			// so it can show a given treasure.
			btnTab[nIndex].OnClick();
            treasurePanel[nIndex].ResetPanel();
            SwitchPanel(tabType);
		}

        private void SwitchPanel(TreasureTabType tabType) {
            // The Magic tab shows the equip slots and the Reward tab shows the fragment strip.
            // currentTabType is set last, and OnTab compares against it.
            bool showMagicPanel = tabType == TreasureTabType.Magic;
            treasurePanel[0].gameObject.SetActive(showMagicPanel);
            treasurePanel[1].gameObject.SetActive(!showMagicPanel);

            magicSlotView.SetActive(showMagicPanel);
            rewardSlotScroll.gameObject.SetActive(!showMagicPanel);

            containerTip.ShowTip(tabType);

            currentTabType = tabType;
        }

        private void OnClose() {
            SceneManager.instance.HideLayer();
        }

		public override bool Closeable {
			get {
				return true;
			}
		}

		public override void CloseByButton() {
			OnClose();
		}

		private void OnScroll() {
			// Returning from the book with an id selects that item. Both panels are deactivated
			// while the book is open.
			WindowBase layer = SceneManager.instance.ShowLayer("TreasureBookLayer");
            layer.OnActivatedFromBack2  = SelectItem;
            treasurePanel[0].Deactivate();
            treasurePanel[1].Deactivate();
        }

        private void SelectItem(string sItemCode) {
            Treasure t = TreasureInspector.instance.GetTreasureByID(sItemCode);
            // Unknown ids are ignored, and the current tab stays as it is.
            if (t == null) {
                return;
            }

            // The treasure's type decides the tab, and the panel is switched before the item is
            // set on it.
            TreasureTabType tn = GetTabType(t.type);
            SwitchPanel(tn);
            treasurePanel[(byte)tn].SetTreasure(sItemCode);

            int nIndex          = (byte)tn;
            btnTab[nIndex].OnClick();
        }

        private void InitTreasureList () {
			ApiRequest.MyTreasure ().Call (
				result => {
					TreasureInspector.instance.treasureBookList = result.treasureBook;
					this.products		= result.products;
					Show ();
				},
				errorType => {					
					Zentazo.Logger.Log (errorType.ToString ());
				}
			);
        }

		/// <summary>
		/// Called when the inventory layer returns. The string is ignored, and all slots are
		/// refreshed.
		/// </summary>
		private void OnChangeMagicSlot(string sParam) {
			UpdateMagicSlots();
		}
        #endregion Click events

        #region Magic Slot
        private void InitMagicSlots() {
            magicSlots = new TreasureSlot[magicSlotMax];

            // Three clones of SlotOrigin are placed 218 units apart starting from its position;
            // for example, an origin x of -300 gives -300, -82 and 136. They stay hidden until
            // UpdateMagicSlots, and the template is then destroyed.
            GameObject cloneObj = this.transform.Find("ContainerBottom/ContainerMagicSlots/SlotOrigin").gameObject;
            TreasureSlot slot;
            for (int n = 0; n < magicSlotMax; n++) {
                slot                = GameObject.Instantiate(cloneObj.gameObject).AddComponent<TreasureSlot>();
                slot.gameObject.name = "Slot_" + n;
                slot.gameObject.SetActive(false);
                slot.slotIndex       = n;
                slot.transform.parent        = cloneObj.transform.parent;
                slot.gameObject.layer        = cloneObj.gameObject.layer;

                slot.transform.localPosition = new Vector3(cloneObj.transform.localPosition.x + 218f * n, cloneObj.transform.localPosition.y, 0);
                slot.transform.localScale = Vector3.one;

                magicSlots[n]       = slot;
            }
            GameObject.Destroy(cloneObj);
        }

        private void OnClickMagicSlotButton(GameObject btnObj) {
            // The clicked button is a child of the slot, so the slot index comes from its parent.
            UpdateClickMagicSlot(btnObj.transform.parent.GetComponent<TreasureSlot>().slotIndex);
        }

        private void OnClickMagicSlot(GameObject btnObj) {
            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_select_button");
            UpdateClickMagicSlot(btnObj.GetComponent<TreasureSlot>().slotIndex);
        }

		private void UpdateClickMagicSlot(int index) {
			selectSlotIndex = index;
			// Slot 2, when locked, cannot be bought until the second slot is purchased. Any other
			// locked slot opens the purchase flow, and an unlocked slot opens the inventory with
			// the slot index as its first param.
			if (true == TreasureInspector.instance.IsMagicSlotLock (selectSlotIndex)) {
				if (selectSlotIndex == 2 && !LineGameManager.instance.GetUser ().secondTreasureSlotPurchased) {
					string message = ScriptLocalization.Get ("Text.Treasure.BuySlot.NeedSecondOpen");
					SceneManager.instance.ShowPopup (PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, message, UIWidget.Pivot.Center);
				} else {
					ShowBuySlotLayer (selectSlotIndex);
				}
			} else {
				WindowBase layer = SceneManager.instance.ShowLayer ("TreasureInventoryLayer", SceneManager.HidePrevLayerType.NONE, selectSlotIndex);
				// When the inventory layer returns, all slots are refreshed.
				layer.OnActivatedFromBack2 = OnChangeMagicSlot;
			}
		}

		private void OnCompleteBuyMagicSlot(List<PurchaseResult> result) {
			// Uses the index stored by the most recent slot click.
			magicSlots[selectSlotIndex].OpenSlot();
		}

		private void UpdateMagicSlots() {
			for(int n = 0; n < magicSlots.Length; n++) {
				magicSlots[n].gameObject.SetActive(true);
				magicSlots[n].UpdateSlot();
				// Slot 0 has no product and never shows a sale. Slot 2 reads products[1] and shows
				// a sale rate when its sale and original prices differ, so products needs at least
				// two entries.
				magicSlots[n].SetSale(n > 0 && (products[n-1].salePrice != products[n-1].originalPrice));
				if(n > 0) {
					magicSlots[n].SetSaleRate(products[n-1].originalPrice, products[n-1].salePrice);
				}
			}
		}
        #endregion Magic Slot

        #region Reward Slot
        private void InitRewardSlots() {
            rewardSlots = new GridItemForTreasureFragment[10];
            const string BUNDLE_NAME    = "World";
            const string BUNDLE_FILE    = "GridItemTreasureFragment";
            GameObject bundle       = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(BUNDLE_NAME, BUNDLE_FILE);
            GridItemForTreasureFragment item;

            // Ten fragment cells are laid out 220 units apart starting at x -254, so the last one
            // sits at 1726. Each cell gets a UIDragScrollView, so a drag that starts on it scrolls
            // the strip.
            UIGrid containerObj = rewardSlotScroll.transform.Find("Grid").GetComponent<UIGrid>();
            for(int n = 0; n < rewardSlots.Length; n++) {
                item = NGUITools.AddChild(containerObj.gameObject, bundle).AddComponent<GridItemForTreasureFragment>();
                item.gameObject.AddComponent<UIDragScrollView>().scrollView = rewardSlotScroll;
                item.name   = n.ToString();
                item.transform.localPosition    = new Vector3(-254f + 220f * n, -10f, 0);

                rewardSlots[n]  = item;
            }
        }

        private void UpdateRewardSlotsPos () {
            UIGrid containerObj = rewardSlotScroll.transform.Find("Grid").GetComponent<UIGrid>();

            // Holds the index of the last completed cell; -1 means none, and the strip then stays
            // where it is.
            int compliteCount = -1;
            
            for(int n = 0; n < rewardSlots.Length; n++) {
                if (rewardSlots[n].isComplite) {
                    compliteCount = n;
                }
            }

            if (-1 == compliteCount) return;

            // With cellWidth 220 and index 2, this gives -660 + 132 = -528. The move is capped at
            // -1480, so index 9, which would give -2068, moves only -1480.
            float fNewPosX  = -1 * containerObj.cellWidth * (compliteCount + 1) + (containerObj.cellWidth * 0.6f);
            if (-1480f >= fNewPosX) fNewPosX = -1480f;
            rewardSlotScroll.MoveRelative(new Vector3(fNewPosX, 0, 0));
        }

        private void UpdateRewardSlots(string sItemCode) {
            // The strip is first moved back by its current world x, and UpdateRewardSlotsPos then
            // moves it relative to that position.
            rewardSlotScroll.MoveAbsolute(new Vector2(-rewardSlotScroll.transform.position.x, 0));

            Treasure treasure       = TreasureInspector.instance.GetTreasureByID(sItemCode);
            UserTreasure ownedTreasure  = TreasureInspector.instance.GetMyTreasure(sItemCode);
            // An unowned treasure is shown at level 0.
            int ownedLevel          = 0;
            if (ownedTreasure != null) {
                ownedLevel          = ownedTreasure.level;
            }
            List<TreasureEffect> effects = treasure.effects;
            // There is one cell per effect: 4 effects fill cells 0 to 3 and hide cells 4 to 9, and
            // any effect past the tenth gets no cell. The treasure id must resolve, because
            // effects is read without a null check.
            for(int n = 0; n < rewardSlots.Length; n++) {
                rewardSlots[n].gameObject.SetActive(true);
                if(n <= effects.Count - 1) {
                    rewardSlots[n].Init(effects[n], ownedLevel);
                } else {
                    rewardSlots[n].gameObject.SetActive(false);
                }
            }

            UpdateRewardSlotsPos();
        }
        #endregion Reward Slot

        #region purchase
        private void ShowBuySlotLayer (int nSlotIndex) {

			// Slot n is bought with products[n - 1]. The alert text is formatted with its sale
			// price, and a completed purchase opens the slot stored in selectSlotIndex.
			Product p = products[nSlotIndex-1];
			string message = string.Format(ScriptLocalization.Get ("Text.Shop.Buy.PetSlot"), p.salePrice);

			CoinManager.instance.BuyProduct ("TreasureSlotPurchaseLayer", p, message, 
				(List<PurchaseResult> r) => { 
					OnCompleteBuyMagicSlot(r);
				});
        }
        #endregion purchase

        private TreasureTabType GetTabType(TreasureType type) {
            // Both magic types map to the Magic tab, and so does any other type that is not
            // REWARD.
            switch(type) {
                case TreasureType.MAGIC_MATCH:
                    return TreasureTabType.Magic;
                case TreasureType.MAGIC_STAGE:
                    return TreasureTabType.Magic;
                case TreasureType.REWARD:
                    return TreasureTabType.Reward;
                default:
                    return TreasureTabType.Magic;
            }
        }
    }
}
