/*
 * Checks ZenleTiaUtils behaviour other code relies on: how nicknames are filtered and shortened,
 * how millisecond timestamps convert to DateTime and back, which stage numbers count as quest or
 * con worlds, and the hidden-for-today notice list kept in PlayerPrefs.
 */
using System;
using UnityEngine;
using Zenletia.Support;
using Xunit;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>ZenleTiaUtils' rules that the jobs rest on: names shown, server timestamps, stage-number worlds, notices hidden for today.</summary>
	[Collection("engine")]
	public class ZenleTiaUtilsRuleTests : EngineTest
	{
		[Fact]
		public void NicknamesAreFilteredAndCutToTheLength()
		{
			Assert.Equal("kim_가나!", ZenleTiaUtils.DisplayNickname("kim_가나!"));
			// Anything outside the kept letters becomes one star per UTF-16 unit.
			Assert.Equal("a**b", ZenleTiaUtils.DisplayNickname("a\u00e9\u00e8b"));
			// The emoji is a surrogate pair, two UTF-16 units, so it gives two stars.
			Assert.Equal("x**", ZenleTiaUtils.DisplayNickname("x\U0001F600"));
			// Over the length: length-2 characters and "...".
			Assert.Equal("abcd...", ZenleTiaUtils.DisplayNickname("abcdefgh", 6));
			// A name exactly at the length is kept whole, while the eight-letter name above keeps
			// 6 - 2 = 4 letters plus three dots.
			Assert.Equal("abcdef", ZenleTiaUtils.DisplayNickname("abcdef", 6));
			Assert.Equal("abcdefgh", ZenleTiaUtils.DisplayNickname("abcdefgh"));
			// A null name shows as four stars.
			Assert.Equal("****", ZenleTiaUtils.DisplayNickname(null, 6));
		}

		[Fact]
		public void JavaTimestampsAreMillisecondsSinceTheEpochBothWays()
		{
			// 86400000 ms is 24 × 60 × 60 × 1000, one day after the epoch; comparing in UTC keeps
			// the local time zone out of it.
			Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), ZenleTiaUtils.JavaTimeStampToDateTime(86400000L).ToUniversalTime());
			Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20, 123, DateTimeKind.Utc), ZenleTiaUtils.JavaTimeStampToDateTime(1700000000123L).ToUniversalTime());
			Assert.Equal(86400123L, ZenleTiaUtils.DateTimeToJavaTimestamp(ZenleTiaUtils.JavaTimeStampToDateTime(86400123L)));
		}

		[Fact]
		public void StageNumbersNameTheirWorld()
		{
			SharedData shared = SharedData.instance;
			// Each tuple gives a stage and whether it counts as quest and con world; 10000, 20000,
			// 30000 and 57 belong to neither.
			foreach (var (stage, quest, con) in new[] { (10000, false, false), (10001, true, false), (19999, true, false),
				(20000, false, false), (20001, false, true), (29999, false, true), (30000, false, false), (57, false, false) })
			{
				shared.stage = stage;
				Assert.True(quest == ZenleTiaUtils.IsQuestWorld(), "quest " + stage);
				Assert.True(con == ZenleTiaUtils.IsConWorld(), "con " + stage);
			}
		}

		[Fact]
		public void NoticesHiddenForTodayAreKeptOnlyForToday()
		{
			string today = DateTime.Today.ToString("d");
			string before = DateTime.Today.AddDays(-1).ToString("d");
			ZenleTiaUtils.SetDontShowNotice("n1");
			ZenleTiaUtils.SetDontShowNotice("n2");
			Assert.True(ZenleTiaUtils.IsDontShowNotice("n1"));
			Assert.True(ZenleTiaUtils.IsDontShowNotice("n2"));
			Assert.False(ZenleTiaUtils.IsDontShowNotice("n3"));

			// NoticeMgt holds comma-separated id=date pairs, and arranging drops each pair not
			// dated today.
			PlayerPrefs.SetString("NoticeMgt", "old=" + before + ",n1=" + today + ",n2=" + today);
			ZenleTiaUtils.ArrangeDontShowNotice();
			Assert.Equal("n1=" + today + ",n2=" + today, PlayerPrefs.GetString("NoticeMgt"));
			Assert.False(ZenleTiaUtils.IsDontShowNotice("old"));

			PlayerPrefs.SetString("NoticeMgt", "old=" + before);
			ZenleTiaUtils.ArrangeDontShowNotice();
			// When no pair survives, the key itself is deleted rather than left empty.
			Assert.False(PlayerPrefs.HasKey("NoticeMgt"));
		}
	}
}
