/*
 * ScriptableObject asset that stores two strings hidden from the Inspector.
 */
using UnityEngine;

namespace Valvador
{
    public class ValvadorFriendsProperties : ScriptableObject
    {
        [HideInInspector]
        public string kakaoMid;
        [HideInInspector]
        public string kakaoToken;
    }
}
