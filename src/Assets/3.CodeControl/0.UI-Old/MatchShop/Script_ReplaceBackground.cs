/*
 * Fits a shop screen to the current aspect ratio on the first Update and then switches itself off.
 * The visible width comes from the UIRoot's active height and the screen aspect. That width
 * stretches both backgrounds and places the return and close buttons 50 units inside the edges. It
 * also sets the first grid's cells and scale and the second panel's clip width.
 */
using UnityEngine;

public class Script_ReplaceBackground : MonoBehaviour {
    public Transform m_TsfBgTitle;
    public Transform m_TsfBgBody;

    public Transform m_TsfBtnReturn;
    public Transform m_TsfBtnClose;

    public UICenterGrid m_Grid1stGrid;

    public UIPanel m_Pnl2stPnl;
    public Transform m_Tsf2stGrid;

	public void Update () {
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        float width = (float)root.activeHeight * Screen.width / Screen.height;

        Vector3 size = m_TsfBgTitle.localScale;
        size.x = width;
        m_TsfBgTitle.localScale = size;

        size = m_TsfBgBody.localScale;
        size.x = width;
        m_TsfBgBody.localScale = size;

        Vector3 pos = m_TsfBtnReturn.localPosition;
        pos.x = -width * 0.5f + 50;
        m_TsfBtnReturn.localPosition = pos;

        pos = m_TsfBtnClose.localPosition;
        pos.x = width * 0.5f - 50;
        m_TsfBtnClose.localPosition = pos;

        // With width 800, x = 267.5, so rate ≈ 0.922, cellHeight ≈ 292.8 and scale ≈ 0.876. Any
        // width above 890 takes the default branch.
        float x = (270 + width) / 4;
        size = m_Grid1stGrid.transform.localScale;
        if (x <= 290) {
            float rate = x / 290;
            m_Grid1stGrid.cellWidth = 290;
            m_Grid1stGrid.cellHeight = 270/ rate;
            size.x = size.y = 0.95f * rate;
        } else {
            m_Grid1stGrid.cellWidth = 290;
            m_Grid1stGrid.cellHeight = 270;
            size.x = size.y = 1;
        }
        m_Grid1stGrid.transform.localScale = size;
        m_Grid1stGrid.Reposition();

        Vector4 v4 = m_Pnl2stPnl.clipRange;
        v4.z = width;
        m_Pnl2stPnl.clipRange = v4;
        // Re-clamps the scrolled content to the new clip region.
        m_Pnl2stPnl.GetComponent<UIDraggablePanel>().RestrictWithinBounds(true);
        // Disabling stops later Update calls, so the layout is not recomputed unless the component
        // is re-enabled.
        enabled = false;
	}
}
