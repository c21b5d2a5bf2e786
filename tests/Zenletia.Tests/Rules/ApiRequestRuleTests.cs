/*
 * Checks how ApiRequest routes error codes that arrive inside an answer with a 200 status. Each
 * test swaps the service/check body through Answer, fires ApiRequest.CheckService through Check,
 * and then watches SharedData.nextSceneName, the top layer, PlayerPrefs and the two callback
 * fields. Check resets those fields before every call, so any value seen afterwards comes only
 * from that call.
 */
using System.IO;
using UnityEngine;
using Zenletia.Common;
using Zenletia.Support;
using Xunit;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>ApiRequest's routing of error answers (a 200 status whose body carries another code).</summary>
	[Collection("engine")]
	public class ApiRequestRuleTests : GameTest
	{
		/// <summary>
		/// Set only by the callbacks passed in Check; they stay false and null when the routing
		/// deals with the error itself.
		/// </summary>
		bool succeeded;
		ApiErrorType? error;

		/// <summary>From now on the service check answers with this body.</summary>
		void Answer(string body)
		{
			// Replaces the canned body for every later service check, so the second Answer in a
			// test overrides the first.
			Bodies("service/check", body);
		}

		void Check()
		{
			succeeded = false;
			error = null;
			ApiRequest.CheckService().Call(r => succeeded = true, e => error = e);
		}

		[Theory]
		[InlineData(true, "Battle")]
		[InlineData(false, "World")]
		public void Code914DropsTheKeptResultAndGoesBackToTheWorldItCameFrom(bool matchMode, string world)
		{
			StartToSettledWorld();
			SharedData shared = SharedData.instance;
			// The kept result is expected to live under the "RecentResult" PlayerPrefs key, which
			// code 914 must clear.
			GameResultTemporaryStorage.SaveResultData("{\"stage\":3}");
			Answer("{\"code\":914,\"msg\":\"no such game key\",\"result\":{}}");

			// The routing decides the target from matchMode: true goes to "Battle", false to
			// "World".
			shared.matchMode = matchMode;
			Check();
			Assert.True(RunUntil(() => shared.nextSceneName != null), "no scene change");
			Assert.Equal(world, shared.nextSceneName);
			Assert.False(PlayerPrefs.HasKey("RecentResult"));

			// No popup, and neither callback.
			Assert.False(succeeded);
			Assert.Null(error);
			Assert.False(SceneManager.instance.GetToppestLayer() is PopupLayer);
		}

		[Fact]
		public void MaintenanceShowsTheBlockingPopupAndForceUpdateGoesToIntro()
		{
			StartToSettledWorld();
			// Code 942 shows the maintenance popup with the server's msg and changes no scene.
			Answer("{\"code\":942,\"msg\":\"back at 9\",\"result\":{}}");
			Check();
			Assert.True(RunUntil(() => SceneManager.instance.GetToppestLayer() is UpdatePopupLayer), "no maintenance popup");
			WindowBase popup = SceneManager.instance.GetToppestLayer();
			Assert.Equal("back at 9", popup.transform.Find("Content/General/Text").GetComponent<UILabel>().text);
			Assert.True(popup.transform.Find("Content/Maintenence").gameObject.activeSelf);
			Assert.Null(SharedData.instance.nextSceneName);

			RunFrames(5);
			// Cleared first, so the assertion below proves that the force update set it.
			SharedData.instance.skipIntroAnimation = false;
			Answer("{\"code\":937,\"msg\":\"update\",\"errorAction\":\"FORCEUPDATE\",\"result\":{}}");
			Check();
			Assert.True(RunUntil(() => SharedData.instance.nextSceneName != null), "no scene change");
			Assert.Equal("Intro", SharedData.instance.nextSceneName);
			Assert.True(SharedData.instance.skipIntroAnimation);
			// The force update also empties the layer history.
			Assert.Empty(SceneManager.instance.layerManagerHistories);

			Assert.False(succeeded);
			Assert.Null(error);
		}

		[Fact]
		public void GeneralErrorPopupNotifiesTheCallerOnlyForActionNone()
		{
			StartToSettledWorld();
			// With errorAction NONE, the error callback fires only after Ok is pressed, and 910
			// maps to LACK_OF_COIN.
			Answer("{\"code\":910,\"msg\":\"not enough coins\",\"errorAction\":\"NONE\",\"result\":{}}");
			Check();
			Assert.True(RunUntil(() => SceneManager.instance.GetToppestLayer() is PopupLayer), "no popup");
			PopupLayer popup = (PopupLayer)SceneManager.instance.GetToppestLayer();
			Assert.Equal("not enough coins", popup.generalText.text);
			Assert.Null(error);
			RunFrames(5);
			popup.SendMessage("Ok");
			Assert.True(RunUntil(() => error != null), "the caller was not told");
			Assert.Equal(ApiErrorType.LACK_OF_COIN, error);
			Assert.Null(SharedData.instance.nextSceneName);

			RunFrames(5);
			// The same code with errorAction HOME goes to World after Ok, and the caller is never
			// told.
			Answer("{\"code\":910,\"msg\":\"go home\",\"errorAction\":\"HOME\",\"result\":{}}");
			Check();
			Assert.True(RunUntil(() => SceneManager.instance.GetToppestLayer() is PopupLayer), "no popup");
			RunFrames(5);
			SceneManager.instance.GetToppestLayer().SendMessage("Ok");
			Assert.True(RunUntil(() => SharedData.instance.nextSceneName != null), "no scene change");
			Assert.Equal("World", SharedData.instance.nextSceneName);
			Assert.Null(error);
			Assert.False(succeeded);
		}
	}
}
