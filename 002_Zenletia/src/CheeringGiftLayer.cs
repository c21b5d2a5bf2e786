/*
 * Shows a popup whose character alternates between a body animation and a heart animation, and
 * grants one reserved heart when the popup closes. The finish callback of each tween switches the
 * arm sprites and restarts the other tween, so the two play in turns while the layer is open.
 * Child references are resolved lazily from both GetRefObject and OnEnable.
 */
using UnityEngine;
using Zenletia.World;
using Zenletia.Support;
using Zenletia.Model;

public class CheeringGiftLayer : WorldPopupLayer {

	
	TweenScale conBodyTween;
	TweenScale conHeartTween;

	GameObject conArms;
	GameObject conLeftArm;
	GameObject conRightArm;
	
	public override void Initialize (params object[] param)
	{
		base.Initialize (param);
		Show ();
	}
	
	/// <summary>
	/// Each reference is looked up only if it is still unset, so this method and OnEnable can both
	/// run without repeating lookups; the children are resolved before the base lookup.
	/// </summary>
	protected override void GetRefObject ()
	{
		if(conBodyTween == null)
			conBodyTween = transform.Find("Con/ConBodySprite").GetComponent<TweenScale>();
		if(conHeartTween == null)
			conHeartTween = transform.Find("Con/ConHeartSprite").GetComponent<TweenScale>();

		if(conArms == null)
			conArms = transform.Find("Con/ConArmSprite").gameObject;
		if(conLeftArm == null)
			conLeftArm = transform.Find("Con/ConLeftArmSprite").gameObject;
		if(conRightArm == null)
			conRightArm = transform.Find("Con/ConRightArmSprite").gameObject;

		base.GetRefObject ();
	}

	/// <summary>
	/// Repeats the GetRefObject lookups so the references exist even if the object is enabled
	/// before that method runs.
	/// </summary>
	void OnEnable() {
		if(conBodyTween == null)
			conBodyTween = transform.Find("Con/ConBodySprite").GetComponent<TweenScale>();
		if(conHeartTween == null)
			conHeartTween = transform.Find("Con/ConHeartSprite").GetComponent<TweenScale>();
		
		if(conArms == null)
			conArms = transform.Find("Con/ConArmSprite").gameObject;
		if(conLeftArm == null)
			conLeftArm = transform.Find("Con/ConLeftArmSprite").gameObject;
		if(conRightArm == null)
			conRightArm = transform.Find("Con/ConRightArmSprite").gameObject;
	}

	public void Close() {
		// The heart is added to reservedHeart before the animation and coin refresh, so both
		// include it.
		LineGameManager.instance.GetUser().reservedHeart += 1;

		CoinManager.instance.PlayReceiveAnim(GoodsType.HEART);
		CoinManager.instance.UpdateCoins();

		base.Close ();
	}


	public void BodyTweenEnd() {
		TweenControll(false);
	}

	public void HeartTweenEnd() {
		TweenControll(true);
	}

	/// <summary>
	/// When finished is true the heart tween has ended, so the combined arm sprite shows and the
	/// body tween restarts; when it is false the separate arms show and the heart plays, and the
	/// heart object is active only during its own tween.
	/// </summary>
	private void TweenControll(bool finished) {
		conArms.SetActive(finished);
		conLeftArm.SetActive(!finished);
		conRightArm.SetActive(!finished);
		
		if(!finished) {
			conHeartTween.ResetToBeginning();
			conHeartTween.PlayForward();
		} else {
			conBodyTween.ResetToBeginning();
			conBodyTween.PlayForward();
		}

		conHeartTween.gameObject.SetActive(!finished);
	}

}
