/*
 * Shows one slot of an invitation reward list: an invite-count condition, either a pet reward with
 * its grade or an item reward with an icon and amount, and a done overlay. Init must run first,
 * because it caches the child widgets that every other method uses. UpdateRewardInfo decides which
 * of the two displays to use and fills it. SetInvitationComplete toggles the overlay and changes
 * the effect tween speed. OnClick opens the pet info layer, but only for pet-type slots.
 */
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;

namespace Zenletia.World {
	public class ItemInvitationReward : MonoBehaviour {

		private UILabel condLabel = null;
		private UIPanel donePanel = null;
		
		private GameObject friendInfo = null;
		private GameObject friendObj = null;
		private UILabel friendLabel = null;
		private UISprite friendGrade = null;
		
		private GameObject itemInfo = null;
		private UISprite itemSprite = null;
		private UILabel itemLabel = null;
		
		private Friend friend = null;
		private InviteReward rewardInfo = null;

		private bool isFriendType = false;

		private readonly int friendGradeMax = 6;

		public void Init() {
			condLabel = transform.Find("Cond").GetComponent<UILabel>();
			donePanel = transform.Find("Done").GetComponent<UIPanel>();

			friendInfo = transform.Find("Friend").gameObject;
			friendObj = friendInfo.transform.Find("Texture").gameObject;
			friendLabel = friendInfo.transform.Find("Label").GetComponent<UILabel>();
			friendGrade = friendInfo.transform.Find("OverPanel/Grade").GetComponent<UISprite>();

			itemInfo = transform.Find("Item").gameObject;
			itemSprite = itemInfo.transform.Find("Sprite").GetComponent<UISprite>();
			itemLabel = itemInfo.transform.Find("Label").GetComponent<UILabel>();
		}

		private void setFriendInfo() {
			Pet pi = PetInspector.instance.GetPetInfo(rewardInfo.reward.friendId, true);

			friendLabel.text = I2.Loc.ScriptLocalization.Get("Text.Pet." + pi.friendId + ".Name");
			// hide
			friendLabel.enabled = false;

			friendGrade.spriteName = PetInspector.instance.GetGradeSpriteName(pi.friendId, false);
			friendGrade.MakePixelPerfect();

			// The Friend object is created once per slot and reused on later updates, so a changed
			// friendId does not replace it.
			if (friend == null){
				friend = Friend.Create(pi.friendId, friendObj, null);
			}

			if (friend != null) {
				friend.Scale = 0.5f;

				// The pet is drawn 30 above the window's highest sorting order, and the done panel
				// and grade panel 35 above, so both draw over the pet.
				WindowBase window = this.GetComponentInParent<WindowBase>();
				
				if (window) {
					friend.SetSortingLayer(window.SortingLayerName);
					friend.SetSortingOrder(window.SortingOrderMax + 30);
					donePanel.sortingLayerName = window.SortingLayerName;
					donePanel.sortingOrder = window.SortingOrderMax + 35;
					friendGrade.transform.parent.GetComponent<UIPanel>().sortingLayerName = window.SortingLayerName;
					friendGrade.transform.parent.GetComponent<UIPanel>().sortingOrder = window.SortingOrderMax + 35;
				}
			}
		}

		// for invite reward
		private void setItemInfo() {
			// A pet reward displays its subGoods, and any other reward displays its first goods
			// entry. An empty goodsList throws.
			bool isFriendInfo = (rewardInfo.reward.friendId != null && rewardInfo.reward.friendId != string.Empty);
			Goods goods = (isFriendInfo) ? rewardInfo.subGoods : rewardInfo.reward.goodsList[0];

			GameObject atlasPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.ITEMS, ZenleTiaUtils.GetGoodsAtlasName(goods.goodsType));
			itemSprite.atlas = atlasPrefab != null ? atlasPrefab.GetComponent<UIAtlas>() : null;
			itemSprite.spriteName = ZenleTiaUtils.GetGoodsNormalIconName(goods.goodsType);

			string shortText = string.Empty;
			
			// These four coupon types read a ".Short" name key, for example
			// "Text.Item.N.Name.Short".
			if (goods.goodsType == GoodsType.TIME_EXTENDER_10_COUPON
			    || goods.goodsType == GoodsType.TIME_EXTENDER_20_COUPON
			    || goods.goodsType == GoodsType.PREMIUM_PET_SPIN_COUPON
			    || goods.goodsType == GoodsType.NORMAL_PET_SPIN_COUPON) {
				shortText = ".Short";
			}

			// For example, a name "Coin" with amount 3 gives "Coinx3".
			itemLabel.text = string.Format("{0}x{1}", I2.Loc.ScriptLocalization.Get("Text.Item." + ((int)goods.goodsType) + ".Name" + shortText), goods.amount);
		}
		
		public void UpdateRewardInfo(InviteReward reward, bool current) {
			rewardInfo = reward;
			
			// The label's current text is used as the format template, with {0} replaced by the
			// invite count.
			condLabel.text = string.Format(condLabel.text, reward.inviteCount);
			
			// The slot shows a pet when the reward has a friendId and that pet is below max level
			// or the done panel is already active. Calling SetInvitationComplete before this
			// method can therefore change the choice.
			isFriendType = reward.reward.friendId != null && reward.reward.friendId != string.Empty && (PetInspector.instance.GetLevel(reward.reward.friendId) != Constant.MAX_PET_LEVEL || donePanel.gameObject.activeSelf);
			friendInfo.SetActive(isFriendType);
			itemInfo.SetActive(!isFriendType);
			
			if (isFriendType) {
				setFriendInfo();
			} else {
				setItemInfo();
			}
			
			// The current slot gets the outlined box sprite and a running tween, and every other
			// slot gets the plain box with its tween disabled.
			base.gameObject.GetComponent<UISprite>().spriteName = (current) ? "invite_cha_box_line" : "invite_cha_box";
			base.gameObject.GetComponent<UITweener>().enabled = current;
		}
		
		public void SetInvitationComplete(bool isDone) {
			donePanel.gameObject.SetActive(isDone);
			
			Transform effect = itemInfo.transform.Find("effect");
			if (effect != null) {
				UITweener tweener = effect.GetComponent<UITweener>();
				if (tweener != null) {
					// The effect tween runs over 10 seconds once the slot is done and 5 seconds
					// otherwise, if the effect child and its tweener exist.
					tweener.duration = (isDone) ? 10.0f : 5.0f;
				}
			}
		}

		/////////////////////////////////
		// PetInfo

		public void OnClick() {
			// Item-type slots ignore clicks. Pet-type slots open the pet info layer in LINE_FRIEND
			// mode.
			if (isFriendType) {
				Pet pet = PetInspector.instance.GetPetInfo(rewardInfo.reward.friendId, true);
				Zentazo.Logger.Log(pet);

				WindowBase petLayer = SceneManager.instance.ShowLayer("PetInfoLayer", SceneManager.HidePrevLayerType.NONE, pet, PET_INFO_CALL_TYPE.LINE_FRIEND);
			}
		}
	}
}
