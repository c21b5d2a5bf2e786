/*
 * Defines a friend character block whose face comes from the player's equipped pet and blinks on a
 * random timer. Initialize clamps the shape number and draws the face. When a camera is given, it
 * starts a self-rescheduling Play timer that runs a coroutine flipping phaseOne between two face
 * sprites. Setting Skill picks one of three create-block frames. The same class also builds
 * stand-alone UI copies through GetBlockInstance, and on destruction the face is detached and
 * scaled up while fading out.
 */
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

public class Block_KakaoFriends : Block_Normal , IBlockShuffle
{
    protected int shapeNo = 1;
    /// <summary>
    /// Chooses between the _02 and _03 face sprites. The coroutine toggles it an even number of
    /// times, so it returns to its starting value.
    /// </summary>
    private bool phaseOne = true;

    private Dictionary<char, string> friendsSpriteName;
    private Dictionary<BlockSkillType, string> frameSpriteName;

    public Block_KakaoFriends()
    {
        friendsSpriteName = new Dictionary<char, string>()
        {
            {'A', "apeach"},
            {'F', "frodo"},
            {'J', "jayg"},
            {'N', "neo"},
            {'R', "rion"},
            {'M', "rmuji"},
            {'T', "tube"},
        };

        frameSpriteName = new Dictionary<BlockSkillType, string>()
        {
            {BlockSkillType.CreateBonusCoinBlock, "s_block_friends_02"},
            {BlockSkillType.CreateBonusScoreBlock, "s_block_friends_03"},
            {BlockSkillType.CreateTimeExpandBlock, "s_block_friends_01"},
        };
    }

    public override void Initialize(Camera mainCamera, BlockType blockType, int blockNo, BlockPosition position)
    {
        base.Initialize(mainCamera, blockType, blockNo, position);

        int offset = 0;

        // Clamped to 0..6, the range of the friend name table. For example, a blockNo of 9 becomes
        // 6.
        shapeNo = Mathf.Clamp(blockNo - offset, 0, friendsSpriteName.Count - 1);

        SetShapeSprite();

        // The blink timer runs only with a camera. GetBlockInstance passes null, so UI copies
        // never blink.
        if (mainCamera != null)
            Invoke("Play", UnityEngine.Random.Range(1.0f, 3.0f));
    }

    void Play()
    {
        // Cancels any pending Play first so only one timer chain exists, then schedules the next
        // run 1 to 3 seconds later.
        CancelInvoke("Play");
        StartCoroutine(cPlay());

        Invoke("Play", UnityEngine.Random.Range(1.0f, 3.0f));
    }

    IEnumerator cPlay()
    {
        // The integer Range gives 0..99, so <= 50 hits 51% of the time and blinks once (two
        // toggles 0.4 s apart). A further 21% of those add a second blink.
        if( UnityEngine.Random.Range(0, 100) <= 50 )
        {
            ChangePhase();
            yield return new WaitForSeconds(0.4f);
            ChangePhase();

            if ( UnityEngine.Random.Range(0, 100) <= 20 )
            {
                yield return new WaitForSeconds(0.4f);
                ChangePhase();

                yield return new WaitForSeconds(0.4f);
                ChangePhase();
            }
        }
    }

    void ChangePhase()
    {
        phaseOne = !phaseOne;

        // The phase changes even while animating or face down, but the sprite is redrawn only when
        // it is visible and still.
        if (!isAnimating && !isFlipped)
            SetShapeSprite();
    }

    public override BlockSkillType Skill
    {
        get
        {
            return base.Skill;
        }
        set
        {
            base.Skill = value;

            SetShapeSprite();
            SetFrameSprite();
        }
    }

    public override float SkillValue
    {
        get { return base.SkillValue; }
        set
        {
            base.SkillValue = value;
        }
    }

    void SetFrameSprite()
    {
        if (frameSpriteName.ContainsKey(Skill))
        {
            var spriteName = frameSpriteName[Skill];
            frameSprite = UnitySpriteColleciton.GetSprite(spriteName);
            if (frameSprite == null)
            {
                Zentazo.Logger.LogWarning(spriteName);
            }

            if (!isFlipped)
                OnChangeFrameSprite((int)AnimationOfflineSprite.ShowFront);
        }
        else
        {
            Zentazo.Logger.LogWarning("??");
        }
    }

    void SetShapeSprite()
    {
        User user = LineGameManager.instance.GetUser();
        if (user != null && user.GetEquipPet() != null && !string.IsNullOrEmpty(user.GetEquipPet().friendId))
        {
            // The first letter of the pet's friendId must be a key in friendsSpriteName, or the
            // lookup throws. For example, 'N' with phaseOne true gives "s_block_friends_neo_02".
            char type = user.GetEquipPet().friendId[0];
            string name = string.Format("s_block_friends_{0}_0{1}", friendsSpriteName[type], phaseOne ? 2 : 3);

            shapeSprite = UnitySpriteColleciton.GetSprite(name);
            if (shapeSprite == null)
            {
                Zentazo.Logger.LogWarning(name);
            }
            else
            {
                this.shape.sprite = shapeSprite;
            }

            // Refreshes the front frame only for a pressable, face-up block, so the new face shows
            // at once.
            if (IsPressable && !isFlipped)
            {
                OnChangeFrameSprite((int)AnimationOfflineSprite.ShowFront);
            }
        }
        else
        {
            Zentazo.Logger.LogWarning("?");
        }
    }

    public override bool IsSame(IBlock other)
    {
        // Matches on Skill alone, so any two friend blocks with the same skill pair up whatever
        // face they show.
        return other != null
            && other is Block_KakaoFriends
            && Skill == ((Block_KakaoFriends)other).Skill;
    }

    public void MakeNormalObject(int amount)
    {
        // Sorting comes from the enclosing window's UIPanel when there is one, otherwise from the
        // nearest panel. Depth is one above the panel so the block draws over it.
        WindowBase window = GetComponentInParent<WindowBase>();

        UIPanel panel = null;
        if (window != null)
        {
            panel = window.GetComponent<UIPanel>();
        }
        else
        {
            panel = GetComponentInParent<UIPanel>();
        }

        if (panel != null)
        {
            SetSortingLayer(panel.sortingLayerName);
            SetDepth(panel.sortingOrder + 1);
        }

        // Forces the face-up frame at full alpha, undoing the face-down and possibly transparent
        // state that Initialize leaves.
        OnChangeFrameSprite((int)AnimationOfflineSprite.ShowFront);
        OnChangeAlpha(1);

        gameObject.SetActive(true);
    }

    public override bool NeedShape
    {
        get { return false; }
    }

    bool alreadydestroy=false;
    public override bool DestroyBlock(GameObject effectPrefab , IBlock[] blocks)
    {
        if( alreadydestroy ) {
            return false;
        }
        // The flag is set before any effects, so the detach and sound below run once.
        alreadydestroy=true;

        // The special destroy effect plays only when the block was killed together with another
        // block.
        if (killedWithBlock != null)
        {
            GameObject effectPrefab1 = SingletonGameobject<BlockManager>.instance.GetEffectPrefab(BlockEffectTypes.SpecialBlockDestroy);
            if ( effectPrefab1 )
            {
                GameObject gameObject = NGUITools.AddChild(SingletonGameobject<BlockManager>.instance.Floor, effectPrefab1);
                SpecialBlockDestroyEffect destroyEffect = (SpecialBlockDestroyEffect)gameObject.GetComponent<SpecialBlockDestroyEffect>();
                destroyEffect.Show(this);
            }
        }

        if( gameObject ) {

            shape.GetComponent<Renderer>().sortingLayerName = "Popup";
            // The shape is moved to the block's parent so its scale and fade tweens go on apart
            // from this block. SelfDestroyObject is then added to it.
            shape.gameObject.transform.parent = transform.parent;
            TweenScale ts = TweenScale.Begin(shape.gameObject, 1.0f, new Vector3(2.0f, 2.0f, 1.0f));
            ts.method = UITweener.Method.EaseIn;
            TweenAlpha ta = TweenAlpha.Begin(shape.gameObject, 1.4f, 0);
            ta.method = UITweener.Method.EaseIn;
            shape.gameObject.AddComponent<SelfDestroyObject>();

            AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_skillblock_clear");
        }

        return base.DestroyBlock(effectPrefab, blocks);
    }

    public override bool ShuffleAvailable()
    {
        // 친구블럭은 항상 활성화 가능
        return true;
    }

    /// <summary>
    /// Loads the prefab under parent, initializes it at position (0,0) with no camera, and makes it
    /// visible. It returns null if the prefab or the component is missing.
    /// </summary>
    public static GameObject GetBlockInstance(GameObject parent, int blockNo, int amount)
    {
        GameObject gameObject = SingletonGameobject<AssetBundleManager>.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, "Block_KakaoFriends", parent);
        if (gameObject )
        {
            Block_KakaoFriends component = (Block_KakaoFriends)gameObject.GetComponent<Block_KakaoFriends>();
            if (component != null)
            {
                component.Initialize(null, BlockType.KakaoFriends, blockNo, new BlockPosition(0, 0));
                component.MakeNormalObject(amount);
                return gameObject;
            }
        }
        return null;
    }
}
