/*
 * One frame: the sprite to show and its delay in seconds.
 */
using System;

[Serializable]
public class SpriteAnimationFrame
{
    public string spriteName;
    public float nextFrameDelay;
}
