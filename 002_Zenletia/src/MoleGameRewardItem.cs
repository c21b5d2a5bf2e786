/*
 * Displays one star reward slot on the result screen. SetItem must run first: it caches the child
 * widgets, records whether the reward was earned, and chooses between an item icon, a closed
 * random box or a random box Spine. For an earned random box, ShowOpenBox later plays the opening
 * animation and, on a Spine event, reveals the goods actually gained and their amount.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using Zenletia.Model;
using Zenletia.Support;

class MoleGameRewardItem : MonoBehaviour {
	UISprite itemIconSprite;
	UISprite randomBoxSprite;
	SkeletonAnimation randomBoxSpine;
	UILabel amountLabel;
	UISprite fxSprite;

	bool isRandomBox = false;
	bool isComplete = false;
	Goods rewardedGoods;
	Goods realGainGoods;

	/// <summary>
	/// The named children must exist under this object; each one is looked up only once and then
	/// cached.
	/// </summary>
	void Initialize() {
		if (itemIconSprite == null) {
			itemIconSprite = transform.Find ("ItemSprite").GetComponent<UISprite> ();
		}
		if (randomBoxSprite == null) {
			randomBoxSprite = transform.Find ("RandomBoxSprite").GetComponent<UISprite>();
		}
		if (randomBoxSpine == null) {
			randomBoxSpine = transform.Find ("RandomBoxSpine").GetComponent<SkeletonAnimation>();
		}
		if (amountLabel == null) {
			amountLabel = transform.Find ("AmountLabel").GetComponent<UILabel> ();
		}
		if (fxSprite == null) {
			fxSprite = transform.Find ("FxSprite").GetComponent<UISprite> ();
		}
	}
	public void SetItem(bool complete, Goods rewardGoods, Goods gainGoods) {
		bool lastFrame = true;

		Initialize ();

		isComplete = complete;
		rewardedGoods = rewardGoods;
		realGainGoods = gainGoods;
		// For these random box types the real prize is gainGoods, so the icon uses its type while
		// the amount label first shows the box's own amount.
		isRandomBox = (rewardedGoods.goodsType == GoodsType.RANDOMBOX_NORMAL_STAGE || rewardedGoods.goodsType == GoodsType.RANDOMBOX_LAST_WEEK || rewardedGoods.goodsType == GoodsType.MYSTERIOUS_RANDOMBOX || rewardedGoods.goodsType == GoodsType.RANDOMBOX_STAR || rewardedGoods.goodsType == GoodsType.RANDOMBOX_COIN_WORLD || rewardedGoods.goodsType == GoodsType.RANDOMBOX_BONUS_STAGE);

		itemIconSprite.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(isRandomBox ? realGainGoods.goodsType : rewardedGoods.goodsType);
		// Unearned rewards are drawn dimmed at 30% alpha.
		itemIconSprite.alpha = isComplete ? 1f : 0.3f;
		amountLabel.text = string.Format ("x{0}", rewardedGoods.amount);

		// lastFrame is always true, so the Spine shows for an earned random box and the closed
		// sprite for an unearned one.
		randomBoxSpine.gameObject.SetActive (isRandomBox && isComplete == lastFrame);
		randomBoxSprite.gameObject.SetActive (isRandomBox && !isComplete);
		itemIconSprite.gameObject.SetActive (!isRandomBox);
		fxSprite.gameObject.SetActive (false);
	}

	public void ShowOpenBox () {
		if (!isRandomBox || !isComplete)
			return;
		StartCoroutine ("ShowingItem");
	}

	/// <summary>
	/// Waits until the Spine has built its state, then plays the open animation on track 1; the
	/// handler runs on each event it fires and switches the label to the gained amount.
	/// </summary>
	IEnumerator ShowingItem() {
		while (randomBoxSpine.state == null) {
			yield return null;
		}
		randomBoxSpine.state.SetAnimation (1, "starpack_open", false);
		randomBoxSpine.state.Event += delegate(Spine.AnimationState state, int trackIndex, Spine.Event e) {
			fxSprite.gameObject.SetActive(true);
			itemIconSprite.gameObject.SetActive(true);
			itemIconSprite.GetComponent<TweenScale>().PlayForward();
			AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("se_reward_bonus");
			amountLabel.text = string.Format ("x{0}", realGainGoods.amount);
		};
	}
}
