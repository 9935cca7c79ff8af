/*
 * Shows the material produced by decomposition with a count, showing ??? when the count is zero or
 * less. setVisible(true) resets the count to zero, so setNumber must follow it.
 */
using UnityEngine;

public class UIBrokenRef : MonoBehaviour {
    public UIItemRef            uiRef;
    public UILabel              txtNum;

    int                         brokenNum;

    bool                    mIsVisible = false;

    public bool IsVisible
    {
        get { return mIsVisible; }
    }

    public void setNumber(int number) {
        brokenNum = number;
    }

    public void addBrokenChip(string itemCode) {
        // Only chips whose code matches the shown item are counted.
        if (uiRef.itRef.item_code != itemCode) return;
        brokenNum ++;
    }

    public void setVisible(bool visible) {
        mIsVisible = visible;
        gameObject.SetActive(visible);
        if (mIsVisible) brokenNum = 0;
    }

    public void refresh() {
        uiRef.refresh();
        if (brokenNum <= 0) {
            txtNum.text = "???";
        } else {
            txtNum.text = "" + brokenNum;
        }
    }
}
