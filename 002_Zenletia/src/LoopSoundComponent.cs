/*
 * Plays a named sound clip on its own GameObject, looping it without end or a set number of times,
 * and can stop it after a set duration. The AudioSource is created on the first OnEnable, each
 * later enable restarts playback, and StopLoopSound halts both the counted loop and the source.
 */
using System.Collections;
using UnityEngine;

public class LoopSoundComponent : MonoBehaviour
{
    public string filename;
    public int loopCycle; 
    public float playTime;

    AudioSource audioSource;

    void Initialize()
    {
        audioSource = this.gameObject.AddComponent<AudioSource>();
        // A loopCycle of zero or less leaves looping to the AudioSource itself; a positive count
        // is handled by PlayLoop.
        audioSource.loop = loopCycle <= 0;
        audioSource.priority = 50;
        audioSource.pitch = 1.0f;
        audioSource.playOnAwake = false;
        audioSource.volume = 1.0f;
        audioSource.clip = AlwaysOnMonoBehaviour<SoundManager>.instance.GetClipByName(filename);
    }

    void OnEnable()
    {
        if (audioSource == null)
            Initialize();

        if (audioSource.clip != null)
        {
            if (loopCycle > 0)
                StartCoroutine("PlayLoop");
            else
                audioSource.Play();
        }

        if (playTime > 0f)
            StartCoroutine("StopTimer");
    }

    /// <summary>
    /// Restarts the clip once per cycle, waiting one clip length each time; e.g. loopCycle 3 with a
    /// 2-second clip starts at 0, 2 and 4 seconds.
    /// </summary>
    IEnumerator PlayLoop()
    {
        for (int i = 0; i < loopCycle; ++i)
        {
            audioSource.Play();
            yield return new WaitForSeconds(audioSource.clip.length);
        }        
    }

    IEnumerator StopTimer()
    {
        yield return new WaitForSeconds(playTime);
        StopLoopSound();
    }

    public void StopLoopSound()
    {
        StopCoroutine("PlayLoop");
        audioSource.Stop();
    }
}
