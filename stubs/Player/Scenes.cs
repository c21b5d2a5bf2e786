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
				Set(Make("UI Root", "SceneManager", "UIPanel"), "menu", null);
				Child(Make("IntroManager", "IntroManager"), "Logo/spine", "Spine.Unity.SkeletonAnimation");
			},
			["Loading"] = () =>
			{
				Set(Make("SceneManager", "SceneManager", "UIPanel"), "menu", null);
				Make("LoadingUiRootCreator", "LoadingUiRootCreator");
				Child(Make("LoadingSceneController", "LoadingSceneController"), "tip/DescLabel", "UILabel");
			},
			["World"] = () =>
			{
				GameObject menu = Root();
				Make("WorldUiRootCreator", "Zenletia.World.WorldUiRootCreator");
				Set(Make("WorldInitializer", "Zenletia.World.WorldInitializer"), "menu", menu);
			},
			["Ingame"] = () => { Root(); Make("IngameUiRootCreator", "Zenletia.Game.IngameUiRootCreator"); },
			["Battle"] = () => { Root(); Make("IngameUiRootCreator", "Zenletia.Game.IngameUiRootCreator"); },
			["QuestWorld"] = () =>
			{
				GameObject menu = Root();
				Make("QuestWorldUiRootCreator", "Zenletia.Quest.QuestWorldUiRootCreator");
				Set(Make("QuestWorldManager", "Zenletia.Quest.QuestWorldManager"), "menu", menu);
			},
			["MoleGame"] = () => { Root(); Make("MoleGameUiRootCreator", "Zenletia.Game.MoleGameUiRootCreator"); Make("MoleGameManager", "MoleGameManager"); },
			["Tutorial"] = () => { Root(); Make("TutorialUiRootCreator", "Zenletia.Tutorial.TutorialUiRootCreator"); },
			["Notice"] = () => { Root(); },
		};

		/// <summary>EngineHost.SceneLoader: creates the scene's entry objects.</summary>
		public static void Load(string name)
		{
			Debug.Log("[Player] frame " + Time.frameCount + ": scene \"" + name + "\"");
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

		// A scene's SceneManager, with its menu.
		static GameObject Root()
		{
			return Menu(Make("SceneManager", "SceneManager", "UIPanel"));
		}

		// The menu that the SceneManager's field holds, named and with the children Menu looks up by path.
		static GameObject Menu(GameObject sceneManager)
		{
			GameObject menu = Field(sceneManager, "menu");
			if (menu == null) return null;
			menu.name = "Menu";
			foreach (string path in new[] { "Bottom/Post/New", "Bottom/Treasure/New", "Bottom/Treasure/LightTop", "Bottom/Treasure/LightBottom", "Bottom/Setting/New" })
				Child(menu, path);
			Child(menu, "Bottom/Treasure/Icon", "UISpriteAnimation");
			Child(menu, "specialShop/DiscountRate", "UILabel");
			Child(menu, "Right/LimitedShop/LimitTime", "UILabel");
			foreach (string effect in new[] { "heartEffect", "gemEffect", "coinEffect" })
				if (Field(menu, effect) is GameObject go)
				{
					Child(go, "Icon");
					Child(go, "IconShadow");
					Child(go, "spine", "Spine.Unity.SkeletonAnimation");
				}
			return menu;
		}

		// The object held in the field of one of go's scripts.
		static GameObject Field(GameObject go, string field)
		{
			foreach (Component c in go.GetComponents<Component>())
				switch (c.GetType().GetField(field)?.GetValue(c))
				{
					case Component held: return held.gameObject;
					case GameObject held: return held;
				}
			return null;
		}

		// The field of go's scripts holds target's component of that type (null: nothing) instead of its own placeholder.
		static void Set(GameObject go, string field, GameObject target)
		{
			foreach (Component c in go.GetComponents<Component>())
				if (c.GetType().GetField(field) is System.Reflection.FieldInfo f && f.GetValue(c) is Component own)
				{
					UnityEngine.Object.DestroyImmediate(own.gameObject);
					f.SetValue(c, target == null ? null : target.GetComponent(f.FieldType));
				}
		}

		static GameObject Attach(GameObject go, Transform parent)
		{
			go.transform.SetParent(parent, false);
			return go;
		}
	}
}
