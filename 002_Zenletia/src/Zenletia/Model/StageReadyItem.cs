/*
 * Display data for a stage-ready item: atlas, icon and frame sprite names, title texts,
 * per-language X positions and spacing, plus limit and openStage values.
 */
using Zenletia.Model;

namespace Zenletia.Model {
	public class StageReadyItem {

		/// <summary>
		/// A plain int here, whereas StageReward and StageSpecialGift use the GoodsType enum.
		/// </summary>
		public int goodsType { get; set; }
		public string atlasName { get; set; }
		public string smallIcon { get; set; }
		public string largeIcon { get; set; }
		public string itemTypeKey;
		public string title { get; set; }
		public string titleAtlasLocalizationKey;
		public string frame { get; set; }
		public int englishPositionX { get; set; }
		public int japanPositionX { get; set; }
		public int chinesePositionX { get; set; }
		public int japanSpacingX { get; set; }
		public string descIconAtlasName;
		public string descIconSpriteName;
		public int limit { get; set; }
		public int openStage { get; set; }
	}
}
