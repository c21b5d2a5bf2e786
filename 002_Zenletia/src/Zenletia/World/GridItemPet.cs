/*
 * A grid cell that shows one pet by its code. Awake caches the child widgets by path and starts
 * the cell hidden. SetData stores the code, and UpdateData builds the cell from PetInspector:
 * ownership, level, name, grade, world-slot status, and a Friend character placed under IconPet.
 * Empty hides the whole cell, SetReady shows an empty placeholder, and IsEmpty reports whether the
 * pet content is hidden. ShowExplore and ShowDim toggle overlays, and dimming also turns off the
 * cell's Button.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Common;

namespace Zenletia.World
{
    public class GridItemPet : GridItemBase
    {
        string _nPetCode;
        /// <summary>
        /// Makes Awake run its lookups only once, even when Awake is also called directly.
        /// </summary>
        bool _is_init;

        GameObject _obj_lv;
        UILabel _label_lv;
        UILabel _label_name;
        UISprite _sp_bg;
        UISprite _sp_grade;
        GameObject _icon_pet;
        GameObject _not_empty;
        GameObject _empty;

        UIPanel _equip;
        UIPanel _explore;
        UIPanel _dim;
        UIPanel _parentPanel;
        Friend _friend;

        /// <summary>
        /// Background sprites for an owned pet, a pet that is not owned, and an owned pet in a
        /// world slot.
        /// </summary>
        readonly string bgSpriteOwn = "charater_equip_charac_back_01";
        readonly string bgSpriteNotOwn = "charater_equip_charac_back_02";
        readonly string bgSpriteActive = "charater_equip_charac_back_03";

        public void Awake()
        {
            if (_is_init)
                return;

            // Each path must exist under this cell; otherwise Find returns null and the call on it
            // throws.
            _sp_bg = transform.Find("Bg").GetComponent<UISprite>();
            _sp_grade = transform.Find("NotEmpty/Grade").GetComponent<UISprite>();
            _obj_lv = transform.Find("NotEmpty/Level").gameObject;
            _label_lv = transform.Find("NotEmpty/Level").GetComponent<UILabel>();
            _label_name = transform.Find("NotEmpty/Name").GetComponent<UILabel>();
            _icon_pet = transform.Find("NotEmpty/IconPet").gameObject;
            _equip = transform.Find("NotEmpty/Equip").GetComponent<UIPanel>();
            _explore = transform.Find("NotEmpty/Explore").GetComponent<UIPanel>();
            _dim = transform.Find("NotEmpty/Dim").GetComponent<UIPanel>();

            _not_empty = transform.Find("NotEmpty").gameObject;
            _empty = transform.Find("Empty").gameObject;

            Empty();
            _is_init = true;
        }

        public void SetParent(UIPanel parentPanel)
        {
            _parentPanel = parentPanel;
        }

        public override void SetData(object m)
        {
            base.SetData(m);

            // Any object is kept by its string form. Null clears the code, so UpdateData empties
            // the cell.
            _nPetCode = (m == null) ? null : m.ToString();
        }

        public override void UpdateData()
        {
            if (string.IsNullOrEmpty(_nPetCode ))
            {
				Empty();
                return;
            }

            var pet = PetInspector.instance.GetPetInfo((string)_nPetCode, true);
            var user_pet = PetInspector.instance.GetUserPet((string)_nPetCode);

            // A pet counts as owned only when a user record exists and its IsPet is true.
            var is_own = user_pet != null && user_pet.IsPet;

            _sp_bg.gameObject.SetActive(true);
            _empty.SetActive(false);
            _not_empty.SetActive(pet == null ? false : true);
            // With no pet info the cell shows just the background, and IsEmpty then returns true.
            if (pet == null)
                return;

            if (_friend != null)
            {
                // A character made for another code is destroyed so a reused cell shows the right
                // pet. One with the same code is kept.
                if (_friend.FriendCode != _nPetCode)
                {
                    GameObject.Destroy(_friend.gameObject);
                    _friend = null;
                }
            }
            if (_friend == null)
                _friend = Friend.Create(pet.friendId, _icon_pet);

            if (_friend != null)
            {
                _friend.Scale = 0.6f;
                if (_parentPanel != null)
                {
                    Zenletia.Support.WindowBase win = _parentPanel.GetComponent<Zenletia.Support.WindowBase>();
                    if ((bool)win)
                    {
                        _friend.SetSortingLayer(win.SortingLayerName);
                        // Sorting orders follow the parent window's highest order. With
                        // SortingOrderMax 10, the pet draws at 40, the explore and equip marks at
                        // 45 over it, and the dim at 50 over all of them.
                        _friend.SetSortingOrder(win.SortingOrderMax + 30);
                        _explore.sortingLayerName = win.SortingLayerName;
                        _explore.sortingOrder = win.SortingOrderMax + 35;
                        _equip.sortingLayerName = win.SortingLayerName;
                        _equip.sortingOrder = win.SortingOrderMax + 35;
                        _dim.sortingLayerName = win.SortingLayerName;
                        _dim.sortingOrder = win.SortingOrderMax + 40;
                        _dim.depth = _parentPanel.depth + 100;
                    }
                }


                // Pets the user does not own are drawn with Noise turned on.
                _friend.Noise = !is_own;
                _friend.ChangePivotPoint(false);
            }

            _obj_lv.SetActive(is_own);
            // A pet that is not owned reads "Lv. 1", but its level object was hidden just above.
            _label_lv.text = "Lv. " + (is_own  ? user_pet.level.ToString() : "1");
            _label_name.text = I2.Loc.ScriptLocalization.Get("Text.Pet." + pet.friendId + ".Name");
            _sp_grade.spriteName = PetInspector.instance.GetGradeSpriteName(_nPetCode, false);
            _sp_grade.MakePixelPerfect();

            bool isActive = PetInspector.instance.IsWorldSlotPet(_nPetCode);
            _equip.gameObject.SetActive(isActive);

            // Owned and in a world slot picks back_03, owned otherwise picks back_01, and not
            // owned picks back_02.
            _sp_bg.spriteName = is_own ? isActive ? bgSpriteActive : bgSpriteOwn : bgSpriteNotOwn;
        }


        public void SetReady()
        {
            _sp_bg.spriteName = bgSpriteNotOwn;
            _sp_bg.gameObject.SetActive(true);
            _empty.SetActive(true);
            _not_empty.SetActive(false);
        }

        public bool IsEmpty()
        {
            // True after Empty, after SetReady, and after an UpdateData that found no pet info.
            return !_not_empty.activeSelf;
        }

        public void Empty()
        {
            _sp_bg.gameObject.SetActive(false);
            _empty.SetActive(false);
            _not_empty.SetActive(false);
        }

        public void ShowExplore(bool visible)
        {
            _explore.gameObject.SetActive(visible);
        }

        public void ShowDim(bool visible)
        {
            _dim.gameObject.SetActive(visible);
            var button = gameObject.transform.GetComponent<Button>();
            if ((bool)button)
            {
                // A dimmed cell no longer takes clicks, and removing the dim re-enables them.
                button.enable = !visible;
            }
        }

    }
}
