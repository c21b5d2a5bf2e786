/*
 * Shows one treasure cell in a grid. Awake finds its child widgets once and starts the cell empty.
 * SetData stores a treasure id, and UpdateData reads the definition and owned record from
 * TreasureInspector to fill the name, grade, icon, level and in-use mark. SetData only stores the
 * id, so UpdateData must follow it before the cell changes.
 */
using UnityEngine;
using Zentazo;
using Zenletia.Common;
using Zenletia.Model;

namespace Zenletia.World {
    public class GridItemTreasure : GridItemBase {
        private string _sItemCode       = null;

        private bool _is_init                = false;
        private GameObject _level       = null;
        private UILabel _label_lv       = null;
        private UILabel _label_name     = null;

        private UISprite _texture_grade      = null;
        private UITexture _texture_treasure  = null;
        private UISprite _sp_inUse           = null;

        private GameObject _not_empty  = null;
        private GameObject _empty      = null;

        public void Awake() {
            if(_is_init) return;

            _texture_grade = transform.Find("NotEmpty/Grade").GetComponent<UISprite>();
            _sp_inUse      = transform.Find("NotEmpty/SpInUse").GetComponent<UISprite>();
            _texture_treasure = transform.Find("NotEmpty/Treasure").GetComponent<UITexture>();

            _level      = transform.Find("NotEmpty/Level").gameObject;
            _label_lv   = transform.Find("NotEmpty/Level/Label").GetComponent<UILabel>();
            _label_name = transform.Find("NotEmpty/LabelName").GetComponent<UILabel>();
            _not_empty  = transform.Find("NotEmpty").gameObject;
            _empty      = transform.Find("Empty").gameObject;

            // The in-use mark starts hidden. Reset does not touch it, but it sits under NotEmpty
            // and is hidden along with that object.
            _sp_inUse.gameObject.SetActive(false);
            // Reset needs _empty, _not_empty and _level, so it can only run after the lookups
            // above.
            Reset();

            _is_init = true;
        }

        public override void SetData (object m) {
            // A null value clears the code, so the cell shows the empty state.
            _sItemCode = (string)m;
        }

        public override void UpdateData() {
            if (_sItemCode == null) {
                Reset();
                return;
            }
            Treasure tInspector     = TreasureInspector.instance.GetTreasureByID(_sItemCode);
            UserTreasure my_item    = TreasureInspector.instance.GetMyTreasure(_sItemCode);
            _empty.SetActive(false);
            // An id with no definition leaves the cell blank, with both the empty and the filled
            // states hidden.
            if(tInspector == null) {
                _not_empty.SetActive(false);
                return;
            } else {
                _not_empty.SetActive(true);
            }
            _label_name.text        = TreasureInspector.instance.GetTreasureNameString(_sItemCode, true);
            _texture_grade.spriteName = TreasureInspector.instance.GetGradeSpriteName(tInspector.grade, true);
            _texture_grade.MakePixelPerfect();

            // Only owned treasures show an icon and a level. An unowned one keeps its name and
            // grade, but its icon is cleared.
            if (my_item != null) {
                _label_lv.text              = "LV." + my_item.level.ToString();
                _texture_treasure.mainTexture   = TreasureInspector.instance.GetTextureLarge(_sItemCode);
                _level.SetActive(true);
            } else {
                _texture_treasure.mainTexture   = null;
                _level.SetActive(false);
            }
            // After sizing to the texture's native pixels, the icon is halved. For example, 200 by
            // 160 becomes 100 by 80, and Convert.ToInt32 rounds .5 to even, so a width of 101
            // gives 50.
            _texture_treasure.MakePixelPerfect();
            _texture_treasure.width         = System.Convert.ToInt32(_texture_treasure.width * 0.5);
            _texture_treasure.height        = System.Convert.ToInt32(_texture_treasure.height * 0.5);

            if (TreasureInspector.instance.IsInUseTreasure(_sItemCode)) {
                _sp_inUse.gameObject.SetActive(true);
            } else {
                _sp_inUse.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the empty placeholder and also hides the level badge, so a later owned item must
        /// turn the badge back on.
        /// </summary>
        public void Reset() {
            _empty.SetActive(true);
            _not_empty.SetActive(false);
            _level.SetActive(false);
        }
    }
}
