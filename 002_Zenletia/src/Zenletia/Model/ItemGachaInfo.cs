using UnityEngine;

namespace Zenletia.Model
{
    /// <summary>
    /// count can exceed what the player drew directly, because it includes internal draws.
    /// </summary>
    public class ItemGachaInfo
    {
        /// <summary>
        ///  ガチャを一日に何回引けるか指定したもの.
        /// </summary>
        /// <value>The total count.</value>
        public int totalCount;

        /// <summary>
        ///  ガチャを一日に引いた回数(すれちゃん内部ガチャを含む).
        /// </summary>
        /// <value>The count.</value>
        public int count;

        /// <summary>
        /// 無料ガチャ(1回目無料ガチャ)を使えるかどうか.
        /// </summary>
        /// <value><c>true</c> if free; otherwise, <c>false</c>.</value>
        public bool free;

        /// <summary>
        /// 次回無料ガチャが使用可能になるまで残り秒数.
        /// </summary>
        /// <value>The remain seconds.</value>
        public long remainSeconds;
    }
}
