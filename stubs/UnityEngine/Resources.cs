// Stand-in for the Unity engine (host): Resources, and the asset lookup shared with AssetBundle (files under EngineHost.AssetsRoot).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type systemTypeInstance) => Assets.Load(Path.Combine(EngineHost.AssetsRoot, "Resources"), path, systemTypeInstance, false);
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };
	}

	// A TextAsset is the file's content (missing file: null); art is a blank placeholder; a prefab is PrefabTable's template.
	static class Assets
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		internal static void Clear() => cache.Clear();

		internal static Object Load(string folder, string path, Type type, bool anyDepth)
		{
			var key = folder + "|" + path + "|" + type.FullName;
			if (cache.TryGetValue(key, out var hit) && hit) return hit;
			var o = Make(folder, path, type, anyDepth);
			if (o is null) return null;
			if (!(o is Component)) o.name = Path.GetFileNameWithoutExtension(path);
			return cache[key] = o;
		}

		static Object Make(string folder, string path, Type type, bool anyDepth)
		{
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				var file = FindFile(folder, path, anyDepth);
				return file == null ? null : new TextAsset(File.ReadAllBytes(file));
			}
			var leaf = Path.GetFileNameWithoutExtension(path);
			var prefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) ? FindFile(folder, path, anyDepth, true) : null;
			if (type == typeof(GameObject)) return PrefabTable.Template(leaf, prefab);
			if (typeof(Component).IsAssignableFrom(type))
			{
				var go = PrefabTable.Template(leaf, prefab);
				return go.GetComponent(type) ?? (type.IsAbstract ? null : go.AddComponent(type));
			}
			return type.IsAbstract ? null : Blank(type);
		}

		// Through its shortest constructor that works (ints as 2, other arguments default), e.g. a 2x2 Texture2D.
		internal static Object Blank(Type type, string name)
		{
			var o = Blank(type);
			o.name = name;
			return o;
		}

		static Object Blank(Type type)
		{
			foreach (var c in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(c => c.GetParameters().Length))
				try { return (Object)c.Invoke(c.GetParameters().Select(p => p.ParameterType == typeof(int) ? 2 : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray()); }
				catch (TargetInvocationException) { }
			return (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
		}

		static string Norm(string p) => p.Replace('\\', '/').TrimStart('/').ToLowerInvariant();

		// A prefab's load takes X.prefab before a file of another kind named X beside it (a skeleton's X.json), other loads after.
		internal static string FindFile(string folder, string path, bool anyDepth, bool prefab = false)
		{
			if (!Directory.Exists(folder)) return null;
			string want = Norm(path), leaf = Norm(Path.GetFileNameWithoutExtension(path));
			foreach (var f in Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f.EndsWith(".prefab") != prefab))
			{
				if (f.EndsWith(".meta")) continue;
				var rel = Norm(Path.GetRelativePath(folder, f));
				if (rel == want || Norm(Path.ChangeExtension(rel, null)) == want) return f;
				if (anyDepth && Norm(Path.GetFileNameWithoutExtension(f)) == leaf) return f;
			}
			return null;
		}
	}
}
