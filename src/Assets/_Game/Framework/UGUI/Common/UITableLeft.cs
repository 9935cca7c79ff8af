using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attaching this script to an object will make it behave as a table, listing out its children one after another in visible order.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("NGUI/Interaction/Table Left")]
public class UITableLeft : MonoBehaviour
{
	public enum Direction
	{
		Down,
		Up,
	}

	public delegate void OnReposition ();

	public int columns = 0;	// How many columns before it's time to start a new row. 0 means unlimited.
	public Vector2 padding = Vector2.zero;
	public Direction direction = Direction.Down;
	public bool sorted = false;		// Should children be sorted alphabetically first?
	public bool hideInactive = true;	// Controls whether inactive children are ignored
	public bool repositionNow = false;	// Setting this to 'true' should trigger a reposition
	public bool keepWithinPanel = false;	// Set this to 'true' if you'll be shifting the list in one direction and want it to push the panel
	public OnReposition onReposition;

	UIPanel mPanel;
	UIDraggablePanel mDrag;
	bool mStarted = false;
	List<Transform> mChildren = new List<Transform>();

	/// <summary>
	/// Comparison function used when sorting the list of items.
	/// </summary>
	static public int SortByName (Transform a, Transform b) { return string.Compare(a.name, b.name); }

	/// <summary>
	/// Return the list of children first.
	/// </summary>
	public List<Transform> children
	{
		get
		{
			if (mChildren.Count == 0)
			{
				Transform myTrans = transform;
				mChildren.Clear();
				for (int i = 0; i < myTrans.childCount; ++i)
				{
					Transform t = myTrans.GetChild(i);
					if (t && t.gameObject)
					{
						if (!hideInactive || NGUITools.GetActive(t.gameObject))
						mChildren.Add(t);
					}
				}
				if (sorted) mChildren.Sort(SortByName);
			}
			return mChildren;
		}
	}

	/// <summary>
	/// Position all children to be on the table.
	/// </summary>

	void RepositionVariableSize (List<Transform> children)
	{
		float x = 0f;
		float y = 0f;

		int rows = columns > 0 ? children.Count / columns + 1 : 1;
		int cols = columns > 0 ? columns : children.Count;

		Bounds[,] bounds = new Bounds[rows, cols];
		Bounds[] boundsRow = new Bounds[cols];
		Bounds[] boundsCol = new Bounds[rows];

		int bcol = 0;
		int brow = 0;
		float maxWidth = 0f;
		float totalWidth = 0f;

		for (int i = 0, imax = children.Count; i < imax; ++i)
		{
			Transform t = children[i];
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
			Vector3 scale = t.localScale;
			b.min = Vector3.Scale(b.min, scale);
			b.max = Vector3.Scale(b.max, scale);
			bounds[brow, bcol] = b;

			totalWidth += b.size.x + padding.x + padding.x;

			boundsRow[bcol].Encapsulate(b);
			boundsCol[brow].Encapsulate(b);

			if(++bcol >= columns && columns > 0)
			{
				bcol = 0;
				++brow;
				if (totalWidth > maxWidth)
				maxWidth = totalWidth;
				totalWidth = 0f;
			}
		}

		
		bcol = 0;
		brow = 0;

		if (totalWidth > maxWidth)
		maxWidth = totalWidth;
		

		x = -(maxWidth);
		
		for (int i = 0, imax = children.Count; i < imax; ++i)
		{
			Transform t = children[i];
			Bounds b = bounds[brow, bcol];
			Bounds br = boundsRow[bcol];
			Bounds bc = boundsCol[brow];

			Vector3 pos = t.localPosition;
			pos.x = x + b.extents.x - b.center.x;
			pos.x += b.min.x - br.min.x + padding.x;
			if (direction == Direction.Down)
			{
				pos.y = -y - b.extents.y - b.center.y;
				pos.y += (b.max.y - b.min.y - bc.max.y + bc.min.y) * 0.5f - padding.y;
			}
			else
			{
				pos.y = y + b.extents.y - b.center.y;
				pos.y += (b.max.y - b.min.y - bc.max.y + bc.min.y) * 0.5f - padding.y;
			}

			x += br.max.x - br.min.x + padding.x * 2f;
			t.localPosition = pos;
			
			if(++bcol >= columns && columns > 0)
			{
				bcol = 0;
				++brow;
				x = -(maxWidth);
				y += bc.size.y + padding.y * 2f;
			}
		}
	}

	/// <summary>
	/// Position all children uniformly.
	/// </summary>
	public void Reposition ()
	{
		if (mStarted)
		{
			Transform myTrans = transform;
			mChildren.Clear();
			List<Transform> ch = children;

			if (ch.Count > 0)
			{
				RepositionVariableSize(ch);
			}

			if (mDrag != null)
			{
				mDrag.UpdateScrollbars(true);
				mDrag.RestrictWithinBounds(true);
			}
			else if (mPanel != null)
			{
				mPanel.ConstrainTargetToBounds(myTrans, true);
			}

			if (onReposition != null) onReposition();
		}
		else repositionNow = true;
	}

	void Start ()
	{
		mStarted = true;

		if (keepWithinPanel)
		{
			mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
			mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		}

		Reposition();
	}

	/// <summary>
	/// You want to constrain the list within the panel's clipping region, you will need to manually call Reposition() after the panel finishes
	/// resizing itself. This only applies when a child gets added or removed.
	/// </summary>
	
	void LateUpdate ()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}
}
