/*
 * Lays child transforms around the border of a rectangle that is perColInPage cells wide and
 * perRowInPage cells tall. It runs in edit mode as well. Setting repositionNow makes the next
 * Update call Reposition. Reposition gathers the children, optionally sorts them by name and
 * places them clockwise from the top-left. It creates copies of prefabGo or destroys extras so the
 * border holds exactly as many items as it has cells, then refreshes the scrollbars of an
 * enclosing draggable panel.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UICircleGrid : MonoBehaviour
{
    public bool sorted = false;
    public bool renamed = false;
	public bool repositionNow = false;
    public Transform prefabGo = null;

	//设置为正方形的形状，外边圆形的边长
    public int perRowInPage = 4;
    public int perColInPage = 4;

    public string preName = "grid_";
    public float cellWidth = 100f;
    public float cellHeight = 100f;
    public bool hideInactive = true;

	void Update ()
	{
		if (repositionNow)
		{
			repositionNow = false;
              Reposition();
		}
    }

    public void Reposition()
    {
        List<Transform> childs = null;

        childs = getChildren();

        if (sorted)
        {
            childs.Sort(UIGrid.SortByName);
        }

        RepositionCircle(childs);

        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        if (drag != null) drag.UpdateScrollbars(true);
    }

    void RepositionCircle(List<Transform> children)
    {
        int i = 0;
        int maxPageNum = 4;
        float pos_x = 0;
        float pos_y = 0;
        Transform t = null;
        float sz = 0;

        // Counts the border cells. For 4 by 4 this is 8 + 8 - 4 = 12, because each corner is
        // shared by two sides.
        maxPageNum = 2 * perRowInPage + 2 * perColInPage - 4;
        for ( i = 0; i < maxPageNum; ++i)
        {
            // Missing slots are filled with new prefabGo instances, which are added to the list so
            // the trimming loop below sees them.
            if ( i >= children.Count )
            {
                t = GameObject.Instantiate<Transform>(prefabGo);
                t.parent = transform;
                t.localPosition = Vector3.zero;
                t.localScale = Vector3.one;
                children.Add(t);
            }
            else
            {
                t = children[i];
            }

            // For a 4 by 4 grid, i = 0..3 fill the top row, x = 0..3 cells, y = 0.
            if ( i < perColInPage )
            {
                pos_x = i * cellWidth;
                pos_y = 0;
            }
            else if ( i < ( perColInPage + perRowInPage - 1 ) )
            {
                pos_x = ( perColInPage - 1 ) * cellWidth;
                pos_y = -1 * ( ( i - perColInPage + 1 ) * cellHeight );
            }

            else if ( i < ( 2 * perColInPage + perRowInPage - 2 ) )
            {
                pos_x = ( 2 * perColInPage + perRowInPage - 3 - i ) * cellWidth;
                pos_y = -1 * ( perRowInPage - 1 ) * cellHeight;
            }
            else
            {
                pos_x = 0;
                pos_y = -1 * ( maxPageNum - i ) * cellHeight;
            }

            // Keeps each child's existing z, so only x and y are laid out.
            sz = t.localPosition.z;
            t.localPosition = new Vector3( pos_x, pos_y, sz );
            
            if ( renamed )
            {
                // The "d3" format pads the index to three digits, so index 7 becomes grid_007.
                t.name = preName + i.ToString( "d3" );
            }
        }

        //适当的简化
        for ( i = children.Count - 1; i >= maxPageNum; --i )
        {
            t = children[i];
            children.Remove(t);
            GameObject.DestroyImmediate(t.gameObject);
        }
    }

    List<Transform> getChildren()
    {
        Transform myTrans = null;
        myTrans = transform;
        List<Transform> list = new List<Transform>();

        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Transform t = myTrans.GetChild(i);
            // Checks the child with Unity's object truth test, which skips destroyed transforms.
            if (t)
            {
                // With hideInactive off, inactive children are also laid out.
                if (!hideInactive || NGUITools.GetActive(t.gameObject))
                {
                    list.Add(t);
                }
            }
        }
        return list;
    }

    void renameGameObjects(List<Transform> children )
    {
        //为游戏对象重新命名
        int i = 0;
        // Renames the children in list order, and only when renamed is set.
        if ( !renamed )
            return;
        for ( i = 0; i < children.Count; ++i )
        {
            children[i].name = preName + i.ToString( "d3" );
        }
    }
}
