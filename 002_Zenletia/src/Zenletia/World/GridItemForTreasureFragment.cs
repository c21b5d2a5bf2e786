/*
 * Shows one entry of a treasure's reward list. Awake caches the child widgets by fixed names, and
 * Init fills them from a TreasureEffect and the treasure's current level. Init marks the entry
 * complete or locked by comparing the two levels. Then _setRewardImg shows either a goods icon or
 * a friend spine, and it reuses the friend across calls while the friend id stays the same.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
    /// <summary>
    /// 보물 조각 상세내용 하나하나.
    /// </summary>
    public class GridItemForTreasureFragment : MonoBehaviour
    {
        /// <summary>
        /// 완료된건지.
        /// </summary>
        public bool isComplite;

        /// <summary>
        /// Effect shown by this entry; Init stores it and _setRewardImg reads it, and both return
        /// early when it is null.
        /// </summary>
        private TreasureEffect _m;

        // 레벨 부분
        UISprite _sp_level;
        /// <summary>
        /// On and Off are alternative level labels; only one is active, chosen by whether the entry
        /// is complete.
        /// </summary>
        UILabel _label_lv_on;
        UILabel _label_lv_off;

        // 친구 용
        UIPanel spineTop;

        // 자물쇠.
        private UISprite _sp_locked;
        // 상품 이미지.
        private UISprite _sp_product;
        // 상품 이미지에 표시될 숫자.
        private UILabel _label_amount;

        /// <summary>
        /// Local position of the On label, captured in Awake and restored when the entry is shown
        /// locked.
        /// </summary>
        Vector2 _originPosLV = Vector2.zero;
        Color _originColorLV;

        /// <summary>
        /// friendObj is the parent of the friend spine. friend persists across Init calls, so a
        /// reused grid item keeps its spine unless the friend id changes.
        /// </summary>
        GameObject friendObj;
        Friend friend;

        /// <summary>
        /// Awake this instance.
        /// </summary>
        public void Awake()
        {
            // Every lookup expects these exact child names, and Awake must run before Init because
            // Init uses the cached widgets.
            _sp_level = transform.Find("Level").GetComponent<UISprite>();
            _label_lv_on = _sp_level.transform.Find("On").GetComponent<UILabel>();
            _label_lv_off = _sp_level.transform.Find("Off").GetComponent<UILabel>();

            spineTop = transform.Find("SpineTop").GetComponent<UIPanel>();
            _sp_locked = transform.Find("SpLocked").GetComponent<UISprite>();
            _sp_product = transform.Find("SpProduct").GetComponent<UISprite>();
            _label_amount = transform.Find("LabelAmount").GetComponent<UILabel>();

            _originPosLV = _label_lv_on.transform.localPosition;
            _originColorLV = new Color(_label_lv_on.color.r, _label_lv_on.color.g, _label_lv_on.color.b);

            friendObj = transform.Find("Friend").gameObject;
        }

        /// <summary>
        /// 갱신.
        /// </summary>
        public void Init(TreasureEffect m, int nTreasureLevel)
        {
            _m = m;

            // With a null effect the previous texts, state and image stay as they were.
            if (_m == null)
            {
                return;
            }

            _label_amount.text = "X " + _m.val;
            _label_lv_on.text = "Lv " + _m.level;
            _label_lv_off.text = "Lv " + _m.level;

            // spineTop is set ten depth and sorting steps above the enclosing panel so that it
            // draws over the entry; without a parent panel its values are left unchanged.
            UIPanel panel = GetComponentInParent<UIPanel>();

            if (panel)
            {
                spineTop.depth = panel.depth + 10;
                spineTop.sortingOrder = panel.sortingOrder + 10;
            }

            // The entry is complete when the treasure level is at least the effect's level: an
            // effect at level 3 is complete for treasure level 3 or 5 and locked for level 2.
            // Complete entries show the On label and spineTop and draw the reward at half alpha;
            // locked entries show the lock at full alpha.
            if (nTreasureLevel >= _m.level)
            {
                isComplite = true;

                _sp_level.spriteName = "treasure_arrow_01";
                _label_lv_on.gameObject.SetActive(true);
                _label_lv_off.gameObject.SetActive(false);
                _sp_locked.gameObject.SetActive(false);

                spineTop.gameObject.SetActive(true);
                _sp_product.alpha = 0.5f;
                _label_amount.alpha = 0.5f;

                // friend here is whichever friend an earlier call created; this call's friend
                // change happens later, in _setRewardImg.
                if (friend)
                {
                    friend.Alpha = 0.5f;
                }

            }
            else
            {
                isComplite = false;

                _sp_level.spriteName = "treasure_arrow_02";
                _label_lv_on.gameObject.SetActive(false);
                _label_lv_off.gameObject.SetActive(true);
                _label_lv_on.transform.localPosition = _originPosLV;

                _sp_locked.gameObject.SetActive(true);

                spineTop.gameObject.SetActive(false);
                _sp_product.alpha = 1f;
                _label_amount.alpha = 1f;

                if (friend)
                {
                    friend.Alpha = 1f;
                }
            }

            _setRewardImg();
        }

        void _setRewardImg()
        {
            // Because the sprite name is cleared first, an effect with neither goods nor a friend
            // ends with no product sprite, and the active states of both objects are left as they
            // were.
            _sp_product.spriteName = null;

            if (_m == null)
            {
                return;
            }

            // 상품.
            if(_m.goodsType != 0)
            {
                GameObject newObjAtlas = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(
                    AssetBundleManager.ASSET_BUNDLES.ITEMS,
                    ZenleTiaUtils.GetGoodsAtlasName(_m.goodsType));

                // If the bundle load returns nothing, the sprite is left without an atlas.
                _sp_product.atlas = newObjAtlas != null ? newObjAtlas.GetComponent<UIAtlas>() : null;
                _sp_product.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(_m.goodsType);
                // The icon is sized to its sprite and then its scale is halved.
                _sp_product.MakePixelPerfect();
                _sp_product.transform.localScale *= 0.5f;
                _sp_product.gameObject.SetActive(true);
                friendObj.SetActive(false);
            }
            // 프렌즈.
            else if(string.IsNullOrEmpty(_m.friendId) == false)
            {
                // 교환창의 프렌즈이 그리드가 재사용되면서 프렌즈 스파인이 변경되지 않음.
                if(friend != null && friend.FriendCode != _m.friendId)
                {
                    Destroy(friend.gameObject);
                    friend = null;
                }

                // Friend.Create may return null, so the setup below is guarded.
                if (friend == null)
                {
                    friend = Friend.Create(_m.friendId, friendObj, null);
                }

                if (friend != null)
                {
                    WindowBase wnd = GetComponentInParent<WindowBase>();
                    if (wnd)
                    {
                        friend.SetSortingLayer(wnd.SortingLayerName);
                        // The friend sorts 30 above the window's highest order and spineTop 35
                        // above it, which keeps spineTop drawn over the friend and replaces the
                        // panel-based order set in Init.
                        friend.SetSortingOrder(wnd.SortingOrderMax + 30);

                        // 프렌즈 스파인 이미지의 아틀라스 정보가 XML에 설정된 값으로 덮어씌여지는 문제 수정
                        spineTop.sortingLayerName = wnd.SortingLayerName;
                        spineTop.sortingOrder = wnd.SortingOrderMax + 35;
                    }

                    friend.Scale = 0.5f;
                }

                _sp_product.gameObject.SetActive(false);
                friendObj.SetActive(true);
            }
        }
    }
}
