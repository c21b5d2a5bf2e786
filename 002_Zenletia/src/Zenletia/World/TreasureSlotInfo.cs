/*
 * Drives one treasure slot widget, which shows one of three states: an equipped treasure, an empty
 * slot or a locked slot. Awake caches the slot's children by path, including the texture, grade,
 * name and level widgets under Equip. Init writes the slot index onto the change and equip buttons
 * so their click handlers can tell which slot was pressed. Each Set method shows exactly one of
 * the Equip, Empty and Lock children and shows the change button only for the viewer's own
 * unlocked slots.
 */
using UnityEngine;

using Zenletia.Model;

namespace Zenletia.World
{
    public class TreasureSlotInfo : MonoBehaviour
    {
        #region Field
        private GameObject equipObj;
        private GameObject emptyObj;
        private GameObject lockObj;
        private GameObject btnChangeObj;

        private UITexture texture;
        private UISprite grade;
        private UILabel name;
        private UILabel level;
        #endregion

        #region Init
        void Awake()
        {
            // Transform.Find returns null for a missing child, so a renamed child makes the
            // following .gameObject or GetComponent access throw here.
            equipObj = transform.Find("Equip").gameObject;
            emptyObj = transform.Find("Empty").gameObject;
            lockObj = transform.Find("Lock").gameObject;
            btnChangeObj = transform.Find("BtnChange").gameObject;

            texture = equipObj.transform.Find("Texture").GetComponent<UITexture>();
            grade = equipObj.transform.Find("Grade").GetComponent<UISprite>();
            name = equipObj.transform.Find("Name").GetComponent<UILabel>();
            level = equipObj.transform.Find("LevelObj/Level").GetComponent<UILabel>();
        }

        /// <summary>
        /// Both buttons share the same index, so the equip-info handler and the change handler
        /// resolve the same slot position.
        /// </summary>
        public void Init(int index)
        {
            Common.Button btnLinkProfile = btnChangeObj.GetComponent<Common.Button>();
            btnLinkProfile.index = index;

            Common.Button btnEquipInfo = equipObj.GetComponent<Common.Button>();
            btnEquipInfo.index = index;
        }

        public void SetEquip(UserTreasure userTreasure, bool isMe)
        {
            equipObj.SetActive(true);
            emptyObj.SetActive(false);
            lockObj.SetActive(false);
            btnChangeObj.SetActive(isMe);

            // The treasure id is resolved to its master data first, because the texture, grade
            // sprite and name are all looked up from that record rather than from the user's copy.
            Treasure treasure = TreasureInspector.instance.GetTreasureByID(userTreasure.treasureId);

            texture.mainTexture = TreasureInspector.instance.GetTextureLarge(treasure.id);
            texture.MakePixelPerfect();
            // Shrinks the texture to 45 percent after it is sized to its pixels; the z scale is
            // set to zero.
            texture.transform.localScale = new Vector3(0.45f, 0.45f, 0.0f);
            grade.spriteName = TreasureInspector.instance.GetGradeSpriteName(treasure.grade, true);
            grade.MakePixelPerfect();
            name.text = TreasureInspector.instance.GetTreasureNameString(treasure.id, true);
            // The level comes from the user's own treasure, not the master record.
            level.text = userTreasure.level.ToString();
        }

        public void SetEmpty(bool isMe)
        {
            equipObj.SetActive(false);
            emptyObj.SetActive(true);
            lockObj.SetActive(false);
            btnChangeObj.SetActive(isMe);
        }

        public void SetLock()
        {
            equipObj.SetActive(false);
            emptyObj.SetActive(false);
            lockObj.SetActive(true);
            btnChangeObj.SetActive(false);
        }
        #endregion
    }
}
