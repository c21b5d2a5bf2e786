/*
 * Plays the result popup for a collected alphabet piece. Initialize wires the children, the reward
 * info and the piece block, and decides whether the piece is new. Show activates the popup and
 * runs Play, which blocks touch and springs the piece toward its slot. Play then runs PlayNewPiece
 * (progress bar, jumping reward icons) or PlayStarPocket (the piece is knocked off by physics).
 * Afterwards touch is restored, the popup is destroyed and onComplete is called, in that order.
 */
using System.Collections;
using System.Collections.Generic;
using Zenletia.World;
using UnityEngine;

/// <summary>
/// 回収ブロック結果アニメーション
/// </summary>
public class CollectBlockABCResultAnimation : MonoBehaviour
{
	CollectableEventAlphabet collectableEventAlphabet;
	GameObject pieceParent;
	GameObject pieceObject;
	GameObject pieceBorder;
	GameObject targetBlock;
	GameObject frame;

	int newCount = 0;
	bool newPiece = false;
	float pieceDirection;
	int rewardAmount = 0;

	EventAlphabetRewardInfo rewardInfo;

	/// <summary>
	/// 回収ブロック結果アニメーションを生成する。
	/// </summary>
	public static CollectBlockABCResultAnimation Create(GameObject parent, List<int> puzzles, int piece, PuzzleEventResult puzzleEventResult, Zenletia.Model.EventReward reward)
	{
		GameObject prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(
				AssetBundleManager.ASSET_BUNDLES.INGAME_RESULT,
				"CollectBlockABCResultAnimation"
		);
		if(prefab)
		{
			return NGUITools.AddChild(parent, prefab).GetComponent<CollectBlockABCResultAnimation>().Initialize(puzzles, piece, puzzleEventResult,reward);
		}
		return null;
	}

	public CollectBlockABCResultAnimation Initialize(List<int> puzzles, int piece, PuzzleEventResult puzzleEventResult,Zenletia.Model.EventReward reward)
	{
		// No reward gives 0 and a non-empty friendId gives 1; otherwise it is the goods count, or
		// 0 for a null list. For example, three goods gives 3.
		rewardAmount = reward == null?0:!string.IsNullOrEmpty(reward.friendId)?1: reward.goodsList == null?0: reward.goodsList.Count;

		puzzleEventResult.gainPuzzles = puzzles;
		CollectableEventAlphabet[] list = GetComponentsInChildren<CollectableEventAlphabet>(true);
		foreach (CollectableEventAlphabet item in list)
		{
			// Keeps the last display found; with none, targetBlock stays null and the fallbacks
			// below apply.
			collectableEventAlphabet = item;
			item.Initialize(puzzles, 0, "PopupTop", 50, piece);
		}

		rewardInfo= transform.FindChild("Reward").gameObject.AddComponent<EventAlphabetRewardInfo>();
		rewardInfo.GetObjectReference();
		rewardInfo.Init(puzzleEventResult);

		pieceObject = transform.FindChild("Puzzle/BlockSet/piece").gameObject;
		pieceParent = transform.FindChild("Puzzle/BlockSet/piece/1").gameObject;
		pieceBorder = transform.FindChild("Puzzle/BlockSet/CollectableEventAlphabet/border").gameObject;

		// The piece is new when the list is null or lacks it; this picks the sound and the branch
		// taken in Play.
		newPiece = puzzles == null || !puzzles.Contains(piece);
		// Maps the index to about -1..1 across the word: with 6 letters, piece 0 gives 0.5/3-1 ≈
		// -0.83 and piece 5 gives ≈ 0.83.
		pieceDirection = (piece+0.5f)/(AlwaysOnMonoBehaviour<Zenletia.Support.SharedData>.instance.puzzleEvent.words.Length*0.5f) -1;


		//MEMO: for some reason it returns blocks as null in some case.
		if(collectableEventAlphabet != null) 
			try{
				// If indexing throws, targetBlock stays null and the spring in Play keeps the
				// piece in place.
				targetBlock = collectableEventAlphabet.Blocks[piece].gameObject;
			}catch{
				targetBlock=null;
			}
		
		Block_Collectable target = targetBlock ? targetBlock.GetComponent<Block_Collectable>() : null;
		string sortingLayerName = target?target.SortingLayerName: "PopupTop";
		int sortingOrder = target?target.SortingOrder:100;
		// The piece is drawn two orders above the target block, so 50 gives 52; without a target
		// it uses PopupTop at 102.
		GameObject pieceObj = Block_Collectable.GetBlockInstance(pieceParent, PuzzleType.ALPHABET, piece, sortingLayerName, sortingOrder+2);
		frame = transform.FindChild("Puzzle").gameObject;

		return this;
	}

	public void Show(System.Action onComplete)
	{
		gameObject.SetActive(true);
		StartCoroutine(Play(onComplete));
	}

	IEnumerator Play(System.Action onComplete)
	{
		SceneManager.instance.SetTouchActivate(false);

		// Waits 0.2 s, plays the sound, waits 0.7 s, starts the spring, waits 0.6 s, then
		// branches.
		yield return new WaitForSeconds(0.2f);
		if(newPiece)
			AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_event_clear_alphabet");
		else
			AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_event_overlap_alphabet");
		yield return new WaitForSeconds(0.7f);
		SpringPosition sp = SpringPosition.Begin(pieceObject, targetBlock ? targetBlock.transform.localPosition : pieceObject.transform.localPosition, 5);
		sp.onFinished += () => { };

		yield return new WaitForSeconds(0.6f);

		if(newPiece){
			yield return StartCoroutine(PlayNewPiece(sp));
		}
		else{
			yield return StartCoroutine(PlayStarPocket(sp));
		}
		
		SceneManager.instance.SetTouchActivate(true);
		Destroy(gameObject);
		if(onComplete != null) onComplete();
	}

	IEnumerator PlayStarPocket(SpringPosition sp)
	{
		SingletonGameobject<FriendsGameController>.instance.ShakeGameObject(frame);
		yield return null;
		pieceParent.transform.parent.FindChild("particleDust").gameObject.SetActive(true);
		Rigidbody2D r2d = pieceParent.GetComponent<Rigidbody2D>();
		if(r2d)
		{
			r2d.isKinematic = false;
			// The torque opposes pieceDirection and the force pushes sideways by it and up by 1,
			// so left-hand pieces fly left.
			r2d.AddTorque(pieceDirection*-10, ForceMode2D.Impulse);
			r2d.AddForce(new Vector2(pieceDirection, 1), ForceMode2D.Impulse);
		}
		Transform starpouch = pieceParent.transform.parent.FindChild("starpouch");
		if(starpouch){
			starpouch.gameObject.SetActive(true);
		}
		Vector3 pos = pieceParent.transform.parent.localPosition;
		pos.y += 100;
		// pieceParent's parent is pieceObject, which the spring drives, so the spring is stopped
		// before the tween moves it.
		sp.enabled = false;

		TweenPosition tp = TweenPosition.Begin(pieceParent.transform.parent.gameObject, 1, pos);

		yield return new WaitForSeconds(1);
		TweenAlphaExtend ta = TweenAlphaExtend.Begin(pieceParent.transform.parent.gameObject, 0.3f, 0 );
		ta.GetChildSpriteRenderers();

		yield return new WaitForSeconds(0.5f);

		{
			// Plays forward every TweenScale in group 5, inactive ones included; both branches end
			// with this and a 0.5 s wait.
			var tss = gameObject.GetComponentsInChildren<TweenScale>(true);
			foreach(TweenScale ts in tss) {
				if(ts.tweenGroup == 5) ts.PlayForward();
			}

		}
		yield return new WaitForSeconds(0.5f);


	}
	IEnumerator PlayNewPiece(SpringPosition sp)
	{
		SingletonGameobject<FriendsGameController>.instance.ShakeGameObject(frame);
		yield return null;
		pieceParent.transform.parent.FindChild("particle").gameObject.SetActive(true);
		pieceBorder.SetActive(true);

		Transform bar2 = transform.FindChild("Reward/Info/ProgressBar/SliderTop/Bar2");

		bar2.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		
		UISprite barSprite = bar2.GetComponent<UISprite>();
		// Passes Bar2's width minus 32, so 200 gives 168; narrower sprites are skipped so the
		// value never goes negative.
		if(barSprite && barSprite.width >= 32){
			rewardInfo.SetProgressBarWitdh(barSprite.width-32);
		}
		bar2.GetComponent<TweenAlpha>().Play(false);

		// The jumps run in parallel. One reward waits 1.5 s; two or more also jump the goal icon
		// after 0.3 s and wait 1.7 s, outlasting both 0.7 s jumps. No reward waits 1 s.
		if(rewardAmount > 0){
			StartCoroutine(JumpIcon(rewardInfo.LastIcon,0));
			if(rewardAmount > 1){
				StartCoroutine(JumpIcon(rewardInfo.LastGoalIcon,0.3f));
				yield return new WaitForSeconds(0.2f);
			}
			yield return new WaitForSeconds(1.5f);
		}
		else{
			yield return new WaitForSeconds(1.0f);
		}

		{
			var tss = gameObject.GetComponentsInChildren<TweenScale>(true);
			foreach(TweenScale ts in tss) {
				if(ts.tweenGroup == 5) ts.PlayForward();
			}

		}
		yield return new WaitForSeconds(0.5f);
	}

	IEnumerator JumpIcon(GameObject go, float delay)
	{
		if(delay > 0)yield return new WaitForSeconds(delay);

		// Clones the jump template under the popup at the icon's world position and moves the icon
		// into it, so the clone's tweens lift it 100 units. The icon's own tweeners are destroyed
		// first so they cannot move it too.
		Transform p = transform.FindChild("jump");
		GameObject parent = NGUITools.AddChild(gameObject, p.gameObject);
		parent.transform.position = go.transform.position;
		go.transform.parent = parent.transform;

		TweenPosition tp = parent.GetComponent<TweenPosition>();
		tp.from = parent.transform.localPosition;
		tp.to = new Vector3(parent.transform.localPosition.x,parent.transform.localPosition.y+100,1);

		var objs = go.GetComponentsInChildren<UITweener>(true);
		foreach(var obj in objs) {
			Destroy(obj);
		}

		parent.SetActive(true);
		objs = parent.GetComponentsInChildren<UITweener>(true);
		foreach(var obj in objs) {
			obj.Play(true);
		}
		AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_event_reward_box");
		yield return new WaitForSeconds(0.7f);
		// The clone stays until the popup itself is destroyed.
		go.SetActive(false);
		parent.transform.FindChild("particle").gameObject.SetActive(true);
	}
}
