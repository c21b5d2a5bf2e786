/*
 * Drives the basic tutorial prefab's interactive pages through the parent layer's OnChangePage. On
 * pages 2, 4 and 6 it shows the block sets ec1, ec2 and ec3 for the player to press and release.
 * Each release drops one of two alternating selection boxes on the released block. count tracks
 * the releases still needed; reaching zero advances the layer or, on page 6, clears a matched
 * pair. OnTouch advances on a plain tap.
 */
using UnityEngine;
using ZenleTia.Extensions;

/// <summary>
/// 기본 튜토리얼
/// </summary>
public class SimpleTutorial_Basic : MonoBehaviour
{
    /// <summary>
    /// Set in Start; while it is null, no page events arrive and OnTouch does nothing.
    /// </summary>
    private SimpleTutorialLayer layer;

    private GameObject currentPageObject;
    private GameObject currentBlocks;

    /// <summary>
    /// Releases still needed before the current block set finishes; set to 2 on pages 2, 4 and 6,
    /// and again after the first pair clears.
    /// </summary>
    private int count;
    /// <summary>
    /// Two markers used in turn; selectionIndex goes 0, 1, 0, so the last two released blocks stay
    /// marked.
    /// </summary>
    private BlockSelectionBox[] blockSelectionBox;
    private int selectionIndex = 0;
    private int pageIndex = 0;

    private bool prevBlockIsGreen = true;

    /// <summary>
    /// Needs children bs1 and bs2 with BlockSelectionBox. Start also hides the layer's background.
    /// </summary>
    void Start()
    {
        layer = gameObject.GetComponentInParent<SimpleTutorialLayer>();
        if (!layer)
        {
            return;
        }

		blockSelectionBox = new BlockSelectionBox[2];
		blockSelectionBox[0] = transform.FindChild ("bs1").GetComponent<BlockSelectionBox> ();
		blockSelectionBox[1] = transform.FindChild ("bs2").GetComponent<BlockSelectionBox> ();
        layer.OnChangePage += OnChangePage;
        layer.SetBackground(false);
    }

    /// <summary>
    /// Pages 4, 6 and 8 call SetActive on the currentBlocks set by an earlier page, so they assume
    /// page 2 was shown first. Any unlisted page, such as complete (500) or last (501), hides all
    /// three block sets and both boxes.
    /// </summary>
    private void OnChangePage(int i, GameObject p)
    {
        pageIndex = i;
        currentPageObject = p;

        switch (pageIndex)
        {
            case 1:
                break;
            case 2:
                count = 2;
                currentBlocks = transform.FindChild("ec1").gameObject;
                currentBlocks.SetActive(true);
                break;
            case 3:
                SoundManager.instance.PlaySound("se_pot_clear");
                break;
            case 4:
                currentBlocks.SetActive(false);
                currentBlocks = transform.FindChild("ec2").gameObject;
                currentBlocks.SetActive(true);
                ResetSelectionBox();
                count = 2;
                break;
            case 5:
                SoundManager.instance.PlaySound("se_stun_3");
                break;
            case 6:
                currentBlocks.SetActive(false);
                currentBlocks = transform.FindChild("ec3").gameObject;
                currentBlocks.SetActive(true);
                ResetSelectionBox();
                count = 2;
                break;
            case 7:
                break;
            case 8:
                currentBlocks.SetActive(false);
                ResetSelectionBox();
                count = 0;
                break;
            default:
                ResetSelectionBox();
                transform.FindChild("ec1").gameObject.SetActive(false);
                transform.FindChild("ec2").gameObject.SetActive(false);
                transform.FindChild("ec3").gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Pressing lifts the named block 80 units and scales it to 1.5; releasing puts it back at
    /// scale 1 and moves the next selection box onto it. Nothing happens until a page change has
    /// set currentPageObject.
    /// </summary>
    private void OnPressBlock(string name, bool pressed)
    {
        if (currentPageObject)
        {
            GameObject block = currentBlocks.transform.FindChild(name).gameObject;
            if (block)
            {
                if (pressed)
                {
                    block.transform.SetLocalpositionY(block.transform.localPosition.y + 80f);
                    block.transform.localScale = new Vector3(1.5f, 1.5f, 1);
                    SoundManager.instance.PlaySound("se_block_select");
                }
                else
                {
                    block.transform.SetLocalpositionY(block.transform.localPosition.y - 80f);
                    block.transform.localScale = new Vector3(1.0f, 1.0f, 1);
                    blockSelectionBox[selectionIndex].transform.position = block.transform.position;
					blockSelectionBox[selectionIndex].gameObject.SetActive(true);
					selectionIndex = (selectionIndex + 1) % 2;
                }
            }
        }
    }

    private void ResetSelectionBox()
    {
		blockSelectionBox[0].gameObject.SetActive(false);
		blockSelectionBox[1].gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows highlights s1–s4 and t1–t4 on the current block set again.
    /// </summary>
    private void ResetP3()
    {
        currentBlocks.transform.FindChild("s1").gameObject.SetActive(true);
        currentBlocks.transform.FindChild("s2").gameObject.SetActive(true);
        currentBlocks.transform.FindChild("s3").gameObject.SetActive(true);
        currentBlocks.transform.FindChild("s4").gameObject.SetActive(true);

        currentBlocks.transform.FindChild("t1").gameObject.SetActive(true);
        currentBlocks.transform.FindChild("t2").gameObject.SetActive(true);
        currentBlocks.transform.FindChild("t3").gameObject.SetActive(true);
        currentBlocks.transform.FindChild("t4").gameObject.SetActive(true);
    }

    /// <summary>
    /// Clears the first pair on the ec3 set: hides blocks 1 and 2 with their highlights and shows
    /// l1 and d1. It then opens blocks 3 and 4 by showing their highlights and sets count back to
    /// 2.
    /// </summary>
    private void DestoryB1()
    {
        SoundManager.instance.PlaySound("se_pot_clear");
        currentBlocks.transform.FindChild("s1").gameObject.SetActive(false);
        currentBlocks.transform.FindChild("s2").gameObject.SetActive(false);
        currentBlocks.transform.FindChild("t1").gameObject.SetActive(false);
        currentBlocks.transform.FindChild("t2").gameObject.SetActive(false);

        currentBlocks.transform.FindChild("1").gameObject.SetActive(false);
        currentBlocks.transform.FindChild("2").gameObject.SetActive(false);

        currentBlocks.transform.FindChild("l1").gameObject.SetActive(true);
        currentBlocks.transform.FindChild("d1").gameObject.SetActive(true);

        ResetSelectionBox();
        currentBlocks.transform.FindChild("s3").gameObject.SetActive(true);
        currentBlocks.transform.FindChild("s4").gameObject.SetActive(true);

        currentBlocks.transform.FindChild("t3").gameObject.SetActive(true);
        currentBlocks.transform.FindChild("t4").gameObject.SetActive(true);
        count = 2;
    }

    /// <summary>
    /// Clears the second pair, shows ComboAngel and advances the layer, so the page after 6 comes
    /// only after both pairs are done.
    /// </summary>
    private void DestoryB2()
    {
        SoundManager.instance.PlaySound("se_pot_clear");
        currentBlocks.transform.FindChild("s3").gameObject.SetActive(false);
        currentBlocks.transform.FindChild("s4").gameObject.SetActive(false);
        currentBlocks.transform.FindChild("t3").gameObject.SetActive(false);
        currentBlocks.transform.FindChild("t4").gameObject.SetActive(false);

        currentBlocks.transform.FindChild("3").gameObject.SetActive(false);
        currentBlocks.transform.FindChild("4").gameObject.SetActive(false);

        currentBlocks.transform.FindChild("l2").gameObject.SetActive(true);
        currentBlocks.transform.FindChild("d2").gameObject.SetActive(true);

        ResetSelectionBox();
        currentBlocks.transform.FindChild("ComboAngel").gameObject.SetActive(true);
        layer.ShowNextPage();
    }

    /// <summary>
    /// Hides the block's s highlight on press; B2 to B4 do the same for their own blocks.
    /// </summary>
    private void OnPressB1()
    {
        prevBlockIsGreen = true;
        currentBlocks.transform.FindChild("s1").gameObject.SetActive(false);
        OnPressBlock("1", true);
    }

    private void OnPressB2()
    {
        prevBlockIsGreen = true;
        currentBlocks.transform.FindChild("s2").gameObject.SetActive(false);
        OnPressBlock("2", true);
    }

    private void OnPressB3()
    {
        prevBlockIsGreen = false;
        currentBlocks.transform.FindChild("s3").gameObject.SetActive(false);
        OnPressBlock("3", true);
    }

    private void OnPressB4()
    {
        prevBlockIsGreen = false;
        currentBlocks.transform.FindChild("s4").gameObject.SetActive(false);
        OnPressBlock("4", true);
    }

    /// <summary>
    /// Example on page 6: releasing block 1 drops count from 2 to 1, and releasing block 2 drops it
    /// to 0, which clears the first pair because pageIndex exceeds 5. On pages 2 and 4, the second
    /// release advances the page instead.
    /// </summary>
    private void OnReleaseB1()
    {
        currentBlocks.transform.FindChild("t1").gameObject.SetActive(false);
        OnPressBlock("1", false);
        if (--count <= 0)
        {
            if (pageIndex > 5)
                DestoryB1();
            else
                layer.ShowNextPage();
        }
    }

    private void OnReleaseB2()
    {
        currentBlocks.transform.FindChild("t2").gameObject.SetActive(false);
        OnPressBlock("2", false);
        if (--count <= 0)
        {
            if (pageIndex > 5)
                DestoryB1();
            else
                layer.ShowNextPage();
        }
    }

    /// <summary>
    /// When block 3 or 4 brings count to zero, the second pair is always cleared, whatever the
    /// page.
    /// </summary>
    private void OnReleaseB3()
    {
        currentBlocks.transform.FindChild("t3").gameObject.SetActive(false);
        OnPressBlock("3", false);
        if (--count <= 0)
        {
            DestoryB2();
		}
    }

    private void OnReleaseB4()
    {
        currentBlocks.transform.FindChild("t4").gameObject.SetActive(false);
        OnPressBlock("4", false);
        if (--count <= 0)
        {
            DestoryB2();
		}
    }

    /// <summary>
    /// Plays the button sound and advances the layer by one page.
    /// </summary>
    private void OnTouch()
    {
        SoundManager.instance.PlaySound("se_select_button");
        if (layer)
        {
            layer.ShowNextPage();
        }
    }
}
