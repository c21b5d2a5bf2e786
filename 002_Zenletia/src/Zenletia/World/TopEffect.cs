/*
 * Plays a Spine effect in place of a goods icon for hearts, diamonds or coins. Init finds the
 * icon, its shadow and the Spine object, then schedules a twinkle after one second that repeats
 * every five seconds while the goods type is not NONE. PlayReceiveAnim plays the receive variant
 * with a sound. Each play sets isPlayAnim, hides the icon and shows the Spine object, and StopAnim
 * restores the icon after 0.7 seconds. A twinkle timer that fires while isPlayAnim is set does not
 * reschedule itself, so the repeat chain ends there.
 */
using Zenletia.Model;
using Spine.Unity;
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.World
{
    public class TopEffect : MonoBehaviour
    {
        private GameObject icon;
        private GameObject shadow;

        private SkeletonAnimation spine;
        private bool isPlayAnim;

        private GoodsType goodsType;

        public void Init(GoodsType goodsType)
        {
            this.goodsType = goodsType;
            icon = transform.Find("Icon").gameObject;
            shadow = transform.Find("IconShadow").gameObject;
            spine = transform.Find("spine").GetComponent<SkeletonAnimation>();
           
            Invoke("PlayTwinkleAnim", 1.0f);
        }
        
        private void PlayTwinkleAnim()
        {
            if (goodsType != GoodsType.NONE && !isPlayAnim)
            {
                PlayAnim(false);
                Invoke("PlayTwinkleAnim", 5.0f);
            }
        }

        public void PlayReceiveAnim()
        {
            PlayAnim(true);
        }
        
        /// <summary>
        /// true:받아야할 상태, false:받은후 상태
        /// </summary>
        /// <param name="isRecieve"></param>
        private void PlayAnim(bool isRecieve)
        {
            isPlayAnim = true;
            icon.SetActive(false);
            // The shadow stays visible during a twinkle and is hidden during a receive animation.
            shadow.SetActive(!isRecieve);
            spine.gameObject.SetActive(true);

            var soundName = string.Empty;
            var animName = string.Empty;
            switch (goodsType)
            {
                case GoodsType.HEART:
                    // Suffix "02" selects the receive animation and "01" selects the twinkle, for
                    // each goods type.
                    animName = "ui_btn_heart_0" + (isRecieve ? "2" : "1");
                    soundName = "se_world_heart";
                    break;
                case GoodsType.DIAMOND:
                    animName = "ui_btn_gem_0" + (isRecieve ? "2" : "1");
                    soundName = "se_world_jem";
                    break;

                case GoodsType.COIN:
                    animName = "ui_btn_con_0" + (isRecieve ? "2" : "1");
                    soundName = "se_world_con";
                    break;
            }

            // Only the coin receive animation plays at 0.7 speed. Every other case plays at normal
            // speed.
            spine.timeScale = isRecieve && goodsType == GoodsType.COIN ? 0.7f : 1.0f;
            spine.state.SetAnimation(0, animName, false);
            if (isRecieve)
            {
                // A sound plays only for receive animations, not for twinkles.
                AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound(soundName);
            }
            Invoke("StopAnim", 0.7f);
        }

        private void StopAnim()
        {
            isPlayAnim = false;
            icon.SetActive(true);
            shadow.SetActive(true);

            spine.gameObject.SetActive(false);
        }

        public void UpdateSortingLayer(string layerName)
        {
            // Changes only the Spine renderer's sorting layer, not the icon's or the shadow's.
            spine.GetComponent<MeshRenderer>().sortingLayerName = layerName;
        }
    }
}
