// Stand-in for the Unity engine (host): Transform (hierarchy and plain stored position/rotation/scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform par;

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent { get => par; set => SetParent(value, true); }
		public Transform root { get { var t = this; while (t.par != null) t = t.par; return t; } }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
		/// <summary>
		/// On a root object this does nothing, where Unity reorders it among the scene's root
		/// objects.
		/// </summary>
		public void SetSiblingIndex(int index) { if (par == null) return; par.children.Remove(this); par.children.Insert(System.Math.Min(index, par.children.Count), this); }

		internal void Attach(Transform p) { par?.children.Remove(this); par = p; p?.children.Add(this); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, par)) return;
			Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
			bool wasActive = go.activeInHierarchy;
			Attach(p);
			if (worldPositionStays) { position = pos; rotation = rot; localScale = Div(scale, p == null ? Vector3.one : p.lossyScale); }
			if (p != null && p.go.live && !go.live) EngineHost.MakeLive(go);
			else if (go.live && wasActive != go.activeInHierarchy) EngineHost.Refresh(go);
		}

		public Transform Find(string n)
		{
			// A leading slash starts the path at the scene's root objects.
			if (n.StartsWith("/"))
			{
				var path = n.Substring(1).Split('/', 2);
				foreach (var g in EngineHost.LiveObjects())
					if (g.transform.par == null && g.name == path[0])
						return path.Length == 1 ? g.transform : g.transform.Find(path[1]);
				return null;
			}
			var t = this;
			// A trailing slash ends the path ("Start/Progress/" finds Progress).
			foreach (var part in n.Split('/', System.StringSplitOptions.RemoveEmptyEntries))
			{
				Transform next = null;
				foreach (var c in t.children) if (c.name == part) { next = c; break; }
				if ((t = next) == null) return null;
			}
			return t;
		}
		public Transform FindChild(string n) => Find(n);

		/// <summary>
		/// A plain per-axis product of the scales, where Unity also folds in the parents'
		/// rotations.
		/// </summary>
		public Vector3 lossyScale => par == null ? localScale : Vector3.Scale(par.lossyScale, localScale);
		public Vector3 position
		{
			get => par == null ? localPosition : par.TransformPoint(localPosition);
			set => localPosition = par == null ? value : par.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => par == null ? localRotation : par.rotation * localRotation;
			set => localRotation = par == null ? value : Quaternion.Inverse(par.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

		public Matrix4x4 localToWorldMatrix
		{
			get { Vector3 p = position, s = lossyScale; return new Matrix4x4 { m00 = s.x, m11 = s.y, m22 = s.z, m33 = 1, m03 = p.x, m13 = p.y, m23 = p.z }; }
		}

		// Positions follow parent offset and scale; rotation is kept but not applied to positions.
		public Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);
		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
		public Vector3 InverseTransformPoint(Vector3 p) => Div(p - position, lossyScale);
		public Vector3 InverseTransformVector(float x, float y, float z) => Div(new Vector3(x, y, z), lossyScale);

		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
	}

	// Only the scale and translation parts that Transform.localToWorldMatrix fills.
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;
	}
}
