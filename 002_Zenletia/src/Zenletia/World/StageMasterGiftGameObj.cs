/*
 * Toggles a gift list balloon on a stage object. The first OnClickRabbit fades the small gift
 * balloon, shows and scales up the full list, plays a click sound and schedules HideAllGifts after
 * 2 seconds. A second click before then cancels that timer and hides at once.
 */
using UnityEngine;

using Zenletia.Support;

namespace Zenletia.World
{
    // 별사탕 선물 유저선물 스테이지 오브젝트에 붙임 
    public class StageMasterGiftGameObj : MonoBehaviour
    {
        public UISprite giftBalloon;
        public GameObject AllGiftListBalloon;

        private int currentFrame;
        private float currentTime;
        private int stageNum;
        private bool isShowingAllGift = false;
        
        private void Awake()
        {
        }
        
        public void SetGiftBallonDepth(int depth)
        {
            giftBalloon.depth = depth;
        }
        
        void Start()
        {
            currentFrame = 0;
        }

        void Update()
        {
        }
        
        void OnClickRabbit()
        {
            if(!isShowingAllGift)
            {
                isShowingAllGift = true;
                //balloon
                giftBalloon.gameObject.GetComponent<TweenAlpha> ().PlayForward ();
                AllGiftListBalloon.SetActive(true);
                AllGiftListBalloon.GetComponent<TweenScale> ().PlayForward ();
                AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_select_button");
                // Invoke and CancelInvoke find the method by its name string, so renaming
                // HideAllGifts breaks both.
                Invoke ("HideAllGifts", 2f);
            }
            else
            {
                CancelInvoke ("HideAllGifts");
                HideAllGifts();
            }
        }
        
        void HideAllGifts()
        {
            giftBalloon.gameObject.GetComponent<TweenAlpha> ().PlayReverse ();
            // The list object stays active; the reversed TweenScale shrinks it back.
            AllGiftListBalloon.SetActive(true);
            AllGiftListBalloon.GetComponent<TweenScale> ().PlayReverse ();
            isShowingAllGift = false;
        }
    }
}
