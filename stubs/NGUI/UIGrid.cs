// Stand-in for NGUI 2.x layout: UIGrid puts its children in cells (cellWidth x cellHeight, maxPerLine per line) and
// UITable in rows and columns sized by their widgets' bounds; both by name when sorted, skipping inactive children
// when hideInactive, on Start, on Reposition() and when repositionNow is set.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	public bool sorted = false;
	public bool hideInactive = true;

	bool mStarted = false;

	public static int SortByName(Transform a, Transform b)
	{
		return string.Compare(a.name, b.name);
	}

	void Start()
	{
		mStarted = true;
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (t && (!hideInactive || NGUITools.GetActive(t.gameObject)))
				list.Add(t);
		}
		if (sorted)
			list.Sort(SortByName);
		int x = 0;
		int y = 0;
		foreach (Transform t in list)
		{
			float depth = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal) ?
				new Vector3(cellWidth * x, -cellHeight * y, depth) :
				new Vector3(cellWidth * y, -cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null)
			drag.UpdateScrollbars(true);
	}
}

public class UITable : MonoBehaviour
{
	public enum Direction
	{
		Down,
		Up,
	}

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool sorted = false;
	public bool hideInactive = true;
	public bool repositionNow = false;
	public bool keepWithinPanel = false;

	bool mStarted = false;

	public static int SortByName(Transform a, Transform b)
	{
		return string.Compare(a.name, b.name);
	}

	public List<Transform> children
	{
		get
		{
			List<Transform> list = new List<Transform>();
			Transform myTrans = transform;
			for (int i = 0; i < myTrans.childCount; ++i)
			{
				Transform t = myTrans.GetChild(i);
				if (t && (!hideInactive || NGUITools.GetActive(t.gameObject)))
					list.Add(t);
			}
			if (sorted)
				list.Sort(SortByName);
			return list;
		}
	}

	void RepositionVariableSize(List<Transform> children)
	{
		float xOffset = 0f;
		float yOffset = 0f;
		int rows = columns > 0 ? children.Count / columns + 1 : 1;
		int cols = columns > 0 ? columns : children.Count;
		Bounds[,] bounds = new Bounds[rows, cols];
		Bounds[] boundsRow = new Bounds[cols];
		Bounds[] boundsCol = new Bounds[rows];
		int x = 0;
		int y = 0;
		foreach (Transform t in children)
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
			Vector3 scale = t.localScale;
			b.min = Vector3.Scale(b.min, scale);
			b.max = Vector3.Scale(b.max, scale);
			bounds[y, x] = b;
			boundsRow[x].Encapsulate(b);
			boundsCol[y].Encapsulate(b);
			if (++x >= columns && columns > 0)
			{
				x = 0;
				++y;
			}
		}
		x = 0;
		y = 0;
		foreach (Transform t in children)
		{
			Bounds b = bounds[y, x];
			Bounds br = boundsRow[x];
			Bounds bc = boundsCol[y];
			Vector3 pos = t.localPosition;
			pos.x = xOffset + b.extents.x - b.center.x;
			pos.x += b.min.x - br.min.x + padding.x;
			if (direction == Direction.Down)
				pos.y = -yOffset - b.extents.y - b.center.y;
			else
				pos.y = yOffset + b.extents.y - b.center.y;
			pos.y += (b.max.y - b.min.y - bc.max.y + bc.min.y) * 0.5f - padding.y;
			xOffset += br.max.x - br.min.x + padding.x * 2f;
			t.localPosition = pos;
			if (++x >= columns && columns > 0)
			{
				x = 0;
				++y;
				xOffset = 0f;
				yOffset += bc.size.y + padding.y * 2f;
			}
		}
	}

	public void Reposition()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}
		List<Transform> ch = children;
		if (ch.Count > 0)
			RepositionVariableSize(ch);
		UIDraggablePanel drag = keepWithinPanel ? NGUITools.FindInParents<UIDraggablePanel>(gameObject) : null;
		if (drag != null)
		{
			drag.UpdateScrollbars(true);
			drag.RestrictWithinBounds(true);
		}
		else if (keepWithinPanel)
		{
			UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
			if (panel != null)
				panel.ConstrainTargetToBounds(transform, true);
		}
	}

	void Start()
	{
		mStarted = true;
		Reposition();
	}

	void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}
}
