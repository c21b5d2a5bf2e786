/*
 * Plays the result-screen animation for the special reward. Initialize spawns the block on the
 * progress bar, counts the reward items and sets up the reward info. Show runs Play, which locks
 * touch and springs the block onto the bar icon, then reveals the second bar and its effect. If
 * there is any reward, the last reward icon hops via JumpIcon. Play then runs the group-5 scale
 * tweens, destroys the object, re-enables touch and calls onComplete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZentazoGameObjectExtension;
using ZenleTia.Extensions;
using Zenletia.Model;
using Zenletia.World;
using Zenletia.Support;

/// <summary>
/// イベントダンジョンの月末スペシャル報酬獲得時アニメーション
/// </summary>
public class CollectBlockSpecialResultAnimation : MonoBehaviour
{
    private GameObject pieceParent;
    private EventSpecialRewardInfo rewardInfo;
    /// <summary>
    /// Number of items in the reward; only whether it is above zero matters here.
    /// </summary>
    private int rewardAmount;

    public static CollectBlockSpecialResultAnimation Create(GameObject parent, List<int> puzzles, int piece, PuzzleEventResult puzzleEventResult, EventReward reward)
    {
        var prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_RESULT, "CollectBlockSpecialResultAnimation");

        if(prefab)
        {
            return NGUITools.AddChild(parent, prefab).GetComponent<CollectBlockSpecialResultAnimation>().Initialize(puzzles, piece, puzzleEventResult, reward);
        }

        return null;
    }

    public CollectBlockSpecialResultAnimation Initialize(List<int> puzzles, int piece, PuzzleEventResult puzzleEventResult, EventReward reward)
    {
        pieceParent = transform.FindChild("Reward/ProgressBar/piece/1").gameObject;
        // A non-empty friendId counts as 1 regardless of goods. Otherwise the goods count is used,
        // and 0 when the reward or its list is null. For example, an empty friendId with three
        // goods gives 3.
        rewardAmount = (reward == null) ? 0 : (!string.IsNullOrEmpty(reward.friendId) ? 1 : ((reward.goodsList != null) ? reward.goodsList.Count : 0));

        rewardInfo = transform.FindChild("Reward").gameObject.AddComponent<EventSpecialRewardInfo>();
        rewardInfo.Init(puzzleEventResult);

        // Placed with PopupTop and 200. Unlike the pre-game popup, no extra scaling is applied.
        var block = Block_Collectable.GetBlockInstance(pieceParent, PuzzleType.SPECIAL_DAY, piece, "PopupTop", 200);

        return this;
    }

    public void Show(System.Action onComplete)
    {
        gameObject.SetActive(true);

        StartCoroutine(Play(onComplete));
    }

    private IEnumerator Play(System.Action onComplete)
    {
        SceneManager.instance.SetTouchActivate(false);

        yield return new WaitForSeconds(0.2f);

        SoundManager.instance.PlaySound("se_event_clear_special");

        yield return new WaitForSeconds(0.7f);
        var target = transform.FindChild("Reward/ProgressBar/Icon");

        // The piece container springs to the bar icon's position with strength 5.
        var sp = SpringPosition.Begin(pieceParent.transform.parent.gameObject, target.localPosition, 5f);
        sp.onFinished += ()=>
        {

        };

        yield return new WaitForSeconds(0.6f);

	    var bar2 = transform.FindChild("Reward/ProgressBar/Bar2");
        bar2.gameObject.SetActive(true);
        transform.FindChild("Reward/ProgressBar/effect").gameObject.SetActive(true);

        // Hides the piece container once the filled bar takes over.
        pieceParent.transform.parent.gameObject.SetActive(false);
    
        yield return new WaitForSeconds(0.5f);

        UISprite barSprite = bar2.GetComponent<UISprite>();
        // Widths below 32 are skipped, so the value passed is never negative; for example, 120
        // becomes 88 and 32 becomes 0.
        if (barSprite && barSprite.width >= 32)
        {
            rewardInfo.SetProgressBarWitdh(barSprite.width - 32);
        }
        // Play(false) runs the bar's alpha tween in reverse.
        bar2.GetComponent<TweenAlpha>().Play(false);

        if(rewardAmount > 0)
        {
            // JumpIcon is started without being awaited; the 1.5 s wait covers its 0.7 s hop.
            StartCoroutine(JumpIcon(rewardInfo.LastIcon, 0f));
            
            yield return new WaitForSeconds(1.5f);
        }
        else
        {
            yield return new WaitForSeconds(1f);
        }

        var tss = gameObject.GetComponentsInChildren<TweenScale>(true);
        foreach(var ts in tss)
        {
            if(ts.tweenGroup == 5)
            {
                ts.PlayForward();
            }
        }

        yield return new WaitForSeconds(0.5f);

        SceneManager.instance.SetTouchActivate(true);

        Destroy(gameObject);
        
        if(onComplete != null)
        {
            onComplete();
        }

        yield break;
    }

    /// <summary>
    /// Wraps the icon in a clone of the jump template so the clone's tweens carry it upward. After
    /// 0.7 s the icon is hidden and the clone's particle is shown.
    /// </summary>
    private IEnumerator JumpIcon(GameObject go, float delay)
    {
        if(delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        var p = transform.FindChild("jump");

        // The clone is placed at the icon's world position so the reparented icon stays where it
        // was on screen.
        var parent = NGUITools.AddChild(gameObject, p.gameObject);
        parent.transform.position = go.transform.position;
        go.transform.parent = parent.transform;

        var tp = parent.GetComponent<TweenPosition>();
        tp.from = parent.transform.localPosition;
        // The target keeps x, rises 200 units in y and sets z to 1.
        tp.to = new Vector3(parent.transform.localPosition.x, parent.transform.localPosition.y + 200, 1);

        // The icon's own tweeners are destroyed so they cannot fight the clone's movement.
        var tweeners = go.GetComponentsInChildren<UITweener>(true);
        foreach (var tw in tweeners)
        {
            Destroy(tw);
        }

        parent.SetActive(true);

        tweeners = parent.GetComponentsInChildren<UITweener>(true);
        foreach (var tw in tweeners)
        {
            tw.Play(true);
        }

        SoundManager.instance.PlaySound("se_event_reward_box");

        yield return new WaitForSeconds(0.7f);
        
        go.SetActive(false);
        
        parent.transform.FindChild("particle").gameObject.SetActive(true);
    }
}
