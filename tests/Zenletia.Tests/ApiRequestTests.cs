/*
 * Drives ApiRequest.CheckService through the running game, with each test starting at the World
 * scene and using a canned or absent server answer. A code-200 envelope must reach the success
 * callback and update the user and SharedData. An error code must reach the error callback as an
 * ApiErrorType. An unanswered request must end in a popup with neither callback run.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using Zenletia.Common;
using Zenletia.Model;
using Zenletia.Support;
using Xunit;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>ApiRequest as the game calls it, once the start has reached the World scene.</summary>
	[Collection("engine")]
	public class ApiRequestTests : GameTest
	{
		/// <summary>From now on the service check answers with this body.</summary>
		void Answer(string body)
		{
			Bodies("service/check", body);
		}

		[Fact]
		public void SuccessGivesTheBodysResultAndSetsTheSharedState()
		{
			StartToWorld();
			Answer("{\"code\":200,\"result\":{\"user\":{\"sessionKey\":\"fresh-session\",\"totalCoin\":321},"
				+ "\"inplayProducts\":[{\"productId\":\"inplay-1\"}]}}");
			Result result = null;
			bool failed = false;
			ApiRequest.CheckService().Call(r => result = r, e => failed = true);
			// Waiting on either flag means a wrongly routed answer still ends the wait, so the
			// assertions below can tell which callback ran.
			Assert.True(RunUntil(() => result != null || failed));

			Assert.False(failed);
			Assert.Equal(321, result.user.totalCoin);
			Assert.Equal("fresh-session", LineGameManager.instance.GetUser().sessionKey);
			Assert.Equal("inplay-1", SharedData.instance.inplayProducts[0].productId);
		}

		[Fact]
		public void ErrorEnvelopeGoesToTheErrorRoutingNotToTheSuccessCallback()
		{
			StartToWorld();
			Answer("{\"code\":978,\"msg\":\"already charged\",\"result\":{}}");
			bool succeeded = false;
			ApiErrorType? error = null;
			ApiRequest.CheckService().Call(r => succeeded = true, e => error = e);
			Assert.True(RunUntil(() => succeeded || error != null));

			Assert.False(succeeded);
			// Code 978 must map to PAYMENT_ALREADY_CHARGED; the msg text is not checked.
			Assert.Equal(ApiErrorType.PAYMENT_ALREADY_CHARGED, error);
		}

		[Fact]
		public void TimeoutShowsTheRetryPopupAndCallsNoCallback()
		{
			StartToWorld();
			// A server that takes the connection and never answers.
			TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			try
			{
				Constant.GAME_SERVER_HOST = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port;
				// The short timeout lets the popup appear well inside the wait below.
				TimeoutManager.instance.requestTimeout = 0.5f;
				bool called = false;
				ApiRequest.CheckService().Call(r => called = true, e => called = true);

				Assert.True(RunUntil(() => SceneManager.instance.GetToppestLayer() is PopupLayer, 10));
				// The extra frames give a late callback time to run before checking that none did.
				RunFrames(10);
				Assert.False(called);
			}
			finally
			{
				// Stopping in finally frees the port even when an assertion fails.
				silent.Stop();
			}
		}
	}
}
