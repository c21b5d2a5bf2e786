using UnityEngine;
using System.Collections.Generic;

namespace Zenletia.Model
{
    /// <summary>
    /// コンテナ.
    /// </summary>
    public class GateOpenConditions
    {
        /// <summary>
        /// ワールド番号.
        /// </summary>
        /// <value>The index of the world.</value>
        public int worldNum
        {
            // The world these conditions apply to.
            get;
            set;
        }

        /// <summary>
        /// ゲート解放条件.
        /// </summary>
        /// <value>The conditions.</value>
        public List<GateOpenCondition> conditions
        {
            // Each entry pairs a condition type code with the amount required.
            get;
            set;
        }

        /// <summary>
        /// 次のゲートが解放されるまでの残り時間. 単位：秒.
        /// </summary>
        /// <value>The delay seconds.</value>
        public int remainTime
        {
            // If this is zero or less, the time-based wait is over.
            get;
            set;
        }

        /// <summary>
        /// 最後に解放したワールド以降で獲得した星の数（★ゲートが解放されるたびに 0 に戻る.
        /// </summary>
        /// <value>The gathered star.</value>
        public int gatheredStar
        {
            // Resets to zero after each gate opens, so it only counts stars since the last opened
            // world.
            get;
            set;
        }

        /// <summary>
        /// 招待した数（改善ワールドからは使徒されない.
        /// </summary>
        /// <value>The invite count.</value>
        public int inviteCount
        {
            // Invite, heart send and heart request counts are not sent for newer worlds, so they
            // stay zero there.
            get;
            set;
        }

        /// <summary>
        /// ハートを贈った数（改善ワールドからは使徒されない.
        /// </summary>
        /// <value>The heart send count.</value>
        public int heartSendCount
        {
            get;
            set;
        }

        /// <summary>
        /// ハートをもらった数（改善ワールドからは使徒されない.
        /// </summary>
        /// <value>The heart receive count.</value>
        public int heartRequestCount
        {
            get;
            set;
        }
    }

    /// <summary>
    /// ゲート解放の達成条件.
    /// </summary>
    public class GateOpenCondition
    {
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public int type
        {
            // A condition code from the server, with meanings defined server-side.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the amount.
        /// </summary>
        /// <value>The amount.</value>
        public int amount
        {
            // The target count the player must reach for this condition.
            get;
            set;
        }
    }
}
