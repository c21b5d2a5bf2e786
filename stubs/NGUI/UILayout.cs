// Stand-in for the NGUI UI kit: grids, tables, scroll views, wrap content and centring (plain positioning, nothing drawn).
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public delegate void OnReposition();

	public enum Arrangement { Horizontal, Vertical }

	public enum Sorting { None, Alphabetic, Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool animateSmoothly = false;
	public OnReposition onReposition;

	bool mReposition;

	public bool repositionNow { set { if (value) mReposition = true; } }

	// The active children, in the order the grid places them.
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform) if (t.gameObject.activeSelf) list.Add(t);
		List<Transform> sorted = null;
		if (sorting == Sorting.Alphabetic) sorted = SortBy(list, (a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Horizontal) sorted = SortBy(list, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == Sorting.Vertical) sorted = SortBy(list, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		return sorted ?? list;
	}

	static List<Transform> SortBy(List<Transform> list, System.Comparison<Transform> cmp)
	{
		List<Transform> sorted = new List<Transform>(list);
		for (int i = 1; i < sorted.Count; ++i)
		{
			Transform t = sorted[i];
			int j = i - 1;
			for (; j >= 0 && cmp(sorted[j], t) > 0; --j) sorted[j + 1] = sorted[j];
			sorted[j + 1] = t;
		}
		return sorted;
	}

	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index < list.Count ? list[index] : null;
	}

	void Start() { Reposition(); }

	void Update() { if (mReposition) Reposition(); }

	// Cells run along a line (a row, or a column when vertical) and wrap after maxPerLine.
	public void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;
		Vector3[] pos = new Vector3[list.Count];
		for (int i = 0; i < list.Count; ++i)
		{
			float z = list[i].localPosition.z;
			pos[i] = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
		// Shift the block so that the pivot point of its extent sits at the grid's origin.
		int p = (int)pivot;
		float px = (p % 3) * 0.5f, py = 1f - (p / 3) * 0.5f;
		float w = arrangement == Arrangement.Horizontal ? maxX * cellWidth : maxY * cellWidth;
		float h = arrangement == Arrangement.Horizontal ? maxY * cellHeight : maxX * cellHeight;
		float fx = w * px, fy = -h * (1f - py);
		for (int i = 0; i < list.Count; ++i)
			list[i].localPosition = new Vector3(pos[i].x - fx, pos[i].y - fy, pos[i].z);
		if (onReposition != null) onReposition();
	}
}

public class UITable : UIWidgetContainer
{
	public delegate void OnReposition();

	public int columns = 0;
	public Vector2 padding = Vector2.zero;
	public bool sortByName = false;
	public OnReposition onReposition;

	bool mReposition;

	public bool repositionNow { set { if (value) mReposition = true; } }

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform) if (t.gameObject.activeSelf) list.Add(t);
		if (sortByName) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}

	void Start() { Reposition(); }

	void Update() { if (mReposition) Reposition(); }

	// Left to right, then down; each child's widget bounds take their own room plus padding.
	public void Reposition()
	{
		mReposition = false;
		float x = 0f, y = 0f, rowHeight = 0f;
		int col = 0;
		foreach (Transform t in GetChildList())
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
			Vector3 s = t.localScale, lo = b.center - b.extents, hi = b.center + b.extents;
			Vector3 min = new Vector3(lo.x * s.x, lo.y * s.y), max = new Vector3(hi.x * s.x, hi.y * s.y);
			t.localPosition = new Vector3(x + padding.x - min.x, -(y + padding.y) - max.y, t.localPosition.z);
			x += max.x - min.x + padding.x * 2f;
			rowHeight = Mathf.Max(rowHeight, max.y - min.y + padding.y * 2f);
			if (++col >= columns && columns > 0) { col = 0; x = 0f; y += rowHeight; rowHeight = 0f; }
		}
		if (onReposition != null) onReposition();
	}
}

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public Movement movement = Movement.Horizontal;
	public Vector3 currentMomentum = Vector3.zero;
	public OnDragNotification onDragFinished;

	Vector3 mStart;
	bool mStarted;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	// The first move remembers where the content started.
	void Remember() { if (!mStarted) { mStart = transform.localPosition; mStarted = true; } }

	// Moves the content; the panel's clip area moves back by the same amount, so it stays in place.
	public void MoveRelative(Vector3 relative)
	{
		Remember();
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null) p.clipOffset -= new Vector2(relative.x, relative.y);
	}

	public void MoveAbsolute(Vector3 absolute)
	{
		Vector3 a = transform.InverseTransformPoint(absolute);
		Vector3 b = transform.InverseTransformPoint(Vector3.zero);
		MoveRelative(a - b);
	}

	// Back to where the content started.
	public void ResetPosition()
	{
		Remember();
		currentMomentum = Vector3.zero;
		MoveRelative(mStart - transform.localPosition);
	}

	// A mouse-wheel step: moves the content along its axis by delta * scrollWheelFactor (world units).
	public float scrollWheelFactor = 0.25f;

	public void Scroll(float delta)
	{
		float d = delta * scrollWheelFactor;
		MoveAbsolute(movement == Movement.Vertical ? new Vector3(0f, d, 0f) : new Vector3(d, 0f, 0f));
	}

	public void DisableSpring() { }
}

public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	public int minIndex = 0;
	public int maxIndex = 0;
	public OnInitializeItem onInitializeItem;

	bool Horizontal
	{
		get
		{
			UIScrollView sv = GetComponentInParent<UIScrollView>();
			return sv == null || sv.movement != UIScrollView.Movement.Vertical;
		}
	}

	// Lines the children up by name, one item size apart.
	void Start()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform) list.Add(t);
		list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		bool h = Horizontal;
		for (int i = 0; i < list.Count; ++i)
		{
			list[i].SetSiblingIndex(i);
			list[i].localPosition = h ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
		}
		Wrap(true);
	}

	// Each child is moved by whole rounds of the item pool until it sits in the band around the
	// panel's centre, and then told which item (realIndex = position / itemSize) it shows; one
	// outside minIndex..maxIndex stays, told only on the first pass if it needed no move.
	public void WrapContent() { Wrap(false); }

	void Wrap(bool firstTime)
	{
		int count = transform.childCount;
		if (count == 0) return;
		bool h = Horizontal;
		float round = itemSize * count, extents = round * 0.5f, center = 0f;
		UIPanel p = GetComponentInParent<UIPanel>();
		if (p != null)
		{
			Vector3[] c = p.worldCorners;
			Vector3 mid = transform.InverseTransformPoint((c[0] + c[2]) * 0.5f);
			center = h ? mid.x : mid.y;
		}
		for (int i = 0; i < count; ++i)
		{
			Transform t = transform.GetChild(i);
			Vector3 pos = t.localPosition;
			float v = h ? pos.x : pos.y;
			while (v - center < -extents) v += round;
			while (v - center > extents) v -= round;
			int realIndex = Mathf.RoundToInt(v / itemSize);
			if (minIndex != maxIndex && (realIndex < minIndex || realIndex > maxIndex) && (!firstTime || v != (h ? pos.x : pos.y))) continue;
			if (h) pos.x = v; else pos.y = v;
			t.localPosition = pos;
			if (onInitializeItem != null) onInitializeItem(t.gameObject, i, realIndex);
		}
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;
	public System.Action onFinished;

	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	// Moves the scroll view at once so that the active child nearest the panel's centre sits there.
	public void Recenter()
	{
		UIScrollView sv = GetComponentInParent<UIScrollView>();
		if (sv == null || sv.panel == null) return;
		Vector3[] c = sv.panel.worldCorners;
		Vector3 center = (c[0] + c[2]) * 0.5f;
		Transform best = null;
		float bestDist = float.MaxValue;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeSelf) continue;
			float d = (t.position - center).sqrMagnitude;
			if (d < bestDist) { bestDist = d; best = t; }
		}
		if (best == null) return;
		Transform pt = sv.panel.transform;
		Vector3 offset = pt.InverseTransformPoint(best.position) - pt.InverseTransformPoint(center);
		if (sv.movement == UIScrollView.Movement.Horizontal) offset.y = 0f;
		if (sv.movement == UIScrollView.Movement.Vertical) offset.x = 0f;
		offset.z = 0f;
		mCenteredObject = best.gameObject;
		if (onCenter != null) onCenter(mCenteredObject);
		sv.MoveRelative(-offset);
		if (onFinished != null) onFinished();
	}
}
