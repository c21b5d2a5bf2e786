/*
 * Pairs a stage number with a goods type and amount.
 */
using Zenletia.Model;

namespace Zenletia.Model {
	public class StageReward {

        public StageReward() {
        }

		public int stageNum { get; set; }
		public GoodsType goodsType { get; set; }
		public int amount { get; set; }
	}
}
