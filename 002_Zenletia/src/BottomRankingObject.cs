/*
 * Singleton strip at the bottom of the screen that shows stage leaderboard cards. The `instance`
 * getter builds it on first use by cloning a prefab from the common rank asset bundle.
 * `InitAndShow` fills it once: it caches child objects, registers a swipe callback, picks the
 * background for the stage type, and for a non-guest builds four cards that `InitRankObjectItems`
 * fills from the leaderboard and invitable friends. When the user ranks outside the top four, four
 * more cards form a second page. The arrows or a horizontal swipe slide the Ranks root between x 0
 * and -720 to move between pages. `Close` clears the static field so the next access builds a new
 * strip.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BottomRankingObject : MonoBehaviour
{
    /// <summary>
    /// Shared by every access; while null, the next read of `instance` loads and attaches a fresh
    /// copy.
    /// </summary>
    private static BottomRankingObject _instance;

    private UISprite bgSprite;
    private List<RankingObjectItem> rankItems = new List<RankingObjectItem>();
    private TweenPosition rankItemsRootTween;
    private GameObject pageArrowLeft;
    private GameObject pageArrowRight;

    private TouchInputManager touchInputManager;
    private bool initialized = false;
    /// <summary>
    /// Offset last added to every child panel, kept so `RefreshPanelDepth` can remove it before
    /// applying a new base.
    /// </summary>
    private int addedDepth = 0;

    public static BottomRankingObject instance
    {
        get 
        {
            if (_instance == null)
            {
                // A missing prefab or a missing top layer both log the same error and return null,
                // leaving `_instance` unset so the next read tries again.
                var prefab = AssetBundleManager.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.COMMON_RANK,
                    "BottomRankingObject");

				if (prefab != null && null != SceneManager.instance.GetToppestLayer())
				{
					// The strip becomes a sibling of the topmost layer, under that layer's parent.
					var go = NGUITools.AddChild(SceneManager.instance.GetToppestLayer().transform.parent.gameObject, prefab);
                    _instance = go.GetComponent<BottomRankingObject>();
                    return _instance;
                }
                else
                {
					Zentazo.Logger.LogError("There is no BottomRankingObject in bundle");
                }
                return null;
            }
            return _instance;
        }
    }

    public void InitAndShow(UIPanel currentLayerPanel)
    {
        // Depth is realigned on every call, including calls after initialization.
        RefreshPanelDepth(currentLayerPanel);
        // Only the first call builds content, so guest status and the background sprite are fixed
        // from that point; later calls only reshow the strip.
        if (!initialized)
        {
            if (pageArrowLeft == null)
            {
                pageArrowLeft = transform.Find("PageArrowLeft").gameObject;
            }

            if (pageArrowRight == null)
            {
                pageArrowRight = transform.Find("PageArrowRight").gameObject;
            }

            if (bgSprite == null)
            {
                bgSprite = transform.Find("BgSprite").GetComponent<UISprite>();
            }

            if (null == touchInputManager)
            {
                touchInputManager = GetComponent<TouchInputManager>();
            }

            if (null != touchInputManager)
            {
                // Only the move callback is given; swipes arrive in `OnTouchMove`.
                touchInputManager.AddTrackingTouchInput(true, null, null, this.OnTouchMove);
            }

            bgSprite.spriteName = (Zenletia.Support.MapData.instance.IsBossStage ? "s_rank_boss_stage_back" : "s_rank_normal_stage_back");
            // Free ratio lets `MakePixelPerfect` apply the sprite's native size. Switching to
            // BasedOnWidth then scales the height with the width, e.g. a 360x100 sprite becomes
            // 720x200.
            bgSprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            bgSprite.MakePixelPerfect();
            bgSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
            bgSprite.width = 720;

			if (!Zenletia.Support.LineGameManager.instance.GetIsGuest())
			{
				// The first four cards must exist before `InitRankObjectItems` indexes slots 0 to
				// 3.
				CreateRankingObjectItem(4);

				rankItemsRootTween = transform.Find("Ranks").GetComponent<TweenPosition>();

				transform.Find("BgSprite/GuestSprite").gameObject.SetActive(false);

				InitRankObjectItems();
			}
			else
			{
				transform.Find("BgSprite/GuestSprite").gameObject.SetActive(true);
			}

            initialized = true;
        }

        gameObject.SetActive(true);
        GetComponent<UIPanel>().enabled = true;
    }
    
    /// <summary>
    /// Clones the hidden template under Ranks and places each clone by its index n in `rankItems`
    /// at x = -270 + 180n. Indices 0–3 land at -270, -90, 90, 270 and 4–7 at 450…990, exactly 720
    /// further right. Each clone rises from y -300 to y 40 after a delay of 0.2 s per index.
    /// </summary>
    void CreateRankingObjectItem(int count)
    {
        GameObject original = transform.Find("Ranks/RankingObjectItem").gameObject;
        for (int i = 0; i < count; ++i)
        {
            GameObject go = NGUITools.AddChild(transform.Find("Ranks").gameObject, original);
            rankItems.Add(go.GetComponent<RankingObjectItem>());

            rankItems[rankItems.Count - 1].transform.localPosition = new Vector3(
                -270 + (rankItems.Count - 1) * 180, -300, 0);

            TweenPosition tPos = rankItems[rankItems.Count - 1].GetComponent<TweenPosition>();
            tPos.from = rankItems[rankItems.Count - 1].transform.localPosition;
            tPos.to = new Vector3(-270 + (rankItems.Count - 1) * 180, 40, 0);
            tPos.delay = (rankItems.Count - 1) * 0.2f;
            tPos.PlayForward();
        }
    }

    /// <summary>
    /// Finds the highest depth among all panels under the given base panel (inactive included,
    /// never below 0) and shifts this object's panels by the change since the last call. Example:
    /// base 5 first adds 5; base 12 next subtracts 5 and adds 12, a net +7.
    /// </summary>
    public void RefreshPanelDepth(UIPanel currentLayerBasePanel)
    {
        var list = new List<UIPanel>();
        var baseDepth = 0;

        currentLayerBasePanel.GetComponentsInChildren<UIPanel>(true, list);

        for (var i = 0; i < list.Count; ++i)
        {
            if (list[i].depth > baseDepth)
            {
                baseDepth = list[i].depth;
            }
        }

        foreach (var p in GetComponentsInChildren<UIPanel>(true))
        {
            p.depth -= addedDepth;
            p.depth += baseDepth;
        }

        addedDepth = baseDepth;
    }

    /// <summary>
    /// Picks the leaderboard for the current stage and fetches up to four invitable friends.
    /// Friends are consumed from the front, so each one fills at most one card.
    /// </summary>
    void InitRankObjectItems()
    {
        var leaderboard = SdkManager.instance.GetLeaderboard(Zenletia.Support.Constant.LEADERBOARD_STAGE_SCORE_RANK(Zenletia.Support.SharedData.instance.stage));

        var invitedFriends = SdkManager.instance.GetRandomInvitableFriends(4);
        
        if (leaderboard != null && leaderboard.rankInfoes != null)
        {
            // The user's own entry is the one whose mid equals the user's id.
            var userRank = leaderboard.rankInfoes.Find(m => m.mid == SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID));
            if (userRank != null)     //내 랭킹이 존재하는지
            {
                // In the top four, the single page shows entries 0–3. Slots past the entry count
                // take invitable friends, then defaults; e.g. 2 entries and 1 friend give entry,
                // entry, invite, default.
                if(userRank.rank > 0 && userRank.rank < 5) //내 랭킹이 1위 이상 4위 이하인 경우
                {
                    for (var i = 0; i < 4; ++i)
                    {
                        if (i < leaderboard.rankInfoes.Count)
                        {
                            rankItems[i].InitializeRankInfo(leaderboard.rankInfoes[i]);
                        }
                        else
                        {
                            if(invitedFriends != null && invitedFriends.Count > 0)
                            {
                                //친구 초대 
                                rankItems[i].InitializeInvite(invitedFriends[0]);
                                invitedFriends.RemoveAt(0);
                            }
                            else 
                            {
                                rankItems[i].InitializeDefault();
                            }
                        }
                    }
                }
                else //내 랭킹이 그외인 경우
                {
                    // Outside the top four, the first page shows at most the first four entries.
                    for (var i = 0; i < 4; ++i)  //기본 랭킹 보여주기
                    {
                        if (i < leaderboard.rankInfoes.Count)
                        {
                            rankItems[i].InitializeRankInfo(leaderboard.rankInfoes[i]);
                        }
                    }

                    // Adds cards 4–7 as the second page and shows only the right arrow.
                    CreateRankingObjectItem(4); //아이템 추가
                    SetPageButton(false, true);

                    // Card 4, the first on the second page, shows the user's own entry.
                    rankItems[4].InitializeRankInfo(userRank);  //나의 랭킹 보여주기
                    
                    // Cards 5–7 take invitable friends, then defaults; no friend was used on the
                    // first page in this branch.
                    for (var i = 5; i < rankItems.Count; ++i)  //나머지 초대가능친구로 채우기
                    {
                        if (invitedFriends != null && invitedFriends.Count > 0)
                        {
                            //친구 초대 
                            rankItems[i].InitializeInvite(invitedFriends[0]);
                            invitedFriends.RemoveAt(0);
                        }
                        else
                        {
                            rankItems[i].InitializeDefault();
                        }
                    }
                }
            }
            else //내 랭킹은 없지만 스테이지 랭킹이 1개이상 있는 경우
            {  
                // With no entry for the user, filling matches the top-four case.
                for (var i = 0; i < 4; ++i)  //기본 랭킹 보여주기
                {
                    if (i < leaderboard.rankInfoes.Count)
                    {
                        rankItems[i].InitializeRankInfo(leaderboard.rankInfoes[i]);
                    }
                    else
                    {
                        if (invitedFriends != null && invitedFriends.Count > 0)
                        {
                            //친구 초대 
                            rankItems[i].InitializeInvite(invitedFriends[0]);
                            invitedFriends.RemoveAt(0);
                        }
                        else
                        {
                            rankItems[i].InitializeDefault();
                        }
                    }
                }
            }
        }
        else //스테이지 랭킹이 하나도 없는경우
        {
            // With no leaderboard or no entry list, each existing card (four at this point) shows
            // the default.
            for (var i = 0; i < rankItems.Count; ++i)
            {
                rankItems[i].InitializeDefault();
            }
        }
    }

    /// <summary>
    /// Arrow visibility doubles as page state: `OnTouchMove` reads `activeSelf` to decide which
    /// slide is allowed.
    /// </summary>
    void SetPageButton(bool left, bool right)
    {
        pageArrowLeft.SetActive(left);
        pageArrowRight.SetActive(right);
    }

    public void ShowRightPage()
    {
        SetPageButton(true, false);

        // Starting from the current position lets a slide reverse smoothly mid-way;
        // `ResetToBeginning` restarts the 0.5 s tween.
        rankItemsRootTween.from = rankItemsRootTween.transform.localPosition;
        // -720 is four card spacings of 180, bringing cards 4–7 to x -270…270.
        rankItemsRootTween.to = new Vector3(-720, 0, 0);
        rankItemsRootTween.duration = 0.5f;

        rankItemsRootTween.ResetToBeginning();
        rankItemsRootTween.PlayForward();
    }

    public void ShowLeftPage()
    {
        SetPageButton(false, true);

        rankItemsRootTween.from = rankItemsRootTween.transform.localPosition;
        rankItemsRootTween.to = Vector3.zero;
        rankItemsRootTween.duration = 0.5f;

        rankItemsRootTween.ResetToBeginning();
        rankItemsRootTween.PlayForward();
    }

    void OnTouchMove(TouchInputManager.TouchInfo touchInfo)
    {
        // Acts once per touch: after the first processed drag the touch is marked expired, so the
        // rest of the gesture is ignored.
        if (touchInfo.expired == false && touchInfo.dragProcessed)
        {
            // Dragging right shows the left page and dragging left shows the right page, each only
            // while its arrow is visible; zero movement only expires the touch.
            if (touchInfo.delta.x > 0)
            {
                if (pageArrowLeft.activeSelf)
                {
                    ShowLeftPage();
                }
            }
            else if (touchInfo.delta.x < 0)
            {
                if (pageArrowRight.activeSelf)
                {
                    ShowRightPage();
                }
            }
            touchInfo.expired = true;
        }
    }
    
    public void Hide()
    {
        // Hides only the card row; the background and the singleton stay.
        transform.Find("Ranks").gameObject.SetActive(false);
    }

    public void Close()
    {
        // Clearing the static field first makes the next `instance` read build a new strip.
        BottomRankingObject._instance = null;
        rankItems.Clear();
        Destroy(gameObject);
    }
}
