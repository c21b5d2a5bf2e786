/*
 * Plays the reward box sequence for a quest reward. ShowBox activates the object and stores the
 * reward type, goods type and amount. It then picks closed and open box sprites by box tier, fills
 * reward item icons from the random goods, sets the result icon from the ItemJson data, and plays
 * "appear". ChangeResultItemName builds the result text from the stored goods type and amount, so
 * it depends on ShowBox having run first. OnClickBox disables the box collider and plays "pop", so
 * the box opens once per show. OnPlaySound maps sound numbers to clips, and Close hides the clear
 * object.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Quest
{
    public class RewardBoxAnimation : MonoBehaviour
    {
        public UISprite resultItemSprite;
        public UILabel resultItemName;
        public GameObject box;
        public GameObject clear;
        public UISprite[] rewardItem;

        private UISprite closeBoxSprite;
        private UISprite openBoxSprite;
        private Animator animator;
        private JsonData itemJsonData;
        private QuestRewardType rewardType;
        private GoodsType goodsType;
        /// <summary>
        /// Defaults to 1 until ShowBox stores the real amount.
        /// </summary>
        private int goodsAmount = 1;

        // Use this for initialization
        public void ShowBox(QuestRewardType resultRewardType, GoodsType resultGoodsType, int resultGoodsAmount, RandomGoods randomGoods)
        {
            gameObject.SetActive(true);

            animator = gameObject.GetComponent<Animator>();
            rewardType = resultRewardType;
            goodsType = resultGoodsType;
            goodsAmount = resultGoodsAmount;
            // With no random goods, the list stays null and the reward item icons are left
            // unchanged.
            List<Goods> goodsList = null;
            if (randomGoods != null)
            {
                goodsList = randomGoods.goodsList;
            }

            // Box sprites are only changed when both the ClosedBox and OpendBox children exist.
            if (null != box.transform.FindChild("ClosedBox") && null != box.transform.FindChild("OpendBox"))
            {
                UISprite closedBoxSp = box.transform.FindChild("ClosedBox").GetComponent<UISprite>();
                UISprite openedBoxSp = box.transform.FindChild("OpendBox").GetComponent<UISprite>();
                if (rewardType == QuestRewardType.SILVER_BOX)
                {
                    closedBoxSp.spriteName = "quest_world_box_silver_1";
                    openedBoxSp.spriteName = "quest_world_box_silver_2";
                }
                else if (rewardType == QuestRewardType.BRONZE_BOX)
                {
                    closedBoxSp.spriteName = "quest_world_bronze_1";
                    openedBoxSp.spriteName = "quest_world_bronze_2";
                }
                else if (rewardType == QuestRewardType.GOLD_BOX)
                {
                    closedBoxSp.spriteName = "quest_world_box_gold_1";
                    openedBoxSp.spriteName = "quest_world_box_gold_2";
                }
                else
                {
                    // Any other reward type falls back to the bronze sprites.
                    closedBoxSp.spriteName = "quest_world_bronze_1";
                    openedBoxSp.spriteName = "quest_world_bronze_2";
                }
            }

            if (goodsList != null && rewardItem != null)
            {
                // Fills at most as many icons as there are slots: with 5 goods and 3 slots, only
                // the first 3 goods are shown.
                for (int i = 0; i < goodsList.Count; i++)
                {
                    if (i >= rewardItem.Length)
                    {
                        break;
                    }
                    rewardItem[i].spriteName = ZenleTiaUtils.GetGoodsNormalIconName(goodsList[i].goodsType);
                    rewardItem[i].MakePixelPerfect();
                }
            }


            // Json Data Load
            TextAsset textAsset = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<TextAsset>("Data", "ItemJson");

            if (null != textAsset && null != resultItemSprite)
            {
                itemJsonData = JsonMapper.ToObject(textAsset.text);
                // The entry is keyed by the goods type's enum name. The presence check leaves the
                // current sprite unchanged when no entry exists.
                if (((System.Collections.IDictionary)itemJsonData).Contains(goodsType.ToString()) && itemJsonData[goodsType.ToString()] != null)
                {
                    resultItemSprite.spriteName = (string)itemJsonData[goodsType.ToString()]["largeIcon"];
                    resultItemSprite.MakePixelPerfect();
                }
            }

            if (null != animator)
            {
                animator.Play("appear");
            }
        }

        public void ChangeResultItemName()
        {
            // The name key uses the numeric enum value of goodsType, so a goods type with value 7
            // reads "Text.Item.7.Name". This differs from the enum-name key used for the ItemJson
            // lookup.
            resultItemName.text = string.Format(I2.Loc.ScriptLocalization.Get("Text.RandomBox.Result.Description"), I2.Loc.ScriptLocalization.Get("Text.RandomBox.Got"),
                I2.Loc.ScriptLocalization.Get("Text.Item." + (int)goodsType + ".Name"), goodsAmount);
        }

        private void OnClickBox()
        {
            // The collider is disabled before "pop" plays, so further clicks can't restart the
            // animation.
            box.GetComponent<BoxCollider>().enabled = false;
            animator.Play("pop");
        }

        public void OnPlaySound(int soundNo)
        {
            // 1 plays the open sound, 2 the get-item sound and 3 the ready sound; any other number
            // plays nothing.
            switch (soundNo)
            {
                case 1:
                    AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("box_open", false);
                    break;

                case 2:
                    AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("box_getitem", false);
                    break;

                case 3:
                    AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("box_ready", false);
                    break;

                default:
                    break;
            }
        }

        private void Close()
        {
            clear.SetActive(false);
        }
    }
}
