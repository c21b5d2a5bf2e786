/*
 * Same stage, goods type and amount triple as StageReward, but held as plain fields.
 */
using Zenletia.Model;

namespace Zenletia.Model
{
    public class StageSpecialGift
    {
        public GoodsType goodsType;
        public int amount;
        public int stageNum;
    }
}
