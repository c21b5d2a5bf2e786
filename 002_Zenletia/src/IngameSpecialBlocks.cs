/*
 * Shows the treasure box and star pouch that appear at round start. Show activates the object and
 * runs Play. Play waits for the Spine state and subscribes the handlers, then reads shared data to
 * decide which items are present. It lays them out side by side or centered, picks the matching
 * appearance animation and plays it with a sound. When the animation completes, the handlers are
 * removed, onComplete is called and the object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ZenleTia.Extensions;
using ZentazoGameObjectExtension;
using Zenletia.Support;
using Solvilin;
using Spine.Unity;
using Zenletia.Model;

public class IngameSpecialBlocks : MonoBehaviour
{
    SkeletonAnimation spineAnimation;

    GameObject treasureBox;

    GameObject starPouch;

    System.Action onComplete;

    /// <summary>
    /// In All, ~0 &lt;&lt; 2 clears the low two bits, and inverting that leaves 0b11 = 3, the same
    /// as Treasure | StarPouch.
    /// </summary>
    [Flags]
    enum SpecialBlocks
    {
        None = 0,
        Treasure = 1 << 0,
        StarPouch = 1 << 1,
        All = ~(~0 << 2),
    }

    public static IngameSpecialBlocks Create(GameObject parent)
    {
        var prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "IngameSpecialBlocks");
        
        if (prefab)
        {
            return NGUITools.AddChild(parent, prefab).GetComponent<IngameSpecialBlocks>().Initialize();
        }

        return null;
    }

    public void Show(Action onComplete)
    {
        this.onComplete = onComplete;

        gameObject.SetActive(true);
        
        StartCoroutine(Play());
    }

    private IEnumerator Play()
    {
        while(spineAnimation.state == null)
        {
            yield return null;
        }

        spineAnimation.state.Event += SpineAnimation_state_Event;
        spineAnimation.state.Complete += SpineAnimation_state_Complete;

        var blocks = SpecialBlocks.None;

        // Any treasure box type other than NONE sets the bit and picks the box sprite.
        if(AlwaysOnMonoBehaviour<SharedData>.instance.ingameTreasureBoxType != TreasureBoxType.NONE)
        {
            blocks |= SpecialBlocks.Treasure;

            SetTreasureBoxSprite();
        }

        if(AlwaysOnMonoBehaviour<Zenletia.Support.MapData>.instance.HasStarPouch)
        {
            blocks |= SpecialBlocks.StarPouch;
        }
        
        // With both items they sit at x = -110 and 110, y = 120, at scale 1. A single item centers
        // at (0, 130) at scale 1.2. Both objects are positioned even if one stays hidden.
        treasureBox.transform.localPosition = (blocks == SpecialBlocks.All) ? new Vector3(-110, 120) : new Vector3(0, 130);
        starPouch.transform.localPosition = (blocks == SpecialBlocks.All) ? new Vector3(110, 120) : new Vector3(0, 130);

        treasureBox.GetComponent<TweenScale>().to = (blocks == SpecialBlocks.All) ? new Vector3(1, 1, 1) : new Vector3(1.2f, 1.2f, 1);
        starPouch.GetComponent<TweenScale>().to = (blocks == SpecialBlocks.All) ? new Vector3(1, 1, 1) : new Vector3(1.2f, 1.2f, 1);

        treasureBox.SetActive((blocks & SpecialBlocks.Treasure) == SpecialBlocks.Treasure);
        starPouch.SetActive((blocks & SpecialBlocks.StarPouch) == SpecialBlocks.StarPouch);

        // With neither item the name stays null, so no animation or sound starts and this object
        // never reaches Complete.
        var animationName = (blocks == SpecialBlocks.All) ? "appearance_dubble" : (blocks == SpecialBlocks.Treasure) ? "appearance_treasure" : (blocks == SpecialBlocks.StarPouch) ? "appearance_starpack" : null;

        if(!string.IsNullOrEmpty(animationName))
        {
            spineAnimation.state.SetAnimation(0, animationName, false);

            SoundManager.instance.PlaySound("se_special_chance");
        }
    }

    private void SetTreasureBoxSprite()
    {
        // Types other than gold, silver and bronze leave spriteName null and keep the prefab's
        // sprite.
        var spriteName = (string)null;

        switch((TreasureBoxType)AlwaysOnMonoBehaviour<SharedData>.instance.ingameTreasureBoxType)
        {
            case TreasureBoxType.GOLD: spriteName = "treasurebox_gold"; break;
            case TreasureBoxType.SILVER: spriteName = "treasurebox_silver"; break;
            case TreasureBoxType.BRONZE: spriteName = "treasurebox_bronze"; break;
        }

        if(!string.IsNullOrEmpty(spriteName))
        {
            treasureBox.GetComponent<SpriteRenderer>().sprite = UnitySpriteColleciton.GetSprite(spriteName);
        }
    }

    IngameSpecialBlocks Initialize()
    {
        GetObjectReference();

        // The two-argument Vector3 leaves z at 0, so x and y are scaled by 1.2.
        transform.localScale = new Vector3(1.2f, 1.2f);

        return this;
    }

    private void SpineAnimation_state_Complete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Handlers are removed before the callback so a later event cannot reach a destroyed
        // object.
        spineAnimation.state.Event -= SpineAnimation_state_Event;
        spineAnimation.state.Complete -= SpineAnimation_state_Complete;

        if (onComplete != null)
        {
            onComplete();
        }

        Destroy(gameObject);
    }

    private void SpineAnimation_state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // Events are read, but ready and go cause no action here.
        var name = (e != null && e.Data != null) ? e.Data.Name : null;
        switch (name)
        {
            case "ready": break;
            case "go": break;
        }
    }

    private void GetObjectReference()
    {
        spineAnimation = transform.FindChild("spine").GetComponent<SkeletonAnimation>();
        treasureBox = transform.FindChild("treasure").gameObject;
        starPouch = transform.FindChild("starpouch").gameObject;
    }
}
