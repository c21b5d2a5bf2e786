/*
 * A treasure box block whose frame sprite depends on its box type. Initialize only runs the base
 * setup, so the frame keeps its default look until SetTreasureBoxType picks gold, silver or
 * bronze. On destruction, which happens only once, it detaches the frame onto the Popup layer.
 * There the frame grows to double size and fades out over one second while a sound plays, and then
 * base destruction runs. The block can always be shuffled and hammered.
 */
using System.Collections.Generic;
using UnityEngine;
public class Block_Treasure : Block_Frame,IBlockShuffle, IBlockHammer {
    /// <summary>
    /// Maps each box type to its frame sprite name; it is filled in the constructor.
    /// </summary>
    Dictionary<TreasureBoxType, string> frameName;
    bool destroyedAlready = false;

    public Block_Treasure() {
        frameName = new Dictionary<TreasureBoxType, string>();
        frameName.Add(TreasureBoxType.GOLD, "s_block_box_01");
        frameName.Add(TreasureBoxType.SILVER, "s_block_box_02");
        frameName.Add(TreasureBoxType.BRONZE, "s_block_box_03");
    }

	public override void Initialize(Camera mainCamera, BlockType blockType, int blockNo, BlockPosition position) {
        base.Initialize(mainCamera, blockType, blockNo, position);
    }

    public void SetTreasureBoxType(TreasureBoxType type) {
        string frameStr = null;

        // An unknown type leaves frameStr null, so the frame stays unchanged.
        if (frameName.ContainsKey(type) == true) frameStr = frameName[type];

        if (string.IsNullOrEmpty(frameStr) == false) {
            frameSprite = UnitySpriteColleciton.GetSprite(frameStr);

            if (!isFlipped) {
                // A flipped box keeps its back side; the new sprite appears once it turns face up.
                OnChangeFrameSprite((int)AnimationOfflineSprite.ShowFront);
            }
        }
    }

    public override bool DestroyBlock(GameObject effectPrefab, IBlock[] blocks) {
        // Later calls return false without repeating the animation or sound.
        if (destroyedAlready) return false;
        destroyedAlready = true;

        if (killedWithBlock != null) {
            // The special icon is added only when the box was destroyed by another block.
            SingletonGameobject<BoardController>.instance.AddSpecialIcon(this);
        }

        frame.GetComponent<Renderer>().sortingLayerName = "Popup";
        // Reparenting lets the scale and fade continue after this block itself is destroyed.
        frame.gameObject.transform.parent = transform.parent;
        TweenScale scaleTw = TweenScale.Begin(frame.gameObject, 1, new Vector3(2, 2, 1));
        scaleTw.method = UITweener.Method.EaseIn;
        TweenAlpha alphaTw = TweenAlpha.Begin(frame.gameObject, 1, 0);
        alphaTw.method = UITweener.Method.EaseIn;
        frame.gameObject.AddComponent<SelfDestroyObject>();
        AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_friends_mission");

        return base.DestroyBlock(effectPrefab, blocks);
    }

    #region IBlockShuffle implementation

    public bool ShuffleAvailable() {
        return true;
    }

    #endregion

    #region IBlockHammer implementation

    public bool CanDestroyByHammer() {
        return true;
    }

    #endregion
}
