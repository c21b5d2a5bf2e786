/*
 * Lets the player pick a treasure for one equip slot from a paged list that scrolls sideways.
 * Initialize takes the slot index, and ShowLayer fills the list from TreasureInspector. ShowList
 * sorts it, clones one grid per page and creates six cells per page. Press and release on any cell
 * decide between a swipe to the next page and a snap back, and MovePage eases the list panel to
 * the current page. Clicking a filled cell checks for conflicts and, if there are none, sends the
 * equip request and closes the layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Common;
using Zenletia.Support;
using I2.Loc;

namespace Zenletia.World {
    public class TreasureInventoryLayer : WindowBase {
        /// <summary>
        /// Cells per page, and also the divisor that maps a cell index to its page.
        /// </summary>
        private readonly int pageItemMax = 6;
        /// <summary>
        /// Horizontal distance between page grids, which is also the scroll distance for one page.
        /// </summary>
        private readonly float pageWidth = 645.0f;
        /// <summary>
        /// List panel x recorded on press and compared on release to detect a swipe.
        /// </summary>
        private float prevPagePosX;

        private GameObject       listPanel;
        private UIGrid          gridObj;
        private UILabel         labelEmpty;
        private GameObject      scrollBar;
        private Button          prevPageButton;
        private Button          nextPageButton;

        /// <summary>
        /// Pages are numbered from 1, and page n sits at list panel x = -645 * (n - 1).
        /// </summary>
        private int             currentPage = 1;
        private int             totalPage   = 1;

        private UIGrid[]            pageList;
        private GridItemTreasure[]  gridItemList;
        private UserTreasure[]      treasureList;

        private int selectedSlotIndex;

        protected override void GetRefObject() {
            listPanel  = this.transform.Find("Body/ListPanel").gameObject;
            gridObj = this.transform.Find("Body/ListPanel/Grid").GetComponent<UIGrid>();
            labelEmpty = this.transform.Find("Body/Desc").GetComponent<UILabel>();
            scrollBar       = this.transform.Find ("Body/Page").gameObject;
            prevPageButton = this.transform.Find("Body/Prev_Page").gameObject.AddComponent<Zenletia.Common.Button>();
            nextPageButton  = this.transform.Find("Body/Next_Page").gameObject.AddComponent<Zenletia.Common.Button>();
        }

        public override void Initialize (params object[] param) {
            base.Initialize (param);
            // param[0] must be the slot index as an int. The main layer passes it when it opens
            // this layer.
            selectedSlotIndex = (int)param[0];
            gameObject.transform.localPosition = new Vector3(0, -50, 0);
            ShowLayer();
        }

        private void ShowLayer() {
            // An empty array hides the list and shows the empty label. UpdateCurrentPage still
            // runs, with currentPage and totalPage both at 1.
            treasureList = TreasureInspector.instance.over1LevelMagicTreasureList;
            bool hasItem = treasureList.Length > 0;
            labelEmpty.gameObject.SetActive(!hasItem);
            listPanel.SetActive(hasItem);
            if(hasItem) {
                ShowList();
            }
            UpdateCurrentPage();
            Show();
        }

        private void ShowList() {
            SortItem(treasureList);

            // Integer division plus one: 5 items give 1 page, while 7 items give 2 pages and 12
            // cells, with the last 5 left empty.
            totalPage = treasureList.Length / pageItemMax + 1;
            pageList = new UIGrid[totalPage];
            for(int n = 0; n < totalPage; n++) {
                GameObject obj = GameObject.Instantiate(gridObj.gameObject) as GameObject;
                obj.transform.parent        = gridObj.transform.parent;
                // Page n is placed 645 units to the right of page n-1, starting at x -200, y 230.
                obj.transform.localPosition = new Vector3(-200.0f + pageWidth * n, 230, 0);
                obj.transform.localScale    = Vector3.one;
                obj.name                    = "Page" + n;
                pageList[n]                 = obj.GetComponent<UIGrid>();
            }
            Destroy(gridObj);

            const string BUNDLE_NAME    = "World";
            const string BUNDLE_FILE    = "GridItemTreasure";
            GameObject bundleFile   = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(BUNDLE_NAME, BUNDLE_FILE);
            gridItemList = new GridItemTreasure[totalPage * pageItemMax];
            for (int n = 0; n < totalPage * pageItemMax; n++) {
                // Cell n belongs to page n / 6, so cell 8 lands on page index 1.
                int index    = (int)(n / pageItemMax);
                // AddComponent runs Awake at once on an active object, so the cell's widgets are
                // found before SetData and UpdateData below.
                GridItemTreasure item  = NGUITools.AddChild(pageList[index].gameObject, bundleFile).AddComponent<GridItemTreasure>();

                // Only cells backed by a treasure get a click handler and an id; the rest stay
                // empty after UpdateData. The index n passed to init is the sorted treasureList
                // index that OnClickItem receives.
                if(n < treasureList.Length && treasureList[n] != null) {
                    UserTreasure userData = treasureList[n];
                    item.OnMouseClick += OnClickItem;
                    item.init(n);
                    item.SetData(userData.treasureId);
                }

                item.name = n.ToString();
                // Press and release are wired on every cell, so a swipe that starts on an empty
                // cell also turns the page.
                item.OnMouseDown    += OnPressItem;
                item.OnMouseRelease += OnReleaseItem;
                item.UpdateData();
                gridItemList[n]     = item;
            }

            scrollBar.SetActive(totalPage > 1);
        }

        private void UpdateCurrentPage() {
            this.StartCoroutine(MovePage(currentPage));
        }

        private void UpdatePageButton() {
            nextPageButton.gameObject.SetActive(currentPage < totalPage);
            prevPageButton.gameObject.SetActive(currentPage > 1);
        }

        private void OnNextPage() {
            // Increments first, then clamps to totalPage. On the last of 3 pages, currentPage goes
            // to 4 and back to 3, so MovePage settles on the same page.
            if (totalPage <= ++currentPage) {
                currentPage = totalPage;
            }
            this.StartCoroutine(MovePage(-1));
        }

        private void OnPrevPage() {
            // Decrements first, then clamps to 1, so a swipe right on the first page snaps back to
            // it.
            if (0 >= --currentPage) {
                currentPage = 1;
            }
            this.StartCoroutine(MovePage(+1));
        }

        private IEnumerator MovePage(int direction) {
            UpdatePageButton();

            const int MAX_COUNT = 15;
            // The target comes from currentPage: page 3 gives -1290.
            float fTargetX      = -1.0f * pageWidth * (currentPage - 1);
            float fUptoGoX      = listPanel.transform.localPosition.x;
            int nCount          = MAX_COUNT;
            // Runs 14 frames, and each frame closes a third of the remaining gap. Moving from 0
            // toward -645, the first step reaches -215, and about 0.3% of the gap is left before
            // the final snap.
            while(--nCount > 0) {
                fUptoGoX   += (fTargetX - fUptoGoX) / 3.0f;
                // The running value is tracked on its own, and only its difference from the
                // panel's actual x is applied. This keeps the move aimed at the target even if the
                // panel moved in between.
                listPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(fUptoGoX - listPanel.transform.localPosition.x, 0, 0)); yield return new WaitForEndOfFrame();
            }
            // The final move lands exactly on the target.
            listPanel.GetComponent<UIScrollView>().MoveRelative(new Vector3(fTargetX - listPanel.transform.localPosition.x, 0, 0)); yield return null;
        }

        private void SortItem(UserTreasure[] arr) {
            // In-place bubble sort, ascending by grade and then by order; items with equal grade
            // and order keep their relative position. Every id must resolve to a definition,
            // because grade is read without a null check.
            for(int j = 0; j < arr.Length; j++) {
                for(int i = 0; i < arr.Length - j - 1; i++) {
                    Treasure tA = TreasureInspector.instance.GetTreasureByID(arr[i].treasureId);
                    Treasure tB = TreasureInspector.instance.GetTreasureByID(arr[i + 1].treasureId);
                    int nGradeA = tA.grade;
                    int nGradeB = tB.grade;
                    if (nGradeA > nGradeB) {
                        UserTreasure temp = arr[i];
                        arr[i]      = arr[i + 1];
                        arr[i + 1]  = temp;
                    } else if (nGradeA == nGradeB && tA.order > tB.order) {
                        UserTreasure temp   = arr[i];
                        arr[i]      = arr[i + 1];
                        arr[i + 1]  = temp;
                    }
                }
            }
        }

        private void OnPressItem(int nIndex) {
            this.StopCoroutine("MovePage");
            // The page grids share the list panel as their parent, so this records the panel's x
            // at press time.
            prevPagePosX = pageList[currentPage - 1].transform.parent.localPosition.x;
        }

        private void OnReleaseItem(int nIndex) {
            float curPosX       = pageList[currentPage - 1].transform.parent.localPosition.x; // dragpanel position
            bool bIsDragMode    = IsDragged(curPosX);
            // A move of more than 50 units counts as a swipe. Panel x increasing goes to the
            // previous page, and decreasing goes to the next; for example, a press at -645 and a
            // release at -580 move back one page. Smaller moves snap back to the current page.
            if(bIsDragMode) {
                if(prevPagePosX < curPosX) OnPrevPage();
                else if(prevPagePosX > curPosX) OnNextPage();
            } else {
                UpdateCurrentPage();
            }
        }

        private bool IsDragged(float posX) {
            // Distance of the panel from its press position, in panel units, compared against a
            // threshold of 50.
            float curPosX = pageList[currentPage - 1].transform.parent.localPosition.x;   // dragpanel position
            return 50.0f < Mathf.Abs(curPosX - prevPagePosX);
        }

        private void OnClickItem(int nIndex) {
            // The checks run in order. A treasure that is already equipped is refused first. Next,
            // one whose explore-time skill matches an equipped skill is refused, with the alert
            // chosen by skill type. Only if both checks pass is the equip request sent.
            if(TreasureInspector.instance.IsInUseTreasure(treasureList[nIndex].treasureId)) {
                string errorMessage = ScriptLocalization.Get("Text.Treasure.AlreadyEquip.Alert");
                SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, errorMessage, UIWidget.Pivot.Center);
            } else {
                if(TreasureInspector.instance.CheckSameExploreTimeSkill(treasureList[nIndex].treasureId)) {
                    string skillAreadyEquipMessage = null;
                    switch(TreasureInspector.instance.GetSkillType(treasureList[nIndex].treasureId)) {
                        case TreasureSkillType.EXPLORE_BRONZE_TIME:
                            skillAreadyEquipMessage = ScriptLocalization.Get("Text.Treasure.ExploreSkill.Alert.Bronze");
                            break;
                        case TreasureSkillType.EXPLORE_SILVER_TIME:
                            skillAreadyEquipMessage = ScriptLocalization.Get("Text.Treasure.ExploreSkill.Alert.Silver");
                            break;
                        case TreasureSkillType.EXPLORE_GOLD_TIME:
                            skillAreadyEquipMessage = ScriptLocalization.Get("Text.Treasure.ExploreSkill.Alert.Gold");
                            break;
                        default:
                            skillAreadyEquipMessage = "Something Wrong...";
                            break;
                    }
                    SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, skillAreadyEquipMessage, UIWidget.Pivot.Center);
                } else {
                    Hashtable hash = new Hashtable();
                    // The request body holds the slot index from Initialize and the chosen
                    // treasure id.
                    hash.Add("slot", selectedSlotIndex);
                    hash.Add("treasureId", treasureList[nIndex].treasureId);
                    ApiRequest.TreasureChange(hash).Call(
                        result => {
                            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_treasure_slot_equip");
                            // The equipped id is stored in param before closing. The main layer
                            // registers OnChangeMagicSlot as this layer's OnActivatedFromBack2 to
                            // refresh its slots.
                            param = treasureList[nIndex].treasureId;
                            Close();
                        },
                        errorType => {
                        });
                }
            }
        }

        /// <summary>
        /// Shared by the equip callback and CloseByButton; it hides the top layer through
        /// SceneManager.
        /// </summary>
        public void Close() {
            SceneManager.instance.HideLayer();
        }

        public override bool Closeable {
            get {
                return true;
            }
        }

        public override void CloseByButton () {
            Close();
        }
    }
}
