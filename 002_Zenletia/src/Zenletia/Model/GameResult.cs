using System.Collections.Generic;

namespace Zenletia.Model
{
    /// <summary>
    /// ゲームの結果データを保持するクラス.
    /// </summary>
    public class GameResult
    {
        /// <summary>
        /// bool型 クリアしたかどうか.
        /// </summary>
        public bool cleared { get; set; }

        /// <summary>
        /// スコア.
        /// </summary>
        public int score { get; set; }

        /// <summary>
        /// クリア時にもらえるコイン.
        /// </summary>
        public int clearCoin { get; set; }

        /// <summary>
        /// クリアグレードに対してもらえるコイン.
        /// </summary>
        public int clearGradeCoin { get; set; }

        /// <summary>
        /// クリアグレード.
        /// </summary>
        public int clearGrade { get; set; }

        /// <summary>
        /// フレンドのスコアランキング.
        /// </summary>
        public List<Ranking> friendRankings { get; set; }

        /// <summary>
        /// ベストランキング.
        /// </summary>
        public Ranking bestRanking { get; set; }

        /// <summary>
        /// NEXTボタンが表示されるかどうか.
        /// </summary>
        public bool nextStageOpen { get; set; }

        /// <summary>
        /// すれちがい要素の取得.
        /// </summary>
        public GameFriend rankupTarget;

        /// <summary>
        /// すれちがい要素の取得.
        /// </summary>
        public GameFriend catchupTarget { get; set; }

        /// <summary>
        /// ベストランキングが更新が行われたかどうか.
        /// </summary>
        public bool becameTopRanker { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Zenletia.Model.GameResult"/> first clear.
        /// </summary>
        /// <value><c>true</c> if first clear; otherwise, <c>false</c>.</value>
        public bool firstClear { get; set; }

        /// <summary>
        /// マスターギフト.
        /// </summary>
        /// <value>The master gift.</value>
        public Goods masterGift { get; set; }

        /// <summary>
        /// 特別な報酬.
        /// 動物が出てくるなど、このステージに来たことで特別に貰えるものがあり、それが1回だけ貰えるものを指す.
        /// </summary>
        /// <value>The special gift.</value>
        public StageSpecialGift specialGift;

        /// <summary>
        /// 特別な報酬分の表示文章.
        /// </summary>
        /// <value>The coupon popup message.</value>
        public string couponPopupMessage;

        /// <summary>
        /// 宝箱開封で恐竜の力ゲーム用ポイント取得から変更.
        /// クリアに寄与した友達のフレンドペット数の結果を含む.
        /// </summary>
        public TreasurePieceResult treasurePieceResult;

        /// <summary>
        /// 宝箱報酬.
        /// </summary>
        public List<Goods> treasureRewards;

        /// <summary>
        /// 宝箱の結果からつくられるスコア.
        /// </summary>
        public int treasureScore;

        /// <summary>
        /// 宝箱の結果からつくられるコイン.
        /// </summary>
        public int treasureCoin;

        /// <summary>
        /// ステージクリア時のイベント報酬.
        /// </summary>
        /// <value>The stage clear event reward.</value>
        public StageSpecialGift stageClearEventReward;

        /// <summary>
        /// フレンドボーナスで獲得したコイン.
        /// </summary>
        /// <value>The friend coin.</value>
        public int friendCoin;

        /// <summary>
        /// フレンドボーナスで獲得したスコア.
        /// </summary>
        public int friendScore;

        /// <summary>
        /// マッチモードのプレイで比較に用いるクリアグレード（あいこによるコインボーナスを考慮する際に用いる）.
        /// </summary>
        public int oldClearGrade;

        /// <summary>
        /// ボーナスファクター（特定のキャラによって、スパークでもらえる報酬に特定のキャラの友達数分のボーナスが付く.
        /// </summary>
        /// <value>The bonus factor.</value>
        public double bonusFactor;

        /// <summary>
        /// スパークによるコインのボーナスを付与した後の、明るい側のポーチに入っているコインの個数.
        /// </summary>
        public int brightPouchCoin;

        /// <summary>
        /// スパークによるコインのボーナスを付与した後の、普通のポーチに入っているコインの個数.
        /// </summary>
        public int normalPouchCoin;

        /// <summary>
        /// パズル選択イベント.
        /// </summary>
        /// <value>The puzzle event result.</value>
        public PuzzleEventResult puzzleEventResult;

        /// <summary>
        /// ステージ報酬.
        /// </summary>
        /// <value>The stage arrive reward.</value>
        public StageReward stageArriveReward { get; set; }

        /// <summary>
        /// ゲート解放の条件を満たしているかどうか.
        /// </summary>
        /// <value><c>true</c> if gate open available; otherwise, <c>false</c>.</value>
        public bool gateOpenAvailable { get; set; }

        /// <summary>
        /// 仲間シェア報酬のコイン.
        /// </summary>
        /// <value>The companion share reward coin.</value>
        public int companionShareRewardCoin { get; set; }

        /// <summary>
        /// ランクアップシェア報酬のコイン.
        /// </summary>
        /// <value>The rankup share reward coin.</value>
        public int rankupShareRewardCoin { get; set; }

        /// <summary>
        /// トップランクシェア報酬のダイヤ.
        /// </summary>
        /// <value>The top rank share reward coin.</value>
        public int topRankShareRewardDiamond { get; set; }

        /// <summary>
        /// 宝箱報酬ではない特別報酬の商品IDを収めている.
        /// </summary>
        public Dictionary<string, List<Product>> itemProducts { get; set; }

        /// <summary>
        /// 特別報酬の商品. 報酬に商品IIDが指定されている特別報酬の判別している.
        /// </summary>
        /// <value>The special sales.</value>
        public List<LimitedSale> specialSales { get; set; }

        /// <summary>
        /// フォレストで初回クリアしたかどうか.
        /// </summary>
        /// <value><c>true</c> if quest world first cleared; otherwise, <c>false</c>.</value>
        public bool questWorldFirstCleared { get; set; }

        /// <summary>
        /// フォレストで受け取る報酬のタイプ.
        /// </summary>
        /// <value>The type of the quest world clear reward.</value>
        public QuestRewardType questWorldClearRewardType { get; set; }

        /// <summary>
        /// フォレストでもらえる報酬のアイテムのタイプ.
        /// </summary>
        /// <value>The type of the goods.</value>
        public GoodsType questWorldClearGoodsType { get; set; }

        /// <summary>
        /// フォレストでもらえる報酬の数.
        /// </summary>
        /// <value>The amount of the goods.</value>
        public int questWorldClearGoodsAmount { get; set; }

        /// <summary>
        /// The structured form of the quest world clear reward, alongside the flat type, goods and
        /// amount fields above.
        /// </summary>
        public QuestWorldClearReward questWorldClearReward;
    }
}
