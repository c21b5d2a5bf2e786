/*
 * A named clip: its ordered frames and whether playback wraps.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SpriteAnimationData
{
    public string clipName;
    public bool loop;
    public List<SpriteAnimationFrame> playSprites;
}
