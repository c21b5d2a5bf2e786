/*
 * Plays frame-by-frame clips on the object's UISprite. Each clip is an ordered list of sprite
 * names, each with its own delay. Awake picks the clip named defaultClipName, or the first clip if
 * that name is missing, and plays it if playOnAwake is set. Update counts down the current frame's
 * delay, then moves to the next frame. At the last frame it wraps for looping clips and stops for
 * the others. Play looks up a clip by name and restarts it from frame 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class CustomSpriteAnimation : MonoBehaviour
{
    private UISprite sprite;
    public List<SpriteAnimationData> clips;
    private SpriteAnimationData currentClip;
    private int currentClipIndex;
    private float nextFrameDelay;
    private bool play;
    private float playSpeed = 1f;
    private bool isLoop = true;
    public string defaultClipName;
    public bool playOnAwake;
    public bool useMakePixelPerfect = true;

    public string GetCurrentClipName()
    {
        return (this.currentClip != null) ? this.currentClip.clipName : string.Empty;
    }

    private void Awake()
    {
        this.currentClip = this.clips.Find((SpriteAnimationData m) => m.clipName == this.defaultClipName);
        if (this.currentClip == null && this.clips != null && this.clips.Count > 0)
        {
            this.currentClip = this.clips[0];
        }
        if (this.playOnAwake && this.currentClip != null)
        {
            this.Play(this.GetCurrentClipName());
        }
    }

    private void Update()
    {
        if (!this.play || this.currentClip == null)
        {
            return;
        }
        if (this.nextFrameDelay > 0f)
        {
            // The frame changes on the first Update after the delay reaches zero or below, so a
            // 0.1 s delay at 60 fps lasts about seven updates.
            this.nextFrameDelay -= Time.deltaTime * this.playSpeed;
            return;
        }
        // With three frames, the index steps 0, 1, 2. It then wraps to 0 or stops with frame 2
        // still shown.
        if (this.currentClipIndex + 1 < this.currentClip.playSprites.Count)
        {
            this.currentClipIndex++;
            this.RefreshFrame();
        }
        else if (this.isLoop)
        {
            this.currentClipIndex = 0;
            this.RefreshFrame();
        }
        else
        {
            this.play = false;
        }
    }

    /// <summary>
    /// This swaps the list only; the current clip stays until Play is called.
    /// </summary>
    public void SetAnimationData(List<SpriteAnimationData> datas)
    {
        this.clips = datas;
    }

    public void Play(string clipName)
    {
        if (this.clips == null)
        {
            return;
        }
        // If the name is not found, currentClip becomes null and Update does nothing until a later
        // Play succeeds.
        this.currentClip = this.clips.Find((SpriteAnimationData m) => m.clipName == clipName);
        if (this.currentClip != null && this.currentClip.playSprites != null && this.currentClip.playSprites.Count > 0)
        {
            this.ResetAndPlay();
        }
        else
        {
            Debug.LogWarning("Clip Data is wrong : " + clipName);
        }
    }

    public void Stop()
    {
        this.play = false;
    }

    public void Resume()
    {
        this.play = true;
    }

    private void ResetAndPlay()
    {
        this.currentClipIndex = 0;
        if (this.currentClip.playSprites.Count > 0)
        {
            // The loop setting is taken from the clip each time it starts.
            this.isLoop = this.currentClip.loop;
            this.RefreshFrame();
        }
        this.play = true;
    }

    private void RefreshFrame()
    {
        // The sprite is fetched lazily because Awake can reach this method through Play.
        if (this.sprite == null)
        {
            this.sprite = base.GetComponent<UISprite>();
        }
        if (this.currentClip.playSprites != null && this.currentClip.playSprites.Count > this.currentClipIndex)
        {
            this.sprite.spriteName = this.currentClip.playSprites[this.currentClipIndex].spriteName;
            // A delay of 0 makes the next Update advance at once.
            this.nextFrameDelay = this.currentClip.playSprites[this.currentClipIndex].nextFrameDelay;
            if (this.useMakePixelPerfect)
            {
                // This resizes the sprite to the frame's own size, so frames of different sizes
                // display correctly.
                this.sprite.MakePixelPerfect();
            }
        }
    }
}
