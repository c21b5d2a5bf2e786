/*
 * Builds a row of letter blocks for the alphabet puzzle event from the event's display words,
 * centres the row horizontally, and greys the frames of letters not yet collected. Initialize
 * finds the grid, switches off its layout, and builds the blocks only when an event is held. It
 * then moves the optional border onto one of the blocks just created, so the border step relies on
 * InitializeBlocks having run first. Blocks hands the built list to other code.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenletia.Support;
using ZenleTia.Extensions;

public class CollectableEventAlphabet : MonoBehaviour {

    private UIGrid grid = null;
    private List<Block_Collectable> blocks = new List<Block_Collectable>();
    
    public void Initialize(List<int> puzzles, int rewardCount, string sortingOrderName, int sortingOrder, int withBorder = -1)
    {
        grid = transform.FindChild("grid").GetComponent<UIGrid>();
        // The grid's own layout is switched off because InitializeBlocks places every block's x
        // position by hand.
        grid.enabled = false;

        if (SharedData.instance.puzzleEvent != null)
        {
            InitializeBlocks(puzzles, rewardCount, sortingOrderName, sortingOrder);
        }

        if(withBorder >= 0)
        {
            Transform border = transform.FindChild("border");
            // withBorder counts letter blocks only, not spaces. An index past the end, or an empty
            // list when no event is held, leaves the border where it was.
            if (border && blocks.Count > withBorder)
            {
                border.position = blocks[withBorder].transform.position;
                Vector3 pos = border.localPosition;
                pos.x -= 9f;
                pos.y += 7f;
                border.localPosition = pos;
            }
        }
    }

    public List<Block_Collectable> Blocks
    {
        get { return blocks; }
    }

    void InitializeBlocks(List<int> puzzles, int rewardCount, string sortingOrderName, int sortingOrder)
    {
        blocks.Clear();

        string words = SharedData.instance.puzzleEvent.displayWords;
        // Once the given reward count reaches the event's reward count, no block is greyed.
        bool completed = SharedData.instance.puzzleEvent.rewardCount <= rewardCount;

        UnitySpriteColleciton.LoadSprites(AssetBundleManager.ASSET_BUNDLES.INGAME_BLOCKS, "Block2_t2");

        int letterIndex = 0;
        int grayIndex = 0;

        float positionX = 0.0f;
        float big = 67f;
        float small = 30f;

        foreach (char ch in words)
        {
            if (ch >= 'A' && ch <= 'Z')
                positionX += big;
            else
                positionX += small;
        }
        // Example: for "AB C" the widths sum to 67+67+30+67 = 231, so the start is 16 -
        // (231-30)*0.5 = -84.5. Each letter is then placed and the position advances by its width.
        positionX = 16f + - (positionX - small) * 0.5f;

        foreach (char ch in words)
        {
            if (ch >= 'A' && ch <= 'Z')
            {
                // Each letter's sorting order is the base plus 5 plus 4 per letter, so letter 0
                // gets base+5 and letter 1 gets base+9.
                GameObject block = Block_Collectable.GetBlockInstance(grid.gameObject, SharedData.instance.puzzleEvent.puzzleType, letterIndex, sortingOrderName, sortingOrder + letterIndex * 4 + 5);
                Block_Collectable blockC = block.GetComponent<Block_Collectable>();
                blocks.Add(blockC);
                // A letter is grey when the event isn't complete and its index isn't in puzzles
                // (or puzzles is null). grayIndex counts only the greyed blocks, so they get
                // consecutive numbers.
                if (!completed && (puzzles == null || puzzles.Contains(letterIndex) == false))
                    blockC.SetFrameGray(grayIndex++);

                ++letterIndex;

                block.transform.SetLocalpositionX(positionX);

                positionX += big;
            }
            else
                positionX += small;
        }
    }
}
