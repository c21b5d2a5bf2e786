/*
 * Drives the visuals of one magic treasure slot chosen by slotIndex. Awake caches child widgets by
 * path, so those children must exist. UpdateSlot reads the user's active treasure at that index
 * and the slot's lock state. It lets SetSlot switch every widget for the empty, equipped or locked
 * case, then fills in the grade, level and texture of an equipped treasure. OpenSlot plays an
 * unlock sequence that ends in the open, empty state, and an open empty slot repeats a short guide
 * animation on timers.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	internal class TreasureSlot : MonoBehaviour {
		/// <summary>
		/// 보석상자 슬롯위치
		/// </summary>
		public int slotIndex;

		private UISprite spriteEmpty;
		private UISprite spriteEquiped;
		private UISprite spriteLock;
		private UISprite spriteSale;
		private UISprite spriteGrade;
		private UITexture textureTreasure;

		private UILabel labelLevel;
		private UILabel labelSaleRate;

		private GameObject btnEquipObj;
		private GameObject btnOpenObj;
		private GameObject btnEquipedObj;
		public bool enable = true;

		public void Awake () {
			spriteEmpty = transform.Find("EmptyGuide").GetComponent<UISprite>();
			spriteLock = transform.Find("Lock").GetComponent<UISprite>();
			spriteEquiped =  transform.Find("Equiped").GetComponent<UISprite>();
			spriteSale = transform.Find("Sale").GetComponent<UISprite>();
			spriteGrade = transform.Find("Grade").GetComponent<UISprite>();
			textureTreasure = transform.Find("Treasure").GetComponent<UITexture>();

			labelLevel = transform.Find("Level").GetComponent<UILabel>();
			labelSaleRate = transform.Find("Sale/Rate").GetComponent<UILabel>();

			btnEquipObj = transform.Find("BtnEquip").gameObject;
			btnOpenObj = transform.Find("BtnOpen").gameObject;
			btnEquipedObj = transform.Find("BtnEquiped").gameObject;
		}

		public void UpdateSlot() {
			// slotIndex must lie within the range of the user's activeTreasures.
			UserTreasure userTreasure = LineGameManager.instance.GetUser().activeTreasures[slotIndex];

			// A null entry, a null id and an empty id all count as an empty slot.
			bool isEquip = userTreasure != null && userTreasure.treasureId != null && userTreasure.treasureId != string.Empty;
			bool isOpen = !TreasureInspector.instance.IsMagicSlotLock(slotIndex);
			// SetSlot clears the texture, so it has to run before SetTreasure sets it again.
			SetSlot(isEquip, isOpen);

			if (isEquip) {
				SetTreasure(userTreasure.treasureId);
			}
		}

		public void SetSale(bool isSale) {
			// The sale badge can only appear on a locked slot; on an open slot it is always
			// hidden.
			spriteSale.gameObject.SetActive(TreasureInspector.instance.IsMagicSlotLock(slotIndex) ? isSale : false);
		}

		/// <summary>
		/// 인트로에서 첫 세팅 시 노출시킴
		/// </summary>
		/// <param name="priceOriginal"> 원래 비용 </param>
		/// <param name="priceSale"> 할인 적용 비용 </param>
		public void SetSaleRate(double priceOriginal, double priceSale) {
			// Discount percentage, truncated to an int. Example: 1000 and 700 give 30%, while 999
			// and 666 give 33.33, shown as 33%.
			labelSaleRate.text = string.Format("{0}%", (int)((priceOriginal - priceSale) / priceOriginal * 100d));
		}

		private void SetTreasure(string sItemCode) {
			UserTreasure mytreasures = TreasureInspector.instance.GetMyTreasure(sItemCode);

			Treasure treasure = TreasureInspector.instance.GetTreasureByID(sItemCode);
			// Grade 3 gives the sprite name star_s_03.
			spriteGrade.spriteName = "star_s_0" + treasure.grade;
			spriteGrade.MakePixelPerfect();

			labelLevel.text = "Lv." + mytreasures.level;

			textureTreasure.mainTexture = TreasureInspector.instance.GetTextureLarge(sItemCode);
		}

		private void SetSlot(bool isEquip, bool isOpen) {
			spriteEmpty.gameObject.SetActive(isOpen && !isEquip);
			spriteLock.gameObject.SetActive(!isOpen);
			spriteEquiped.gameObject.SetActive(isEquip);
			spriteGrade.gameObject.SetActive(isEquip);
			labelLevel.gameObject.SetActive(isEquip);

			btnEquipedObj.gameObject.SetActive(isEquip);
			btnEquipObj.gameObject.SetActive(isOpen && !isEquip);
			btnOpenObj.gameObject.SetActive(!isOpen);

			textureTreasure.mainTexture = null;

			PlayEmptyGuide();
		}

		public void OpenSlot() {
			// 오픈 애니메이션 처리
			StartCoroutine(OpenAnimation());
		}

		IEnumerator OpenAnimation() {
			SkeletonAnimation spine = transform.FindChild("UnlockEffect").GetComponent<SkeletonAnimation>();
			spine.gameObject.SetActive(true);

			// The skeleton's state may not exist yet on the frame the object is activated, so the
			// coroutine waits for it.
			while (spine.state == null) {
				yield return null;
			}

			Spine.TrackEntry tracker = spine.state.SetAnimation(0, "animation", false);
			// Waits for the cover_open event inside the unlock animation before fading out the
			// lock.
			yield return new Spine.Unity.WaitForSpineEvent(spine.state, "cover_open", true);
			
			TweenAlpha.Begin(spriteLock.gameObject, 0.3f, 0f);
			SoundManager.instance.PlaySound("se_treasure_slot_unlock");
			yield return new WaitForSeconds(0.3f);
			
			// Runs after the 0.3 second fade and leaves the slot open and empty with no sale
			// badge; SetSlot then restarts the empty guide.
			SetSlot(false, true);
			SetSale(false);
		}

		private void PlayEmptyGuide() {
			// Play and stop call each other: the guide moves for 3 seconds, stops, waits 5 seconds
			// and plays again. Cancelling its own pending call first keeps repeated calls from
			// stacking.
			CancelInvoke ("PlayEmptyGuide");

			if (spriteEmpty.gameObject.activeSelf) {
				spriteEmpty.transform.localPosition = new Vector3 (0, 10f, 0);
				spriteEmpty.GetComponent<TweenPosition> ().enabled = true;
				spriteEmpty.GetComponent<TweenPosition> ().ResetToBeginning ();
				spriteEmpty.GetComponent<TweenPosition> ().PlayForward ();
				Invoke ("StopEmptyGuide", 3f);
			}
		}

		private void StopEmptyGuide() {
			CancelInvoke ("StopEmptyGuide");

			// The cycle ends once the empty guide is hidden, because neither method schedules the
			// next step then.
			if (spriteEmpty.gameObject.activeSelf) {
				spriteEmpty.GetComponent<TweenPosition> ().enabled = false;
				Invoke ("PlayEmptyGuide", 5f);
			}
		}
	}
}
