// Stands in for the game's scene files: each scene's entry objects, by the scripts they carry (no art).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
	public static class Scenes
	{
		/// <summary>Set when the game loads a scene that this table doesn't hold.</summary>
		public static bool NoScene;

		// What each scene holds, in the order its objects wake. Scripts are named, so that one not built yet is only skipped.
		static readonly Dictionary<string, Action> table = new Dictionary<string, Action>
		{
			["Intro"] = () =>
			{
				// The objects that live from the first scene to the last (made once, kept on load).
				Type kept = Script("Zenletia.Support.LineGameManager");
				if (kept == null || UnityEngine.Object.FindObjectOfType(kept) == null)
					Make("GameManager", "Zenletia.World.DontDestoryGameObj", "Zenletia.Support.LineGameManager", "ValrinorSdkManager");
				Without(Make("UI Root", "SceneManager", "UIPanel"), "menu");
				Child(Make("IntroManager", "IntroManager"), "Logo/spine", "Spine.Unity.SkeletonAnimation");
			},
			["Loading"] = () =>
			{
				Without(Make("UI Root", "SceneManager", "UIPanel"), "menu");
				Make("LoadingUiRootCreator", "LoadingUiRootCreator");
				Child(Make("LoadingSceneController", "LoadingSceneController"), "tip/DescLabel", "UILabel");
			},
			["World"] = () => { Make("SceneManager", "SceneManager", "UIPanel"); Make("WorldUiRootCreator", "Zenletia.World.WorldUiRootCreator"); Make("WorldInitializer", "Zenletia.World.WorldInitializer"); },
			["Ingame"] = () => { Make("SceneManager", "SceneManager", "UIPanel"); Make("IngameUiRootCreator", "Zenletia.Game.IngameUiRootCreator"); },
			["Battle"] = () => { Make("SceneManager", "SceneManager", "UIPanel"); Make("IngameUiRootCreator", "Zenletia.Game.IngameUiRootCreator"); },
			["QuestWorld"] = () => { Make("SceneManager", "SceneManager", "UIPanel"); Make("QuestWorldUiRootCreator", "Zenletia.Quest.QuestWorldUiRootCreator"); Make("QuestWorldManager", "Zenletia.Quest.QuestWorldManager"); },
			["MoleGame"] = () => { Make("SceneManager", "SceneManager", "UIPanel"); Make("MoleGameUiRootCreator", "Zenletia.Game.MoleGameUiRootCreator"); Make("MoleGameManager", "MoleGameManager"); },
			["Tutorial"] = () => { Make("SceneManager", "SceneManager", "UIPanel"); Make("TutorialUiRootCreator", "Zenletia.Tutorial.TutorialUiRootCreator"); },
			["Notice"] = () => { Make("SceneManager", "SceneManager", "UIPanel"); },
		};

		/// <summary>EngineHost.SceneLoader: creates the scene's entry objects.</summary>
		public static void Load(string name)
		{
			Debug.Log("[Player] scene \"" + name + "\"");
			if (table.TryGetValue(name, out Action make)) make();
			else { Debug.LogError("[Player] no scene \"" + name + "\""); NoScene = true; }
		}

		/// <summary>A script (or other type) of the game by its full name; null while its file is left out of the build.</summary>
		public static Type Script(string fullName)
		{
			return typeof(GameObject).Assembly.GetType(fullName);
		}

		static GameObject Make(string name, params string[] scripts)
		{
			List<Type> types = new List<Type>();
			foreach (string s in scripts)
				if (Script(s) is Type t) types.Add(t);
				else Debug.LogWarning("[Player] " + name + ": script " + s + " is not in the build, skipped");
			return EngineHost.CreateSceneObject(name, types.ToArray());
		}

		// An object at a path under parent (the objects on the way are found or made) carrying the scripts.
		static GameObject Child(GameObject parent, string path, params string[] scripts)
		{
			string[] names = path.Split('/');
			Transform at = parent.transform;
			foreach (string n in names.Take(names.Length - 1))
				at = at.Find(n) ?? Attach(Make(n), at).transform;
			return Attach(Make(names.Last(), scripts), at);
		}

		// The scene sets no object in that field of its scripts (the placeholder rule had filled it).
		static void Without(GameObject go, string field)
		{
			foreach (Component c in go.GetComponents<Component>())
				if (c.GetType().GetField(field) is System.Reflection.FieldInfo f && f.GetValue(c) is Component placeholder)
				{
					UnityEngine.Object.DestroyImmediate(placeholder.gameObject);
					f.SetValue(c, null);
				}
		}

		static GameObject Attach(GameObject go, Transform parent)
		{
			go.transform.SetParent(parent, false);
			return go;
		}
	}
}
