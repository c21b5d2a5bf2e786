/*
 * Gives a block a frame sprite that can show a front face or one of several back-side flip frames,
 * with a fallback to mirrored frames. Initialize loads the back frames, starts the block face down
 * on HideBack, and hides it when the map has moved past its first phase. Subclasses set
 * frameSprite for the front face and call OnChangeFrameSprite to display it.
 */
using Zenletia.Support;
using UnityEngine;


public class Block_Frame : Block_Base
{
    protected SpriteRenderer frame;
    protected Sprite frameSprite;
    protected Sprite[] frameSprites;
    
    public override void Initialize(Camera mainCamera, BlockType blockType, int blockNo, BlockPosition position)
    {
        base.Initialize(mainCamera, blockType, blockNo, position);

        LoadFrameSprites();
        isFlipped = true;
        OnChangeFrameSprite((int)AnimationOfflineSprite.HideBack);

        // while loading, phase of mapdata can be changed.
        if(MapData.instance.CurrentPhase > 0)
        {
            OnChangeAlpha(0f);
        }
    }

    void LoadFrameSprites()
    {
        // Loads the back-side frames block_1 up to block_N, where N is the numeric value of
        // HideBack. Index i holds the sprite for state i+1.
        frameSprites = new Sprite[(int)AnimationOfflineSprite.HideBack];
        for (int i = 0; i < (int)AnimationOfflineSprite.HideBack; i++)
        {
            frameSprites[i] = UnitySpriteColleciton.GetSprite(string.Format("block_{0}", i + 1));
        }
    }

    protected override void GetObjectReference()
    {
        frame = transform.FindChild("frame").GetComponent<SpriteRenderer>();
        frameSprite = frame.sprite;
    }

    protected override void SetDepth(int baseDepth)
    {
        base.SetDepth(baseDepth);
        frame.sortingOrder = baseDepth;
    }

    protected override void SetSortingLayer(string name)
    {
        frame.sortingLayerName = name;
    }

    protected override void SelectionAnimation()
    {
        if (pressed)
        {
            // Lifts the frame 60 local units while the block is pressed, and puts it back on
            // release.
            frame.transform.localPosition = new Vector3(0, 60, 0);
        }
        else
        {
            frame.transform.localPosition = new Vector3(0, 0, 0);
        }

        base.SelectionAnimation();
    }

    public override void OnChangeFrameSprite(int i)
    {
        // Front states use frameSprite. States up to HideBack use frameSprites[i-1]. States
        // between HideBack and ShowFront reuse the back frames counted down from ShowFront, with
        // index ShowFront-i.
        frame.sprite = (i == (int)AnimationOfflineSprite.ShowFront || i == (int)AnimationOfflineSprite.HideFront)
            ? frameSprite : frameSprites[i <= (int)AnimationOfflineSprite.HideBack ? i - 1 : (int)AnimationOfflineSprite.ShowFront - i];
        // The mirrored range is flipped horizontally, so the second half of a flip plays the first
        // half's frames reversed.
        frame.flipX = i > (int)AnimationOfflineSprite.HideBack && i < (int)AnimationOfflineSprite.ShowFront;
    }

    public override void OnChangeAlpha(float a)
    {
        var color = frame.color;
        color.a = a;
        frame.color = color;
    }
}
