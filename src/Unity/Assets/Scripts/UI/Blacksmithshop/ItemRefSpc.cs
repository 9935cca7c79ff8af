/*
 * Shows one consumable as a slot with its stock count and an experience label, and spends it on
 * tap or repeatedly while held. Init binds the slot to an item code and the UIHerosAndBags panel,
 * reading counts from XCItemDataManager; UpdateLeftNumbers re-reads the count after outside
 * changes. OnPress starts a 0.2 second timer, and Update uses one item each time it runs out until
 * stock is gone; a release also calls UseItem once.
 */
using UnityEngine;


public class ItemRefSpc : MonoBehaviour
{
    public UIItemRef		mItemRef;
    public UISprite			sprBack;
    public UILabel              lblExp;
    
    private string			mItemCode;
    private UIHerosAndBags	ptrHerosAndBags;
    /// <summary>
    /// Last stock count read from XCItemDataManager, shown as the slot's stack and returned by
    /// Init.
    /// </summary>
    private WorseInt		mLeftNum;
    
    bool isPress = false;
    /// <summary>
    /// Seconds left until the next repeated use while held.
    /// </summary>
    float time = 0;
    
    /// <returns>剩余量</returns>
    public int Init(string itemCode, UIHerosAndBags herosAndBags)
    {
        isPress = false;

        mItemCode			= itemCode;
        ptrHerosAndBags		= herosAndBags;
        mLeftNum			= XCItemDataManager.Instance.GetItemCount(mItemCode);

        mItemRef.useDrag	= false;
        // A fresh display-only Item with level 0 is built here, so the slot does not hold the
        // bag's own item object.
        mItemRef.itRef		= new ValvaTix.Item();
        mItemRef.itRef.item_code = itemCode;
        mItemRef.itRef.level = 0;
        mItemRef.itRef.stack = mLeftNum;
        mItemRef.refresh(true);

        UpdateButtonStatus();

        ItemConfig itemConfig = XCItemDataManager.Instance.getItemConfigByCode(mItemCode);
        if(itemConfig is ConsumableConfig)
        {
            // Only ConsumableConfig items set the label, using the value of their first effect.
            lblExp.text = string.Format(COCLocalization.L.OM_HeroExp, (itemConfig as ConsumableConfig).effects[0].val);
        }

        return mLeftNum;
    }

    void UpdateButtonStatus()
    {
        mItemRef.itRef.stack = mLeftNum;
        mItemRef.refresh(true);
        // A zero count grays the background; any other count clears the gray.
        if (mLeftNum == 0) sprBack.grayScale = 1.0f;
        else sprBack.grayScale = 0.0f;
    }

    public void UpdateLeftNumbers()
    {
        mLeftNum = XCItemDataManager.Instance.GetItemCount(mItemCode);
        UpdateButtonStatus();
    }

    void OnDisable()
    {
        isPress = false;
    }

    void Update()
    {
        // The time > 0 test stops repeats once a failed use has cleared isPress.
        if (isPress && time > 0)
        {
            time -= Time.deltaTime;
            if (time < 0)
            {
                // Each successful use restarts the 0.2 second wait, so a held press uses about
                // five items per second; the first failure ends the hold.
                if (UseItem())
                    time = 0.2f;
                else
                    isPress = false;
            }
        }
    }

    void OnPress(bool press)
    {
        // A press with zero stock falls to the else branch, where UseItem finds nothing and
        // returns false.
        if (press && XCItemDataManager.Instance.GetItemCount(mItemCode) > 0)
        {
            isPress = true;
            time = 0.2f;
        }
        else
        {
            // A tap released before 0.2 seconds uses exactly one item here; a long hold gets one
            // more use on release.
            UseItem();
            isPress = false;
        }
    }

    //发送使用英雄经验药水请求
    bool UseItem()
    {
        // The count is re-read on every call, so repeats stop as soon as stock runs out.
        mLeftNum = XCItemDataManager.Instance.GetItemCount(mItemCode);
        if (mLeftNum > 0)
        {
            // Prefers the bag's existing entry and marks it selected; otherwise wraps the data
            // item in a new UIItemRef.
            var uiConsumeItem = ptrHerosAndBags.getConsumeItemInBag(mItemCode);
            if (uiConsumeItem == null)
            {
                uiConsumeItem = new UIItemRef();
                uiConsumeItem.itRef = XCItemDataManager.Instance.GetItemByCode(mItemCode);
            }
            else
            {
                ptrHerosAndBags.mSelectedItem = uiConsumeItem;
            }

            // Returns true once the request is sent, not once it succeeds.
            ProcessingMask.Show();
            ptrHerosAndBags.onConsumeUsed(uiConsumeItem);
            return true;
        }
        return false;
    }
}
