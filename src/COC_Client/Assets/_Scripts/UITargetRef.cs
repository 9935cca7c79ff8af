/*
 * Displays an item icon and its localized name for an item code at level 0. When no item can be
 * built for that code, it hides itself and shows a not-found tip. removeRequiredConfig hides it
 * and clears IsValid, and DataMgr fetches the item manager singleton on first use.
 */
using UnityEngine;
using System;

using ValvaTix;
public class UITargetRef : MonoBehaviour
{
    public UIItemRef uiRef;
    public UILabel txtName;

    private XCItemDataManager mDataMgr = null;
    private bool mIsValid = false;

    //----------------------------------------
    public void removeRequiredConfig()
    {
        mIsValid = false;
        gameObject.SetActive(mIsValid);
    }
    public void setTargetConfig(string item_code)
    {
        String err;
        mIsValid = true;
        gameObject.SetActive(mIsValid);

        uiRef.itRef = DataMgr.newDefaultItem(item_code, 0);


        if (null == uiRef.itRef)
        {
            gameObject.SetActive(false);
            err = String.Format(COCLocalization.L.ITEM_NotFind, item_code);
            EFGlobal.instance.popupTips.PushTip(err);
            return;
        }
        // Only reached when the item was built, since refreshUI reads that item's config for the
        // name.
        refreshUI();
    }
    //----------------------------------------
    public void refreshUI()
    {
        uiRef.refresh();
        if (null != uiRef && null != txtName)
        {
            txtName.text = COCLocalization.L.GetString(uiRef.itRef.ItCf.sprite);
        }
    }
    //----------------------------------------

    private XCItemDataManager DataMgr
    {
        get
        {
            if (null == mDataMgr)
            {
                mDataMgr = XCItemDataManager.Instance;
            }
            return mDataMgr;
        }
    }
    //----------------------------------------
    public bool IsValid
    {
        get
        {
            return mIsValid;
        }
    }
}
