// Stand-in for the Unity engine (host): GameObject.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool live, keepOnLoad, self = true;
		internal string sceneName;

		/// <summary>
		/// Takes any string. Unity throws when it is set to a tag that is not defined in the
		/// project.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (var t in components) AddComponent(t);
			EngineHost.MakeLive(this);
		}
		internal GameObject(string name, bool makeLive)
		{
			this.name = name;
			var tr = new Transform();
			tr.go = this;
			comps.Add(tr);
			if (makeLive) EngineHost.MakeLive(this);
		}

		public Transform transform => (Transform)comps[0];
		public GameObject gameObject => this;
		public bool activeSelf => self;
		public bool activeInHierarchy => self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public bool CompareTag(string t) => tag == t;

		public void SetActive(bool value)
		{
			if (self == value) return;
			self = value;
			EngineHost.Refresh(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var r in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (r != null && GetComponent(r) == null && !r.IsAbstract) AddComponent(r);
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { c = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
			c.go = this;
			comps.Add(c);
			if (live) EngineHost.Refresh(this);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => comps.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		public T[] GetComponents<T>() => comps.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
		public Component[] GetComponents(Type type) => comps.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		internal IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var ch in transform.children.ToArray())
				foreach (var g in ch.gameObject.Tree(includeInactive)) yield return g;
		}
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
		/// <summary>
		/// includeInactive is ignored, so every object up the chain is searched, active or not.
		/// Unity skips inactive objects unless it is true. GetComponentInParent therefore also
		/// finds components on inactive parents here.
		/// </summary>
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (var t = transform; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		public static GameObject Find(string name)
		{
			var parts = name.TrimStart('/').Split('/');
			foreach (var go in EngineHost.LiveObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				var t = go.transform;
				int i = parts.Length - 2;
				for (; i >= 0; i--) { t = t.parent; if (t == null || t.name != parts[i]) break; }
				if (i < 0 && (!name.StartsWith("/") || t.parent == null)) return go;
			}
			return null;
		}
		/// <summary>
		/// A tag that is not defined just finds nothing here. Unity throws for it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => EngineHost.LiveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
			=> Messages.Send(new[] { this }, methodName, value, options);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			var list = new List<GameObject>();
			for (var t = transform; t != null; t = t.parent) list.Add(t.gameObject);
			Messages.Send(list, methodName, value, options);
		}
		public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
			=> Messages.Send(Tree(false).ToList(), methodName, parameter, options);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
	}

	static class Messages
	{
		internal static void Send(IEnumerable<GameObject> targets, string method, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var go in targets)
			{
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.comps.OfType<MonoBehaviour>().ToArray())
				{
					if (c.destroyed) continue;
					var m = Callbacks.Find(c.GetType(), method, value);
					if (m == null) continue;
					received = true;
					var ps = m.GetParameters();
					Callbacks.Call(c, m, ps.Length == 0 ? null : new[] { value });
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}
	}
}
