/*
 * Shows a treasure coupon reward inside RewardWindow. Initialize finds the treasure for the
 * TreasurePieceResult and fills the coupon widgets right away. RewardWindow later starts Show to
 * reveal it, and may call Hide or Destroy when it moves to another entry.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Zenletia.Model;
using Zenletia.Support;

public class Reward_Coupon : MonoBehaviour, IRewardObject
{
	RewardWindow rewardWindow;
	TreasurePieceResult treasurePieceResult;
	Treasure treasure;

	/// <summary>
	/// Returns null and destroys the object when the reward is not a TreasurePieceResult. It also
	/// returns null when the treasure id has no treasure. RewardWindow stores that null, so the
	/// entry then has no reward object.
	/// </summary>
	public IRewardObject Initialize(RewardWindow rewardWindow, object reward)
	{
		this.rewardWindow = rewardWindow;
		if (reward is TreasurePieceResult)
		{
			treasurePieceResult = reward as TreasurePieceResult;
		}
		if (treasurePieceResult == null)
		{
			Destroy(gameObject);
			return null;
		}
		treasure = TreasureInspector.instance.GetTreasureByID(treasurePieceResult.treasureId);
		if (treasure == null)
		{
			return null;
		}
		ShowCoupon();
		return this;
	}

	public void Hide()
	{
		// Fades out over half a second and adds SelfDestroyObject with the same 0.5 second delay.
		TweenAlpha.Begin(gameObject, 0.5f, 0f);
		SelfDestroyObject sdo = gameObject.AddComponent<SelfDestroyObject>();
		sdo.defaultDelay = 0.5f;
	}

	public void Destroy()
	{
		if (gameObject)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Plays the grade 4 sound for grades 4 and above, turns touch back on and shows only Ok. After
	/// half a second it hides the source animation so the coupon is left alone.
	/// </summary>
	public IEnumerator Show()
	{
		gameObject.SetActive(true);
		AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound(treasure.grade >= 4 ? "se_treasure_open_4" : "se_treasure_open_3");
		SceneManager.instance.SetTouchActivate(true);
		rewardWindow.ShowButtons(RewardWindow.RewardWindowButton.Ok);
		yield return new WaitForSeconds(.5f);
		rewardWindow.HideRewardFrom();
	}

	private void ShowCoupon()
	{
		UITexture texTreasure = transform.FindChild("c/coupon/treasure")?.GetComponent<UITexture>();
		if (texTreasure)
		{
			texTreasure.mainTexture = TreasureInspector.instance.GetTextureLarge(treasure.id);
			texTreasure.MakePixelPerfect();
			texTreasure.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
		}
		UISprite sprTreasureGrade = transform.FindChild("c/coupon/grade")?.GetComponent<UISprite>();
		if (sprTreasureGrade)
		{
			sprTreasureGrade.spriteName = TreasureInspector.instance.GetGradeSpriteName(treasure.grade, false);
			sprTreasureGrade.MakePixelPerfect();
			sprTreasureGrade.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
		}
		UISprite sprCoupon = transform.FindChild("c/coupon")?.GetComponent<UISprite>();
		if (sprCoupon)
		{
			// The sprite name is built from the grade; for example, grade 3 gives
			// treasure_coupon_03.
			sprCoupon.spriteName = string.Format("treasure_coupon_0{0}", treasure.grade);
		}
		UILabel lblName = transform.FindChild("c/info/name")?.GetComponent<UILabel>();
		if (lblName)
		{
			lblName.text = TreasureInspector.instance.GetTreasureNameString(treasure.id);
		}
		// A gainPieceCount of 0 or 1 is shown as x1, and larger counts are shown as they are.
		UILabel lblAmount = transform.FindChild("c/info/amount")?.GetComponent<UILabel>();
		if (lblAmount)
		{
			//이달의 커플정보는 하나만 주기로 했지만.. 확장성을 위해서 로직을 바꾸지 않음
			lblAmount.text = string.Format(" x{0}", (treasurePieceResult.gainPieceCount > 1) ? treasurePieceResult.gainPieceCount : 1);
		}
		try { transform.FindChild("c/info").GetComponent<CenterAlign>().RecenterOnUpdate = true; } catch { }
		UILabel lblDesc = transform.FindChild("c/desc")?.GetComponent<UILabel>();
		if (lblDesc)
		{
			lblDesc.text = string.Format("다음 레벨 업까지 쿠폰 {0}개 필요!", treasurePieceResult.nextRemainPiece);
			// The remaining-coupon hint shows only when more pieces are still needed and this
			// piece neither upgraded nor unlocked the treasure.
			lblDesc.gameObject.SetActive(treasurePieceResult.nextRemainPiece > 0 && !treasurePieceResult.levelUpgrade && !treasurePieceResult.openTreasureBox);
		}
	}
}
