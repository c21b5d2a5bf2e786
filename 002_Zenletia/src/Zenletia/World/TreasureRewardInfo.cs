/*
 * Fills one slot of a treasure's reward list from one TreasureEffect. The slot shows a goods icon
 * when the effect has a goods type; otherwise it shows a friend model that its own camera renders
 * into a RenderTexture, which a UITexture displays. Rewards at or below the treasure's level are
 * stamped and drawn half transparent. The slot owns that RenderTexture and releases it when it is
 * replaced and on destroy.
 */
using UnityEngine;

using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
    public class TreasureRewardInfo : MonoBehaviour
    {
        #region Private Variable
        private UISprite itemIcon;            // 보상 아이콘
        private UIPanel spineTop;
        private UILabel level;                // 해당 보물 레벨
        private GameObject stamp;            // 사용 여부
        private GameObject friendObj;
        private Friend friend;
        private Camera friendRenderCamera;
        private UITexture friendRenderedTexture;
        private RenderTexture friendRenderTexture;
        #endregion

        void Awake()
        {
            itemIcon = transform.Find("Item").GetComponent<UISprite>();
            spineTop = transform.Find("SpineTop").GetComponent<UIPanel>();
            level = transform.Find("SpineTop/Level").GetComponent<UILabel>();
            stamp = transform.Find("SpineTop/Stamp").gameObject;
            friendObj = transform.Find("FriendObj").gameObject;
            friendRenderCamera = transform.Find("FriendObj/FriendRenderCamera").GetComponent<Camera>();
            friendRenderedTexture = transform.Find("FriendObj/FriendRenderTexture").GetComponent<UITexture>();
        }

        void OnDestroy()
        {
            ReleaseFriendRenderTexture();
        }

        /// <summary>
        /// Detaches the texture from the active render target and from the camera before releasing
        /// and destroying it, so neither keeps a reference to a destroyed texture. It returns at
        /// once when no texture exists, so repeated calls do nothing.
        /// </summary>
        private void ReleaseFriendRenderTexture()
        {
            if (friendRenderTexture == null)
            {
                return;
            }
            if (RenderTexture.active == friendRenderTexture)
            {
                RenderTexture.active = null;
            }
            if (friendRenderCamera != null && friendRenderCamera.targetTexture == friendRenderTexture)
            {
                friendRenderCamera.targetTexture = null;
            }
            friendRenderTexture.Release();
            Destroy(friendRenderTexture);
            friendRenderTexture = null;
        }

        public void Init(TreasureEffect effect, int treasureLevel)
        {
            if (effect == null)
            {
                return;
            }

            // A reward counts as used when its level is at or below the treasure level. With
            // treasure level 5, an effect at level 3 is stamped and drawn at 0.5 alpha, while one
            // at level 6 stays at full alpha.
            bool use = effect.level <= treasureLevel;

            level.text = effect.level.ToString();
            stamp.SetActive(use);

            bool isItem = (effect.goodsType != GoodsType.NONE);
            itemIcon.alpha = use ? 0.5f : 1;
            itemIcon.gameObject.SetActive(isItem);
            friendObj.SetActive(!isItem);

            if (isItem == true)
            {
                // Loads the goods atlas from the items bundle before the sprite name is set; the
                // icon is then shrunk to 38 percent.
                GameObject goodsItem = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.ITEMS, ZenleTiaUtils.GetGoodsAtlasName(effect.goodsType));
                itemIcon.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(effect.goodsType);
                itemIcon.MakePixelPerfect();
                itemIcon.transform.localScale = new Vector3(0.38f, 0.38f, 0);
            }
            else
            {
                // With no goods type and an empty friend id, the friend container stays active
                // with nothing created in it.
                if (!string.IsNullOrEmpty(effect.friendId))
                {
                    if (friend == null)
                    {
                        if (friendRenderCamera != null && friendRenderedTexture != null)
                        {
                            ReleaseFriendRenderTexture();
                            // A 128 by 128 texture with a 24-bit depth buffer receives the
                            // camera's render of the friend, and the UITexture displays it; any
                            // earlier texture is released first.
                            RenderTexture newRenderTexture = new RenderTexture(128, 128, 24);
                            friendRenderTexture = newRenderTexture;
                            RenderTexture.active = newRenderTexture;
                            friendRenderCamera.targetTexture = newRenderTexture;
                            friendRenderedTexture.mainTexture = newRenderTexture;
                        }

                        friend = Friend.Create(effect.friendId, friendObj);
                    }

                    if (friend != null)
                    {
                        // Fades the friend to match the icon rule and moves it onto the layer used
                        // for spine models mixed with NGUI.
                        friend.ChangePivotPoint(false);
                        friend.Scale = 0.4f;
                        friend.Alpha = use ? 0.5f : 1f;
                        NGUITools.SetChildLayer(friend.transform, Constant.SPINE_WITH_NGUI_LAYER);
                    }
                }
            }
        }
    }
}
