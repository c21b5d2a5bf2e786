/*
 * Shows one treasure in a treasure book list. UpdateItem stores the given Treasure and calls Init,
 * which finds the child objects once and hides every state marker. It then either shows a
 * placeholder for the "COMING_SOON" id, or fills name, grade and icon with level, lock and in-use
 * state from TreasureInspector and the current user. GetTreasure returns whatever was last passed
 * in.
 */
using System;
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;

public class TreasureBookItem : MonoBehaviour
{
    private Treasure treasure;

    GameObject treasureInfo;
    UILabel treasureName;
    GameObject treasureLevel;
    UILabel treasureLevelLabel;
    UISprite treasureGrade;
    UITexture treasureIcon;
    GameObject treasureLock;
    GameObject treasureInUse;
    GameObject treasureEmpty;

    /// <summary>
    /// Child references are looked up only while still null, so repeated UpdateItem calls reuse
    /// them. Each call hides the level, lock, in-use and empty markers so no state remains from the
    /// previous treasure. The prefab must contain these paths, or Find returns null and the member
    /// access throws.
    /// </summary>
    void Init()
    {
        Transform trans = transform;

        if (treasureInfo == null)
        {
            treasureInfo = trans.Find("TreasureInfo").gameObject;
        }
        if (treasureName == null)
        {
            treasureName = trans.Find("TreasureInfo/Name").GetComponent<UILabel>();
        }
        if (treasureLevel == null)
        {
            treasureLevel = trans.Find("TreasureInfo/Level").gameObject;
        }
        if (treasureLevelLabel == null)
        {
            treasureLevelLabel = trans.Find("TreasureInfo/Level/Label").GetComponent<UILabel>();
        }
        if (treasureGrade == null)
        {
            treasureGrade = trans.Find("TreasureInfo/Grade").GetComponent<UISprite>();
        }
        if (treasureIcon == null)
        {
            treasureIcon = trans.Find("TreasureInfo/Icon").GetComponent<UITexture>();
        }
        if (treasureLock == null)
        {
            treasureLock = trans.Find("TreasureInfo/Lock").gameObject;
        }
        if (treasureInUse == null)
        {
            treasureInUse = trans.Find("TreasureInfo/InUse").gameObject;
        }
        if (treasureEmpty == null)
        {
            treasureEmpty = trans.Find("Empty").gameObject;
        }

        treasureLevel.SetActive(false);
        treasureLock.SetActive(false);
        treasureInUse.SetActive(false);
        treasureEmpty.SetActive(false);
    }

    public void UpdateItem(Treasure treasureData)
    {
        treasure = treasureData;

        Init();

        if (string.Equals(treasure.id, "COMING_SOON") == false)
        {
            treasureInfo.SetActive(true);
            treasureEmpty.SetActive(false);
            treasureInUse.SetActive(false);

            UserTreasure userTreasure = TreasureInspector.instance.GetMyTreasure(treasure.id);

            // A treasure counts as owned when a user treasure exists with a level above 0: the
            // level label shows and the icon has full alpha. Otherwise the lock shows and the icon
            // is dimmed to 0.2.
            if (userTreasure != null && userTreasure.level > 0)
            {
                treasureLevel.SetActive(true);
                treasureLock.gameObject.SetActive(false);

                treasureLevelLabel.text = string.Format("Lv.{0}", userTreasure.level);

                treasureIcon.alpha = 1.0f;

                if (LineGameManager.instance.GetUser().activeTreasures != null)
                {
                    // The treasure is marked in use when any non-null active treasure slot has the
                    // same treasureId; the search stops at the first match.
                    for (int i = 0; i < LineGameManager.instance.GetUser().activeTreasures.Length; i++)
                    {
                        if (LineGameManager.instance.GetUser().activeTreasures[i] != null && string.Equals(userTreasure.treasureId, LineGameManager.instance.GetUser().activeTreasures[i].treasureId) == true)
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

                treasureIcon.alpha = 0.2f;
            }
            
            treasureName.text = TreasureInspector.instance.GetTreasureNameString(treasure.id, true);

            treasureIcon.mainTexture = TreasureInspector.instance.GetTextureLarge(treasure.id);
            // Grade 3 gives "star_s_03"; MakePixelPerfect then sizes the widget to that sprite.
            treasureGrade.spriteName = "star_s_0" + treasure.grade;
            treasureGrade.MakePixelPerfect();
        }
        else
        {
            // The "COMING_SOON" id hides the info block and shows only the empty placeholder.
            treasureInfo.SetActive(false);
            treasureEmpty.SetActive(true);
        }
    }

    /// <summary>
    /// Null until UpdateItem has been called.
    /// </summary>
    public Treasure GetTreasure()
    {
        return treasure;
    }
}
