/*
 * Holds one friend's profile and score data. Only this class or subclasses can set it, except
 * nickname, id and profile URL, which the Change methods overwrite.
 */
using UnityEngine;

using Zenletia.Model;

public class SdkFriend {

    protected object info;

    public string nickname { get; protected set; }
    public string userid { get; protected set; }
    public string kakaoGameId { get; protected set; }
    public string uuid { get; protected set; }
    public string profileImageUrl { get; protected set; }
    public bool messageBlocked { get; protected set; }
    public bool supportedDevice { get; protected set; }
    
    public int rank { get; protected set; }
    public int bestScore { get; protected set; }
    public int seasonScore { get; protected set; }
    public int lastSeasonScore { get; protected set; }
    
    public byte[] publicData { get; protected set; }

    public void ChangeNickname(string name)
    {
        nickname = name;
    }

    public void ChangeID (string id)
    {
        userid = id;
    }

    public void ChangeProfileUrl (string url)
    {
        profileImageUrl = url;
    }

    /// <summary>
    /// Casts the stored object: a mismatched T throws InvalidCastException, and a null info with a
    /// value-type T throws NullReferenceException.
    /// </summary>
    public T GetInfo<T>()
    {
        return (T)info;
    }
}
