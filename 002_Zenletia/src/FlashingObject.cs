/*
 * Flashes two groups of objects in turn. Group 1 is shown while group 2 is hidden, then they swap,
 * with delay seconds between swaps. The coroutine is started and stopped by name, and playOnAwake
 * also serves as its loop condition. StopFlash stops it and leaves group 2 off and group 1 on, or
 * off when offAll is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlashingObject : MonoBehaviour
{
    public bool playOnAwake;
    public List<GameObject> flashObjects_1;
    public List<GameObject> flashObjects_2;
    public float delay;

    private void Start()
    {
        if (this.playOnAwake)
        {
            // The coroutine is started by its string name so StopCoroutine("PlayFlash") can find
            // it.
            base.StartCoroutine("PlayFlash");
        }
    }

    public void StartFlash(float _delay)
    {
        this.delay = _delay;
        this.playOnAwake = true;
        // Each call starts another PlayFlash; one that is already running is not stopped first.
        base.StartCoroutine("PlayFlash");
    }

    public void StartFlash(List<GameObject> flashObjs_1, List<GameObject> flashObjs_2, float _delay)
    {
        this.flashObjects_1 = flashObjs_1;
        this.flashObjects_2 = flashObjs_2;
        this.StartFlash(_delay);
    }

    public void StopFlash(bool offAll = false)
    {
        base.StopCoroutine("PlayFlash");
        if (this.flashObjects_1 != null)
        {
            for (int i = 0; i < this.flashObjects_1.Count; i++)
            {
                this.flashObjects_1[i].SetActive(!offAll);
            }
        }
        if (this.flashObjects_2 != null)
        {
            for (int j = 0; j < this.flashObjects_2.Count; j++)
            {
                this.flashObjects_2[j].SetActive(false);
            }
        }
    }

    private IEnumerator PlayFlash()
    {
        // The loop waits, one frame at a time, until both lists are assigned.
        while (this.flashObjects_1 == null || this.flashObjects_2 == null)
        {
            yield return null;
        }
        bool swap = false;
        // Setting playOnAwake to false ends the loop after the current wait.
        while (this.playOnAwake)
        {
            if (this.flashObjects_1 != null)
            {
                for (int i = 0; i < this.flashObjects_1.Count; i++)
                {
                    this.flashObjects_1[i].SetActive(!swap);
                }
            }
            if (this.flashObjects_2 != null)
            {
                for (int j = 0; j < this.flashObjects_2.Count; j++)
                {
                    this.flashObjects_2[j].SetActive(swap);
                }
            }
            // Flipping swap makes the next pass show group 2 and hide group 1.
            swap = !swap;
            yield return new WaitForSeconds(this.delay);
        }
        yield break;
    }
}
