using System;
using UnityEngine;
using Valrinor.SDK;
using Valrinor.SDK.Mock;
using Xunit;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>The SDK as the game calls it, answered by its simulation (the stand-in for the sign-in services).</summary>
	[Collection("engine")]
	public class SdkTests : EngineTest
	{
		/// <summary>
		/// Status and content go in unquoted, so content must already be JSON text.
		/// </summary>
		static string Answer(int status, string content)
		{
			return "{\"status\": " + status + ", \"desc\": \"\", \"content\": " + content + "}";
		}

		/// <summary>
		/// The Start callback arrives on a later frame, so RunUntil waits for it before the flag is
		/// read.
		/// </summary>
		bool? StartAuthorized()
		{
			bool? authorized = null;
			NZResult result = null;
			NZApplication.Start((NZResult r, bool isAuthorized) => { result = r; authorized = isAuthorized; });
			Assert.True(RunUntil(() => result != null));
			return authorized;
		}

		[Fact]
		public void StartReportsWhatTheSimulationAnswered()
		{
			NZApplication.Initialize();
			PlayerPrefs.DeleteKey("NZ_LastIdpCode");
			try
			{
				TestEnv.DefineResponse("Valrinor://Application.start", Answer(200, "{\"isAuthorized\": false}"));
				Assert.False(StartAuthorized());
				TestEnv.DefineResponse("Valrinor://Application.start", Answer(200, "{\"isAuthorized\": true}"));
				Assert.True(StartAuthorized());
				// A failing answer is "not authorized", whatever its contents say.
				TestEnv.DefineResponse("Valrinor://Application.start", Answer(403, "{\"isAuthorized\": true}"));
				Assert.False(StartAuthorized());
			}
			finally
			{
				// This runs even when an assertion fails, so later Start calls get the authorized
				// answer.
				TestEnv.DefineResponse("Valrinor://Application.start", Answer(200, "{\"isAuthorized\": true}"));
			}
		}

		[Fact]
		public void CheckPermissionsAsksForACheckAndNotForTheGrant()
		{
			NZApplication.Initialize();
			// The two answers disagree, so a true result shows CheckPermissions used the check
			// answer.
			TestEnv.DefineResponse("Valrinor://Application.requestPermissions", Answer(200, "{\"granted\": false}"));
			TestEnv.DefineResponse("Valrinor://Application.checkPermissions", Answer(200, "{\"granted\": true}"));
			NZResult<bool> result = null;
			NZApplication.CheckPermissions(new System.Collections.Generic.List<string> { "android.permission.CAMERA" }, r => result = r);
			Assert.True(RunUntil(() => result != null));
			Assert.True(result.content);
		}
	}
}
