/*
 * Turns a normal block into a collectable puzzle piece (alphabet letter, special-day marker or
 * jigsaw piece) whose sprites SetCollectable chooses from the puzzle type and index. Alphabet
 * sprites come from the shared puzzle event's words and frame-offset table, and jigsaw frames from
 * a static counter cycling through four frames. Each setter applies the new frame sprite at once
 * only when the block is not flipped. Destroying the block detaches its frame and tweens it larger
 * and transparent on the popup layer before the base destruction runs. GetBlockInstance builds a
 * standalone copy from an asset bundle for display in windows.
 */
using UnityEngine;
using Zenletia.Support;
using BlockShapeData = Zenletia.Game.BlockGroupData.BlockShapeData;

/// <summary>
/// 보드로 떨어지는 알파벳 블록 및 행운 블록입니다.
/// Block_Normal을 기반으로 구현되어 있습니다.
/// </summary>
public class Block_Collectable : Block_Normal, IBlockShuffle, IBlockHammer
{
	/// <summary>
	/// Shared by all collectables; IncreaseBlockIndex cycles it through 0 to 3, which
	/// SetJigsawPuzzle turns into frames 01 to 04.
	/// </summary>
	private static int puzzleBlockIndex = 0;
	
	public static void IncreaseBlockIndex()
	{
		puzzleBlockIndex = (puzzleBlockIndex + 1) % 4;
	}
    
    private PuzzleType collectableType = PuzzleType.NONE;
    /// <summary>
    /// 알파벳을 찾을 때 이용되는 변수입니다. 알파벳의 index로 이용됩니다.
    /// </summary>
    private int puzzleIndex = -1;
    
    /// <summary>
    /// SetAlphabet()에서 스프라이트 값에 영향을 주지 않기 위한 방패입니다.
    /// </summary>
    protected int shapeNo = 0;
    
    /// <summary>
    /// 블록이 파괴된 여부를 확인합니다.
    /// true이면 이미 터진 블록입니다. (중복 실행 방지)
    /// </summary>
    private bool isDestroyed = false;

    /// <summary>
    /// DESTROY 시 3D 이펙트가 들어갑니다.
    /// </summary>
    private _2dxFX_Shiny_Reflect _effect;

    public override void Initialize(Camera mainCamera, BlockType blockType, int blockNo, BlockPosition position)
    {
        base.Initialize(mainCamera, blockType, blockNo, position);
    }

    /// <summary>
    /// 블록을 배정합니다.
    /// </summary>
    public void SetCollectable(PuzzleType type, int index)
    {
        collectableType = type;
        puzzleIndex = index;

        // Puzzle types without a case leave the sprites unchanged.
        switch (collectableType)
        {
            case PuzzleType.ALPHABET:
                {
                    SetAlphabet();
                    break;
                }

            case PuzzleType.SPECIAL_DAY:
                {
                    SetSpecialDay();
                    break;
                }

	        case PuzzleType.JIGSAW:
            	{
					SetJigsawPuzzle();
					break;
				}
        }
    }
    
    public PuzzleType CollectableType
    {
        get
        {
            return collectableType;
        }
    }
    
    public string SortingLayerName
    {
        get
        {
            return frame.sortingLayerName;
        }
    }
    
    public int SortingOrder
    {
        get
        {
            return frame.sortingOrder;
        }
    }

    /// <summary>
    /// 스페셜 데이임을 표시하는 블록입니다.
    /// </summary>
    private void SetSpecialDay()
    {
        shapeSprite = null;
        shape.sprite = shapeSprite;
    
        frameSprite = UnitySpriteColleciton.GetSprite("s_block_specialday");
    
        // A flipped block keeps its current face; the stored frameSprite is applied the next time
        // frame 9 is shown.
        if (!isFlipped)
        {
            OnChangeFrameSprite(9);
        }
    }

    private void SetJigsawPuzzle()
	{
		int frameOffset = puzzleBlockIndex;
		
		shapeSprite = null;
		shape.sprite = shapeSprite;
		
		// Offsets 0 to 3 become the two-digit names 01 to 04.
		frameSprite = UnitySpriteColleciton.GetSprite(string.Format("s_block_puzzle_{0:D2}", frameOffset + 1));
		
		if(!isFlipped) 
			OnChangeFrameSprite(9);
	}
	
    private void SetAlphabet() 
    {
        int division = 7;
        
        // Without a puzzle event or with empty words, the sprites are left unchanged.
        if (AlwaysOnMonoBehaviour<SharedData>.instance.puzzleEvent == null)
            return;
        
        string words = AlwaysOnMonoBehaviour<SharedData>.instance.puzzleEvent.words;
        
        if (string.IsNullOrEmpty(words))
            return;

        char   alphabet    = AlwaysOnMonoBehaviour<SharedData>.instance.puzzleEvent.CharacterAt(puzzleIndex);
        int    frameOffset = puzzleIndex % division;

        // For indices past the first seven, each position i from 7 up to puzzleIndex whose
        // character equals the one seven places earlier bumps the offset by one, wrapping at 7;
        // for example, puzzleIndex 9 starts at 2 and becomes 3 if only index 8 matches index 1.
        if (puzzleIndex >= division)
        {
            // 중복되는 문자가 있다면 조정한다.
            for (int i = division; i <= puzzleIndex; ++i)
            {
                if (AlwaysOnMonoBehaviour<SharedData>.instance.puzzleEvent.CharacterAt(i) == AlwaysOnMonoBehaviour<SharedData>.instance.puzzleEvent.CharacterAt(i%division))
                {
                    frameOffset = (frameOffset + 1) % division;
                }
            }
        }

        // The slot is mapped through the event's table, which must hold at least seven entries.
        frameOffset = AlwaysOnMonoBehaviour<SharedData>.instance.puzzleEvent.frameOffset[frameOffset];

        shapeSprite = UnitySpriteColleciton.GetSprite("s_block_alphabet_" + alphabet.ToString().ToLower());
        shape.sprite = shapeSprite;

        frameSprite = UnitySpriteColleciton.GetSprite("s_block_alphabet_" + string.Format("{0:D2}", frameOffset + 1));

        if (!isFlipped) 
            OnChangeFrameSprite(9);
    }

    /// <summary>
    /// block이 터질 때 나오는 particle에 대한 소스코드입니다.
    /// </summary>
    public override bool DestroyBlock(GameObject effectPrefab, IBlock[] blocks)
    {
        if (isDestroyed == true)
            return false;

        isDestroyed = true;

	    // Only blocks killed together with a pair block add a special icon to the board.
	    if (killedWithBlock != null)
	    {
	    	SingletonGameobject<BoardController>.instance.AddSpecialIcon(this);
	    }
	    
	    frame.sortingLayerName = "Popup";
	    shape.sortingLayerName = "Popup";
	    // Reparenting the frame before base.DestroyBlock destroys the block lets the 1 s
	    // scale-to-2× and fade-to-0 tweens keep playing on it.
	    frame.gameObject.transform.parent = transform.parent;
	    
	    TweenScale tweenScale = TweenScale.Begin(frame.gameObject, 1.0f, new Vector3(2.0f, 2.0f, 1.0f));
	    tweenScale.method = UITweener.Method.EaseIn;
	    
	    TweenAlpha tweenAlpha = TweenAlpha.Begin(frame.gameObject, 1.0f, 0.0f);
	    tweenAlpha.method = UITweener.Method.EaseIn;
	    
	    frame.gameObject.AddComponent<SelfDestroyObject>();
	    AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_friends_mission");

        // Base destruction still spawns the effect prefab and removes the block object.
        return base.DestroyBlock(effectPrefab, blocks);
    }
    
	public void SetFrameGray( int index )
	{
        // The shape turns half-transparent white, and the frame alternates between two disabled
        // sprites by the parity of index.
        if( frame ) {
		    if( shape ) {
			    Color c = Color.white;
			    c.a = 0.5f;
			    shape.color = c;
		    }

            frameSprite = UnitySpriteColleciton.GetSprite( index % 2 == 0 ? "s_block_alphabet_dis01" : "s_block_alphabet_dis02" );
            OnChangeFrameSprite(9);
	    }
    }
    
    public override BlockShapeData Shape
    {
        get 
        { 
            return blockShapeData; 
        }
        set 
        { 
            _needShape = false;
            blockShapeData = value;
        }
    }
    
    public override bool IsSame(IBlock other)
	{
		// Non-collectables never match; two collectables match when their shapeNo values are
		// equal.
		return (other != null && other is Block_Collectable && shapeNo == (other as Block_Collectable).shapeNo);
	}
    
    protected override void GetObjectReference()
    {
        base.GetObjectReference();
    }
    
    /// <summary>
    /// Do something like changing spritename when frame is changing
    /// </summary>
    public override void OnChangeFrameSprite(int i)
    {
        if (_effect)
        {
            // The shiny effect is enabled only on frame 9 and turned off on every other frame.
            _effect.enabled = (i == 9);
        }

        base.OnChangeFrameSprite(i);
    }
    
    public override bool NeedShape
	{
		get 
        { 
            // Always false, so a collectable never reports that it needs a shape.
            return false; 
        }
	}
    
	public override bool ShuffleAvailable ()
	{
		return true;
	}

	public bool CanDestroyByHammer()
	{
		return true;
	}

    public static GameObject GetBlockInstance(GameObject parent, PuzzleType puzzleType, int index, Zenletia.Support.WindowBase window)
    {
        if (window)
        {
            // Orders pieces above the window, with later indices above earlier ones; for a window
            // maximum of 20, index 3 gets order 28.
            return GetBlockInstance(parent, puzzleType, index, window.SortingLayerName, window.SortingOrderMax + 5 + index);
        }

        return null;
    }

    public static GameObject GetBlockInstance(GameObject parent, PuzzleType puzzleType, int index, string sortingLayerName, int sortingOrder)
    {
        GameObject go = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, "Block_Collectable", parent);
        
        if (go)
        {
            Block_Collectable cb = go.GetComponent<Block_Collectable>();

            if (cb != null)
            {
                // Initialize is not called on this path, so child references are fetched here, and
                // isFlipped is cleared so SetCollectable applies the frame at once.
                cb.GetObjectReference();
                cb.isFlipped = false;

                // frame 을 정해진 layer 보다 위에 올려주기 위해 depth 조절
                cb.SetCollectable(puzzleType, index);  //알파벳 색상의 종류 frame
                cb.gameObject.SetActive(true);

                // Without a layer name the prefab's own sorting layer and order are kept.
                if (string.IsNullOrEmpty(sortingLayerName) == false)
                {
                    cb.SetSortingLayer(sortingLayerName);
                    cb.SetDepth(sortingOrder);
                }

                return go;
            }
        }

        return null;
    }
}
