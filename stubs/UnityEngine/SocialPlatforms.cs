// Stand-in for the Unity engine (host): the UnityEngine.SocialPlatforms namespace (named by a using; nothing in it is called).
namespace UnityEngine.SocialPlatforms
{
}
