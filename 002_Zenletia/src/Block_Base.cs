/*
 * Implements the shared IBlock behaviour for a board block: grid position and render depth, touch
 * press and selection state, death and revival flags, the list of blocks it may be drawn to, and
 * coroutines for shaking, fading and a frame-by-frame flip. Initialize stores the camera, grid
 * position and type, lets subclasses collect child references through GetObjectReference, then
 * deactivates the object until ShowWithEffect activates it. Subclasses do the actual drawing by
 * overriding the empty hooks SetDepth, SetSortingLayer, OnChangeAlpha and OnChangeFrameSprite,
 * which the coroutines and selection code call. Shake, flip and fade run as coroutines, so they
 * only start while the object is active in the hierarchy.
 */
using UnityEngine;
using Zenletia.Support;
using System;
using System.Collections;
using System.Collections.Generic;
using BlockShapeData = Zenletia.Game.BlockGroupData.BlockShapeData;

public class Block_Base : MonoBehaviour, IBlock
{
    /// <summary>
    /// Stays -1 until Initialize assigns the real number.
    /// </summary>
    protected int blockNo = -1;
    
    private Camera mainCamera;
    
    protected BlockType blockType;
	protected BlockShapeData blockShapeData;
	
	/// <summary>
	/// While a shake runs, transform.position holds a jittered value, so originalPosition keeps the
	/// resting world position; Position and LocalPosition read and write it instead of the
	/// transform.
	/// </summary>
	private bool isShakeRunning = false;
	private Vector3 originalPosition;

    protected bool _needShape = false;
    
    private BlockPosition _position;        // This position is not panel position. It is column index and row index
    private int _depth;                     // This depth is a UIPanel depth.
    
    protected bool isDirty = false;
    protected bool pressed = false;            // pressed = true : 터치중인 상태, selected = true : 터치 떼고도 선택된 상태
    protected bool selected = false;

    // 어떤 finger에 의해서 선택되었는가
    protected int fingerId = 0;             

    // 어떤 block과 matching이 되어서 죽었는가
    protected IBlock killedWithBlock = null;

    // 어떤 방식으로 block이 파괴되었나, Roket, Bomb, BoardCleaner...
    protected BlockKilledBy blockKilledBy = BlockKilledBy.Unknown;
    
    /// <summary>
    /// 블록의 죽은 상태를 뜻함. 
    /// 블록의 Visible 여부와는 별개임.
    /// </summary>
    protected bool isDead = false;

    /// <summary>
    /// 블록의 Visible 여부를 뜻함.
    /// 블록의 죽은 상태와는 별개임.
    /// </summary>
    private bool isInvisible = false;

    [HideInInspector]
    public string selectedLayer;

    [HideInInspector]
    public string defaultLayer;
    
    protected bool isAnimating = false;
    protected bool isFlipped = false;
    protected bool isFading = false;
    
    /// <summary>
    /// Guards DestroyBlock so the effect spawn and object destruction happen only once per block.
    /// </summary>
    private bool destroyedAlready = false;

    public BlockType BlockType
    {
        get
        {
            return blockType;
        }
    }

    public int BlockNo
    {
        get
        {
            return blockNo;
        }
    }

    /// <summary>
    /// Filled by AddMatchableBlocks and read by IsDrawable; it starts empty, so IsDrawable is false
    /// for every block until something is added.
    /// </summary>
    private List<IBlock> matchableBlocks = new List<IBlock>();
    /// <summary>
    /// Effect deferred by ShowWithEffect when showImmediately is false, kept until
    /// ShowReservedEffect fires it.
    /// </summary>
    private IBlockCreateEffect reservedEffect = null;


    #region Interface IBlock Implementation

    public void SetGameObjectName(string name)
    {
        this.gameObject.name = name;
    }

    public GameObject GameObject
    {
        get 
        {
            // Unity's overloaded bool test on this is false once the component has been destroyed,
            // so callers get null instead of an exception.
            return this ? this.gameObject : null;
        }
    }

    public Vector3 Position
    {
		get
		{
			if(!this)
				return Vector3.zero;

			// During a shake callers get the resting position, never a jittered one.
			if(isShakeRunning)
				return originalPosition;
			else
				return transform.position;
		}
		set
		{
			// Writing during a shake changes only the resting position; ProcessShake copies it
			// back to the transform when the shake ends, so the move takes effect then.
			if(isShakeRunning)
				originalPosition = value;
			else
				transform.position = value;
		}
    }

    public Vector3 LocalPosition
    {
        get
        {
            return this ? transform.localPosition : Vector3.zero;
        }
        set
        {
            if (isShakeRunning)
                originalPosition = transform.parent != null ? transform.parent.TransformPoint(value) : (Vector3)value;
            else
                transform.localPosition = value;
        }
    }

    public void DestroyGameobject()
    {
	    
        if (gameObject)
        {
			GameObject.Destroy(gameObject);
        }
    }

    /// <summary>
    /// Order matters: the camera must be stored before DistanceFrom is used, and GetObjectReference
    /// runs after the fields are set so subclasses can use them.
    /// </summary>
    public virtual void Initialize(Camera mainCamera, BlockType blockType, int blockNo, BlockPosition position)
    {
        this.mainCamera = mainCamera;
        this.BlockPosition = position;
        this.blockNo = blockNo;
        
        this.blockType = blockType;
        
        GetObjectReference();

        // The block stays hidden until ShowWithEffect activates it.
        gameObject.SetActive(false);
    }
    
    #endregion
    

    protected virtual void GetObjectReference()
    {
    }


	public virtual void Shake()
	{
		// StartCoroutine needs an active object, so inactive blocks silently skip the shake.
		if(gameObject.activeInHierarchy)
			StartCoroutine("ProcessShake");
	}

    float shakeIntensity = 0.025f;
    float shakeDecay = 0.003f;

	private IEnumerator ProcessShake()
	{
		// A Shake started while another is running ends at once, so originalPosition is never
		// overwritten with a jittered position.
		if(isShakeRunning == false)
		{
			isShakeRunning = true;
		
			originalPosition = transform.position;
	
			float currentShakeIntensity = shakeIntensity;
			// With intensity 0.025 and decay 0.003 the loop runs for intensities 0.025, 0.022 …
			// 0.001, about nine frames, each offset by a random point inside a sphere of that
			// radius.
			while (currentShakeIntensity > 0)
			{
				Vector3 pos = originalPosition + UnityEngine.Random.insideUnitSphere * currentShakeIntensity;
				// The jittered position is flattened to z = 0 rather than keeping the original z.
				pos.z = 0;
				transform.position = pos;
				currentShakeIntensity -= shakeDecay;
				yield return null;
			}
			// Restores the resting position, which may have been changed through Position or
			// LocalPosition during the shake.
			transform.position = originalPosition;

			isShakeRunning = false;
		}
	}

	public virtual bool NeedShape
	{
		get 
        { 
            return _needShape; 
        }
	}
	
	public virtual BlockShapeData Shape
	{
		get 
        { 
            return blockShapeData; 
        }
		set 
        { 
            blockShapeData = value; 
            // Assigning a shape clears the flag that reports the block still needs one.
            _needShape = false; 
        }
	}

    /// <summary>
    /// Block Position 컬럼/로우 위치를 참조해야할 경우 사용한다.
    /// </summary>
    public BlockPosition BlockPosition
    {
        get
        {
            return _position;
        }
        set
        {
            if(_position != value)
            {    
                _position = value;                
            }
        }
    }
    
    /// <summary>
    /// 같은 depth에서는 렌더링 순서가 보장되지 않는다.
    /// </summary>
    public int Depth
    {
        get
        {
            return _depth;
        }
        set
        {
            // SetDepth, and with it every subclass renderer update, only runs when the value
            // actually changes; overrides must call base so _depth is stored.
            if (_depth != value)
            {
                SetDepth(value);
            }
        }
    }

    protected virtual void SetDepth(int baseDepth)
    {
        _depth = baseDepth;
    }

    protected virtual void SetSortingLayer(string name)
    {

    }


    /// <summary>
    /// 어떤 방식에 의해서 제거되었는가
    /// </summary>
    public BlockKilledBy BlockKilledBy
    {
        get
        {
            return blockKilledBy;
        }
    }

    public bool IsSelected
    {
        get
        {
            return selected;    
        }
    }

    public bool IsSelectedBy(int fingerId)
    {
        return (selected && this.fingerId == fingerId);
    }

    public bool IsPressed
    {
        get
        {
            return pressed;
        }
    }
    

    public virtual bool IsDead 
    {
        get
        {
            return isDead;
        }
    }

    /// <summary>
    /// 터치해서 선택이 가능한 블록인가
    /// </summary>
    public virtual bool IsPressable
    {
        get
        {
            // Dead or inactive blocks are never pressable; while the board is playing, a block
            // that is animating or flipped is also excluded, but outside play those two flags are
            // ignored.
            return !isDead && gameObject.activeSelf &&
                (!SingletonGameobject<BoardController>.instance.IsPlaying || (!isAnimating && !isFlipped));
        }
    }

    /// <summary>
    /// 보드상에 블록이 존재하지 않는가
    /// </summary>
    public virtual bool IsInvisible
    {
        get
        {
            return this.isInvisible;
        }
    }
    
    /// <summary>
    /// matching되어서 완전히 제거된 상태가 아님. 터치해서 선택만 할수 있다.
    /// </summary>
    public virtual void Kill(BlockKilledBy killedBy, IBlock pairBlock = null)
    {
        // A null pair or an Unknown cause leaves the earlier values in place, so a later Kill
        // cannot erase how the block died.
        if (pairBlock != null)
        {
            this.killedWithBlock = pairBlock;
        }

        if (killedBy != BlockKilledBy.Unknown)
        {
            this.blockKilledBy = killedBy;
        }

        // Dead and invisible are set together here; Revive clears both and the pair block, but
        // leaves blockKilledBy as it was.
        this.isDead = true;
        this.isInvisible = true;
    }

    public IBlock KilledWith
    {
        get
        {
            return killedWithBlock;
        }
    }
    

    /// <summary>
    /// Do something to check the block is dead.
    /// </summary>
    public virtual void Revive()
    {
        isDead = false;
        isInvisible = false;
        killedWithBlock = null;
    }

	public virtual float DistanceFrom(Vector3 from)
	{
		// The block's world position is projected to screen space, so from must be a screen-space
		// point such as a touch position; mainCamera comes from Initialize.
		return Vector3.Distance(mainCamera.WorldToScreenPoint(transform.position), from);
		
	}
    
    public virtual void PressBlock(bool pressed, int fingerId)
    {
		// Dead blocks ignore presses entirely.
		if(isDead) return;

        this.fingerId = fingerId;
        this.pressed = pressed;
        // Selection is sticky: pressing with true selects the block, and releasing with false
        // keeps selected true, so only DeselectBlock clears it.
        this.selected = pressed || selected;

        SelectionAnimation();
    }

    public virtual void DeselectBlock()
    {
        // Both flags are cleared before SelectionAnimation, so it takes the unpressed branch and
        // restores the default layer and scale.
        this.pressed = this.selected = false;

        if (this.BlockSelectionBox != null)
        {
            this.BlockSelectionBox.Hide();
        }

        SelectionAnimation();
    }
    
    protected virtual void SelectionAnimation()
    {
		// Pressed blocks move to the selected sorting layer and grow to 1.5× scale; isDirty
		// records that this happened so the unpressed branch can reset it.
		if (pressed)
        {
            // Empty layer names fall back to fixed defaults, which are then stored in the public
            // fields for later calls.
            if (string.IsNullOrEmpty(selectedLayer))
            {
                selectedLayer = "Selected";
            }

            SetSortingLayer(selectedLayer);

		    gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1);
            isDirty = true;
		}
        else
		{
            if (string.IsNullOrEmpty(defaultLayer))
            {
                defaultLayer = "BoardFloor1";
            }
            
            SetSortingLayer(defaultLayer);

            gameObject.transform.localScale = new Vector3(1f, 1f, 1);

            if (isDirty)
            {
                isDirty = false;
            }
            else
            {
                return;
            }
        }

    }

    public virtual void ClearMatchableBlocks()
    {
        matchableBlocks.Clear();
    }

    /// <summary>
    /// Null is ignored and entries are appended without removing duplicates, so call
    /// ClearMatchableBlocks first to replace the list.
    /// </summary>
    public virtual void AddMatchableBlocks(IEnumerable<IBlock> collection)
    {
        if (collection != null)
            matchableBlocks.AddRange(collection);
    }

    public virtual List<IBlock> MatchableBlocks
    {
        get
        {
            return this.matchableBlocks;
        }
    }

    public virtual bool IsDrawable(IBlock other)
    {
        return matchableBlocks != null && matchableBlocks.Contains(other);
    }

    public BlockSelectionBox BlockSelectionBox
    {
        get;
        set;
    }

    /// <summary>
    /// Alpha moves from 0 to 1 for a fade-in or from 1 to 0 for a fade-out at 1.5 per second; with
    /// Unity's default 0.02 s fixed step that is 0.03 per step, about 34 steps or roughly 0.67 s.
    /// </summary>
    protected IEnumerator PerformFade(bool fadeIn)
    {
        isFading = true;
        
        float factor = fadeIn ? 1 : -1;
        float alpha = fadeIn ? 0 : 1;
        float fadeSpeed = 1.5f; 
        float velocity = 0;

		// The starting alpha is applied before the first wait so the block does not flash at its
		// old opacity.
		OnChangeAlpha(alpha);
		
        while (true)
        {
            yield return new WaitForFixedUpdate();
            
            // Clamping guarantees alpha lands exactly on 0 or 1, which the exit test below relies
            // on.
            alpha = Mathf.Clamp01(alpha + Time.fixedDeltaTime * fadeSpeed * factor);

            OnChangeAlpha(alpha);

            // fade-in
            if ((fadeIn && alpha >= 1) || (!fadeIn && alpha <= 0))
            {
                isFading = false;
                break;
            }
        }

        isFading = false;
    }

	public virtual void OnChangeAlpha (float a)
	{
	}
	
    private IEnumerator PerformFlip(bool forward, float wait, Action<IBlock> onCompleteFlipAction)
    {
	    // A flip requested while another runs waits for it to finish, so flips queue instead of
	    // overlapping.
	    while (isAnimating)
            yield return null;
		
        isAnimating = true;

        // Any press or selection is cleared before the animation starts.
        if(IsPressed) 
            PressBlock(false, fingerId);

        if (IsSelected) 
            DeselectBlock();

        // A forward flip plays frames 1 to 5 and a backward flip frames 5 to 9, with 0.04 s
        // between frames and no delay after the last one.
        int start = forward ? 1 : 5;
        int end = forward ? 5 : 9;

        yield return new WaitForSeconds(wait);

        // A backward flip on a block that is not flipped plays no frames but still waits, updates
        // isFlipped and invokes the callback.
        if (forward || isFlipped)
        {
            for (int i = start; i <= end; ++i)
            {
                float delay = (i == end) ? 0f : 0.04f;

                OnChangeFrameSprite(i);
                yield return new WaitForSeconds(delay);
            }
        }

        // After a forward flip (end 5) the block counts as flipped; after a backward flip (end 9)
        // it does not.
        isFlipped = (end != 9);

        isAnimating = false;

        if (onCompleteFlipAction != null)
            onCompleteFlipAction((IBlock)this);
    }

    public virtual void OnChangeFrameSprite(int i)
    {
    }
    
	public virtual void Flip(bool forward, float wait, Action<IBlock> onCompleteFlipAction = null)
	{
        if (pressed || selected)
        {
            DeselectBlock();
        }

        // A negative wait skips the animation: frame 5 is shown, the block is marked flipped and
        // the callback runs synchronously, whatever forward is.
        if (wait < 0)
        {
            OnChangeFrameSprite(5);
            isFlipped = true;

            isAnimating = false;

            if (onCompleteFlipAction != null)
                onCompleteFlipAction((IBlock)this);
        }
        else if(gameObject.activeInHierarchy)
        {
            StartCoroutine(PerformFlip(forward, wait, onCompleteFlipAction));
        }
    }

    public virtual void Rolling()
    {
        // Flips forward at once, then when that finishes flips back after 0.04 s, ending unflipped
        // on frame 9.
        Flip(true, 0f, (b) =>
        {
            Flip(false, 0.04f);
        });
    }

    public virtual void Fade(bool fadeIn)
    {
        // A fade requested while one is running is dropped rather than reversing the current one.
        if (isFading)
            return;

        if (pressed || selected)
        {
            DeselectBlock();
        }

        if (gameObject && gameObject.activeInHierarchy)
        {
            StartCoroutine(PerformFade(fadeIn));
        }
    }

    public void MoveTo(Vector2 position, BlockPosition blockPosition, bool spring)
    {
        // The grid position updates immediately, even when the visual position is still springing
        // toward the target.
        this.BlockPosition = blockPosition;

        if (spring)
        {
            // Hands the movement to NGUI's SpringPosition with strength 10 instead of setting the
            // position directly.
            SpringPosition.Begin(gameObject, position, 10f);
        }
        else
        {
            LocalPosition = position;
        }
    }
    
    public virtual void SetGray(bool gray, float duration = 0)
    {
	}

	public override string ToString()
	{
		// Strips the "(Clone)" suffix Unity appends to instantiated object names.
		return string.Format("{0}", gameObject.name.Replace("(Clone)", string.Empty));
	}


    #region
    public virtual bool IsSame(IBlock other)
    {
        // The base rule treats blocks as the same when their block types match; subclasses
        // override it.
        return (other != null && blockType == other.BlockType);
    }
    
    public virtual bool DestroyBlock(GameObject effectPrefab, IBlock[] blocks)
    {
        // Repeated calls return false and do nothing, so callers can tell whether this call
        // performed the destruction.
        if (destroyedAlready)
            return false;

        destroyedAlready = true;
        
        if (effectPrefab)
        {
		    // The effect is created under the BlockManager floor and placed at the block's world
		    // position, so it stays alive after this block is destroyed.
		    GameObject blockParticle = NGUITools.AddChild(SingletonGameobject<BlockManager>.instance.Floor, effectPrefab);
		    blockParticle.transform.position = this.transform.position;
            
            BlockDestroyEffect blockDestroyEffect = blockParticle.GetComponent<BlockDestroyEffect>();
            
            if (blockDestroyEffect)
            {
                // Passes the shape's colour type, or Unknown when the block has no shape.
                blockDestroyEffect.Initialize(blockType, blockShapeData != null ? blockShapeData.type : Zenletia.Game.BlockGroupData.BlockColorType.Unknown);
            }
        }

        if (this.BlockSelectionBox != null)
        {
            // The selection box is a separate object, so it is destroyed explicitly along with the
            // block.
            GameObject.Destroy(this.BlockSelectionBox.gameObject);
        }

        DestroyGameobject();

        return true;
    }
    #endregion

    public virtual void ShowWithEffect(IBlockCreateEffect effect, bool showImmediately = true)
    {
        // 보드 블록일 경우 effect를 바로 발동시킴.
        // 이펙트가 조금 길기 때문에 블록의 등장과 함께 발동
        // 현재는 mission block 처럼 보드 블록 마지막에 등장하므로 뒷 효과를 잠시 미뤄야함.

        if (showImmediately)
            reservedEffect = null; // 개별 출력이 이뤄질 경우 예약 이펙트를 초기화시킨다.
        else
        {
            reservedEffect = effect; // 아직 때가 되지 않았다면 effect를 예약해둔다.
            // Clearing the local effect sends control into the first branch, which activates the
            // block without resetting its frame or alpha.
            effect = null;
        }

        // Show is only called when an effect exists; a missing effect or a failed Show falls back
        // to activating the block directly.
        if (effect == null || !effect.Show())
        {
            gameObject.SetActive(true);

            // 빠른 출력일 경우 많이 뛰워놓은 neko 이펙트등을 가리기 위해 뒤집기 애니를 없앤다.
            if (showImmediately)
            {
                this.OnChangeFrameSprite(9);
                this.OnChangeAlpha(1.0f);

                this.isFlipped    = false;
                this.isAnimating  = false;
            }
        }
        else
        {
            // 효과의 출력이 성공적으로 활성화이 되었다면 확인된 것으로 처리한다.
            // 파티클 출력 실패와 이펙트 출력이 이뤄질 수 없는 상황에서는 확인을 처리하지 말아야 한다.

            this.OnChangeFrameSprite(9);
            this.OnChangeAlpha(1.0f);

            this.isFlipped    = false;
            this.isAnimating  = false;            
        }
    }


    /// <summary>
    /// 예약된 이펙트불 발생시킨다.
    /// </summary>
    /// <returns></returns>
    public virtual bool ShowReservedEffect()
    {
        if (this.reservedEffect != null)
        {
            // A reserved effect fires once and is then cleared; with none reserved the method
            // returns false.
            bool   result   = this.reservedEffect.Show();
                   reservedEffect = null;
            return result; 
        }

        return false;
    }

    public virtual BlockSkillType Skill
    {
        get;
        set;
    }

    public virtual float SkillValue
    {
        get;
        set;
    }
}
