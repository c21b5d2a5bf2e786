/*
 * Fills one skill row, either as a normal skill with its icon and a formatted point value or as
 * the product skill. When an ExploreFriend is given, the product skill's text is replaced by a
 * progress bar and countdown. The countdown coroutine advances exploreInfo.remainTime by 1000 ms
 * each second, treating remainTime as a negative count of remaining milliseconds that rises toward
 * zero.
 */
using Zenletia.Model;
using System;
using Zenletia.Support;
using System.Collections;
using UnityEngine;

namespace Zenletia.World
{
    public class FriendSkillInfo : MonoBehaviour
    {
        UISprite icon;
        UILabel desc;
        GameObject progressObj;
        UISprite progressBox;
        UISprite progressBar;
        UILabel progressTimer;
        ExploreFriend exploreInfo;
        Coroutine infoTimerRoutine;

        /// <summary>
        /// Width of the full progress bar in UI units; the bar width is scaled from this value.
        /// </summary>
        readonly double progressBarWidth = 188;

        void Awake()
        {
            this.icon = transform.Find("Icon").GetComponent<UISprite>();
            this.desc = transform.Find("Desc").GetComponent<UILabel>();
            this.progressObj = transform.Find("Progress").gameObject;
            this.progressBox = progressObj.transform.Find("Box").GetComponent<UISprite>();
            this.progressBar = progressObj.transform.Find("Bar").GetComponent<UISprite>();
            this.progressTimer = progressObj.transform.Find("RemainTime").GetComponent<UILabel>();
        }

        public void InitNormalSkill(string friendId, int index, PetSkill skillInfo, int level = -1)
        {
            gameObject.SetActive(true);
            var skillStr = I2.Loc.ScriptLocalization.Get(skillInfo.description);
            // If the localized string is empty, the row stays active but keeps its earlier text
            // and icon.
            if (skillStr != string.Empty)
            {
                double point = 0;
                // A positive level takes the point value for that level; otherwise the base skill
                // point is used.
                if (level > 0)
                {
                    point = PetInspector.instance.GetActivePetSkillPoint(friendId, index, level);
                }
                else
                {
                    point = PetInspector.instance.GetPetSkillPoint(friendId, index, false);
                }
                // The point value fills the placeholder in the localized description.
                this.desc.text = string.Format(skillStr, point);
                this.icon.spriteName = PetInspector.instance.GetNormalSkillIconName(skillInfo.skillType);
            }
        }

        public void InitProductSkill(string friendId, ExploreFriend exploreInfo = null)
        {
            this.exploreInfo = exploreInfo;
            string str = PetInspector.instance.GetPetProductSkillStr(friendId);
            // The row is hidden whenever the pet has no product skill string.
            gameObject.SetActive(str != string.Empty);
            if (str != string.Empty)
            {
                this.desc.text = str;
                this.icon.spriteName = PetInspector.instance.GetNormalSkillIconName(FRIEND_SKILL_TYPE.NONE);
                bool isExploring = exploreInfo != null;
                desc.gameObject.SetActive(!isExploring);
                progressObj.SetActive(isExploring);

                if (isExploring)
                {
                    this.progressBox.spriteName = GetIconSpriteName(exploreInfo.friendSlot);
                    this.progressBox.MakePixelPerfect();
                    // Stops any earlier countdown, so repeated calls never run two timers that
                    // both advance remainTime.
                    if (infoTimerRoutine != null)
                    {
                        StopCoroutine(infoTimerRoutine);
                    }
                    infoTimerRoutine = StartCoroutine(PlayInfoTimer());
                }
            }
        }

        private void UpdateExploreProgress()
        {
            // Example: productHour 8 gives 28,800,000 ms. With remainTime -7,200,000, two hours
            // remain, the bar is 188 / 28,800,000 × 21,600,000 = 141 wide, and the label reads
            // "02:00:00". Days are folded into hours, so 30 hours left shows "30:00:00".
            long exploringTimeMilli = (long)exploreInfo.productHour * 60 * 60 * 1000;
            long remainTimeMilli = -exploreInfo.remainTime;
            double curBarWidth = progressBarWidth / exploringTimeMilli * (exploringTimeMilli - remainTimeMilli);
            progressBar.width = (int)curBarWidth;
            TimeSpan ts = TimeSpan.FromMilliseconds(remainTimeMilli);
            progressTimer.text = string.Format("{0:00}:{1:00}:{2:00}", ts.Days * 24 + ts.Hours, ts.Minutes, ts.Seconds);
        }

        private IEnumerator PlayInfoTimer()
        {
            // Adds a second before updating, so the first display already shows one second less.
            // The loop ends once remainTime reaches zero or exploreInfo is null, then the done
            // text replaces the timer.
            while (exploreInfo != null && exploreInfo.remainTime < 0)
            {
                exploreInfo.remainTime += 1 * 1000;
                UpdateExploreProgress();
                yield return new WaitForSeconds(1f);
            }
            progressTimer.text = I2.Loc.ScriptLocalization.Get("Text.FriendInfo.ExploreDone");
            yield return null;
        }

        private string GetIconSpriteName(string slot)
        {
            // Compares the slot string with the enum names; any unrecognised slot falls back to
            // the bronze box.
            if (slot == FriendSlot.EXPLORE_BRONZE.ToString()) return "character_equip_box_bronze_m";
            if (slot == FriendSlot.EXPLORE_SILVER.ToString()) return "character_equip_box_silver_m";
            if (slot == FriendSlot.EXPLORE_GOLD.ToString()) return "character_equip_box_gold_m";
            return "character_equip_box_bronze_m";
        }
    }
}
