/*
 * Makes cover-sprite blocks blink one at a time across the board. A single static
 * IngameBlinkBlockManager, created by the first block's Initialize, keeps every blink block and a
 * repeating IngameTimeManager timer; on each tick it picks the next live block in round-robin
 * order and calls Blink. Blink starts the Update loop, which fades the cover out and then back in.
 * Depth, sorting layer and frame changes are mirrored onto the cover sprite and the spine cover
 * animation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenletia.Support;

public class Block_Blink : Block_Normal
{
    public class IngameBlinkBlockManager
    {
	    const string tag = "BlinkBlock";
	    private const float blinkingDelay = 1.5f;
		private const float blinkingFastDelay = 0.8f;
		
	    private int index = 0;
	    private bool fastBlink = false;
	    private List<Block_Blink> blinkBlockList = new List<Block_Blink>();
	    
	    public IngameBlinkBlockManager()
	    {
			Zentazo.Logger.Log(tag, "BlinkBlockManager added.");
			
			// Registers OnTick under the BlinkBlock tag with the 1.5 s delay.
			SingletonGameobject<IngameTimeManager>.instance.AddTimer(tag, blinkingDelay, 0, OnTick);
	    }
	    
	    public void Add(Block_Blink b)
	    {
			blinkBlockList.Add(b);
	    }
	    
	    public bool BlinkFast
	    {
			get
			{
				return fastBlink;
			}
			set
			{
				fastBlink = value;
				
				// Removing and re-adding the timer makes the new interval (0.8 s fast, 1.5 s
				// normal) take effect; assigning the same value still restarts the timer.
				SingletonGameobject<IngameTimeManager>.instance.RemoveTimer(tag);
				
				SingletonGameobject<IngameTimeManager>.instance.AddTimer( tag, fastBlink ? blinkingFastDelay : blinkingDelay, 0, OnTick);
			}
	    }
	    
	    private void OnTick(float time)
	    {
	        // Unity's destroyed-object test drops blocks that no longer exist before any indexing.
	        blinkBlockList.RemoveAll((Block_Blink b) => { return !b; });
					
			if (blinkBlockList.Count > 0)
			{
			    // Removals can leave index past the end; for example, with five blocks, index 4
			    // and two removed, it restarts at 0.
			    if (index >= blinkBlockList.Count)
			    {
			        index = 0;
			    }

			    blinkBlockList[index].Blink(fastBlink);
			    index =(index + 1) % blinkBlockList.Count;
			}
	    }
    }

    //Update에 있으면 너무 자주 호출될 것 같아 static 
    public static IngameBlinkBlockManager ingameBlinkBlockManager;

    SpriteRenderer blink;
    Spine.Unity.SkeletonAnimation spineBlink;
	bool isBlinking = false;
	bool forceUncover = false;

	float velocity = 0.0f;
	float factor = -1f;
	float alpha = 1;
	float blinkSpeed = 1f;
	float smoothTime = 0.25f;

	public void Blink(bool fast)
	{
		// Blocks forced uncovered by ForceShowBlock ignore blink requests.
		if (forceUncover)
		{
			return;
		}
		factor = -1f;
		velocity = 0;
		alpha = 1;
	    blinkSpeed = fast ? 0.5f : 1f;
        spineBlink.gameObject.SetActive(fast && !isFlipped);    // 뒤집혔을 경우 빨리 깜빡이는 블링크를 보이지 않게 처리한다.
	    isBlinking = true;
	}
	
    public override void Initialize(Camera mainCamera, BlockType blockType, int blockNo, BlockPosition position)
    {
        base.Initialize(mainCamera, blockType, blockNo, position);

        // The manager is static and shared by all blink blocks; only the first Initialize creates
        // it.
        if (ingameBlinkBlockManager == null)
        {
           	ingameBlinkBlockManager = new IngameBlinkBlockManager();
        }
		
		ingameBlinkBlockManager.Add(this);    // 유니티 인 씬에서 블록이 show될 의무가 있는 객체만 보관
    }
    
	protected override void SetDepth(int baseDepth)
	{
		base.SetDepth(baseDepth);
		// The cover draws two orders and the spine cover three orders above the block's base
		// depth.
		blink.sortingOrder = baseDepth + 2;
		spineBlink.GetComponent<MeshRenderer>().sortingOrder = baseDepth + 3;
	}

	protected override void SetSortingLayer(string name)
	{
		base.SetSortingLayer(name);
		blink.sortingLayerName = name;
		spineBlink.GetComponent<MeshRenderer>().sortingLayerName = name;
	}

	protected override void GetObjectReference()
    {
        base.GetObjectReference();
		// Requires child objects at these paths.
		blink = transform.FindChild("frame/cover").GetComponent<SpriteRenderer>();
        spineBlink = transform.FindChild("frame/spineCover").GetComponent<Spine.Unity.SkeletonAnimation>();
    }
    
    public override void OnChangeFrameSprite(int i)
    {
        base.OnChangeFrameSprite(i);
		// The cover shows only on frames 1 and 9, the unflipped ends of the flip sequence; the
		// spine cover also needs fast blinking.
		blink.gameObject.SetActive(i == 1 || i == 9);
        spineBlink.gameObject.SetActive(ingameBlinkBlockManager != null && ingameBlinkBlockManager.BlinkFast && (i == 1 || i == 9));
    }

	private void SetBlinkAlpha(float a)
	{
		var c = blink.color;
		// Scaling by the shape's alpha makes the cover fade together with the rest of the block.
		c.a = a * shape.color.a;
		blink.color = c;
        this.spineBlink.skeleton.A = c.a;
    }
	
	public void ForceShowBlock(bool show)
	{
		// Passing true hides the cover (alpha 0) and blocks further blinks; passing false restores
		// full alpha and allows blinking again.
		forceUncover = show;
		isBlinking = false;
		SetBlinkAlpha(show ? 0 : 1);
        OnChangeFrameSprite(1);
	}
	
	void Update()
	{
		if(isBlinking)
		{
			// While the shape is almost transparent the blink pauses without ending, and resumes
			// once the shape is visible.
			if(shape.color.a < 0.01f) 
            {
				return;
			}

			// Damps toward 0 while factor is negative and toward 1 afterwards; the smooth time is
			// 0.25 s normally and 0.125 s when fast.
			alpha = Mathf.Clamp01(Mathf.SmoothDamp(alpha, factor < 0 ? 0 : 1, ref velocity, smoothTime * blinkSpeed));

				SetBlinkAlpha(alpha);

			// Near zero the direction reverses to fade back in; reaching full alpha on the way up
			// ends the blink.
			if(alpha <= 0.01f && factor < 0)
			{
				factor = 1f;
				velocity = 0;
			}
            else if(alpha >= 1 && factor > 0)
			{                    
				isBlinking = false;
            }
        }
    }
    
    public override string ToString()
    {
        return string.Format("BlockBlink({0})", blockShapeData);
    }
}
