using System.Linq;
using UnityEngine;
using Xunit;
using Zenletia.Support;
using Zenletia.World;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	[Collection("engine")]
	public class MailTests : GameTest
	{
		/// <summary>
		/// Runs the given opening action, then waits until the list's Messages body is shown and no
		/// layer animation runs, so rows and tab counts can be read. It fails after the limit of
		/// 10.
		/// </summary>
		static PostLayer OpenPosts(System.Action open)
		{
			open();
			PostLayer layer = null;
			Xunit.Assert.True(RunUntil(() => (layer = Object.FindObjectOfType<PostLayer>()) != null
				&& layer.transform.Find("Body/Messages").gameObject.activeSelf && !SceneManager.instance.onPlayAnim, 10), "the post list did not open");
			return layer;
		}

		// The player's tap on close, once the window is up; then until it is gone.
		static void Close(WindowBase layer)
		{
			// The close tap is only sent once no layer animation is playing.
			Xunit.Assert.True(RunUntil(() => !SceneManager.instance.onPlayAnim, 10));
			layer.CloseByButton();
			// A destroyed Unity object compares equal to null, so this waits for the window to be
			// destroyed.
			Xunit.Assert.True(RunUntil(() => layer == null, 10), layer.name + " did not close");
			RunFrames(2);
		}

		static PostItem[] Rows(PostLayer layer)
		{
			// Takes inactive children too, then keeps only rows whose own object is active, so
			// hidden rows never count.
			return layer.GetComponentsInChildren<PostItem>(true).Where(i => i.gameObject.activeSelf).ToArray();
		}

		[Fact]
		public void ReceivingAPostGrantsItsGoodsAndTakesItOffTheList()
		{
			StartToWorld();
			PostLayer layer = OpenPosts(() => SceneManager.instance.menu.SendMessage("ShowPost"));
			// Friend tab shows 2 (p1, p2) and gift tab shows 1 (g1), matching the rows checked
			// here and in the gift-tab test.
			Assert.Equal("2", Text(layer, "Body/Tab/Friend/On/Text"));
			Assert.Equal("1", Text(layer, "Body/Tab/Gift/On/Text"));
			PostItem[] rows = Rows(layer);
			Assert.Equal(new[] { "p1", "p2" }, rows.Select(r => r.post.postId).ToArray());
			// rows[1] is p2, which carries 100 coins; claiming it takes the user from 1000 to
			// 1100.
			Assert.Equal("100", rows[1].itemAmount.text);

			rows[1].Receive();
			CommonRewardLayer reward = null;
			Assert.True(RunUntil(() => (reward = Object.FindObjectOfType<CommonRewardLayer>()) != null, 10));
			Assert.Equal(1100, LineGameManager.instance.GetUser().totalCoin);
			Assert.Equal("100", reward.transform.Find("Body/Content/Items/Grid/itemSet1/item1/Amount").GetComponent<UILabel>().text);

			Close(reward);
			// Once the reward is closed, the friend count drops from 2 to 1 and only p1 is left.
			Assert.Equal("1", Text(layer, "Body/Tab/Friend/On/Text"));
			Assert.Equal(new[] { "p1" }, Rows(layer).Select(r => r.post.postId).ToArray());
		}
	
		[Fact]
		public void TheShopOpensTheGiftTabWithTheGiftPosts()
		{
			StartToWorld();
			// The shop's call: a leading true opens the gift tab first.
			PostLayer layer = OpenPosts(() => SceneManager.instance.ShowLayer("PostLayer", SceneManager.HidePrevLayerType.NONE, true));
			Assert.True(layer.transform.Find("Body/Tab/Gift/On").gameObject.activeSelf);
			Assert.False(layer.transform.Find("Body/Tab/Friend/On").gameObject.activeSelf);
			PostItem gift = Assert.Single(Rows(layer));
			Assert.Equal("g1", gift.post.postId);
			Assert.Equal("Welcome", gift.message.text);
			Assert.True(gift.giftInfo.activeSelf);
			Assert.False(gift.friendInfo.activeSelf);
			// Two attachments show the present icon, not one item's.
			Assert.True(gift.presentIcon.gameObject.activeSelf);
			Assert.False(gift.itemIcon.gameObject.activeSelf);
		}

		[Fact]
		public void AHeartPostWithFullHeartsShowsTheMaxNoticeAndStays()
		{
			StartToWorld();
			PostLayer layer = OpenPosts(() => SceneManager.instance.menu.SendMessage("ShowPost"));
			Assert.Equal(5, LineGameManager.instance.GetUser().totalHeart);
			PostItem heart = Rows(layer)[0];
			// The first row, p1, is the heart post, and the user already holds 5 hearts, which
			// this test treats as full.
			Assert.Equal(PostType.HEART, heart.post.postType);

			heart.Receive();
			CommonRewardLayer notice = null;
			Assert.True(RunUntil(() => (notice = Object.FindObjectOfType<CommonRewardLayer>()) != null, 10));
			Assert.True(notice.transform.Find("Body/Content/Max").gameObject.activeSelf);
			Assert.False(notice.transform.Find("Body/Content/Items").gameObject.activeSelf);
			// No claim was sent: the receive answer's coins did not arrive, and the post is still listed.
			Assert.Equal(1000, LineGameManager.instance.GetUser().totalCoin);
			Close(notice);
			Assert.Equal("2", Text(layer, "Body/Tab/Friend/On/Text"));
			Assert.Equal("p1", Rows(layer)[0].post.postId);
		}
	
		[Fact]
		public void APostTheServerNoLongerHasLeavesTheListWithoutGoods()
		{
			StartToWorld();
			PostLayer layer = OpenPosts(() => SceneManager.instance.menu.SendMessage("ShowPost"));
			// From here the receive answers "no such post" (920) with the NONE action.
			Bodies("post/receive", "{\"code\":920,\"msg\":\"gone\",\"errorAction\":\"NONE\"}");
			Rows(layer)[1].Receive();
			Zenletia.Common.PopupLayer popup = null;
			Assert.True(RunUntil(() => (popup = Object.FindObjectOfType<Zenletia.Common.PopupLayer>()) != null && !SceneManager.instance.onPlayAnim, 10));
			Assert.Equal("gone", popup.generalText.text);
			Close(popup);
			// No reward window and coins stay at 1000, yet the post still leaves the list and the
			// count goes from 2 to 1.
			Assert.Null(Object.FindObjectOfType<CommonRewardLayer>());
			Assert.Equal(1000, LineGameManager.instance.GetUser().totalCoin);
			Assert.Equal("1", Text(layer, "Body/Tab/Friend/On/Text"));
			Assert.Equal(new[] { "p1" }, Rows(layer).Select(r => r.post.postId).ToArray());
		}
	}
}
