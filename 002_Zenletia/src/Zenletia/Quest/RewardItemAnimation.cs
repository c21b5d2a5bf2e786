/*
 * Shows a single reward item. ShowItem activates the object, parses ItemJson, and takes the icon
 * and localized description from the entry keyed by the reward type's name. It also writes the
 * amount. Close hides the clear object.
 */
using UnityEngine;
using LitJson;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Quest
{
    public class RewardItemAnimation : MonoBehaviour
    {
        public GameObject clear;

        // Use this for initialization
        public void ShowItem(QuestRewardType rewardType, GoodsType goodsType, int goodsAmount)
        {
            gameObject.SetActive(true);

            TextAsset textAsset = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<TextAsset>("Data", "ItemJson");

            // No null or key checks are made here, so the asset and an entry for rewardType must
            // exist.
            JsonData jsonData = JsonMapper.ToObject(textAsset.text);
            transform.FindChild("Icon").GetComponent<UISprite>().spriteName = (string)jsonData[rewardType.ToString()]["largeIcon"];
            transform.FindChild("Icon").GetComponent<UISprite>().MakePixelPerfect();
            transform.FindChild("Desc").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get((string)jsonData[rewardType.ToString()]["nameWithNewLine"]);
            // An amount of 5 is shown as "x5".
            transform.FindChild("Amount").GetComponent<UILabel>().text = "x" + goodsAmount.ToString();
        }

        private void Close()
        {
            clear.SetActive(false);
        }
    }
}
