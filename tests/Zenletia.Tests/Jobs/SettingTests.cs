/*
 * Drives the settings layer opened from the World menu the way its buttons would, then checks what
 * it shows and keeps. Row finds a toggle row by name under anchor/Body/top, Tap sends it the
 * OnClick its UIButtonMessage would, and IsOn reads its On and Off children; Confirm presses OK on
 * whichever popup appears. The tests compare the toggles with PlayerPrefs and SoundManager, check
 * that a refused user/config answer leaves the profile toggle off, and check that logout and
 * withdrawal each clear the user and land in Intro.
 */
using System.IO;
using UnityEngine;
using Xunit;
using Zenletia.Common;
using Zenletia.Support;
using Zenletia.World;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	[Collection("engine")]
	public class SettingTests : GameTest
	{
		// The menu's setting button, as its UIButtonMessage calls it.
		SettingLayer OpenSettings()
		{
			WorldInitializer.instance.menu.SendMessage("ShowSetting");
			Assert.True(RunUntil(() => Object.FindObjectOfType<SettingLayer>() != null), "no SettingLayer");
			// The FindObjectOfType check only shows that the layer exists, so a few frames pass
			// before its rows are read.
			RunFrames(5);
			return Object.FindObjectOfType<SettingLayer>();
		}

		static Transform Row(SettingLayer layer, string row)
		{
			return layer.transform.Find("anchor/Body/top/" + row);
		}

		// A tap on a row: its UIButtonMessage calls the toggle.
		static void Tap(SettingLayer layer, string row)
		{
			Row(layer, row).SendMessage("OnClick");
		}

		static bool IsOn(SettingLayer layer, string row)
		{
			// Exactly one of the two children must be active: a row showing both or neither fails
			// here instead of passing as either state.
			Assert.NotEqual(Row(layer, row).Find("On").gameObject.activeSelf, Row(layer, row).Find("Off").gameObject.activeSelf);
			return Row(layer, row).Find("On").gameObject.activeSelf;
		}

		// The confirm popup's OK button.
		void Confirm()
		{
			Assert.True(RunUntil(() => Object.FindObjectOfType<PopupLayer>() != null), "no popup");
			// The popup gets a few frames before its OK is sent.
			RunFrames(3);
			Object.FindObjectOfType<PopupLayer>().SendMessage("Ok");
		}

		[Fact]
		public void SettingsShowTheAccountAndKeepTheToggles()
		{
			StartToSettledWorld();
			SettingLayer layer = OpenSettings();
			Assert.Equal(Constant.appVersion, layer.transform.Find("anchor/Body/middle/version/label").GetComponent<UILabel>().text);
			Assert.Equal("1000001", layer.transform.Find("anchor/Body/middle/kakaoMemberId/label").GetComponent<UILabel>().text);
			Assert.True(layer.transform.Find("anchor/Body/middle/buttons/coupon").gameObject.activeSelf);
			Assert.True(IsOn(layer, "01_sfx") && IsOn(layer, "02_bgm") && IsOn(layer, "04_push"));
			Assert.False(IsOn(layer, "03_shownick"));

			Tap(layer, "01_sfx");
			Tap(layer, "02_bgm");
			Tap(layer, "04_push");
			Tap(layer, "03_shownick");
			// Only the profile row is waited for, since its assertion is about the setting being
			// saved; the other three rows are checked straight after it.
			Assert.True(RunUntil(() => IsOn(layer, "03_shownick")), "the profile setting was not saved");
			Assert.False(IsOn(layer, "01_sfx") || IsOn(layer, "02_bgm") || IsOn(layer, "04_push"));
			Assert.Equal("False", PlayerPrefs.GetString("soundEffectEnable"));
			Assert.Equal("False", PlayerPrefs.GetString("bgmEnable"));
			// The push key is per user: the fixed prefix followed by the SDK's user ID.
			Assert.Equal("False", PlayerPrefs.GetString("localPushEnable" + SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID)));
			Assert.False(SoundManager.instance.SfxOn);
			Assert.False(SoundManager.instance.BgmOn);
			// The event push goes to the SDK, whose answer (still on, in the simulation) the row shows.
			Tap(layer, "05_push_event");
			Assert.True(IsOn(layer, "05_push_event"));

			// Opened again, the layer reads what was kept.
			layer.CloseByButton();
			RunFrames(5);
			layer = OpenSettings();
			Assert.False(IsOn(layer, "01_sfx") || IsOn(layer, "02_bgm") || IsOn(layer, "04_push"));
		}

		[Fact]
		public void ProfileToggleGoesBackWhenTheServerRefuses()
		{
			StartToSettledWorld();
			// The usual bodies but a refusing user/config.
			Bodies("user/config", "{\"code\": 500, \"msg\": \"refused\", \"errorAction\": \"NONE\"}");
			SettingLayer layer = OpenSettings();
			Confirm(); // the opening save's error
			RunFrames(5);
			Tap(layer, "03_shownick");
			Confirm();
			RunFrames(5);
			// After the tap and the second popup's OK, the row reads off again, and both error
			// popups leave the game in the World scene.
			Assert.False(IsOn(layer, "03_shownick"));
			Assert.Equal("World", Application.loadedLevelName);
		}

		[Fact]
		public void LogoutAndWithdrawalGoBackToIntro()
		{
			StartToSettledWorld();
			OpenSettings().SendMessage("OnClickLogout");
			Confirm();
			// The user is checked first, then the scene, so a logout that changes scene without
			// clearing the user still fails.
			Assert.True(RunUntil(() => LineGameManager.instance.GetUser() == null), "the user was not cleared");
			Assert.True(RunUntil(() => Application.loadedLevelName == "Intro", 10), "logout did not go to Intro");

			// Signed in again; the withdrawal waits for the SDK's unregister, then the server's.
			Assert.True(RunUntil(() => Application.loadedLevelName == "World" && Object.FindObjectOfType<WorldInitializer>() != null, 30));
			// The 30 frames after the second World load pass before the settings are opened again.
			RunFrames(30);
			OpenSettings().SendMessage("OnClickQuit");
			Confirm();
			Assert.True(RunUntil(() => LineGameManager.instance.GetUser() == null), "the withdrawal did not clear the user");
			Assert.True(RunUntil(() => Application.loadedLevelName == "Intro", 10), "the withdrawal did not go to Intro");
		}
	}
}
