using System.Collections.Generic;
using UnityEngine;
using Zenletia.Support;
using Xunit;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>The Loading scene between scenes: a tip from the player's tip queue, or before a game the equipped pet and treasures.</summary>
	[Collection("engine")]
	public class LoadingTests : GameTest
	{
		static LoadingSceneController GoThroughLoading(string scene)
		{
			LoadingSceneController old = Object.FindObjectOfType<LoadingSceneController>(), loading = null;
			SceneManager.instance.GoToScene(scene);
			Assert.True(RunUntil(() => (loading = Object.FindObjectOfType<LoadingSceneController>()) != null && loading != old, 10), "no loading");
			RunFrames(2);
			return loading;
		}

		[Fact]
		public void LoadingBeforeAGameShowsTheEquippedPetAndTreasures()
		{
			StartToSettledWorld();
			// The login's user: pet A1 at level 1, treasure T01 at level 2 in slot 1, slots 2 and 3 not bought.
			Transform equipment = GoThroughLoading("Ingame").transform.Find("Equipment");
			Assert.True(equipment.gameObject.activeSelf);
			Assert.Equal("Text.Pet.A1.Name", Text(equipment, "Friends/p/NameLabel"));
			Assert.Equal("LV.1", Text(equipment, "Friends/LevelLabel"));
			Assert.True(equipment.Find("Treasure/TreasureSlot1/Equiped").gameObject.activeSelf);
			Assert.Equal("2", Text(equipment, "Treasure/TreasureSlot1/Equiped/LevelLabel"));
			Assert.False(equipment.Find("Treasure/TreasureSlot2/Equiped").gameObject.activeSelf);
			Assert.True(equipment.Find("Treasure/TreasureSlot2/EquipImpossibleBgSprite").gameObject.activeSelf);
			Assert.False(equipment.Find("Treasure/TreasureSlot2/EquipPossibleBgSprite").gameObject.activeSelf);
		}

		[Fact]
		public void TipsComeInTurnFromTheSavedQueueSkippingTheLeftOutOne()
		{
			StartToSettledWorld();
			// The player's saved queue, as an earlier Loading left it; a newbie (stage 1) draws from its NEWBIE list.
			string key = "TipQueue_" + SdkManager.instance.GetUserID(SdkManager.UserIdType.VALRINOR_ID);
			PlayerPrefs.SetString(key, "{\"NEWBIE\":[\"loading_n_8\",\"loading_f_2\",\"loading_n_3\"],\"VETERAN\":[\"loading_m_1\"],\"MASTER\":[\"loading_n_1\"],\"BOSS\":[\"loading_b_1\"]}");
			LoadingSceneController loading = GoThroughLoading("World");
			Assert.Equal("Text.Loading.Tip.loading_f_2", Text(loading.tip.transform, "DescLabel"));
			Assert.Equal(new[] { "loading_n_3" }, LitJson.JsonMapper.ToObject<Dictionary<string, List<string>>>(PlayerPrefs.GetString(key))["NEWBIE"]);
		}
	}
}
