using UnityEngine;

namespace Zenletia.Model
{
    /// <summary>
    /// ゲーム開始時に返却されるデータを持つコンテナ.
    /// </summary>
    public class GameStartResult
    {
        /// <summary>
        /// Gets or sets the game key.
        /// </summary>
        /// <value>The game key.</value>
        public string gameKey
        {
            // The key issued by the server for this play. It is returned when the result is
            // reported.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Zenletia.Model.GameStartResult"/> time block enable.
        /// </summary>
        /// <value><c>true</c> if time block enable; otherwise, <c>false</c>.</value>
        public bool timeBlockEnable
        {
            // Whether time blocks appear in this stage.
            get;
            set;
        }

        /// <summary>
        /// 宝箱の種類.
        /// </summary>
        /// <value>宝箱の種類</value>
        public TreasureBoxType treasureBoxType;

        /// <summary>
        /// 難易度補正による黒化消去量.
        /// </summary>
        /// <value>黒ブロック消去数補正</value>
        public int difficultyRemovableBlocks = 0;

        /// <summary>
        /// あと1組で黒ブロックを消せる場合、マスター先生が手伝ってくれる時の消せる組数.
        /// </summary>
        /// <value>黒化回避の場合に、先生の組数が確保されている数</value>
        public int masterNpcRemovablePairs = 0;

        /// <summary>
        /// The puzzle index. (APP-1448 の対応により、サーバとクライアントのパズルの出題ステージの番号が一致しない、その差異を吸収するための値)
        /// </summary>
        /// <value>The index of the puzzle.</value>
        public int puzzleIndex = -1;

        /// <summary>
        /// Whether this <see cref="Zenletia.Model.GameStartResult"/> used easy item.
        /// </summary>
        /// <value><c>true</c> if used easy item; otherwise, <c>false</c>.</value>
        public bool usedEasyItem;

        /// <summary>
        /// Whether this <see cref="Zenletia.Model.GameStartResult"/> used plus 3 sec item.
        /// </summary>
        /// <value><c>true</c> if used plus 3 sec item; otherwise, <c>false</c>.</value>
        public bool usedPlus3SecItem;

        /// <summary>
        /// Whether this <see cref="Zenletia.Model.GameStartResult"/> used lightning item.
        /// </summary>
        /// <value><c>true</c> if used lightning item; otherwise, <c>false</c>.</value>
        public bool usedLightningItem;

        /// <summary>
        /// ヒントが自動でつくかどうか.
        /// </summary>
        /// <value><c>true</c> if used auto hint item; otherwise, <c>false</c>.</value>
        public bool usedAutoHintItem;

        /// <summary>
        /// パズルの種類.
        /// </summary>
        /// <value>The type of the puzzle.</value>
        public PuzzleType puzzleType;

        /// <summary>
        /// ゲームスタートでランダムに貰える金平糖があるどうか.
        /// </summary>
        /// <value><c>true</c> if gain random box star; otherwise, <c>false</c>.</value>
        public bool gainRandomBoxStar;

        /// <summary>
        /// パズル選択イベント.
        /// </summary>
        /// <value>The puzzle event result.</value>
        public PuzzleEventResult puzzleEventResult;
    }
}
