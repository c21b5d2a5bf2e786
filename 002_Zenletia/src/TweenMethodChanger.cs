/*
 * On Awake, sets every UITweener on this GameObject to the chosen easing method.
 */
using UnityEngine;

public class TweenMethodChanger : MonoBehaviour
{
    public UITweener.Method method;

    private void Awake()
    {
        var tweens = GetComponents<UITweener>();

        foreach (var targetTween in tweens)
        {
            targetTween.method = method;
        }
    }
}
