/*
 * Shows one goods item as an icon with an optional amount label. FromGoods instantiates the
 * DisplayGoods prefab from the "Ingame" asset bundle under a parent and then calls Initialize.
 * Initialize looks up the sprite for the goods type in a fixed table. It hides the whole object
 * when the goods are null or the type has no entry.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenletia.Model;

public class DisplayGoods : MonoBehaviour
{
    private class DisplayGoodsInfos
    {
        public GoodsType type;
        public string atlasName;
        public string spriteName;
        private float width;
        private float height;
    }

    UISprite itemSprite;
    UILabel amountLabel;

    /// <summary>
    /// Maps a goods type to its sprite name. Only SPADE and HEART are listed, so any other type
    /// makes Initialize hide the object.
    /// </summary>
    List<DisplayGoodsInfos> infos = new List<DisplayGoodsInfos>()
        {
            new DisplayGoodsInfos(){ type = GoodsType.SPADE, atlasName = "ItemAtlas", spriteName = "spd_s_s" },
            new DisplayGoodsInfos(){ type = GoodsType.HEART, atlasName = "ItemAtlas", spriteName = "heart_s_s" },
        };

    void GetObjReference()
    {
        itemSprite = transform.Find("Item").GetComponent<UISprite>();
        amountLabel = transform.Find("Count").GetComponent<UILabel>();
    }

    public void Initialize(Goods goods, bool displayAmount = true)
    {
        if (goods == null)
        {
            gameObject.SetActive(false);
            return;
        }

        // The Item and Count children are looked up on every Initialize, after the null check, so
        // null goods never need those children.
        GetObjReference();

        var goodsInfo = infos.Find((i) => { return i.type == goods.goodsType; });

        if (goodsInfo == null)
        {
            gameObject.SetActive(false);
            return;
        }

        amountLabel.gameObject.SetActive(displayAmount);
        amountLabel.text = goods.amount.ToString();

        itemSprite.spriteName = goodsInfo.spriteName;
        itemSprite.MakePixelPerfect();
    }

    public static DisplayGoods FromGoods(Goods goods, GameObject parent, bool displayAmount = true)
    {
        if (goods == null)
            return null;

        var asset = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>("Ingame", "DisplayGoods");
        var obj = NGUITools.AddChild(parent, asset);
        var script = obj.GetComponent<DisplayGoods>();

        script.Initialize(goods, displayAmount);

        return script;
    }
}
