/*
 * Lays out a full-screen battle frame under an NGUI root, on request rather than every frame.
 * Update runs Replace once whenever m_ReplaceNow is set, then clears the flag; with
 * ExecuteInEditMode, ticking the flag in the Inspector also re-lays out the frame in the editor.
 * Replace caches the UIRoot, works out the visible width from the root's active height and the
 * screen aspect, and then sizes and places the frame pieces.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Script_BattleReplace : MonoBehaviour {
    public bool m_ReplaceNow = false;

    public Transform m_BorderTop;
    public Transform m_BorderBottom;
    public Transform m_BorderLeft;
    public Transform m_BorderRight;

    public Transform m_Background;
    public Transform m_BtnClose;

    public Transform m_TopLeft;
    public Transform m_TopRight;
    public Transform m_BottomLeft;
    public Transform m_BottomRight;



    public UIRoot mUIRoot = null;

    public void Update() {
        if (!m_ReplaceNow)
            return;
        Replace();
        m_ReplaceNow = false;
    }

    public void Replace() {
        if (mUIRoot == null) {
            // Walks up from this object through each parent until a UIRoot turns up; the result is
            // cached in mUIRoot, so later calls skip the search.
            for (Transform tsf = transform; tsf != null && mUIRoot == null; tsf = tsf.parent) {
                mUIRoot = tsf.GetComponent<UIRoot>();
            }
        }
        if (mUIRoot != null) {
            float height = mUIRoot.activeHeight;
            // Width follows the screen aspect at the root's fixed height: activeHeight 640 on a
            // 1920x1080 screen gives 640/1080*1920 ≈ 1137.8.
            float width = ((float)height / Screen.height) * Screen.width;
            if (m_Background != null)
                m_Background.localScale = new Vector3(width, height, 1);
            // Positions are relative to the parent's centre, so ±height/2 and ±width/2 are the
            // visible edges.
            m_BorderTop.localPosition = new Vector3(0, height / 2, 0);
            m_BorderBottom.localPosition = new Vector3(0, -height / 2, 0);
            m_BorderLeft.localPosition = new Vector3(-width / 2, 0, 0);
            m_BorderRight.localPosition = new Vector3(width / 2, 0, 0);

            m_TopLeft.localPosition = new Vector3(-width / 2, height / 2, 0);
            m_TopRight.localPosition = new Vector3(width / 2, height / 2, 0);
            m_BottomLeft.localPosition = new Vector3(-width / 2, -height / 2, 0);
            m_BottomRight.localPosition = new Vector3(width / 2, -height / 2, 0);

            // scale
            Vector3 scale = m_BorderTop.localScale;
            // Stretches each border along its edge, minus a fixed margin, over a per-sprite base
            // length; a width of 1136 gives (1136-68)/663.3 ≈ 1.61.
            m_BorderTop.localScale = new Vector3((width - 68) / 663.3f, scale.y, 1);
            scale = m_BorderBottom.localScale;
            m_BorderBottom.localScale = new Vector3((width - 108) / 624.17f, scale.y, 1);
            scale = m_BorderLeft.localScale;
            m_BorderLeft.localScale = new Vector3(scale.x, (height - 63) / 500.37f, 1);
            scale = m_BorderRight.localScale;
            m_BorderRight.localScale = new Vector3(scale.x, (height - 63) / 500.77f, 1);

            //关闭按钮
            Vector2 size = m_BtnClose.localScale;
            // localScale is used as the button's size, which insets its edge 20 units from the
            // top-right corner.
            m_BtnClose.localPosition = new Vector3(width / 2 - 20 - size.x / 2, height / 2 - 20 - size.y / 2, 0);
        }
    }
}
