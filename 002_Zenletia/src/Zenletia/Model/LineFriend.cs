using UnityEngine;

namespace Zenletia.Model
{
    /// <summary>
    /// Line SDK から取得した友だちの情報を持つ.
    /// </summary>
    public class LineFriend
    {
        /// <summary>
        /// プロフィールを表示するかどうか.
        /// </summary>
        public bool showProfile;

        /// <summary>
        /// MODEL MIDから取得した情報.
        /// </summary>
        /// mid Line友だちのID.
        public string mid { get; set; }

        /// <summary>
        /// ハンドルネーム.
        /// </summary>
        public string displayName { get; set; }

        /// <summary>
        /// プロフィール画像のURI.
        /// </summary>
        public string pictureUrl { get; set; }

        /// <summary>
        /// ステータスメッセージ.
        /// </summary>
        public string statusMessage { get; set; }
    }
}
