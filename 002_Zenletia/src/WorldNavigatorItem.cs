/*
 * Renders one row of the world-select scroll list. UpdateData receives a wrap index, a real index
 * and a data object, looks up child widgets on first use, then SetData works out the world's state
 * from the user's active world and fills the background, icon, star bar and friend photos. Slide
 * uses Invoke to run SlideIn or SlideOut, which play the tweens on animatedRoot forward or in
 * reverse. The slided flag records the last direction, so a later SetData snaps the row to its
 * slid-in pose instead of waiting for a tween. OnClickItem passes the current data to
 * onClickNavigateItem when a handler is set.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenleTia.Extensions;
using Zenletia.Model;
using Zenletia.Support;

public class WorldNavigatorItem : MonoBehaviour {
    [SerializeField]
    public System.Action<WorldNavigator.WorldNavigateInfo> onClickNavigateItem = null;

    // object-reference.
    GameObject root = null;
    UISprite backgroundSprite = null;

    UITexture worldIconTexture = null;

    UIProgressBar progressbar = null;
    UISprite progressbarIcon = null;
    UILabel progressbarLabel = null;

    UILabel worldNoLabel = null;
    UIGrid buddyListGrid = null;

    /// <summary>
    /// Stays -1 until the first UpdateData call; Index returns this value, not realIndex.
    /// </summary>
    int wrapIndex = -1;
    int realIndex = -1;
    /// <summary>
    /// An extra empty widget under root, created only for the first or last world and destroyed on
    /// every UpdateData.
    /// </summary>
    GameObject scrollAttachedObject = null;

    WorldNavigator.WorldNavigateInfo data = null;

    /// <summary>
    /// Defaults to OPENED, the enum's zero value, until SetData runs.
    /// </summary>
    WORLD_STATE state = 0;
    enum WORLD_STATE
    {
        OPENED,
        ACTIVE,
        CLOSED,
    }

    /// <summary>
    /// SetWorldState uses index 0 as the background sprite and index 2 as the star-bar icon sprite.
    /// </summary>
    Dictionary<WORLD_STATE, string[]> spriteNames = new Dictionary<WORLD_STATE, string[]> ()
    {
        { WORLD_STATE.OPENED, new string[]{"navi_back_on", "navi_world_img_back_normal", "navi_star"} },
        { WORLD_STATE.ACTIVE, new string[]{"navi_back_now", "navi_world_img_back_on", "navi_star"} },
        { WORLD_STATE.CLOSED, new string[]{"navi_back_off", "navi_world_img_back_dis", "navi_world_lock"} },
    };

    void Awake()
    {
    }

    /// <summary>
    /// Requires fixed child names under animatedRoot; if a child is missing, FindChild yields null
    /// and the following GetComponent call throws.
    /// </summary>
    void SetObjectReference()
    {
        Transform animatedRoot = transform.FindChild("animatedRoot");

        root = animatedRoot.gameObject;

        backgroundSprite = animatedRoot.GetComponent<UISprite>();
        worldIconTexture = animatedRoot.FindChild ("world_icon").GetComponent<UITexture>();

        progressbar = animatedRoot.FindChild("star_bar").GetComponent<UIProgressBar>();
        progressbarIcon = progressbar.transform.FindChild("icon").GetComponent<UISprite>();
        progressbarLabel = progressbar.transform.FindChild("star_label").GetComponent<UILabel>();

        worldNoLabel = animatedRoot.FindChild ("world_no").GetComponent<UILabel>();
        buddyListGrid = animatedRoot.FindChild("buddyList").GetComponent<UIGrid>();
    }

    bool slided = false;
    public void UpdateData(int wrapIndex, int realIndex, object data)
    {
        // backgroundSprite serves as the marker that references are cached, so the child lookup
        // runs once, on the first UpdateData.
        if (!backgroundSprite)
        {
            SetObjectReference();
        }

        this.wrapIndex = wrapIndex;
        this.realIndex = realIndex;

        // A recycled row could otherwise keep the first/last spacer from the world it showed
        // before.
        if (scrollAttachedObject)
        {
            Destroy(scrollAttachedObject);
            scrollAttachedObject = null;
        }

        // The is-check already rejects null. Any other payload hides root and clears data, so
        // SlideIn and SlideOut take their empty-row branches.
        if (data != null && data is WorldNavigator.WorldNavigateInfo)
        {
            root.SetActive(true);

            SetData(data as WorldNavigator.WorldNavigateInfo);
        }
        else
        {
            root.SetActive(false);
            this.data = null;
        }
    }

    public int Index
    {
        get
        {
            return wrapIndex;
        }
    }

    void SetData(WorldNavigator.WorldNavigateInfo data)
    {
        this.data = data;

        // Both branches give 15, so the goal is always 45 stars (15 × 3).
        int worldGateStarCount = ((data.worldNum == 1 ? 15 : 15) * 3);
        int activeWorld = LineGameManager.instance.GetUser().activeWorld;

        // With activeWorld 3: world 3 is ACTIVE, world 2 is OPENED and world 4 is CLOSED.
        state = (data.worldNum == activeWorld ? WORLD_STATE.ACTIVE : (data.worldNum < activeWorld ? WORLD_STATE.OPENED : WORLD_STATE.CLOSED));

        // A row that has already slid in gets its final pose directly: x 0 when active and 15
        // otherwise, the same target SlideIn gives TweenPosition.
        if(slided)
        {
            root.GetComponent<UIWidget>().alpha = 1.0f;
            root.transform.SetLocalpositionX((state == WORLD_STATE.ACTIVE ? 0 : 15));
        }

        SetWorldState(state);

        worldNoLabel.text = string.Format("{0}", data.worldNum);
        worldIconTexture.mainTexture = AssetBundleManager.instance.LoadFrom<Texture2D> (AssetBundleManager.ASSET_BUNDLES.WORLD_BACKGROUND, data.worldNum.ToString ());
        worldIconTexture.MakePixelPerfect ();
        worldIconTexture.GetComponent<TweenScale>().enabled = (state == WORLD_STATE.ACTIVE);

        Color color = worldIconTexture.color;
        // Closed worlds draw the icon at 40% alpha; opened and active worlds use full alpha.
        color.a = (state == WORLD_STATE.CLOSED ? 0.4f : 1.0f);

        worldIconTexture.color = color;

        // For example, 30 gathered stars give the label "30/45" and a bar value of about 0.667.
        progressbarLabel.text = string.Format("{0}/{1}", data.gatheredStars, worldGateStarCount);
        progressbar.value = (data.gatheredStars / (float)worldGateStarCount);

        SetFriendsPicture(activeWorld);

        // The spacer sits 100 units below root for the first world and 100 units above it for the
        // last world.
        if(data.isFirstWorld || data.isLastWorld)
        {
            scrollAttachedObject = new GameObject("-", typeof(UIWidget));
            scrollAttachedObject.transform.parent = root.transform;
            scrollAttachedObject.transform.localScale = Vector3.one;
            scrollAttachedObject.transform.localPosition = new Vector3(0, 100.0f * (data.isFirstWorld ? -1 : 1), 0.0f);
        }

        root.SetActive(true);
    }

    /// <summary>
    /// Shuffles data.gameFriends in place, so the list itself is reordered. Grid children are
    /// walked with index counting down from childCount-1 to 0. With three children on the active
    /// world, the children show friends[2], friends[1] and then the user's own photo. On other
    /// worlds the last child shows friends[0].
    /// </summary>
    void SetFriendsPicture(int activeWorld)
    {
        if(data.gameFriends != null)
        {
            data.gameFriends.Shuffle();
        }

        int index = buddyListGrid.transform.childCount - 1;
        foreach(Transform child in buddyListGrid.transform)
        {
            string photoUrl = null;
            string statusIconName = "navi_profile_normal";

            // Only the active world's row shows the user; on other rows index 0 falls through to a
            // friend.
            if(index == 0 && data.worldNum == activeWorld)
            {
                photoUrl = LineGameManager.instance.GetUser().pictureUrl;
                statusIconName = "navi_profile_me";
            }
            else if(data.gameFriends != null && data.gameFriends.Count > index)
            {
                photoUrl = (data.gameFriends[index] != null ? data.gameFriends[index].profileImgUrl : null);
                // Friends on worlds past the active one get the off icon; the rest get the on
                // icon.
                statusIconName = (data.worldNum > activeWorld ? "navi_profile_off" : "navi_profile_on");
            }

            UISprite statusIcon = child.FindChild("t").GetComponent<UISprite>();
            // Used only when the child has no existing UITexture; otherwise the old texture's
            // depth is kept.
            int depth = 50;  // MAGIC NUMBER: アイコンはこの深度以上
            UITexture profilePhotoImage = child.gameObject.GetComponent<UITexture>();

            // The old UITexture is destroyed at once and a fresh one is added, so each refresh
            // starts from a new component at the same depth.
            if(profilePhotoImage != null)
            {
                depth = profilePhotoImage.depth;
                DestroyImmediate(profilePhotoImage);
            }

            profilePhotoImage = child.gameObject.AddComponent<UITexture>();
            profilePhotoImage.depth = depth;

            profilePhotoImage.SetDirty();

            // With no URL the texture is cleared, but the status icon below is still set.
            if (!string.IsNullOrEmpty(photoUrl))
            {
                ProfilePhotoManager.instance.LoadPhoto(photoUrl, profilePhotoImage);

                profilePhotoImage.MakePixelPerfect();

                // Forces a 35×35 size after MakePixelPerfect has applied the texture's native
                // size.
                profilePhotoImage.width = 35;
                profilePhotoImage.height = 35;
            }
            else
            {
                profilePhotoImage.mainTexture = null;
            }

            statusIcon.spriteName = statusIconName;
            index--;
        }
    }

    /// <summary>
    /// true schedules SlideIn and false schedules SlideOut after delay seconds. Invoke looks the
    /// method up by its string name, so renaming either method breaks this call.
    /// </summary>
    public void Slide(bool inout, float delay)
    {
        if(inout)
        {
            Invoke("SlideIn", delay);
        }
        else
        {
            Invoke("SlideOut", delay);
        }
    }

    /// <summary>
    /// Marks the row as slid in. A row with data is shown and plays every tweener on animatedRoot
    /// forward. An empty row is snapped to the rest pose and kept hidden.
    /// </summary>
    void SlideIn ()
    {
        slided = true;
        if(data != null)
        {
            root.SetActive(true);
            UITweener[] tweens = transform.FindChild("animatedRoot").GetComponents<UITweener>();
            if(tweens != null)
            {
                foreach(UITweener tween in tweens)
                {
                    // Retargets the position tween to the same x that SetData uses for a slid row.
                    if(tween is TweenPosition)
                    {
                        (tween as TweenPosition).to = new Vector3((state == WORLD_STATE.ACTIVE ? 0 : 15), 0.0f, 0.0f);
                    }
                    tween.Play(true);
                }
            }
        }
        else
        {
            // Empty rows rest at x 15 with full alpha but stay inactive.
            root.transform.localPosition = new Vector3(15.0f, 0.0f, 0.0f);
            root.GetComponent<UIWidget>().alpha = 1.0f;
            root.SetActive(false);
        }
    }

    /// <summary>
    /// Plays the tweens in reverse for rows with data. Empty rows snap to x 190 with zero alpha and
    /// stay hidden.
    /// </summary>
    void SlideOut()
    {
        slided = false;
        if(data != null)
        {
            UITweener[] tweens = transform.FindChild("animatedRoot").GetComponents<UITweener>();
            if(tweens != null)
            {
                foreach(UITweener tween in tweens)
                {
                    tween.Play(false);
                }
            }
        }
        else
        {
              root.transform.localPosition = new Vector3(190.0f, 0.0f, 0.0f);
              root.GetComponent<UIWidget>().alpha = 0.0f;
              root.SetActive (false);
        }
    }

    /// <summary>
    /// A closed world hides the star bar through zero alpha and also hides its label. The
    /// world-number label gets white with the FriendsTitle effect when active, and a plain fixed
    /// color otherwise.
    /// </summary>
    void SetWorldState(WORLD_STATE state)
    {
        backgroundSprite.spriteName = spriteNames[state][0];

        progressbar.alpha = (state == WORLD_STATE.CLOSED ? 0.0f : 1.0f);
        progressbarLabel.gameObject.SetActive(state != WORLD_STATE.CLOSED);
        progressbarIcon.spriteName = spriteNames[state][2];
        progressbarIcon.MakePixelPerfect ();

        switch (state)
        {
        case WORLD_STATE.ACTIVE:
            worldNoLabel.color = Color.white;
            worldNoLabel.effectStyle = UILabel.Effect.FriendsTitle;
            break;
        case WORLD_STATE.CLOSED:
            worldNoLabel.color = new Color(0x45 / 255.0f, 0x35 / 255.0f, 0x1a / 255.0f);
            worldNoLabel.effectStyle = UILabel.Effect.None;
            break;
        case WORLD_STATE.OPENED:
            worldNoLabel.color = new Color(0xb6 / 255.0f, 0x9f / 255.0f, 0x72 / 255.0f);
            worldNoLabel.effectStyle = UILabel.Effect.None;
            break;
        }
    }

    /// <summary>
    /// For an empty row, data is null and the handler receives null.
    /// </summary>
    void OnClickItem()
    {
        if(onClickNavigateItem != null)
        {
            onClickNavigateItem (data);
        }
    }
}
