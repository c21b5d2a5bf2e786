/*
 * Controls a stage marker in one of three states: boss (cleared or open), a special gift icon, or
 * a star-event button. Awake finds the children by path. Each Init method then turns on its own
 * state's objects and hides the rest, so they must run after Awake. InitSpecial stores the world
 * number before ActivateSpecialGift reads it to set the icon's depth.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
    public class StageSpecialGiftItem : MonoBehaviour
    {
        private GameObject bossObjCleared = null;
        private GameObject bossObjOpen = null;
        private GameObject specialObj = null;
        private UISprite specialGiftIcon = null;
        private GameObject starEventObj = null;
        private Model.StageSpecialGift stageSpecialGift;
        private int worldNum = 0;

        /// <summary>
        /// The prefab must have children at Boss/cleared, Boss/open, Special, Special/Icon and
        /// Event. If any is missing, Awake throws.
        /// </summary>
        void Awake()
        {
            // Boss
            bossObjCleared = transform.Find("Boss/cleared").gameObject;
            bossObjOpen = transform.Find("Boss/open").gameObject;

            // Normal
            specialObj = transform.Find("Special").gameObject;
            specialGiftIcon = transform.Find("Special/Icon").GetComponent<UISprite>();


            starEventObj = this.transform.Find("Event").gameObject;
        }

        public void InitBoss(bool cleared)
        {
            bossObjCleared.SetActive(cleared);
            bossObjOpen.SetActive(!cleared);

            specialObj.SetActive(false);
            this.starEventObj.SetActive(false);
        }

        public void InitSpecial(Model.StageSpecialGift stageSpecialGift, STAGE_OPEN_TYPE stageOpenType, int worldNum = 0)
        {
            this.stageSpecialGift = stageSpecialGift;
            this.worldNum = worldNum;

            // worldNum is assigned before this call because ActivateSpecialGift uses it to choose
            // the icon depth.
            ActivateSpecialGift(this.stageSpecialGift);

            //이벤트 스테이지 추가
            bossObjCleared.SetActive(false);
            bossObjOpen.SetActive(false);

            specialObj.SetActive(true);
            this.starEventObj.SetActive(false);
        }

        /// <summary>
        /// The Unity object check skips the call when the event object is missing or destroyed.
        /// </summary>
        public void SetActiveStarEvent(bool active)
        {
            if(starEventObj)
            {
                this.starEventObj.SetActive(active);
            }
        }

        /// <summary>스타 이벤트 초기화.
        /// </summary>
        public void InitStarEvent(GameObject parent)
        {
            // Hides the boss and gift states, shows the event button, and sets parent as the
            // target of the button's click message.
            this.bossObjCleared.SetActive(false);
            this.bossObjOpen.SetActive(false);
            this.specialObj.SetActive(false);
            this.starEventObj.SetActive(true);
            this.starEventObj.GetComponent<UIButtonMessage>().target = parent;
        }

        /// <summary>
        /// Sets the icon from the gift's goods type at 0.4 scale. The depth is 411 when worldNum
        /// equals the user's active world and 206 otherwise, so with the default worldNum of 0 it
        /// is 411 only if the active world is 0.
        /// </summary>
        public void ActivateSpecialGift(StageSpecialGift specialGift)
        {
            specialGiftIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(specialGift.goodsType);
            specialGiftIcon.MakePixelPerfect();
            specialGiftIcon.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);

            // 스타이벤트가 다른 스테이지 선물상자보다 아래에 있으므로 뎁스를 맞추느 작업입니다
            if(worldNum == LineGameManager.instance.GetUser().activeWorld)
                specialGiftIcon.depth = 411;
            else
                specialGiftIcon.depth = 206;
        }
    }

}
