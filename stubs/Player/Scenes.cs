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
				GameObject loading = Make("LoadingSceneController", "LoadingSceneController");
				Child(loading, "tip/DescLabel", "UILabel");
				// What the equipment view before a game finds by path: the equipped friend and three treasure slots.
				Child(loading, "Equipment/Friends/FriendsTexture");
				Child(loading, "Equipment/Friends/p", "CenterAlign");
				Child(loading, "Equipment/Friends/p/StarSprite", "UISprite");
				Child(loading, "Equipment/Friends/p/NameLabel", "UILabel");
				Child(loading, "Equipment/Friends/LevelLabel", "UILabel");
				for (int i = 1; i <= 3; i++)
				{
					string slot = "Equipment/Treasure/TreasureSlot" + i + "/";
					Child(loading, slot + "EquipPossibleBgSprite");
					Child(loading, slot + "EquipImpossibleBgSprite");
					Child(loading, slot + "Equiped/TreasureTexture", "UITexture");
					Child(loading, slot + "Equiped/StarSprite", "UISprite");
					Child(loading, slot + "Equiped/NameLabel", "UILabel");
					Child(loading, slot + "Equiped/LevelLabel", "UILabel");
				}
			},
			["World"] = () =>
			{
				GameObject menu = Root("UI Root");
				Field(menu.transform.parent.gameObject, "layerParent").name = "Layers";   // the layers' parent, found as "/UI Root/Layers"
				Make("WorldUiRootCreator", "Zenletia.World.WorldUiRootCreator");
				GameObject world = Make("WorldInitializer", "Zenletia.World.WorldInitializer");
				Set(world, "menu", menu);
				Field(world, "panelScrollView").AddComponent<UIPanel>();   // the map's scroll view clips with its panel
				Make("HeartManager", "HeartManager");
				// The coins, hearts and badges on the menu (no header over the map).
				GameObject coins = Make("CoinManager", "CoinManager");
				Put(coins, "menu", menu);
				UnityEngine.Object.DestroyImmediate(Field(coins, "header"));
			},
			["Ingame"] = () =>
			{
				// The board's floor, which BlockManager finds under the SceneManager: its twelve columns and thirteen rows
				// (laid out in pixels) centred on the screen, under the screen's UI root.
				GameObject uiRoot = Root().transform.parent.gameObject;
				Child(uiRoot, "BlockGrid/Floor1").transform.localPosition = new Vector3(-344, 524, 0);
				ScreenCamera("Main Camera", uiRoot);
				Make("IngameUiRootCreator", "Zenletia.Game.IngameUiRootCreator");
				// The purchases during play (no menu or header over the board).
				GameObject coins = Make("CoinManager", "CoinManager");
				foreach (string field in new[] { "menu", "header" })
				{
					UnityEngine.Object.DestroyImmediate(Field(coins, field));
					Put(coins, field, null);
				}
			},
			["Battle"] = () => { Root(); Make("IngameUiRootCreator", "Zenletia.Game.IngameUiRootCreator"); },
			["QuestWorld"] = () =>
			{
				GameObject menu = Root();
				Make("QuestWorldUiRootCreator", "Zenletia.Quest.QuestWorldUiRootCreator");
				// The manager sits beside the map, which it reaches from its parent; its five stage gates are on the map's panel.
				GameObject coins = Make("CoinManager", "CoinManager");
				Put(coins, "menu", menu);
				UnityEngine.Object.DestroyImmediate(Field(coins, "header"));   // no header over the map
				GameObject root = Make("QuestWorld"), manager = Make("QuestWorldManager", "Zenletia.Quest.QuestWorldManager");
				GameObject panel = Child(root, "WorldMap/WorldPanel", "UIPanel", "UIScrollView");
				Child(panel, "Reward/Gift");
				Attach(manager, root.transform);
				Set(manager, "menu", menu);
				Put(manager, "worldPanel", panel);
				GameObject[] gates = Enumerable.Range(1, 5).Select(i => Child(panel, "Stage" + i, "Zenletia.World.StageGate")).ToArray();
				foreach (GameObject gate in gates)
				{
					Field(gate, "stageGateSprite").AddComponent(Script("TweenScale"));
					UnityEngine.Object.DestroyImmediate(Field(gate, "grades"));   // made on the first grade
					Put(gate, "grades", null);
				}
				Put(manager, "stages", gates);
				Child(Field(manager, "initDim"), "Dim", "TweenAlpha");
			},
			["MoleGame"] = () =>
			{
				Root();
				Make("MoleGameUiRootCreator", "Zenletia.Game.MoleGameUiRootCreator");
				// The board: the manager, its touch input and its layer on one object, with what the layer and the holes find by path.
				GameObject board = Make("MoleGameManager", "MoleGameManager", "TouchInputManager", "MoleGameLayer");
				// Its holes are laid out in pixels like a UI root's widgets; its touch input casts from the scene's camera.
				Set(board, "cam2d", ScreenCamera("Camera", board));
				foreach (string line in new[] { "TimeOver", "Dim", "PauseButton:UIButton", "Background/SideBgSprite:UISprite",
					"Background/LightLSprite:UISprite:CustomSpriteAnimation", "Background/LightRSprite:UISprite:CustomSpriteAnimation",
					"Background/BgLightSprite", "Background/BoardWarnSpine", "Background/BoardNeonDecoSpine",
					"StageInfo/TimeLabel:UILabel:TweenScale", "StageInfo/ScoreLabel:UILabel:TweenScale:TweenRotation",
					"StageInfo/LostScoreLabel:UILabel:TweenPosition", "StageInfo/CoinCounter/CountLabel:UILabel",
					"StageInfo/CoinCounter/GainSpineEffect:Spine.Unity.SkeletonAnimation", "StageInfo/StarGauge:UISlider",
					"StageInfo/StarGauge/GaugeSprite:UISprite", "Stage/Smoke_3x3:TweenScale", "Stage/Smoke_2x3:TweenScale",
					"Stage/Smoke_3x2:TweenScale", "Stage/Smoke_2x2:TweenScale", "Stage/MoleHole:MoleHole",
					"Stage/MoleHole/MoleSprite:UISprite:CustomSpriteAnimation", "Stage/MoleHole/MoleSprite/HelmetSprite:UISprite:MoleHelmet",
					"Stage/MoleHole/HoleFrontSprite:UISprite", "Stage/MoleHole/ThrowingHelmet:TweenPosition", "Stage/MoleHole/HitSprite:TweenScale",
					"Stage/MoleHole/HitSpine:Spine.Unity.SkeletonAnimation", "Stage/MoleHole/CoinSprite:TweenPosition" })
				{
					string[] parts = line.Split(':');
					Child(board, parts[0], parts.Skip(1).ToArray());
				}
				foreach (string star in new[] { "StarSprite2", "StarSprite3" })
				{
					Child(board, "StageInfo/StarGauge/" + star, "UISprite");
					Child(board, "StageInfo/StarGauge/" + star + "/ItemIconSprite", "UISprite", "TweenPosition");
					Child(board, "StageInfo/StarGauge/" + star + "/BonusBoxSprite", "UISprite", "TweenRotation");
				}
			},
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

		// A scene's SceneManager, with its menu (the world's is found as "UI Root", its menu as "UI Root/Menu").
		static GameObject Root(string name = "SceneManager")
		{
			return Menu(Make(name, "SceneManager", "UIPanel", "UIRoot"));
		}

		// The menu that the SceneManager's field holds, named and with the children Menu looks up by path.
		static GameObject Menu(GameObject sceneManager)
		{
			GameObject menu = Field(sceneManager, "menu");
			if (menu == null) return null;
			menu.name = "Menu";
			foreach (string path in new[] { "Bottom/Post/New", "Bottom/ValrinorEvent", "Bottom/Treasure/New", "Bottom/Treasure/LightTop", "Bottom/Treasure/LightBottom", "Bottom/Setting/New" })
				Child(menu, path);
			Child(menu, "Bottom/Treasure/Icon", "UISpriteAnimation");
			Child(menu, "specialShop/DiscountRate", "UILabel");
			Child(menu, "Right/LimitedShop", "TweenScale");
			Child(menu, "Right/LimitedShop/LimitTime", "UILabel");
			// The quest and con world level limits' texts, which the menu formats with the stage they open at.
			Child(Field(menu, "questLevelLimit"), "Text", "UILabel").GetComponent<UILabel>().text = "{0}";
			Field(menu, "conWorldLevelLimitText").GetComponent<UILabel>().text = "{0}";
			Child(Field(menu, "bungBungTicket"), "NewSprite");
			foreach (string path in new[] { "Event/ProgressSprite:UISprite", "Event/FreeSprite", "Event/TimeLabel:UILabel", "IconSprite" })
				Child(Field(menu, "itemGacha"), path.Split(':')[0], path.Split(':').Skip(1).ToArray());
			// The star shop's and the star event's icons play their shine.
			Child(Field(menu, "starShop"), "Icon/Star", "UISpriteAnimation");
			Child(Field(menu, "starShop"), "Icon/Twinkle", "TweenScale", "TweenRotation360", "TweenAlpha");
			Child(Field(menu, "starEvent"), "Icon/Light", "TweenAlpha");
			Child(Field(menu, "starEvent"), "Icon/particle", "UnityEngine.ParticleSystem");
			// The jigsaw event's icon cycles its sprite.
			Field(menu, "eventProgressIconPuzzle").AddComponent<UISprite>();
			// The top bar is a panel: the layers shown over the map re-sort it.
			Field(menu, "top").AddComponent<UIPanel>();
			// The shop's promotion badges sit in one grid, which the world's promotions re-lay.
			GameObject badges = Child(menu, "Right/Events", "UIGrid");
			foreach (string badge in new[] { "gemBonusEvent", "gemDiscountEvent", "coinBonusEvent", "coinDiscountEvent", "heartBonusEvent", "heartDiscountEvent" })
				Attach(Field(menu, badge), badges.transform);
			foreach (string effect in new[] { "heartEffect", "gemEffect", "coinEffect" })
				if (Field(menu, effect) is GameObject go)
				{
					Child(go, "Icon");
					Child(go, "IconShadow");
					Child(go, "spine", "Spine.Unity.SkeletonAnimation", "UnityEngine.MeshRenderer");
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

		// The field of go's scripts holds value.
		static void Put(GameObject go, string field, object value)
		{
			foreach (Component c in go.GetComponents<Component>())
				c.GetType().GetField(field)?.SetValue(c, value);
		}

		// A scene's camera as the game's SceneManager sets it (orthographicSize 1: the screen two units high), and the scale
		// NGUI's UIRoot keeps on the objects whose widgets are laid out in pixels (2 / the screen's height: a unit a pixel).
		static GameObject ScreenCamera(string name, GameObject pixels)
		{
			GameObject camera = Make(name, "UnityEngine.Camera");
			camera.tag = "MainCamera";
			camera.GetComponent<Camera>().orthographicSize = 1f;
			pixels.transform.localScale = Vector3.one * (2f / Screen.height);
			return camera;
		}

		static GameObject Attach(GameObject go, Transform parent)
		{
			go.transform.SetParent(parent, false);
			return go;
		}
	}
}
