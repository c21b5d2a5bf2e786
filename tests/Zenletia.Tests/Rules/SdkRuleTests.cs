using Valrinor.SDK;
using Valrinor.SDK.Mock;
using Zenletia.Common;
using Zenletia.Support;
using UnityEngine;
using Xunit;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>The SDK's answers as the game handles them (ValrinorSdkManager over NZApplication and the Kakao calls), from the simulation.</summary>
	[Collection("engine")]
	public class SdkRuleTests : GameTest
	{
		static string Answer(int status, string content)
		{
			return "{\"status\": " + status + ", \"desc\": \"d" + status + "\", \"content\": " + content + "}";
		}

		PopupLayer WaitPopup()
		{
			Assert.True(RunUntil(() => SceneManager.instance.GetToppestLayer() is PopupLayer), "no popup");
			RunFrames(5);
			return (PopupLayer)SceneManager.instance.GetToppestLayer();
		}

		public override void Dispose()
		{
			// Back to the presets' answers for the next test.
			NZMock.Initialize();
			base.Dispose();
		}

		[Fact]
		public void ResumeRetriesOnNetworkFailureAndSignsOutOnAuthFailure()
		{
			StartToSettledWorld();
			int layers = SceneManager.instance.layerManagerHistories.Count;

			TestEnv.DefineResponse("Valrinor://Application.resume", Answer(200, "{}"));
			SdkManager.instance.Resume();
			RunFrames(20);
			Assert.Equal(layers, SceneManager.instance.layerManagerHistories.Count);

			TestEnv.DefineResponse("Valrinor://Application.resume", Answer(NZResult.NZResultCode.NetworkFailure, "{}"));
			SdkManager.instance.Resume();
			PopupLayer popup = WaitPopup();
			Assert.Equal("네트워크 연결을 확인해주세요.", popup.generalText.text);

			// Its OK resumes again; this time the session is gone.
			TestEnv.DefineResponse("Valrinor://Application.resume", Answer(NZResult.NZResultCode.AuthFailure, "{}"));
			popup.SendMessage("Ok");
			Assert.True(RunUntil(() => SceneManager.instance.GetToppestLayer() is PopupLayer
				&& ((PopupLayer)SceneManager.instance.GetToppestLayer()).generalText.text.StartsWith("세션이 만료"), 5), "no sign-out popup");
			Assert.NotNull(LineGameManager.instance.GetUser());
			RunFrames(5);
			SceneManager.instance.GetToppestLayer().SendMessage("Ok");
			Assert.Null(LineGameManager.instance.GetUser());
			Assert.Equal("Intro", SharedData.instance.nextSceneName);

			// Pause answers Success at once, whatever the far side says.
			TestEnv.DefineResponse("Valrinor://Application.pause", Answer(500, "{}"));
			NZResult paused = null;
			NZApplication.Pause(r => paused = r);
			Assert.True(paused.isSuccess);
		}

		[Fact]
		public void TalkProfileFillsTheNicknameAndNonTalkUsersAreMasked()
		{
			StartToSettledWorld();
			SdkManager sdk = SdkManager.instance;
			int done = 0;
			string failed = null;

			TestEnv.DefineResponse("Valrinor://KakaoGameAPI.requestTalkProfile",
				Answer(200, "{\"talkProfile\": {\"nickname\": \"mina\", \"thumbnailUrl\": \"http://img/t.png\", \"profileImageUrl\": \"http://img/p.png\"}}"));
			sdk.UpdateUserProfile(() => done++, (s, m) => failed = s);
			Assert.True(RunUntil(() => done == 1));
			Assert.Equal("mina", sdk.GetUserNickname());
			Assert.Equal("http://img/t.png", sdk.GetUserProfileImgUrl());

			// Not a KakaoTalk user: still done, with a masked name and no picture.
			TestEnv.DefineResponse("Valrinor://KakaoGameAPI.requestTalkProfile", Answer(-501, "{}"));
			sdk.UpdateUserProfile(() => done++, (s, m) => failed = s);
			Assert.True(RunUntil(() => done == 2));
			Assert.Equal("****", sdk.GetUserNickname());
			Assert.Equal(string.Empty, sdk.GetUserProfileImgUrl());

			// Any other failure goes to the error callback with the code.
			TestEnv.DefineResponse("Valrinor://KakaoGameAPI.requestTalkProfile", Answer(500, "{}"));
			sdk.UpdateUserProfile(() => done++, (s, m) => failed = s + " " + m);
			Assert.True(RunUntil(() => failed != null));
			Assert.Equal("500 d500", failed);
			Assert.Equal(2, done);
		}
	}
}
