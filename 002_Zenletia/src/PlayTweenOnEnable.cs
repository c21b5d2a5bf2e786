/*
 * Replays every UITweener on this object and its children, including inactive ones, collected once
 * in Awake. When playTweenOnEnable is set, tweens restart from the beginning on each enable, and,
 * when playTweenOnEvent is set, also whenever a sibling OnChangeLabelEvent fires. Setting
 * playTweenOnFirst false skips only the first enable, because OnEnable sets it back to true.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayTweenOnEnable : MonoBehaviour
{
    public bool playTweenOnEnable = true;
    public bool playTweenOnEvent;
    public bool playTweenOnFirst = true;

    private List<UITweener> tweeners = new List<UITweener>();

    private void Awake()
    {
        _getTweeners();

        if (playTweenOnEvent)
        {
            var ce = GetComponent<OnChangeLabelEvent>();
            if (ce)
            {
                EventDelegate.Set(ce.onChanged, PlayTweeners);
            }
        }
    }

    
    private void OnEnable()
    {
        if (!playTweenOnEnable)
        {
            return;
        }

        if (playTweenOnFirst)
        {
            PlayTweeners();
        }
        playTweenOnFirst = true;
    }

    public void PlayTweeners()
    {
        tweeners.ForEach(t =>
        {
            t.ResetToBeginning();
            t.Play(true);
        });
    }

    public void PlayReverseTweeners()
    {
        tweeners.ForEach(t => t.PlayReverse());
    }

    private void _getTweeners()
    {
        tweeners.Clear();

        foreach (var t in transform.GetComponentsInChildren<UITweener>(true))
        {
            tweeners.Add(t);
        }
    }
}
