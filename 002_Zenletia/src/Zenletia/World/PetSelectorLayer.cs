/*
 * Lists pets six to a page in horizontally scrolled grid pages so the user can pick one for a
 * FriendSlot. Initialize takes the slot, the pet list and the active explore assignments; _show
 * then toggles the slot header, sorts the list and builds the pages by cloning a grid template and
 * filling GridItemPet items. Paging runs through the arrow buttons or a drag over an item; both
 * change _currentPage and ease the scroll view with MovePetList. Clicking a pet stores its
 * friendId, and Close hides the layer and then broadcasts EQUIP_WORLD_PET with it. The sort
 * buttons resort the same list and rebind the existing items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.World
{
    public class PetSelectorLayer : WindowBase
    {
        /// <summary>
        /// pet을 담아놓은 grid의 배열(page를 구분지어 놓았음)
        /// </summary>
        UIGrid[] pageList;

        /// <summary>
        /// 현재 pet list에 담겨있는 petItem 배열
        /// </summary>
        GridItemPet[] _gridItemList;

        /// <summary>
        /// 현재 선택된 pet의 Id
        /// </summary>
        string _nSelectedPet;


        /// <summary>
        /// MovePetList로 스크롤하는 펫 리스트
        /// </summary>
        GameObject _petList;

        /// <summary>
        /// Arrow buttons: UpdatePageBtn shows next only before the last page and prev only after
        /// the first.
        /// </summary>
        GameObject _prevPage;
        GameObject _nextPage;

        /// <summary>
        /// 유저가 소유하고 있는 pet의 리스트
        /// </summary>
        List<UserPet> _userPets;

        /// <summary>
        /// pet List를 넘기기 전에 있던 page
        /// </summary>
        int _beforePage;


        /// <summary>
        /// pet의 총 리스트
        /// </summary>
        List<Pet> pets;

        /// <summary>
        /// grid
        /// </summary>
        GameObject gridObj;

        /// <summary>
        /// grid pos x
        /// </summary>
        float _prevGridPosX;

        GameObject emptyObj;
        GameObject notEmptyObj;

        GameObject equipObj;
        GameObject exploreBronzeObj;
        GameObject exploreSilverObj;
        GameObject exploreGoldObj;

        // 수정 #누적탐색스킬탐색보상_기획_2. 정렬 UI 추가.
        GameObject friendObj;
        GameObject btnSortGrade;
        GameObject btnSortLevel;
        /// <summary>
        /// Holds the enum's default value until a sort button is pressed; _sort weights grade and
        /// level equally for any value other than Grade or Level.
        /// </summary>
        PetShopLayer.FriendSortType currentSort;

        Friend friend;

        /// <summary>
        /// 1-based page index; MovePetList and SetActiveItemPage both expect it to be in
        /// 1..totalPage.
        /// </summary>
        private int _currentPage = 1;
        private int totalPage = 1;

        // 화면에 보여줄 pet아이템 수 #ins
        private int pageItemCount = 6;

        Model.FriendSlot slot;

        /// <summary>
        /// Explore assignments per slot; while this is null, no item is marked as exploring.
        /// </summary>
        Dictionary<FriendSlot, Model.ExploreFriend> activeExploreFriends;

        protected override void GetRefObject()
        {
            _petList = transform.Find("Body/PetList").gameObject;

            _prevPage = transform.Find("Body/Prev_Page").gameObject;
            _nextPage = transform.Find("Body/Next_Page").gameObject;

            gridObj = transform.Find("Body/PetList/Grid").gameObject;

            emptyObj = transform.Find("Empty").gameObject;
            notEmptyObj = transform.Find("Body").gameObject;

            equipObj = transform.Find("Equip").gameObject;
            exploreBronzeObj = transform.Find("Bronze").gameObject;
            exploreSilverObj = transform.Find("Silver").gameObject;
            exploreGoldObj = transform.Find("Gold").gameObject;


            // 수정 #누적탐색스킬탐색보상_기획_4. 정렬 UI 추가.
            friendObj = transform.Find("Equip/FriendObj").gameObject;
            btnSortGrade = transform.Find("Body/Sorting/Grade/On").gameObject;
            btnSortLevel = transform.Find("Body/Sorting/Level/On").gameObject;

            // The arrows get click handling from an added Button component, so they turn pages
            // without going through the drag logic.
            _prevPage.AddComponent<Zenletia.Common.Button>().OnMouseClick += _movePrevPage;
            _nextPage.AddComponent<Zenletia.Common.Button>().OnMouseClick += _moveNextPage;
        }

        public void OnDestroy()
        {
            StopCoroutine("MovePetList");
        }

        public override void Initialize(params object[] param)
        {

            base.Initialize(param);

            // Every parameter is optional and type-checked; a missing or wrongly typed one leaves
            // the field from an earlier call in place, and _show needs pets to be non-null.
            if (param.Length > 0 && param[0] is FriendSlot)
            {
                slot = (FriendSlot)((int)param[0]);
            }

            if (param.Length > 1 && param[1] is System.Collections.Generic.List<Pet>)
            {
                pets = (System.Collections.Generic.List<Pet>)param[1];
            }


            if (param.Length > 2 && param[2] is Dictionary<Model.FriendSlot, Model.ExploreFriend>)
            {
                activeExploreFriends = (Dictionary<Model.FriendSlot, Model.ExploreFriend>)param[2];
            }

            _show();
        }

        public void Close()
        {
            // With no pet chosen the layer just hides; otherwise the broadcast runs from the hide
            // callback.
            if (string.IsNullOrEmpty(_nSelectedPet))
            {
                SceneManager.instance.HideLayer();
            }
            else
            {
                SceneManager.instance.HideLayer(delegate
                {
                    Observer.Call(SubscribeType.EQUIP_WORLD_PET, _nSelectedPet);
                });
            }
        }

        /// <summary>
        /// 이전 상태로 되돌아가거나 화면을 벗어날 수 있는지 알린다.
        /// </summary>
        public override bool Closeable { get { return true; } }

        /// <summary>
        /// 이전 상태로 되돌아가거나 화면을 벗어난다.
        /// </summary>
        public override void CloseByButton()
        {
            Close();
        }

        /// <summary>
        /// 현재 페이지의 위치로 이동
        /// </summary>
        void _moveCurrentPage()
        {
            StartCoroutine(MovePetList(_currentPage));
        }

        private void UpdatePageBtn()
        {
            _nextPage.SetActive(_currentPage < totalPage);
            _prevPage.SetActive(_currentPage > 1);
        }

        /// <summary>
        /// 다음 page로 이동
        /// </summary>
        void _moveNextPage()
        {
            // Pre-increments, then clamps: on page 3 of 3, ++ gives 4 and the clamp returns it to
            // 3, so the scroll settles on the last page.
            if (totalPage <= ++_currentPage)
            {
                _currentPage = totalPage;
            }
            _beforePage = _currentPage - 1;

            UpdatePageBtn();
            StartCoroutine(MovePetList(-1));
        }

        /// <summary>
        /// 이전으로 이동
        /// </summary>
        void _movePrevPage()
        {
            // On page 1, -- gives 0 and the clamp restores 1; _showPetList relies on this to
            // scroll to the first page.
            if (1 > --_currentPage)
            {
                _currentPage = 1;
            }
            _beforePage = _currentPage + 1;

            UpdatePageBtn();
            StartCoroutine(MovePetList(1));
        }

        /// <summary>
        /// 스크롤뷰 스타일
        /// </summary>
        IEnumerator MovePetList(int direction)
        {
            StopCoroutine("MovePetList");

            // Pages are 670 units apart, the same spacing as in _showPetList, so page 1 maps to x
            // 0, page 2 to -670 and page 3 to -1340.
            float targetX = -670 * (_currentPage - 1);

            Vector3 pos = _petList.transform.localPosition;
            float uptoGoX = pos.x;
            // The loop body runs 14 times (count 14 down to 1), each frame covering a third of the
            // remaining distance. After 14 steps about 0.34% is left, roughly 2.3 units of a 670
            // jump, which the final MoveRelative snaps away.
            int count = 15;
            while (--count > 0)
            {
                uptoGoX += (targetX - uptoGoX) / 3;
                // Moves the scroll view by the gap between the eased value and its current x
                // rather than setting an absolute position.
                _petList.GetComponent<UIScrollView>().MoveRelative(new Vector3(uptoGoX - _petList.transform.localPosition.x, 0));

                yield return new WaitForEndOfFrame();
            }

            _petList.GetComponent<UIScrollView>().MoveRelative(new Vector3(targetX - _petList.transform.localPosition.x, 0));
            // Page visibility is updated only once the scroll has arrived.
            SetActiveItemPage(_currentPage);

            yield return null;
        }



        /// <summary>
        /// pet의 user Data를 가져옵니다.
        /// </summary>
        UserPet _getUserPet(Pet pet, System.Collections.Generic.List<UserPet> userPets)
        {
            // Linear search by friendId; returns null for a null or empty list or when no entry
            // matches.
            if (userPets == null || userPets.Count == 0)
            {
                return null;
            }

            foreach (UserPet uPet in userPets)
            {
                if (uPet.friendId == pet.friendId)
                {
                    return uPet;
                }
            }
            return null;
        }

        /// <summary>
        /// In-place bubble sort of the caller's list into descending score, where score is grade ×
        /// weight plus level × weight, the chosen key weighs 100 and the other 1. In a Grade sort,
        /// grade 3 level 1 scores 301 and grade 2 level 10 scores 210, so the first pet comes
        /// first. Equal scores are put in ascending order of the order field.
        /// </summary>
        void _sort(System.Collections.Generic.List<Pet> pets, PetShopLayer.FriendSortType sortType)
        {
            Pet alterNate;
            for (int i = 0; i < pets.Count; i++)
            {
                for (int j = 0; j < pets.Count - i - 1; j++)
                {
                    int multipleGrade = 1;
                    int multipleLevel = 1;

                    if (sortType == PetShopLayer.FriendSortType.Grade)
                        multipleGrade = 100;
                    else if (sortType == PetShopLayer.FriendSortType.Level)
                        multipleLevel = 100;

                    int originSortPoint = PetInspector.instance.GetGradeByEnum(pets[j].grade) * multipleGrade + PetInspector.instance.GetLevel(pets[j].friendId) * multipleLevel;
                    int lastSortPoint = PetInspector.instance.GetGradeByEnum(pets[j + 1].grade) * multipleGrade + PetInspector.instance.GetLevel(pets[j + 1].friendId) * multipleLevel;

                    if (originSortPoint < lastSortPoint)
                    {
                        alterNate = pets[j];
                        pets[j] = pets[j + 1];
                        pets[j + 1] = alterNate;
                    }
                    else if (originSortPoint == lastSortPoint && pets[j].order > pets[j + 1].order)
                    {
                        alterNate = pets[j];
                        pets[j] = pets[j + 1];
                        pets[j + 1] = alterNate;
                    }
                }
            }
        }

        void _show()
        {
            // The four slot values each show exactly one header; any other slot shows none.
            equipObj.SetActive(slot == FriendSlot.NORMAL);
            exploreBronzeObj.SetActive(slot == FriendSlot.EXPLORE_BRONZE);
            exploreSilverObj.SetActive(slot == FriendSlot.EXPLORE_SILVER);
            exploreGoldObj.SetActive(slot == FriendSlot.EXPLORE_GOLD);

            _nSelectedPet = null;

            // For the world slot, the spine of the equipped pet is created once and reused on
            // later calls, then drawn 30 above the highest sorting order of the WindowBase found
            // from this object upward.
            if (equipObj.activeSelf)
            {
                UserPet uPet = LineGameManager.instance.GetUser().GetEquipPet() as UserPet;
                if (friend == null)
                    friend = Friend.Create(uPet.friendId, friendObj);
                if (friend != null)
                {
                    WindowBase parentWindow = GetComponentInParent<WindowBase>();
                    if (parentWindow)
                    {
                        friend.SetSortingLayer(parentWindow.SortingLayerName);
                        friend.SetSortingOrder(parentWindow.SortingOrderMax + 30);
                    }
                }
            }

            // With no pets, the empty panel replaces the list and no pages are built.
            int nCount = pets.Count;
            emptyObj.SetActive(nCount <= 0);
            notEmptyObj.SetActive(nCount > 0);
            if (nCount > 0)
            {
                _showPetList();
                // Applies page visibility at once; the scroll started inside _showPetList applies
                // it again when it finishes.
                SetActiveItemPage(1);
            }

            Show(delegate
            {
                _petList.GetComponent<UIScrollView>().ResetPosition();
            }, false);
        }

        /// <summary>
        /// 펫 리스트를 보여준다.
        /// </summary>
        void _showPetList()
        {
            int nCount = pets.Count;
            if (nCount <= 0)
            {
                return;
            }

            // 굳이 페이지를 넘기지 않아도 되는 경우
            totalPage = nCount / pageItemCount;
            if (nCount % pageItemCount > 0)
            {
                totalPage++;
            }
            if (totalPage == 1)
            {
                _nextPage.SetActive(false);
            }

            // Sorting happens before the items are bound, so item i shows pets[i] and its click
            // index points back into this sorted list.
            _sort(pets, currentSort);

            // Items fill whole pages, so 13 pets give 18 items; the last five get no pet and no
            // click handler.
            _gridItemList = new GridItemPet[totalPage * pageItemCount];
            pageList = new UIGrid[nCount];

            for (int i = 0; i < totalPage; i++)
            {
                GameObject page = (GameObject)UnityEngine.Object.Instantiate(gridObj);
                page.transform.parent = gridObj.transform.parent;
                // Pages are laid side by side 670 units apart starting at x -220, the same spacing
                // that MovePetList scrolls by.
                page.transform.localPosition = new Vector3(-220 + 670 * i, 140, 0);
                page.transform.localScale = Vector3.one;
                page.name = "Page" + i;
                pageList[i] = page.GetComponent<UIGrid>();
            }
            // The template is destroyed once its clones exist, so this page build depends on
            // running once per instance of the layer.
            Destroy(gridObj);

            GameObject iconPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>("World", "PetGridItem");
            for (int i = 0; i < totalPage * pageItemCount; i++)
            {
                Pet selectPet = null;
                if (i < pets.Count)
                {
                    selectPet = pets[i];
                }

                // Item i goes to page i / 6 and is named by its global index; for example, item 8
                // sits on page 1 (the second page) as 8, and UpdateFriendsList finds items by that
                // name.
                int pageNum = i / pageItemCount;
                GridItemPet item = NGUITools.AddChild(pageList[pageNum].gameObject, iconPrefab).AddComponent<GridItemPet>();
                item.gameObject.name = i.ToString();
                // Press and release are wired on every slot, filled or blank, so a drag that
                // starts anywhere on a page can turn it.
                item.OnMouseDown += _onPressPetItem;
                item.OnMouseRelease += _onReleasePetItem;
                if (selectPet != null)
                {
                    item.OnMouseClick += _onClickPet;
                    item.init(i);
                    item.SetData(selectPet.friendId);
                    item.ShowDim(slot != Model.FriendSlot.NORMAL && PetInspector.instance.IsWorldSlotPet(selectPet.friendId)); // 수정 #누적탐색스킬탐색보상_기획_7. 장착할 수 없는 이미 착용 펫 목록에 표시.
                    item.ShowExplore(IsActiveExplore(selectPet.friendId));
                }
                item.SetParent(GetComponent<UIPanel>());
                item.UpdateData();
                _gridItemList[i] = item;
            }

            _prevGridPosX = pageList[_currentPage - 1].transform.localPosition.x;

            // From page 1, _movePrevPage stays on page 1 after its clamp and starts the scroll
            // back to x 0.
            _movePrevPage();
        }

        // 수정 #누적탐색스킬탐색보상_서비스_5. 현재 탐색중인 친구는 착용해제되지 않도록 표시. 
        bool IsActiveExplore(string friendId)
        {
            if (activeExploreFriends == null)
                return false;
            else
                return GetExploreInfo(friendId) != null;
        }

        Model.ExploreFriend GetExploreInfo(string friendId)
        {
            // Walks the integer range from EXPLORE_BRONZE to EXPLORE_GOLD, so it depends on those
            // two values bounding the explore slots; it returns the first slot whose assignment
            // carries this friendId.
            for (int i = (int)FriendSlot.EXPLORE_BRONZE; i <= (int)FriendSlot.EXPLORE_GOLD; i++)
            {
                Zenletia.Model.FriendSlot friendSlot = (Zenletia.Model.FriendSlot)i;
                if (activeExploreFriends.ContainsKey(friendSlot) && activeExploreFriends[friendSlot].friendId == friendId)
                {
                    return activeExploreFriends[friendSlot];
                }
            }
            return null;
        }

        /// <summary>
        /// pet gird item을 눌렀을때
        /// </summary>
        void _onPressPetItem(int nPetIndex)
        {
            // Stops any running page scroll and records the container's x as the drag start; all
            // pages share one parent, so any page gives the same value.
            StopCoroutine("MovePetList");

            //이전의 위치를 갱신?
            _prevGridPosX = pageList[_currentPage - 1].transform.parent.localPosition.x;
        }

        /// <summary>
        /// pet item butotn에서 손을 땟을때.
        /// </summary>
        void _onReleasePetItem(int nPetIndex)
        {
            // A move of more than 50 units counts as a drag: content moved right (x grew) goes to
            // the previous page, and content moved left goes to the next page. A smaller move
            // scrolls back to the current page.
            float nPosX = pageList[_currentPage - 1].transform.parent.localPosition.x;
            bool isDrag = _isDragged(nPosX);
            if (isDrag)
            {
                if (_prevGridPosX < nPosX)
                {
                    _movePrevPage();
                }
                else if (_prevGridPosX > nPosX)
                {
                    _moveNextPage();
                }
            }
            else
            {
                _moveCurrentPage();
            }
        }

        /// <summary>
        /// 드래그
        /// </summary>
        bool _isDragged(float posX)
        {
            // Compares the container's current x with the press position; for example, a start of
            // 0 and a current x of -80 differ by 80, which is more than 50, so it counts as a
            // drag.
            float nPosX = pageList[_currentPage - 1].transform.parent.localPosition.x;

            if (50 < Mathf.Abs(nPosX - _prevGridPosX))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 펫 아이템들의 데이터를 갱신한다.
        /// </summary>
        void _updateBottomPetList()
        {
            // Refreshes every item, blank slots included.
            for (int i = 0; i < _gridItemList.Length; i++)
            {
                GridItemPet item = _gridItemList[i].GetComponent<GridItemPet>();
                item.UpdateData();
            }
        }

        void _onClickPet(int index)
        {
            // Pets already in the world slot can't be picked for another slot; the same condition
            // dims them in the grid.
            if (slot != Model.FriendSlot.NORMAL && PetInspector.instance.IsWorldSlotPet(pets[index].friendId))
            {
                return; // 수정 #누적탐색스킬탐색보상_코드리뷰_8. 메인슬롯에서 이미 착용된 펫 착용 불가.
            }
            _nSelectedPet = pets[index].friendId;
            Close();
        }

        /// <summary>
        /// 현재 페이지 활성화 / 비활성
        /// </summary>
        private void SetActiveItemPage(int currentPage)
        {
            // Keeps the current page and its neighbours active and the rest inactive. With 5
            // pages, page 3 keeps 2, 3 and 4, and page 1 keeps only 1 and 2 because the lower
            // neighbour clamps onto page 1.
            int beforeBeforePage = currentPage - 1;
            int nOnePagePast = currentPage + 1;

            if (beforeBeforePage < 1)
            {
                beforeBeforePage = 1;
            }

            if (nOnePagePast > totalPage)
            {
                nOnePagePast = totalPage;
            }

            for (int i = 0; i < totalPage; i++)
            {
                bool isActive = ((i + 1 == beforeBeforePage) || (i + 1 == currentPage) || (i + 1 == nOnePagePast));
                pageList[i].gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// 수정 #누적탐색스킬탐색보상_기획_7. 등급으로 정렬.
        /// </summary>
        private void OnSortGrade()
        {
            // Shows the On child of the chosen sort button and hides the other one.
            btnSortGrade.SetActive(true);
            btnSortLevel.SetActive(false);
            currentSort = PetShopLayer.FriendSortType.Grade;
            UpdateFriendsList();
        }


        /// <summary>
        /// 수정 #누적탐색스킬탐색보상_기획_8. 레벨으로 정렬.
        /// </summary>
        private void OnSortLevel()
        {
            btnSortGrade.SetActive(false);
            btnSortLevel.SetActive(true);
            currentSort = PetShopLayer.FriendSortType.Level;
            if (pets.Count > 0)
            {
                UpdateFriendsList();
            }
        }

        /// <summary>
        /// 수정 #누적탐색스킬탐색보상_기획_9. 친구목록 정렬해서 다시 갱신.
        /// </summary>
        private void UpdateFriendsList()
        {
            // Resorts the same list and rebinds the existing items in place, keeping item i on
            // pets[i] so the indexes used by _onClickPet still match; blank items past the end of
            // the list are left untouched.
            _sort(pets, currentSort);
            for (int i = 0; i < pets.Count; i++)
            {
                Pet pet = pets[i];

                // Every pet's item is refreshed after a resort.
                if (pet != null)
                {
                    int pageNum = i / pageItemCount;
                    GridItemPet item = pageList[pageNum].transform.Find(i.ToString()).GetComponent<GridItemPet>();
                    item.init(i);
                    item.SetData(pet.friendId);
                    item.UpdateData();
                    item.ShowDim(slot != Model.FriendSlot.NORMAL && PetInspector.instance.IsWorldSlotPet(pet.friendId)); // 수정 #누적탐색스킬탐색보상_기획_24. 장착할 수 없는 이미 착용 펫 목록에 표시.
                    item.ShowExplore(IsActiveExplore(pet.friendId));
                }
            }

            for (int i = 0; i < totalPage; i++)
            {
                // Each grid is laid out again after the rebinding.
                pageList[i].Reposition();
            }
        }

    }
}
