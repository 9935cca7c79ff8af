/*
 * Represents one slot in the bag or decomposition grid and shows a half-transparent lock sprite.
 * It forwards clicks and drops of UIItemRef objects to whatever callbacks the owner assigns.
 */
using UnityEngine;

public class UICell : MonoBehaviour {
    public UISprite         sprLocked;
    public EConfig.Parts    mParts = EConfig.Parts.all_equip;

    public System.Action<UICell>                evtOnCellClick;
    public System.Action<UICell, UIItemRef>     evtOnCellDrop;

    private bool            mIsLocked;

    void Start() {
        if (sprLocked != null) {
            sprLocked.MakePixelPerfect();
            sprLocked.alpha = 0.5f;
        }
    }

    void Update() { }

    void OnDrop(GameObject goDrag) {
        UIItemRef           itRef = null;

        itRef = goDrag.GetComponent<UIItemRef>();
        // Dragged objects without a UIItemRef are ignored.
        if (null == itRef) return;

        if (evtOnCellDrop != null) evtOnCellDrop(this, itRef);

    }

    void OnClick() {
        if (evtOnCellClick != null) evtOnCellClick(this);
    }

    public bool IsLocked
    {
        get { return mIsLocked; }

        set
        {
            mIsLocked = value;

            // The setter expects sprLocked to be assigned.
            sprLocked.gameObject.SetActive(mIsLocked);
        }
    }

    /// <summary>
    /// Cells sort by GameObject name with culture-aware string.Compare, so names set slot order;
    /// for example "Cell10" sorts before "Cell2".
    /// </summary>
    public static int sortCell(UICell one, UICell two) {
        return string.Compare(one.name, two.name);
    }
}
