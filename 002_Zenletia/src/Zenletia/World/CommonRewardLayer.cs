/*
 * Shows a reward window in one of three layouts: granted goods, a friend, or a Max alert.
 * Initialize reads positional parameters and then calls Show. Show switches the icon and content
 * objects to match the reward type and fills the labels. It then builds the item rows or the
 * friend icon, plays a sound when any granted goods are not plain currency, and calls the base
 * window's Show last. Closing, whether by button or through Ok, hides the top layer through
 * SceneManager.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.World
{
	public class CommonRewardLayer: WindowBase
	{
		/// <summary>
		/// Goods per row; InitRewardItemIcon splits goodsList into rows of this many.
		/// </summary>
		private int columnMax = 3;

		private UILabel titleLabel;
		private GameObject rewardIcon;
		private GameObject alertIcon;
		private GameObject contentFriends;
		private GameObject contentItems;
		private GameObject contentMax;
		private UILabel itemDesc;
		private UIGrid itemGrid;
		private GameObject itemsObj;
		private UILabel friendsDesc;
		private GameObject friendObj;
		private UILabel maxDesc;

		private string title;
		private string desc;
		private RewardType rewardType;
		private string friendId;
		private Friend friend;
		/// <summary>
		/// Stays empty for Friends and Max rewards, so PlayOpenSound finds nothing to check for
		/// them.
		/// </summary>
		private List<Goods> goodsList = new List<Goods>();

		public override void Initialize (params object[] param)
		{
			base.Initialize (param);


			// Parameter order is 0 title, 1 description, 2 RewardType, and then 3 holds a
			// List<Goods> for Item or a friend id for Friends; Max needs only three entries. A
			// wrong type here throws an InvalidCastException.
			title = (string) param [0];
			desc = (string) param[1];
			rewardType  = (RewardType) param [2];
			if (rewardType == RewardType.Item) {
				goodsList = (List<Goods>)param[3];
			} else if (rewardType == RewardType.Friends) {
				friendId = (string)param[3];
			}


			Show();
		}
			
		protected override void GetRefObject ()
		{
			Transform trans;

			trans = transform;

			titleLabel = trans.Find ("Body/Top/Title").GetComponent<UILabel> ();
			rewardIcon = trans.Find ("Body/Top/Reward").gameObject;
			alertIcon = trans.Find ("Body/Top/Alert").gameObject;

			contentFriends = trans.Find ("Body/Content/Friends").gameObject;
			contentItems = trans.Find ("Body/Content/Items").gameObject;
			contentMax = trans.Find ("Body/Content/Max").gameObject;

			itemDesc = trans.Find ("Body/Content/Items/Desc").GetComponent<UILabel> ();
			itemGrid = trans.Find ("Body/Content/Items/Grid").GetComponent<UIGrid> ();
			itemsObj = trans.Find("Body/Content/Items/Grid/Items").gameObject;

			friendsDesc = trans.Find ("Body/Content/Friends/Desc").GetComponent<UILabel> ();
			friendObj = trans.Find ("Body/Content/Friends/Icon/Friend").gameObject;

			maxDesc = trans.Find ("Body/Content/Max/Desc").GetComponent<UILabel> ();
		}
			
		private void Show()
		{
			// Max swaps the reward icon for the alert icon, and exactly one of the three content
			// objects is active for any type.
			alertIcon.SetActive (rewardType == RewardType.Max);
			rewardIcon.SetActive (rewardType != RewardType.Max);
			contentItems.SetActive (rewardType == RewardType.Item);
			contentFriends.SetActive (rewardType == RewardType.Friends);
			contentMax.SetActive (rewardType == RewardType.Max);

			// Max has no case here, so only the visibility switches above apply to it.
			switch (rewardType) {
			case RewardType.Item:
				titleLabel.text = title;
				itemDesc.text = desc;
				InitRewardItemIcon ();

				break;
			case RewardType.Friends:
				friendsDesc.text = desc;
				titleLabel.text = ZenleTiaUtils.DisplayNickname (title);
				InitFriendInfo ();

				break;
			}



			PlayOpenSound ();

			// The base overload runs only after every label and icon has been filled in.
			Show (null, true);
		}

		private void PlayOpenSound()
		{
			// The sound plays if at least one entry is not a coin, heart or diamond: [COIN, HEART]
			// is silent, while [COIN, any other type] plays it.
			var isItem = false;

			if (this.rewardType != RewardType.Max) {
				if (this.goodsList != null) {
					for (var i = 0; i < this.goodsList.Count; i++) {
						if (this.goodsList [i].goodsType != GoodsType.COIN && 
							this.goodsList [i].goodsType != GoodsType.HEART && 
							this.goodsList [i].goodsType != GoodsType.DIAMOND) {
							isItem = true;
						}
					}
				}
			}

			if (isItem)  {
				AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound ("se_item_get");
			}
		}



		private void InitRewardItemIcon ()
		{
			// Index of the last row. With 7 goods, (7-1)/3 = 2, so rows 0..2 hold 3, 3 and 1
			// items. With no goods, -1/3 truncates to 0, so one empty row is still built.
			int setAmount = (goodsList.Count - 1) / columnMax;

			for (int setIndex = 0; setIndex <= setAmount; setIndex ++) {
				int initIndex = setIndex * columnMax;
				// For row 2 of 7 goods: initIndex 6, Min(1, 3) = 1, endIndex 7.
				int endIndex = initIndex + Math.Min(goodsList.Count - initIndex, columnMax);

				// Each row is cloned from the itemsObj template under the same parent. Each row
				// then clones its own "ItemObj" child once per goods entry.
				GameObject itemListObj = Instantiate(itemsObj) as GameObject;
				itemListObj.transform.parent = itemsObj.transform.parent;
				itemListObj.transform.localPosition = new Vector3(0, 0, 0);
				itemListObj.transform.localScale = new Vector3(1, 1, 0);
				itemListObj.transform.name = "itemSet"+(setIndex+1);

				GameObject[] itemArray = new GameObject[(endIndex - initIndex)];

				GameObject originObject = itemListObj.transform.FindChild("ItemObj").gameObject;

				for (int i = initIndex; i < endIndex; i++) {
					GameObject item = Instantiate(originObject) as GameObject;
					item.transform.parent = originObject.transform.parent;
					item.transform.localPosition = new Vector3(0, 0, 0);
					item.transform.localScale = new Vector3(1, 1, 0);
					item.transform.name = "item"+(i+1);

					// itemArray is indexed from the start of the row, so the row's first goods
					// entry is always at slot 0.
					itemArray[i - initIndex] = item;

					var iconSprite = item.transform.FindChild ("Icon").GetComponent<UISprite> ();

					// The icon atlas is loaded from the ITEMS bundle by goods type; if nothing
					// loads, the sprite's atlas is set to null.
					GameObject atlasGameObject = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.ITEMS, ZenleTiaUtils.GetGoodsAtlasName(goodsList[i].goodsType));
					iconSprite.atlas = atlasGameObject != null ? atlasGameObject.GetComponent<UIAtlas>() : null;
					iconSprite.transform.localScale = new Vector3(0.6f, 0.6f, 0);

					// Adds an ItemIcon if the prefab lacks one, then sets it up for this goods
					// type.
					ItemIcon itemIcon = iconSprite.GetComponent<ItemIcon>();
					if (!itemIcon) {
						itemIcon = iconSprite.gameObject.AddComponent<ItemIcon>();
					}
					if (itemIcon) {
						itemIcon.goodsType = goodsList [i].goodsType;
						itemIcon.withShadow = true;
						itemIcon.UpdateIcon ();
					}

					var amountLabel = item.transform.FindChild ("Amount").GetComponent<UILabel> ();
					amountLabel.text = goodsList [i].amount.ToString ();
				}

				ZenleTiaUtils.SetCenterOrder (itemArray);
				itemArray = null;

				// The template child is removed after cloning so only the real entries stay in the
				// row.
				Destroy (originObject);
			}

			// The row template is destroyed once all rows exist, so this layout can only be built
			// once per window.
			Destroy (itemsObj);

			itemGrid.transform.localPosition = new Vector3 (0, 170, 0);
			// The description moves down 130 units per extra row: one row puts it at -90, three
			// rows (setAmount 2) at -350.
			itemDesc.transform.localPosition = new Vector3 (0,-90 - setAmount * 130, 0); 
		}

		private void InitFriendInfo()
		{
			if (friend == null) {
				// The friend view is created once and then reused; the null check below guards the
				// sorting setup.
				friend = Friend.Create(friendId, friendObj, null);
			}

			if (friend != null) {
				// Puts the friend in the top layer's sorting layer, one order above its panel, so
				// it draws over the window.
				friend.SetSortingLayer(SceneManager.instance.GetToppestLayer().GetComponent<UIPanel>().sortingLayerName);
				friend.SetSortingOrder((SceneManager.instance.GetToppestLayer().GetComponent<UIPanel>().sortingOrder) + 1);
			}
		}

		private void Ok()
		{
			Close();
		}

		private void Close()
		{
			SceneManager.instance.HideLayer ();	
		}

		public override bool Closeable {get {return true;} }
		/// <summary>
		/// The close button goes through Ok, which leads to Close.
		/// </summary>
		public override void CloseByButton ()
		{			
			Ok ();
		}

		/// <summary>
		/// Max is a layout of its own, with the alert icon and Max content, and it uses no goods or
		/// friend data.
		/// </summary>
		public enum RewardType
		{
			Item,
			Friends,
			Max
		}
	}
}
