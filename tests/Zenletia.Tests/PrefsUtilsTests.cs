using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	[Collection("engine")]
	public class PrefsUtilsTests : EngineTest
	{
		public class Saved
		{
			public int stage;
			public List<string> names;
		}

		[Fact]
		public void StoredObjectReadsBackAndBadTextGivesTheDefault()
		{
			PrefsUtils.SetObject("saved", new Saved { stage = 12, names = new List<string> { "a", "b" } });
			Saved back = PrefsUtils.GetObject<Saved>("saved");
			Assert.Equal(12, back.stage);
			Assert.Equal(new[] { "a", "b" }, back.names);

			PlayerPrefs.SetString("saved", "{not json");
			Saved fallback = new Saved();
			Assert.Same(fallback, PrefsUtils.GetObject("saved", fallback));
		}
	}
}
