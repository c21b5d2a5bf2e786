/*
 * A grid cell for one treasure. init finds the child widgets by path and hides the status markers,
 * SetData stores the Treasure, and UpdateData draws it, so the calls must come in that order. The
 * id "COMING_SOON" shows the empty slot. A treasure the user holds at level above 0 shows its
 * level, a full icon and an in-use mark if it is active. Any other treasure shows a lock and a
 * faded icon.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using Zenletia.Common;

namespace Zenletia.World
{
    public class TreasureScrollItem : GridItemBase
    {
        private Treasure treasure;
        private GameObject treasureInfo;

        private UILabel treasureName;
        private GameObject treasureLevel;
        private UILabel treasureLevelLabel;
        private UISprite treasureGrade;
        private UITexture treasureIcon;
        private GameObject treasureLock;
        private GameObject treasureInUse;
        private GameObject treasureEmpty;

        /// <summary>
        /// base.init runs first, then the child lookups, then the markers are hidden.
        /// </summary>
        public override void init(int index)
        {
            base.init(index);
            GetRefObject();
            SetActiveStatus();
        }

        /// <summary>
        /// Every path sits under TreasureInfo except Empty. If the prefab lacks one, this throws.
        /// </summary>
        private void GetRefObject()
        {
            Transform t = transform;

            treasureInfo = t.Find("TreasureInfo").gameObject;

            treasureName  = t.Find("TreasureInfo/Name").GetComponent<UILabel>();
            treasureLevel = t.Find("TreasureInfo/Level").gameObject;
            treasureLevelLabel = t.Find("TreasureInfo/Level/Label").GetComponent<UILabel>();
            treasureGrade = t.Find("TreasureInfo/Grade").GetComponent<UISprite>();
            treasureIcon = t.Find("TreasureInfo/Icon").GetComponent<UITexture>();
            treasureLock = t.Find("TreasureInfo/Lock").gameObject;
            treasureInUse = t.Find("TreasureInfo/InUse").gameObject;
            treasureEmpty = t.Find("Empty").gameObject;
        }

        private void SetActiveStatus()
        {
            treasureLevel.SetActive(false);
            treasureLock.SetActive(false);
            treasureInUse.SetActive(false);
            treasureEmpty.SetActive(false);
        }

        public override void SetData(object m)
        {
            base.SetData(m);
            // The cast throws if m is not a Treasure.
            treasure = (Treasure)m;
        }

        public override void UpdateData()
        {
            SetInfo();
        }

        private void SetInfo()
        {
            // The comparison is exact and case-sensitive, so only "COMING_SOON" itself shows the
            // empty slot.
            if (string.Equals(treasure.id, "COMING_SOON") == false)
            {
                treasureInfo.SetActive(true);
                treasureEmpty.SetActive(false);
                treasureInUse.SetActive(false);

                // A missing record or a level of 0 both count as not owned.
                UserTreasure t = TreasureInspector.instance.GetMyTreasure(treasure.id);

                // For example, level 3 shows "Lv.3" at full alpha.
                if (t != null && t.level > 0)
                {
                    treasureLevel.SetActive(true);
                    treasureLock.gameObject.SetActive(false);
                    treasureLevelLabel.text = string.Format("Lv.{0}", t.level);
                    treasureIcon.alpha = 1;

                    // The active treasure list is scanned until the first matching id, skipping
                    // null slots. The in-use mark was turned off above, so it shows only on a
                    // match.
                    if(LineGameManager.instance.GetUser().activeTreasures != null)
                    {
                        for (int i = 0; i < LineGameManager.instance.GetUser().activeTreasures.Length; i++)
                        {
                            if (LineGameManager.instance.GetUser().activeTreasures[i] != null && string.Equals(t.treasureId, LineGameManager.instance.GetUser().activeTreasures[i].treasureId))
                            {
                                treasureInUse.SetActive(true);
                                break;
                            }
                        }                        
                    }                    
                }
                else
                {
                    treasureLevel.SetActive(false);
                    treasureLock.gameObject.SetActive(true);
                    // A treasure the user does not hold is drawn at a quarter of full opacity,
                    // under the lock.
                    treasureIcon.alpha = 0.25f;
                }


                treasureName.text = TreasureInspector.instance.GetTreasureNameString(treasure.id, true);
                treasureIcon.mainTexture = TreasureInspector.instance.GetTextureLarge(treasure.id);

                // The grade is appended to "star_s_0", so grade 3 becomes "star_s_03".
                treasureGrade.spriteName = "star_s_0" + treasure.grade;
                treasureGrade.MakePixelPerfect();
            }
            else
            {
                // The empty slot hides the whole info group, which also covers the level, lock and
                // in-use markers.
                treasureInfo.SetActive(false);
                treasureEmpty.SetActive(true);
            }
        }
    }
}
