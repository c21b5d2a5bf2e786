/*
 * Holds an AnimationCurve tagged with an index, so several curves can share one GameObject and be
 * fetched by that index.
 */
using UnityEngine;

public class AnimationCurveProperty : MonoBehaviour
{
    public int index;
    public AnimationCurve curve;

    /// <summary>
    /// AnimationCurveProerpty를 만들때 index가 중복이 안되도록 조심하자.
    /// </summary>
    public static AnimationCurveProperty GetAnimationCurve(GameObject go, int index)
    {
        AnimationCurveProperty[] arr = go.GetComponents<AnimationCurveProperty>();
        foreach (AnimationCurveProperty a in arr)
        {
            if (a != null && a.index == index)
            {
                return a;
            }
        }

        // Null when no component matches; with duplicate indices, the first one found wins.
        return null;
    }
}
