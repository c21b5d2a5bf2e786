using UnityEngine;
using Xunit;
using Zenletia.Support;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	[Collection("engine")]
	public class StartTests : GameTest
	{
		[Fact]
		public void StartSignsInAndReachesTheWorld()
		{
			StartToWorld();
			Assert.Equal("World", Application.loadedLevelName);
			Assert.NotNull(LineGameManager.instance.GetUser());
			// The signed-in SDK account names the player; the rest comes from the login body.
			Assert.Equal("local-player", LineGameManager.instance.GetUser().mid);
			Assert.Equal("local-session", LineGameManager.instance.GetUser().sessionKey);
			Assert.StartsWith(ServerUrl, Constant.GAME_SERVER_HOST);
		}
	}
}
