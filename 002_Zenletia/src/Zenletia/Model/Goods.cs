/*
 * A goods type with an amount; FromStageReward builds a new Goods from a StageReward's goods type
 * and amount.
 */
namespace Zenletia.Model
{
    /// <summary>
    /// 商品.
    /// </summary>
    public class Goods
    {
        public GoodsType goodsType { get; set; }

        public int amount { get; set; }

        public static Goods FromStageReward(StageReward r)
        {
            return new Goods { goodsType = r.goodsType, amount = r.amount };
        }
    }
}
