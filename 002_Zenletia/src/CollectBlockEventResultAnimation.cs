/*
 * Plays the result-screen sequence for a collected jigsaw piece. Initialize resolves the children
 * for the given piece and precomputes three things: whether the piece is new, the count to show
 * afterward, and which side the piece falls to. Show activates the object and runs Play. Play
 * locks touch, plays a sound, springs the piece toward its slot, then awaits either PlayNewPiece
 * or PlayStarPocket. After that branch, touch is re-enabled, the object is destroyed and
 * onComplete is called.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ZentazoGameObjectExtension;
using ZenleTia.Extensions;
using Zenletia.Support;
using Zenletia.World;

public class CollectBlockEventResultAnimation : MonoBehaviour
{
    private UILabel countLabel;
    private UISprite pieceSprite;
    private GameObject pieceBorder;
    private Transform pieceParent;
    private GameObject frame;
    /// <summary>
    /// Count shown once a new piece lands. Only PlayNewPiece displays it.
    /// </summary>
    private int newCount;
    /// <summary>
    /// True when the piece was not already collected. It selects the new-piece branch over the
    /// star-pouch branch.
    /// </summary>
    private bool newPiece;
    /// <summary>
    /// Which horizontal side the piece belongs to. It steers the knock-away direction in
    /// PlayStarPocket.
    /// </summary>
    private bool leftPiece = true;

    public static CollectBlockEventResultAnimation Create(GameObject parent, List<int> puzzles, int piece)
    {
        var prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_RESULT, "CollectBlockEventResultAnimation");

        if(prefab)
        {
            return NGUITools.AddChild(parent, prefab).GetComponent<CollectBlockEventResultAnimation>().Initialize(puzzles, piece);
        }

        return null;
    }

    public CollectBlockEventResultAnimation Initialize(List<int> puzzles, int piece)
    {
        var puzzlePices = GetComponentsInChildren<CollectableEventJigsawPuzzle>(true);
        foreach(var pp in puzzlePices)
        {
            // Passes -1 rather than the awarded piece and turns touch detection off, unlike the
            // pre-game popup.
            pp.Initialize(puzzles, -1, addTouchDetection: false);
        }

        countLabel = transform.FindChild("ui/label").GetComponent<UILabel>();
        pieceSprite = transform.FindChild("CollectableEventJigsawPuzzle/piece/1").GetComponent<UISprite>();
        // Border and slot children are named by one-based piece number, so piece 4 resolves
        // borders/5 and pieces/5. Both children must exist in the prefab.
        pieceBorder = transform.FindChild(string.Format("CollectableEventJigsawPuzzle/borders/{0}", (piece+1))).gameObject;
        pieceParent = transform.FindChild(string.Format("CollectableEventJigsawPuzzle/pieces/{0}", (piece+1)));

        pieceSprite.spriteName = string.Format("puzzle_01_{0:D2}", (piece+1));
        frame = transform.FindChild("CollectableEventJigsawPuzzle").gameObject;

        var _puzzles = new HashSet<int>(puzzles ?? new List<int>());
        countLabel.text = string.Format("[ff8c2b]{0}[80765d]/12", _puzzles.Count); 
    
        // Always one more than the distinct count, even for a duplicate piece, but it is only
        // displayed in the new-piece branch.
        newCount = _puzzles.Count + 1;
        // A null list makes every piece count as new.
        newPiece = (puzzles == null || puzzles.Contains(piece) == false);
        // Positions 0 and 1 within each group of four count as left. Piece 5 gives 1, so left;
        // piece 6 gives 2, so right.
        leftPiece = piece % 4 <= 1;
        return this;
    }

    public void Show(System.Action onComplete)
    {
        gameObject.SetActive(true);

        StartCoroutine(Play(onComplete));
    }

    private IEnumerator Play(Action onComplete)
    {
        // Touch stays disabled for the whole sequence and is only re-enabled after the chosen
        // branch finishes.
        SceneManager.instance.SetTouchActivate(false);

        yield return new WaitForSeconds(0.2f);

        if(newPiece)
        {
            SoundManager.instance.PlaySound("se_event_clear_puzzle");
        }
        else
        {
            SoundManager.instance.PlaySound("se_event_overlap_puzzle");
        }

        yield return new WaitForSeconds(0.7f);

        // Springs the piece container to this piece's slot position with strength 5.
        var sp = SpringPosition.Begin(pieceSprite.transform.parent.gameObject, pieceParent.localPosition, 5f);
        sp.onFinished += ()=>
        {

        };

        yield return new WaitForSeconds(0.6f);

        if(newPiece)
        {
            // The branch coroutines are awaited so teardown waits for their final pauses.
            yield return StartCoroutine(PlayNewPiece(sp));
        }
        else
        {
            yield return StartCoroutine(PlayStarPocket(sp));
        }

        SceneManager.instance.SetTouchActivate(true);

        // Unity defers the actual destruction to the end of the frame, so onComplete below still
        // runs.
        Destroy(gameObject);

        if(onComplete != null)
        {
            onComplete();
        }

        yield break;
    }

    private IEnumerator PlayStarPocket(SpringPosition sp)
    {
        SingletonGameobject<FriendsGameController>.instance.ShakeGameObject(frame);

        yield return null;
        // Duplicate-piece path: shows the dust particles before knocking the piece away.
        pieceSprite.transform.parent.FindChild("particleDust").gameObject.SetActive(true);

        // Releasing the rigidbody lets physics fling the piece outward. A left piece gets torque
        // +10 and impulse (-0.5, 1); a right piece gets -10 and (0.5, 1).
        var r = pieceSprite.GetComponent<Rigidbody2D>();
        if(r)
        {
            r.isKinematic = false;
            r.AddTorque(leftPiece ? 10 : -10, ForceMode2D.Impulse);
            r.AddForce(new Vector2(leftPiece ? -0.5f : 0.5f, 1), ForceMode2D.Impulse);
        }

        var starpouch = pieceSprite.transform.parent.FindChild("starpouch");
        if(starpouch)
        {
            starpouch.gameObject.SetActive(true);
        }

        
        var pos = pieceSprite.transform.parent.localPosition;
        pos.y += 100;
        // The spring would keep pulling the container back to the slot, so it is disabled before
        // tweening the container 100 units up.
        sp.enabled = false;
        var tp = TweenPosition.Begin(pieceSprite.transform.parent.gameObject, 1f, pos);
        yield return new WaitForSeconds(1f);

        var ta = TweenAlphaExtend.Begin(pieceSprite.transform.parent.gameObject, 0.3f, 0f);
        ta.GetChildSpriteRenderers();

        yield return new WaitForSeconds(0.5f);

        // Plays forward every TweenScale in group 5, inactive ones included, then waits 0.5 s for
        // it.
        var tss = gameObject.GetComponentsInChildren<TweenScale>(true);
        foreach(var ts in tss)
        {
            if(ts.tweenGroup == 5)
            {
                ts.PlayForward();
            }
        }

        yield return new WaitForSeconds(0.5f);
    }

    private IEnumerator PlayNewPiece(SpringPosition sp)
    {

        SingletonGameobject<FriendsGameController>.instance.ShakeGameObject(frame);

        yield return null;
        pieceSprite.transform.parent.FindChild("particle").gameObject.SetActive(true);
        pieceBorder.SetActive(true);
        transform.FindChild("CollectableEventJigsawPuzzle/edge").gameObject.SetActive(true);
        transform.FindChild("ui/effect").gameObject.SetActive(true);
        // Swaps the label to the precomputed count; for example, 3 distinct pieces becomes 4/12.
        countLabel.text = string.Format("[ff8c2b]{0}[80765d]/12", newCount); 
        
        yield return new WaitForSeconds(1.5f);

        var tss = gameObject.GetComponentsInChildren<TweenScale>(true);
        foreach(var ts in tss)
        {
            if(ts.tweenGroup == 5)
            {
                ts.PlayForward();
            }
        }

        yield return new WaitForSeconds(0.5f);
    }
}
