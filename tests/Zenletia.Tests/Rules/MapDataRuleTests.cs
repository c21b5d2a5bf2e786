using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;
using Xunit;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>MapData's reading of a stage's block numbers (1-100 normal shapes, 9001 the obstacle): the stone wall,
	/// the boss's free columns, the pairs per phase and the phase order.</summary>
	[Collection("engine")]
	public class MapDataRuleTests : EngineTest
	{
		const int Obstacle = 9001;

		/// <summary>13 rows of 12 columns, every cell the given block.</summary>
		static int[][] Filled(int block)
		{
			int[][] map = new int[13][];
			for (int y = 0; y < 13; y++)
			{
				map[y] = new int[12];
				for (int x = 0; x < 12; x++)
					map[y][x] = block;
			}
			return map;
		}

		static MapData Load(StageDetailType type, params PlayMapPhase[] phases)
		{
			MapData.instance.LoadMapData(new PlayMap { stageDetailType = type, phaseCount = phases.Length, phases = new List<PlayMapPhase>(phases) });
			return MapData.instance;
		}

		[Fact]
		public void ObstacleBlocksMakeTheWallAndLeaveRoomForTheBoss()
		{
			// Columns 5-8 hold only obstacles and empty cells; the others normal blocks.
			int[][] map = Filled(1);
			for (int y = 0; y < 13; y++)
				for (int x = 5; x <= 8; x++)
					map[y][x] = (x + y) % 2 == 0 ? Obstacle : 0;
			map[0][0] = Obstacle;
			MapData data = Load(StageDetailType.BOSS, new PlayMapPhase { pairs = 1, map = map });
			Assert.True(data.GetObstacle());
			Assert.Equal(5, data.CalculateBossSpace(4));
			Assert.Equal(5, data.BossPositionStart);

			// A normal block numbered 4 is a block like any other: no wall, no room.
			int[][] shapes = Filled(4);
			for (int y = 0; y < 13; y++)
				for (int x = 9; x < 12; x++)
					shapes[y][x] = 0;
			data = Load(StageDetailType.BOSS, new PlayMapPhase { pairs = 1, map = shapes });
			Assert.False(data.GetObstacle());
			// Three free columns are not room for four: the default start.
			Assert.Equal(4, data.CalculateBossSpace(4));
		}

		[Fact]
		public void PairsAndPhasesFollowTheMap()
		{
			// 30 shape blocks (normal, question, blink) and some that are not; pairs of 4 per step: ceil(15 / 4).
			int[][] first = Filled(0);
			for (int i = 0; i < 30; i++)
				first[i / 12][i % 12] = i % 3 == 0 ? 1001 : i % 3 == 1 ? 2001 : 7;
			first[12][0] = Obstacle;
			first[12][1] = 5001;
			MapData data = Load(StageDetailType.NORMAL, new PlayMapPhase { pairs = 4, map = first }, new PlayMapPhase { pairs = 1, map = Filled(0) });
			Assert.Equal(4, data.GetPairs());
			Assert.True(data.RemainPhases);

			data.IncreasePhase();
			Assert.Equal(1, data.CurrentPhase);
			Assert.Equal(1, data.GetPairs());
			Assert.False(data.RemainPhases);
			// After the last phase the order wraps to the first; the count goes on.
			data.IncreasePhase();
			Assert.Equal(0, data.CurrentPhase);
			Assert.Equal(2, data.AmountPhases);
		}
	}
}
