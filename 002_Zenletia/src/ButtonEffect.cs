/*
 * Plays a repeating highlight on a button. Each round, two twinkle objects play their tweens. The
 * shine sprite then steps through frames 1 to 9 at fps frames per second, and a third twinkle
 * plays last. Play starts a round, OnCompleteTween1 hands over from the twinkles to the frame
 * animation, and Update advances frames through the shared index, deltaTime and isPlaying fields.
 */
using UnityEngine;
using ZenleTia.Extensions;

public class ButtonEffect : MonoBehaviour
{
    public UISprite shine;
    public GameObject twinkle1, twinkle2, twinkle3;

    float fps = 28;
    float delay = 2.5f;
    float deltaTime;

    int index = 9;
    bool isPlaying;

    void Awake()
    {
        shine.gameObject.SetActive(false);
        twinkle1.SetActive(false);
        twinkle2.SetActive(false);
        twinkle3.SetActive(false);
    }

    void OnEnable()
    {
        StartShining();
    }

    public void StartShining()
    {
        // The first round starts 0.3 s after this call and repeats every delay (2.5 s) until
        // StopShining cancels it.
        InvokeRepeating("Play", 0.3f, delay);
    }

    public void StopShining()
    {
        CancelInvoke("Play");
    }

    void Play()
    {
        deltaTime = 0f;

        index = 1;

        twinkle3.SetActive(false);
        twinkle1.SetActive(true);
        twinkle1.ResetPlayTweeners(true);

        twinkle2.SetActive(true);
        twinkle2.ResetPlayTweeners(true);
    }

    void Update()
    {
        deltaTime += Time.deltaTime;

        if (isPlaying)
        {
            // Frame 1 is set in OnCompleteTween1, so frames 2 to 9 come from here. At 28 fps each
            // frame lasts about 0.036 s. Once frame 9 is shown, index becomes 10 and the round
            // ends.
            var targetTime = 1f / fps;
            if (deltaTime > targetTime)
            {
                deltaTime = 0f;

                shine.spriteName = string.Format("ef_scenebutton_right_{0}", index);

                if (++index > 9)
                {
                    isPlaying = false;
                    shine.gameObject.SetActive(false);

                    twinkle3.SetActive(true);
                    twinkle3.ResetPlayTweeners(true);
                }
            }
        }
    }

    public void OnCompleteTween1()
    {
        twinkle1.SetActive(false);
        twinkle2.SetActive(false);

        shine.spriteName = string.Format("ef_scenebutton_right_{0}", index++);
        shine.gameObject.SetActive(true);

        isPlaying = true;
    }

    public void OnCompleteTween3()
    {
        twinkle3.SetActive(false);
    }
}
