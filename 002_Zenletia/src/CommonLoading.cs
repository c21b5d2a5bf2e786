/*
 * Animates four loading dots, lighting one at a time from a repeating countdown. Disabling it
 * turns the popup manager's full-cover dim off.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommonLoading : MonoBehaviour
{
    private readonly int DOT_COUNT = 4;
    private readonly float NEXT_DOT_DELAY = 0.085f;
    private readonly string SPRITE_NAME_ON = "loading_02";
    private readonly string SPRITE_NAME_OFF = "loading_01";

    private List<UISprite> dotSprites;

    private int currentDotIndex;

    private float playTimeMax
    {
        get
        {
            // (4 + 1) × 0.085 = 0.425 s per cycle: one slot per dot plus one dark slot.
            return (DOT_COUNT + 1) * NEXT_DOT_DELAY;
        }
    }

    private float _remainPlayTime;
    private float remainPlayTime
    {
        get
        {
            return _remainPlayTime;
        }
        set
        {
            _remainPlayTime = value;
            // A negative value wraps back to the full cycle, so the countdown repeats forever.
            if (_remainPlayTime < 0)
            {
                _remainPlayTime = playTimeMax;
            }
        }
    }

    void Start()
    {
        if (dotSprites == null)
        {
            dotSprites = new List<UISprite>();
            for (var i = 0; i < DOT_COUNT; ++i)
            {
                dotSprites.Add(transform.Find(string.Format("LoadingDotSprite{0}", i + 1)).GetComponent<UISprite>());
            }
        }
    }

    void Update()
    {
        // Waits until `Start` has found all four dot sprites.
        if (dotSprites != null && dotSprites.Count == DOT_COUNT)
        {
            remainPlayTime -= Time.deltaTime;

            // Example: at 0.40 s left, floor(4.7) = 4 gives index 0; at 0.05 s left, 4 - 0 = 4
            // matches no dot, so the last 0.085 s of each cycle is dark.
            currentDotIndex = DOT_COUNT - Mathf.FloorToInt(remainPlayTime / NEXT_DOT_DELAY);

            for (var i = 0; i < dotSprites.Count; ++i)
            {
                dotSprites[i].spriteName = (i == currentDotIndex) ? SPRITE_NAME_ON : SPRITE_NAME_OFF;
            }
        }
    }

    void OnEnable()
    {
        var scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName("Loading");
    }

    void OnDisable()
    {
        PopupManager.instance.SetFullCoverDim(false);
    }
}
