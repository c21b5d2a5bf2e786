using System.Collections.Generic;
using System.Linq;
using Zenletia.Common;
using Zenletia.Support;
using UnityEngine;
using Xunit;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>SceneManager's layer history: what ONE, TWO and ALL take off before the new layer goes on, and HideLayer.</summary>
	[Collection("engine")]
	public class SceneManagerRuleTests : GameTest
	{
		WindowBase Show(string name, SceneManager.HidePrevLayerType hide, params object[] param)
		{
			WindowBase layer = SceneManager.instance.ShowLayer(name, hide, param);
			Assert.NotNull(layer);
			// The layer's show animation clears onPlayAnim; until then a second request is dropped.
			Assert.True(RunUntil(() => !SceneManager.instance.onPlayAnim), name + " kept onPlayAnim");
			RunFrames(2);
			return layer;
		}

		List<WindowBase> Above(int baseCount)
		{
			return SceneManager.instance.layerManagerHistories.Skip(baseCount).ToList();
		}

		[Fact]
		public void HidePrevLayerTypeTakesOffOneTwoOrAllFromTheTop()
		{
			StartToSettledWorld();
			int baseCount = SceneManager.instance.layerManagerHistories.Count;

			WindowBase a = Show("StarShopFailLayer", SceneManager.HidePrevLayerType.NONE);
			WindowBase b = Show("FriendsMaxLayer", SceneManager.HidePrevLayerType.NONE, "TP002", false);
			WindowBase c = Show("FriendsMachineLayer", SceneManager.HidePrevLayerType.NONE, "TP002");
			Assert.Equal(new[] { a, b, c }, Above(baseCount));

			// ONE: only the top one goes.
			WindowBase d = Show("PopupLayer", SceneManager.HidePrevLayerType.ONE, "one", PopupLayer.PopupType.GENERAL);
			Assert.Equal(new[] { a, b, d }, Above(baseCount));

			// TWO: the two top ones go.
			WindowBase e = Show("FriendsMachineLayer", SceneManager.HidePrevLayerType.TWO, "TP002");
			Assert.NotSame(c, e);
			Assert.Equal(new[] { a, e }, Above(baseCount));

			// HideLayer closes the top one, runs its action, and what was under it is on top again.
			bool closed = false;
			SceneManager.instance.HideLayer(() => closed = true);
			Assert.True(closed);
			Assert.Equal(new[] { a }, Above(baseCount));
			Assert.Same(a, SceneManager.instance.GetToppestLayer());
			RunFrames(3);

			// ALL: everything goes, the start's own layers too.
			WindowBase f = Show("PopupLayer", SceneManager.HidePrevLayerType.ALL, "all", PopupLayer.PopupType.GENERAL);
			Assert.Equal(new[] { f }, SceneManager.instance.layerManagerHistories);

			// With nothing left, HideLayer still runs its action.
			SceneManager.instance.HideLayer(null);
			closed = false;
			SceneManager.instance.HideLayer(() => closed = true);
			Assert.True(closed);
			Assert.Null(SceneManager.instance.GetToppestLayer());
		}
	}
}
