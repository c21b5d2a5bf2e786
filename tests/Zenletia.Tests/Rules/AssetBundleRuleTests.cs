/*
 * Tests which downloaded bundles AssetBundleManager marks for fetching again. Bundle writes a
 * zero-filled file of the given byte size into friendsBundle under persistentDataPath. PlayerPrefs
 * hold each bundle's saved version under its name, and Expired collects the names
 * GetExpiredAssetBundleInfos reports against SharedData.assetBundleInfos.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using Xunit;

namespace Zenletia.Tests
{
	using Assert = Xunit.Assert;

	/// <summary>Which downloaded bundles the start fetches again: a saved version or a file size that differs from the service check's list.</summary>
	[Collection("engine")]
	public class AssetBundleRuleTests : EngineTest
	{
		static void Bundle(string name, int size)
		{
			string folder = Path.Combine(Application.persistentDataPath, "friendsBundle");
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(Path.Combine(folder, name + ".bundle"), new byte[size]);
		}

		static List<string> Expired()
		{
			List<AssetBundleInfo> result = null;
			// Expired reads result right after this call, so it relies on the callback having run
			// by then.
			SingletonGameobject<AssetBundleManager>.instance.GetExpiredAssetBundleInfos(r => result = r);
			return result.Select(i => i.bundleName).ToList();
		}

		[Fact]
		public void BundlesWithAnotherVersionOrSizeAreExpired()
		{
			// The list's checksum is compared with the file's byte size. "current" matches on
			// both. "newer" has saved version 3 against 4. "cut" is 6 bytes against 10. "missing"
			// has neither a file nor a saved version.
			SharedData.instance.assetBundleInfos = new List<AssetBundleInfo>
			{
				new AssetBundleInfo { bundleName = "current", version = 3, checksum = 5 },
				new AssetBundleInfo { bundleName = "newer", version = 4, checksum = 5 },
				new AssetBundleInfo { bundleName = "cut", version = 2, checksum = 10 },
				new AssetBundleInfo { bundleName = "missing", version = 1, checksum = 7 },
			};
			Bundle("current", 5);
			Bundle("newer", 5);
			Bundle("cut", 6);
			PlayerPrefs.SetInt("current", 3);
			PlayerPrefs.SetInt("newer", 3);
			PlayerPrefs.SetInt("cut", 2);

			// The expired names come back in list order.
			Assert.Equal(new[] { "newer", "cut", "missing" }, Expired());

			// Marking the list as current settles the versions; the sizes still differ.
			SingletonGameobject<AssetBundleManager>.instance.SetAssetBundleInfos();
			Assert.Equal(4, PlayerPrefs.GetInt("newer"));
			Assert.Equal(new[] { "cut", "missing" }, Expired());
		}
	}
}
