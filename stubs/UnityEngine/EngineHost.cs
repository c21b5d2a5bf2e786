// Stand-in for the Unity engine (host): the host's hooks, the frame loop, object lifecycle, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		static string assetsRoot, persistentDataPath;
		public static string AssetsRoot { get => assetsRoot ??= FindAssetsRoot(); set => assetsRoot = value; }
		public static string PersistentDataPath
		{
			get { var p = persistentDataPath ??= Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(AssetsRoot)), "run", "persistent"); Directory.CreateDirectory(p); return p; }
			set { persistentDataPath = value; PlayerPrefs.Forget(); }
		}
		/// <summary>
		/// Time advances by this fixed step on every RunFrame, not by measured elapsed time as in
		/// Unity.
		/// </summary>
		public static float FrameTime = 1f / 30f;
		public static Action<string> SceneLoader;
		public static event Action OnFrame;
		public static bool QuitRequested;

		internal static string currentScene = "";
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<(Object obj, float due)> pendingDestroys = new List<(Object, float)>();
		static string pendingScene;
		static AsyncOperation pendingSceneOp;
		static List<GameObject> deferred;

		static string FindAssetsRoot()
		{
			for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			{
				var p = Path.Combine(d.FullName, "002_Zenletia", "Assets");
				if (Directory.Exists(p)) return p;
			}
			return Path.Combine(AppContext.BaseDirectory, "002_Zenletia", "Assets");
		}

		internal static GameObject[] LiveObjects() => objects.Where(g => !g.destroyed).ToArray();

		/// <summary>Creates a scene's entry object carrying the scripts, with the placeholder rule applied.</summary>
		public static GameObject CreateSceneObject(string name, params Type[] scripts)
		{
			var go = new GameObject(name, false);
			foreach (var s in scripts) go.AddComponent(s);
			Placeholders.Fill(go, 0);
			if (deferred != null) deferred.Add(go); else MakeLive(go);
			return go;
		}

		/// <summary>Loads a scene now: destroys the current scene's objects (but DontDestroyOnLoad ones) and calls SceneLoader.</summary>
		public static void LoadScene(string name)
		{
			foreach (var go in LiveObjects())
				if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
			currentScene = name;
			deferred = new List<GameObject>();
			try { SceneLoader?.Invoke(name); }
			finally
			{
				var made = deferred; deferred = null;
				foreach (var go in made) MakeLive(go);
			}
			SceneManagement.SceneManager.RaiseLoaded(new SceneManagement.Scene(name));
		}

		internal static void RequestScene(string name, AsyncOperation op) { pendingScene = name; pendingSceneOp = op; }

		/// <summary>Hands in a finger's touch for a coming frame, as the device reports it: each call is one frame's, after
		/// those handed in before (e.g. Began then Ended at one point: a tap); Input answers it on its frame.</summary>
		public static void Touch(Vector2 position, TouchPhase phase) => Input.HandIn(position, phase);

		/// <summary>
		/// FixedUpdate runs exactly once per call, with physics stepped by that frame's deltaTime.
		/// Unity runs FixedUpdate zero or more times per frame at its own fixed step.
		/// </summary>
		public static void RunFrame()
		{
			Time.Advance(FrameTime);
			Input.NextFrame();
			if (pendingScene != null)
			{
				var op = pendingSceneOp;
				if (op == null || op.allowSceneActivation)
				{
					var name = pendingScene; pendingScene = null; pendingSceneOp = null;
					LoadScene(name);
					if (op != null) { op.progress = 1f; op.isDone = true; }
				}
				else op.progress = 0.9f;
			}
			foreach (var b in behaviours.ToArray())
				if (!b.started && !b.destroyed && b.isActiveAndEnabled)
				{
					b.started = true;
					if (Callbacks.Call(b, "Start") is IEnumerator r) b.StartCoroutine(r);
				}
			CallAll("FixedUpdate");
			Physics2D.Step(Time.deltaTime);
			CallAll("Update");
			Invokes.Run();
			Coroutines.Run(false);
			OnFrame?.Invoke();
			CallAll("LateUpdate");
			CallAll("OnGUI");
			Coroutines.Run(true);
			foreach (var d in pendingDestroys.ToArray())
				if (d.due <= Time.time) { pendingDestroys.Remove(d); DestroyNow(d.obj); }
		}

		static void CallAll(string method)
		{
			foreach (var b in behaviours.ToArray())
				if (b.started && !b.destroyed && b.isActiveAndEnabled) Callbacks.Call(b, method);
		}

		/// <summary>Sends OnApplicationPause(paused) to every script, as the host does when the app goes to the background.</summary>
		public static void SetPaused(bool paused)
		{
			foreach (var b in behaviours.ToArray())
				if (!b.destroyed) { var m = Callbacks.Find(b.GetType(), "OnApplicationPause", paused); if (m != null) Callbacks.Call(b, m, new object[] { paused }); }
		}

		internal static void Quit()
		{
			// Only sets QuitRequested and sends the messages and the quitting event. Frames keep
			// running as long as the host calls RunFrame, whereas Unity ends the player.
			if (QuitRequested) return;
			QuitRequested = true;
			foreach (var b in behaviours.ToArray()) if (!b.destroyed) Callbacks.Call(b, "OnApplicationQuit");
			Application.RaiseQuitting();
			PlayerPrefs.Save();
		}

		/// <summary>Destroys every object and clears scenes, time, queues and the Quit flag.</summary>
		public static void Reset()
		{
			// Again while OnDisable/OnDestroy made new objects (e.g. a singleton asked for once more).
			while (LiveObjects().Any(g => g.transform.parent == null))
				foreach (var go in LiveObjects()) if (go.transform.parent == null) DestroyNow(go);
			objects.Clear(); behaviours.Clear(); pendingDestroys.Clear();
			Coroutines.all.Clear(); Invokes.list.Clear(); Input.Clear();
			pendingScene = null; pendingSceneOp = null; deferred = null;
			currentScene = ""; QuitRequested = false;
			Time.ResetClock();
			PlayerPrefs.Forget();
			Assets.Clear();
		}

		internal static void MakeLive(GameObject go)
		{
			foreach (var g in go.Tree(true))
				if (!g.live) { g.live = true; objects.Add(g); }
			if (go.transform.parent == null) go.sceneName ??= currentScene;
			Refresh(go);
		}

		// Brings each script of the tree to the state its object's activity asks for: Awake, OnEnable, OnDisable.
		internal static void Refresh(GameObject go)
		{
			if (!go.live || go.destroyed) return;
			foreach (var c in go.comps.ToArray())
			{
				if (!(c is MonoBehaviour b) || b.destroyed) continue;
				if (!b.awoken && go.activeInHierarchy)
				{
					b.awoken = true;
					behaviours.Add(b);
					Callbacks.Call(b, "Awake");
				}
				bool on = b.awoken && !b.destroyed && b.enabled && go.activeInHierarchy;
				if (on && !b.onEnabled) { b.onEnabled = true; Callbacks.Call(b, "OnEnable"); }
				else if (!on && b.onEnabled) { b.onEnabled = false; Callbacks.Call(b, "OnDisable"); }
				if (!go.activeInHierarchy) Coroutines.Stop(b, x => true);
			}
			foreach (var ch in go.transform.children.ToArray()) Refresh(ch.gameObject);
		}

		internal static void Destroy(Object obj, float t)
		{
			if (!Object.IsNull(obj)) pendingDestroys.Add((obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			if (obj is GameObject go)
			{
				var tree = go.Tree(true).ToList();
				var scripts = tree.SelectMany(g => g.comps.OfType<MonoBehaviour>()).ToList();
				foreach (var b in scripts) if (b.onEnabled) { b.onEnabled = false; Callbacks.Call(b, "OnDisable"); }
				foreach (var b in scripts) if (b.awoken && !b.destroyed) Callbacks.Call(b, "OnDestroy");
				foreach (var g in tree)
				{
					foreach (var c in g.comps) Gone(c);
					g.destroyed = true;
					objects.Remove(g);
				}
				go.transform.parent?.children.Remove(go.transform);
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour b)
				{
					if (b.onEnabled) { b.onEnabled = false; Callbacks.Call(b, "OnDisable"); }
					if (b.awoken && !b.destroyed) Callbacks.Call(b, "OnDestroy");
				}
				c.go.comps.Remove(c);
				Gone(c);
			}
			else obj.destroyed = true;
		}

		static void Gone(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour b) { behaviours.Remove(b); Coroutines.Stop(b, x => true); Invokes.Cancel(b, null); }
		}
	}

	// Finds and calls the engine's messages (Awake, Update, SendMessage targets …) by reflection, at any visibility.
	static class Callbacks
	{
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo Find(Type type, string name, object value)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(All))
				{
					if (m.Name != name) continue;
					var ps = m.GetParameters();
					if (ps.Length == 0 || (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))))
						return m;
				}
			return null;
		}

		internal static object Call(MonoBehaviour b, string name)
		{
			var key = (b.GetType(), name);
			if (!cache.TryGetValue(key, out var m))
			{
				m = null;
				for (var t = b.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethod(name, All, null, Type.EmptyTypes, null);
				cache[key] = m;
			}
			return m == null ? null : Call(b, m, null);
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}
	}

	static class Coroutines
	{
		internal static readonly List<Coroutine> all = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
			c.stack.Push(routine);
			all.Add(c);
			Step(c, false);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (var c in all) if (c.owner == (object)owner && match(c)) c.done = true;
		}

		static void Step(Coroutine c, bool endOfFrame)
		{
			while (!c.done)
			{
				var top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.done = true; return; }
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count > 0) continue;
					c.done = true;
					foreach (var other in all.ToArray()) if (other.wait == c && !other.done) Step(other, endOfFrame);
					return;
				}
				var y = top.Current;
				if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
				c.wait = y;
				c.waitFrame = Time.frameCount;
				c.waitAtEnd = endOfFrame;
				if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
				return;
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			if (c.wait is WaitForEndOfFrame) return endOfFrame && (c.waitFrame < Time.frameCount || !c.waitAtEnd);
			if (endOfFrame || c.waitFrame >= Time.frameCount) return false;
			switch (c.wait)
			{
				case WaitForSeconds _: return Time.time >= c.waitUntil;
				case AsyncOperation op: return op.isDone;
				case Coroutine other: return other.done;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				default: return true;
			}
		}

		internal static void Run(bool endOfFrame)
		{
			foreach (var c in all.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed) { c.done = true; continue; }
				if (Ready(c, endOfFrame)) Step(c, endOfFrame);
			}
			all.RemoveAll(c => c.done);
		}
	}

	static class Invokes
	{
		internal class Entry { public MonoBehaviour target; public string name; public float due, repeat; }
		internal static readonly List<Entry> list = new List<Entry>();

		internal static void Add(MonoBehaviour t, string name, float time, float repeat)
			=> list.Add(new Entry { target = t, name = name, due = Time.time + time, repeat = repeat });
		internal static void Cancel(MonoBehaviour t, string name) => list.RemoveAll(e => e.target == (object)t && (name == null || e.name == name));
		internal static bool Has(MonoBehaviour t, string name) => list.Exists(e => e.target == (object)t && (name == null || e.name == name));

		internal static void Run()
		{
			foreach (var e in list.ToArray())
			{
				if (!list.Contains(e)) continue;
				if (e.target.destroyed) { list.Remove(e); continue; }
				if (Time.time < e.due) continue;
				if (e.repeat > 0) e.due += e.repeat; else list.Remove(e);
				var m = Callbacks.Find(e.target.GetType(), e.name, null);
				if (m != null && m.GetParameters().Length == 0) Callbacks.Call(e.target, m, null);
				else Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.name + " couldn't be called.");
			}
		}
	}
}
