using Zenletia.Common;
using Xunit;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	[Collection("engine")]
	public class SceneManagerTests : GameTest
	{
		[Fact]
		public void LayerShownByNameWithLooseParametersIsLoadedPutOnTheHistoryAndInitialized()
		{
			StartToWorld();
			int before = SceneManager.instance.layerManagerHistories.Count;

			PopupLayer popup = SceneManager.instance.ShowLayer<PopupLayer>("PopupLayer", SceneManager.HidePrevLayerType.NONE,
				"hello from the test", PopupLayer.PopupType.GENERAL, null, null, UIWidget.Pivot.Left);

			Assert.NotNull(popup);
			Assert.Equal(before + 1, SceneManager.instance.layerManagerHistories.Count);
			Assert.Same(popup, SceneManager.instance.GetToppestLayer());
			Assert.Equal("hello from the test", popup.generalText.text);
			Assert.Equal(UIWidget.Pivot.Left, popup.generalText.pivot);
		}
	}
}
