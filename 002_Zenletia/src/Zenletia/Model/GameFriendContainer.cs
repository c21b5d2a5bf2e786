/*
 * A GameFriend list with start, count and total integers, and no behavior of its own.
 */
using UnityEngine;
using ZenletiaSDK.Extensions;
using System.Collections.Generic;
using Zenletia.Support;

namespace Zenletia.Model
{
    /// <summary>
    /// すれ違い要求を送信した友だちのデータ構造を保持するコンテナ.
    /// </summary>
    public class GameFriendContainer
    {
        public int start { get; set; }

        public int count { get; set; }

        public int total { get; set; }

        public List<GameFriend> gameFriends { get; set; }
    }
}
