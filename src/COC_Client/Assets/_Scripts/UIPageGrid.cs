/*
 * Lays out child transforms as side-by-side pages of a grid, either when Reposition is called or
 * in the Update after repositionNow is set, and also in edit mode. Reposition gathers the
 * children, can sort and rename them, places them page by page, and then asks a parent
 * UIDraggablePanel to refresh its scroll bars.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UIPageGrid : MonoBehaviour
{
    public bool sorted        = false;
    public bool renamed       = false;
    public bool repositionNow = false;
    public int   perRowInPage = 4;
    public int   perColInPage = 4;
    public string preName     = "grid_";
    public float cellWidth  = 200f;   // Width of the grid's cell
    public float cellHeight = 200f;   // Height of the grid's cell
    public bool  hideInactive = true;

    //----------------------------------------------------
    void Update ()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }
    
    //----------------------------------------------------
    /// <summary>
    /// Immediately reposition all children.
    /// </summary>
    public void Reposition ()
    {
        List<Transform>  children       = null;
        int              pageCount      = 0;
        int              pageOffset     = 0;

        children = getChildren();
        if (sorted)
            children.Sort(UIGrid.SortByName);

        renameGameObjects(children);
        pageCount = 0;
        while (pageOffset < children.Count)
        {
            repositionPage(children, pageOffset, pageCount);
            pageCount++;
            // Each page holds perRowInPage*perColInPage cells, so with the defaults of 4 and 4,
            // pages start at child indexes 0, 16, 32 and so on.
            pageOffset += (perRowInPage*perColInPage);
        }

        // Update the scroll bars
        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        if (drag != null)
            drag.UpdateScrollbars(true);
    }

    //----------------------------------------------------
    private void repositionPage(List<Transform> children,
                                int             off,
                                int             page)
    {
        int     i    = 0;
        int     x    = 0;
        int     y    = 0;
        float   xOff = 0f;
        Transform t  = null;
        float   z    = 0f;

        // Each call places every child from off to the end of the list. A child past this page is
        // placed again by the call for its own page, and that later call wins. The x offset of a
        // page is the width of perColInPage cells.
        for (i = off, xOff = page * (perColInPage* cellWidth); i < children.Count; i++)
        {
            // x is the row and y is the column within the page. With perColInPage 4 and 200-unit
            // cells, child 5 on page 0 goes to (200, -200) and child 17 on page 1 goes to (1000,
            // 0).
            x = (i - off) / perColInPage;
            y = (i - off) % perColInPage;

            t = children[i];
            z = t.localPosition.z;
            t.localPosition = new Vector3(xOff + cellWidth * y, -cellHeight * x, z);
        }
    }

    //----------------------------------------------------
    private List<Transform> getChildren()
    {
        Transform            t    = null;
        List<Transform>      list = null;
        int                  i    = 0;
        Transform            ct   = null;

        t = transform;

        list = new List<Transform>();
        for (i = 0; i < t.childCount; i++)
        {
            ct = t.GetChild(i);
            // Null children are skipped, and so are inactive ones unless hideInactive is false.
            if (ct)
            {
                if (!hideInactive || 
                    NGUITools.GetActive(ct.gameObject))
                {
                    list.Add(ct);
                }
            }
        }
        return list;
    }

    private void renameGameObjects(List<Transform> children)
    {
        int i = 0;

        if (!renamed)
            return;

        for (i = 0; i < children.Count; i++)
        {
            // The d3 format pads to at least three digits, so child 7 becomes grid_007 with the
            // default prefix.
            children[i].name = preName + i.ToString("d3");
        }
    }
}
