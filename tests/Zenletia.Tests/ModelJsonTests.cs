using Zenletia.Model;
using Zenletia.Support;
using Xunit;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>The server's bodies read into the models the way ApiRequest reads them (JsonAliasMapper).</summary>
	public class ModelJsonTests
	{
		[Fact]
		public void ShortKeysAndEnumNamesFillTheModels()
		{
			Goods goods = JsonAliasMapper.ToObject<Goods>("{\"gty\": 33, \"amt\": 5}");
			Assert.Equal(GoodsType.EASY_ITEM, goods.goodsType);
			Assert.Equal(5, goods.amount);

			ApiResponse response = JsonAliasMapper.ToObject<ApiResponse>(
				"{\"code\": 200, \"result\": {\"treasureBook\": [{\"id\": \"t1\", \"type\": \"magic_match\"}, {\"id\": \"t2\", \"type\": \"NO_SUCH\"}]}}");
			Assert.Equal(200, response.code);
			Assert.Equal(TreasureType.MAGIC_MATCH, response.result.treasureBook[0].type);
			// A name the game doesn't know reads as the enum's first value.
			Assert.Equal(TreasureType.MAGIC_STAGE, response.result.treasureBook[1].type);
		}
	}
}
