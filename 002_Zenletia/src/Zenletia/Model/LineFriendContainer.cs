/*
 * A LineUser list with start, count and total integers, and no behavior of its own.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenletiaSDK.Extensions;

namespace Zenletia.Model
{
    public class LineFriendContainer
    {
        public int start { get; set; }

        public int count { get; set; }

        public int total { get; set; }

        public List<LineUser> lineFriends { get; set; }
    }
}
