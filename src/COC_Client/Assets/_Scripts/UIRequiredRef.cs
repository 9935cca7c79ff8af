/*
 * Shows one required item with its icon, its localized name, and a required/owned count coloured
 * green or red. setRequiredConfig must run before refreshUI or HasEnough, because both read
 * requiredCf and the owned count that it computes. It builds a default item for the icon, then
 * collects owned items with the same code and level and gets how many are left through the shared
 * item data manager.
 */
using UnityEngine;
using System.Collections.Generic;
using ValvaTix;

public class UIRequiredRef : MonoBehaviour
{
    //-------------------------------------
    public class RequiredDefs
    {
        public RequiredConfig                   requiredCf;
        public List<Item>                       leftRefs;
        public int                              leftNum;
        public ItemConfig                       itCf;        
    }
    [HideInInspector]
    public RequiredDefs requiredDefs;
    public UIItemRef     uiRef;
    public UILabel       txtName;
    public UILabel       txtRequireds;
    //----------------------------------------    
    [HideInInspector]
    public RequiredConfig requiredCf = null;
    [HideInInspector]
    public List<Item> leftRefs = null;
    //----------------------------------------
    private int leftNum;
    //----------------------------------------
    public void removeRequiredConfig()
    {
        mIsValid = false;
        gameObject.SetActive(mIsValid);
    }
    //----------------------------------------
    public bool HasEnough
    {
        get
        {
            // A required number of zero never counts as enough, whatever is owned.
            if (leftNum >= requiredCf.number && requiredCf.number != 0)
            {
                return true;
            }
            return false;
        }
    }
    //----------------------------------------
    public void setRequiredConfig(string selfGuid, RequiredConfig rCf)
    {
        string err = null;

        mIsValid = true;
        gameObject.SetActive(mIsValid);
        requiredCf = rCf;
        //----------------------------------------

       uiRef.itRef = DataMgr.newDefaultItem(rCf.item_code, (int)rCf.level);

        
        // When no item can be built for the code and level, the row is hidden and a localized
        // not-found tip is shown. The owned-item list and count are then left as they were.
        if (null == uiRef.itRef)
        {
            gameObject.SetActive(false);
            err = string.Format(COCLocalization.L.ITEM_NotFind, rCf.item_code);
            EFGlobal.instance.popupTips.PushTip(err);
            return;
        }      
        leftRefs            = DataMgr.getSameItemsByCode(selfGuid, rCf.item_code, 0, (int)rCf.level);
        leftNum             = DataMgr.getLeftNumber(leftRefs);
    }
    //----------------------------------------
    public void refreshUI()
    {     
        uiRef.refresh();
        if (null != uiRef && null != txtName)
        {
            txtName.text = COCLocalization.L.GetString(uiRef.itRef.ItCf.sprite);
        }

        // The colour checks that something is owned, not that the requirement is nonzero as
        // HasEnough does. Needing 3 with 5 owned shows a green 3/5.
        if (leftNum >= requiredCf.number && leftNum != 0)
        {
            txtRequireds.color = Color.green;
        }
        else
        {
            txtRequireds.color = Color.red;
        }
        txtRequireds.text = requiredCf.number.ToString() + "/" + leftNum;

        
    }
    //----------------------------------------
    private XCItemDataManager               mDataMgr = null;
    private bool                            mIsValid = false;
    //----------------------------------------
    private XCItemDataManager               DataMgr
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
