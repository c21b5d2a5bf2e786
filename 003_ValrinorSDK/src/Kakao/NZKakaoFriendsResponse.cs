/*
 * Turns the answer dictionary into typed friend entries once, in the constructor.
 */
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK.Kakao
{
    /// <summary>
    /// A page of a friend list: the answer's "friendInfos" array.
    /// </summary>
    public sealed class NZKakaoFriendsResponse : NZObject<string, object>
    {
        internal NZKakaoFriendsResponse(Dictionary<string, object> dic) : base(dic)
        {
            this.friendInfos = new List<NZKakaoFriendInfo>();
            // A missing or null array leaves friendInfos empty, never null. Each entry is cast to
            // a dictionary, so an entry of another type throws.
            var infos = this.GetValueOrDefault<string, List<object>>("friendInfos", null);
            if (infos != null)
                foreach (var info in infos)
                    this.friendInfos.Add(new NZKakaoFriendInfo((Dictionary<string, object>)info));
        }

        public List<NZKakaoFriendInfo> friendInfos { get; private set; }
    }
}
