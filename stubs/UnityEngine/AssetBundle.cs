// Stand-in for the Unity engine (host): AssetBundle (a bundle is the folder EngineHost.AssetsRoot/AssetBundles/<bundle name>).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly string folder;
		AssetBundle(string folder) { this.folder = folder; }

		public static AssetBundle LoadFromFile(string path)
		{
			var root = Path.Combine(EngineHost.AssetsRoot, "AssetBundles");
			var want = Path.GetFileNameWithoutExtension(path);
			var folder = (Directory.Exists(root) ? Directory.GetDirectories(root) : new string[0])
				.FirstOrDefault(d => string.Equals(Path.GetFileName(d), want, StringComparison.OrdinalIgnoreCase)) ?? Path.Combine(root, want);
			if (!Directory.Exists(folder) && !File.Exists(path)) return null;
			return new AssetBundle(folder) { name = Path.GetFileName(path) };
		}
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(LoadFromFile(path));

		// A prefab described in another bundle is not in this one: null, as a real bundle answers for an asset it lacks.
		public Object LoadAsset(string name, Type type)
			=> type == typeof(AssetBundleManifest) ? new AssetBundleManifest()
				: (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) && Assets.FindFile(folder, name, true, true) == null
					&& Directory.EnumerateFiles(Path.GetDirectoryName(folder), Path.GetFileName(name) + ".prefab", SearchOption.AllDirectories).Any() ? null
				: Assets.Load(folder, name, type, true);
		public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
		public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
		{
			var a = LoadAsset<T>(name);
			return a == null ? null : new[] { a };
		}
		/// <summary>
		/// Does nothing here. Unity releases the bundle, and with true also the objects loaded from
		/// it.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; }
		internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; isDone = true; progress = 1f; }
	}

	public class AssetBundleManifest : Object
	{
		/// <summary>
		/// Always gives an empty array for any bundle name. Unity gives the dependencies recorded
		/// in the manifest.
		/// </summary>
		public string[] GetDirectDependencies(string assetBundleName) => new string[0];
	}
}
