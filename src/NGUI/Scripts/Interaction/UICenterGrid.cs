/*
 * Places the listed transforms, or else the direct children, on a grid of cellWidth by cellHeight
 * cells centered on this object's origin, and can wrap after maxPerLine items. Calling Reposition
 * before Start only sets repositionNow, which Update consumes after Start has run, so layout waits
 * until the component has started. The list overload works out starting offsets in cell units from
 * the visible count, steps each item along the main axis, and then refreshes the scrollbars of any
 * UIDraggablePanel ancestor.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attaching this script to a game object will arrange all children along the specified pivot points.
/// </summary>
[AddComponentMenu("NGUI/Interaction/Center Grid")]
[ExecuteInEditMode]
public class UICenterGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
        Horizontal_Vertical,
        Vertical_Horizontal
    }

    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public Arrangement arrangement = Arrangement.Horizontal;
    public bool hideInactive = true;
    public List<Transform> predefinedList;

    /// <summary>
    /// This is the wrapping limit; zero, or a value above the visible item count, means one
    /// unwrapped line.
    /// </summary>
    public int maxPerLine;
    public bool repositionNow = false;
    public bool sorted = false;

    bool mStarted = false;


    private List<Transform> mTransList = new List<Transform>();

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

    public static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }

    public void Reposition()
    {
        if (!mStarted)
        {
            repositionNow = true;
            return;
        }

        mTransList.Clear();

        // A non-empty predefinedList replaces the children as the source of items.
        if (predefinedList != null && predefinedList.Count > 0)
        {
            foreach (Transform t in predefinedList)
            {
                mTransList.Add(t);
            }
        }
       
        else
        {
            foreach (Transform child in transform)
            {
                mTransList.Add(child);
            }
        }

       
        if (sorted)
        {
            mTransList.Sort(SortByName);
        }

        Reposition(mTransList);

    }


    public void Reposition(List<Transform> ltsf)
    {
        int lineCount = ltsf.Count;
        int curCount = lineCount;

        // curCount is the number of items that will get slots; with hideInactive off, inactive
        // items still take a slot.
        if (hideInactive)
        {
            foreach (Transform t in ltsf)
            {
                if (!t.gameObject.activeSelf)
                    --curCount;
                else if (t.gameObject.tag == "TaskArrow")
                    --curCount;
            }
        }

        int line = 0;
        float colOffset, rowOffset;

        // For example, a maxPerLine of 3 with 5 visible items gives 3, but with 2 visible items it
        // gives 0.
        int realMaxPerLine = (maxPerLine <= curCount) ? maxPerLine : 0; 

        switch (arrangement)
        {
            case Arrangement.Horizontal:

                // Offsets are in cells and start at -(n-1)/2 so the line is symmetric; 4 items
                // with a cellWidth of 200 land at x = -300, -100, 100 and 300.
                colOffset = (realMaxPerLine == 0) ? -(float)(curCount - 1) / 2 : -(float)(realMaxPerLine - 1) / 2;
                // With wrapping, Horizontal still starts at row 0, so extra rows stack downward
                // instead of being centered as they are in Horizontal_Vertical.
                rowOffset = 0;
                break;

            case Arrangement.Vertical:

                colOffset = 0;
                rowOffset = (realMaxPerLine == 0) ? -(float)(curCount - 1) / 2 : -(float)(realMaxPerLine - 1) / 2;
                break;

            case Arrangement.Horizontal_Vertical:
                if (realMaxPerLine == 0)
                {
                    colOffset = -(float)(curCount - 1) / 2;
                    rowOffset = 0;
                }
                else
                {
                    // This is the row count rounded up; 5 items at 3 per line give 2 rows and a
                    // rowOffset of -0.5, so with a cellHeight of 200 the rows sit at y = 100 and y
                    // = -100.
                    int maxRow = curCount % realMaxPerLine == 0 ? curCount / realMaxPerLine : curCount / realMaxPerLine + 1;

                    colOffset = -(float)(realMaxPerLine - 1) / 2;
                    rowOffset = -(float)(maxRow - 1) / 2;
                }
                break;

            case Arrangement.Vertical_Horizontal:
                if (realMaxPerLine == 0)
                {
                    colOffset = 0;
                    rowOffset = -(float)(curCount - 1) / 2;
                }
                else
                {
                    int maxCol = curCount %realMaxPerLine == 0 ? curCount / realMaxPerLine : curCount / realMaxPerLine + 1;

                    colOffset = -(float)(maxCol - 1) / 2;
                    rowOffset = -(float)(realMaxPerLine - 1) / 2;
                }
                break;

            default:
                colOffset = rowOffset = 0;
                break;
        }

        for (int i = 0; i < lineCount; ++i)
        {
            Transform trans = ltsf[i];

            // Skipped inactive items keep their previous position.
            if (!trans.gameObject.activeSelf && hideInactive) continue;

            // Items tagged TaskArrow are never positioned.
            if (trans.gameObject.tag == "TaskArrow") continue;

            // The existing z is kept; only x and y are laid out.
            float depth = trans.localPosition.z;

            // y is negated so that a growing rowOffset moves items downward.
            trans.localPosition = (int)arrangement == (int)Arrangement.Horizontal ?
                new Vector3(cellWidth * colOffset, -cellHeight * rowOffset, depth) : new Vector3(cellWidth * colOffset, -cellHeight * rowOffset, depth);

            switch (arrangement)
            {
                case Arrangement.Horizontal:
                case Arrangement.Horizontal_Vertical:
                    // The realMaxPerLine check is needed because ++line >= 0 is always true;
                    // without it every item would start a new row.
                    if (++line >= realMaxPerLine && realMaxPerLine > 0)
                    {
                        line = 0;
                        colOffset = (realMaxPerLine == 0) ? -(float)(curCount - 1) / 2 : -(float)(realMaxPerLine - 1) / 2;
                        rowOffset++;
                    }
                    else colOffset++;
                    break;
                case Arrangement.Vertical:
                case Arrangement.Vertical_Horizontal:
                    if (++line >= realMaxPerLine && realMaxPerLine > 0)
                    {
                        line = 0;
                        colOffset++;
                        rowOffset = (realMaxPerLine == 0) ? -(float)(curCount - 1) / 2 : -(float)(realMaxPerLine - 1) / 2;
                    }
                    else rowOffset++;
                    break;
            }
        }

        // The scrollbars of an enclosing draggable panel are updated after the items move.
        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        if (drag != null) drag.UpdateScrollbars(true);
    }
}
