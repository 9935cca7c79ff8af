/*
 * Shows one shared item dialog in several modes: plain view, arm, unarm, use, single smithy
 * operation, smithy integration, item received and item view. Each mode fills the three item slots
 * and chooses which action buttons are visible. Each Open method stores the caller's callbacks in
 * private fields. The matching click handler closes the dialog, invokes that callback and clears
 * it, so a callback fires at most once per opening. The close buttons clear every stored callback
 * through clearDelegetes. Start hides the root and wires the buttons, so an Open call made before
 * Start runs would be hidden by it.
 */
using UnityEngine;
using System;
using ValvaTix;

public class UIItemDialogBox : MonoBehaviour
{
    /// <summary>
    /// The active state of this object is the dialog's visibility; Update, openDialog and
    /// CloseDialog all read or set it.
    /// </summary>
    public GameObject     goUIRoot;
    public UICenterGrid   itemsGrid;
    /// <summary>
    /// Holds the currently armed item; only OpenDialogArmed fills it, and only when an armed item
    /// exists.
    /// </summary>
    public ItemCfgs       armedItRef;
    /// <summary>
    /// Holds the item being acted on; the get-item and view-item modes disable it and use getItRef
    /// instead.
    /// </summary>
    public ItemCfgs       willItRef;
    public ItemCfgs       getItRef;
    public UILabelEx      txtConfirm;
    public UICenterGrid   btnGrids;
    public UICenterGrid   btnGetGrids;

    public UIEventListener    btnClosed;
    public UIEventListener    btnConfirm;
    public UIEventListener    btnDestroy;
    public UIEventListener    btnEnhance;
    public UIEventListener    btnGetClosed;
    public UIEventListener    btnViewBag;
    public UIEventListener    btnIntegTo;
    public UIEventListener    btnIntegFrom;

    public UILabelEx          txtIntegTo;
    public UILabelEx          txtIntegFrom;

    /// <summary>
    /// Callbacks stored by the Open methods; a handler clears each one after invoking it, and a
    /// close button clears all of them.
    /// </summary>
    private Action            mConfirmCall;
    private Action            mCancelCall;
    private Action            mDestroyCall;
    private Action            mEnhanceCall;
    private Action<UIItemRef> mIntegToCall;
    private Action<UIItemRef> mIntegFromCall;
    private Action<UIItemRef> mOperationCall;
    /// <summary>
    /// Icon handed back to the smithy callbacks; both openDialogSmithyOperation overloads set it,
    /// and confirm or a close button clears it.
    /// </summary>
    private UIItemRef         argUiRef;

    /// <summary>
    /// Awake sets it and OnDestroy nulls it, so callers must null-check it first, as
    /// UIItemRef.OnClick does.
    /// </summary>
    public static UIItemDialogBox sInstance = null;

    void Awake()
    {
        sInstance = this;
    }

    void Start()
    {
        CloseDialog();
        attachButtonEvents();
    }

    void OnDestroy()
    {
        detachButtonEvents();
        sInstance = null;
    }

    void Update()
    {
        // Polled every frame while the dialog is visible; it closes once the active scene is
        // "Login". Stored callbacks stay, because CloseDialog does not clear them.
        if (goUIRoot.activeSelf)
        {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Login")
            {
                CloseDialog();
            }
        }
    }

    //----------------------------------------------------
    public void OpenDialogWithItem(Item it)
    {
        // Passes no destroy callback, so the destroy button stays hidden.
        OpenDialogWithItem(it, null);
    }

    //----------------------------------------------------
    public void OpenDialogWithItem(Item it, Action destroyCall)
    {
        openDialog();
        armedItRef.disable();
        getItRef.disable();
        // Without the heroes-and-bags panel there is no armed item to compare against, so the item
        // is shown alone.
        if (null == UIHerosAndBags.sInstance)
        {
            willItRef.refreshUI(it);
        }
        else
        {
            Item iArmed = UIHerosAndBags.sInstance.getArmedUIItem(it);
            willItRef.refreshUI(it, iArmed);
        }

        itemsGrid.Reposition();
        txtConfirm.text = COCLocalization.L.PM_OK;

        // Drops any confirm callback left from an earlier opening, so confirm invokes nothing in
        // this mode.
        mConfirmCall = null;
        mDestroyCall = destroyCall;
        if(null != mDestroyCall)
        {
            btnDestroy.gameObject.SetActive(true);
        }
        else
        {
            btnDestroy.gameObject.SetActive(false);
        }
        btnEnhance.gameObject.SetActive(false);
        btnIntegTo.gameObject.SetActive(false);
        btnIntegFrom.gameObject.SetActive(false);

        btnGrids.Reposition();
    }
    
    public void OpenDialogArmed(ValvaTix.Item it, ValvaTix.Item armedIt, Action confirmCall, Action destroyCall)
    {
        openDialog();
        if (armedIt != null)
        {
            armedItRef.refreshUI(armedIt);
        }
        else
        {
            armedItRef.disable();
        }
        // Shows the new item against the armed one, which may be null.
        willItRef.refreshUI(it, armedIt, true);
        getItRef.disable();

        itemsGrid.Reposition();
        txtConfirm.text = COCLocalization.L.ITEM_Arm;

        mConfirmCall = confirmCall;
        mDestroyCall = destroyCall;

        // Items whose place is PET or EPO get no destroy button, although destroyCall is still
        // stored.
        if (it.place == (int)EFItemConfigure.COC_ITEM_MAX.PET ||
            it.place == (int)EFItemConfigure.COC_ITEM_MAX.EPO)
        {
            btnDestroy.gameObject.SetActive(false);
        }
        else
        {
            btnDestroy.gameObject.SetActive(true);
        }
        btnEnhance.gameObject.SetActive(false);
        btnIntegTo.gameObject.SetActive(false);
        btnIntegFrom.gameObject.SetActive(false);

        btnConfirm.gameObject.SetActive(true);

        btnGrids.Reposition();
    }
    //----------------------------------------------------
    public void OpenDialogUnArmed(ValvaTix.Item it, Action confirmCall, Action enhanceCall)
    {
        openDialog();
        getItRef.disable();
        armedItRef.disable();

        willItRef.refreshUI(it);
        itemsGrid.Reposition();

        txtConfirm.text = COCLocalization.L.ITEM_UnArm;

        mConfirmCall = confirmCall;
        mEnhanceCall = enhanceCall;

        btnDestroy.gameObject.SetActive(false);
        // Skill configs hide the enhance button; every other config shows it.
        if (it.ItCf is SkillConfig)
        {
            btnEnhance.gameObject.SetActive(false);
        }
        else
        {
            btnEnhance.gameObject.SetActive(true);
        }
        btnIntegTo.gameObject.SetActive(false);
        btnIntegFrom.gameObject.SetActive(false);

        btnConfirm.gameObject.SetActive(true);

        btnGrids.Reposition();
    }

    public void OpenDialogUsed(ValvaTix.Item it, Action confirmCall, Action destroyCall)
    {
        openDialog();
        getItRef.disable();
        armedItRef.disable();

        willItRef.refreshUI(it);
        itemsGrid.Reposition();

        txtConfirm.text = COCLocalization.L.ITEM_Use;

        mConfirmCall = confirmCall;
        mDestroyCall = destroyCall;

        btnDestroy.gameObject.SetActive(true);
        btnEnhance.gameObject.SetActive(false);
        btnIntegTo.gameObject.SetActive(false);
        btnIntegFrom.gameObject.SetActive(false);

        btnConfirm.gameObject.SetActive(true);

        btnGrids.Reposition();
    }

    public void openDialogSmithyOperation(UIItemRef uiRef, Action<UIItemRef> confirmCall, string txt)
    {
        // Stored before the dialog opens so that onConfirmClick can pass this icon back to
        // confirmCall.
        argUiRef = uiRef;
        openDialog();
        getItRef.disable();
        armedItRef.disable();

        willItRef.refreshUI(argUiRef.itRef);
        itemsGrid.Reposition();

        txtConfirm.text = txt;

        // Only mOperationCall stays set, so confirm calls confirmCall(uiRef) and nothing else.
        mConfirmCall = null;
        mOperationCall = confirmCall;

        btnDestroy.gameObject.SetActive(false);
        btnEnhance.gameObject.SetActive(false);
        btnIntegTo.gameObject.SetActive(false);
        btnIntegFrom.gameObject.SetActive(false);

        btnConfirm.gameObject.SetActive(true);

        btnGrids.Reposition();
    }

    /// <summary>
    /// The parameters named btnIntegTo and btnIntegFrom are callbacks that shadow the button
    /// fields, which is why the fields below are reached through this.
    /// </summary>
    public void openDialogSmithyOperation(UIItemRef uiRef,
        Action<UIItemRef> btnIntegTo, string integTo,
        Action<UIItemRef> btnIntegFrom, String integFrom)
    {
        argUiRef = uiRef;
        openDialog();
        getItRef.disable();
        armedItRef.disable();

        willItRef.refreshUI(argUiRef.itRef);
        itemsGrid.Reposition();

        this.mConfirmCall = null;
        // CompoundsConfig items hide the "to" button; the "from" button shows for every item.
        if (uiRef.itRef.ItCf is CompoundsConfig)
        {
            this.btnIntegTo.gameObject.SetActive(false);
        }
        else
        {
            this.btnIntegTo.gameObject.SetActive(true);
        }
        this.btnIntegFrom.gameObject.SetActive(true);

        this.txtIntegTo.text = integTo;
        this.txtIntegFrom.text = integFrom;

        this.mIntegToCall = btnIntegTo;
        this.mIntegFromCall = btnIntegFrom;

        btnDestroy.gameObject.SetActive(false);
        btnEnhance.gameObject.SetActive(false);
        // Confirm is hidden because only the two integration buttons act in this mode.
        btnConfirm.gameObject.SetActive(false);

        btnGrids.Reposition();
    }

    public void openDialogGetItem(ValvaTix.Item item)
    {
        openDialog();
        armedItRef.disable();
        willItRef.disable();
        // Received-item mode uses getItRef and btnGetGrids, and shows the view-bag shortcut.
        getItRef.refreshUI(item,null,false,true);
        btnDestroy.gameObject.SetActive(false);
        btnEnhance.gameObject.SetActive(false);
        btnViewBag.gameObject.SetActive(true);

        btnIntegTo.gameObject.SetActive(false);
        btnIntegFrom.gameObject.SetActive(false);

        btnGetGrids.Reposition();
    }
    //----------------------------------------------------
    public void openDialogViewItem(ValvaTix.Item item)
    {
        openDialog();
        armedItRef.disable();
        willItRef.disable();
        getItRef.refreshUI(item);

        btnDestroy.gameObject.SetActive(false);
        btnEnhance.gameObject.SetActive(false);
        // Same layout as the get-item mode, but without the view-bag shortcut.
        btnViewBag.gameObject.SetActive(false);

        btnIntegTo.gameObject.SetActive(false);
        btnIntegFrom.gameObject.SetActive(false);

        btnGetGrids.Reposition();
    }
    //----------------------------------------------------
    public void CloseDialog()
    {
        // Only hides the root; stored callbacks survive, so the click handlers clear their own
        // callbacks.
        goUIRoot.SetActive(false);
    }

    private void openDialog()
    {
        goUIRoot.SetActive(true);
    }

    private void attachButtonEvents()
    {
        // Both close buttons share onClosedClick, so either one clears every stored callback.
        btnClosed.onClick = onClosedClick;
        btnConfirm.onClick = onConfirmClick;
        btnDestroy.onClick = onDestroyClick;
        btnEnhance.onClick = onEnhanceClick;
        btnGetClosed.onClick = onClosedClick;
        btnViewBag.onClick = onViewBag;

        btnIntegTo.onClick = onIntegToClick;
        btnIntegFrom.onClick = onIntegFromClick;
    }

    //----------------------------------------------------
    private void detachButtonEvents()
    {
        btnClosed.onClick = null;
        btnConfirm.onClick = null;
        btnDestroy.onClick = null;
        btnEnhance.onClick = null;
        btnViewBag.onClick = null;

        btnIntegTo.onClick = null;
        btnIntegFrom.onClick = null;
    }
    //----------------------------------------------------
    private void onViewBag(GameObject go)
    {

        // Closes the dialog and clears its callbacks, closes the fortune panel, then opens the
        // hero UI on the given hero.
        getItRef.disable();
        onClosedClick(go);
        UIFortune.instance.OnCloseClick();
        HeroUI.Init(EFObjectID.HID_Centurion);
    }
    //----------------------------------------------------
    private void onClosedClick()
    {
        CloseDialog();
        clearDelegetes();
    }
    //----------------------------------------------------
    private void onClosedClick(GameObject go)
    {
        CloseDialog();
        clearDelegetes();
    }
    //----------------------------------------------------
    private void onConfirmClick(GameObject go)
    {
        // Closing before the callback lets the callback reopen the dialog in another mode without
        // being hidden straight afterwards.
        CloseDialog();

        if (null != mConfirmCall)
        {
            mConfirmCall();
            mConfirmCall = null;
        }

        // Runs after the plain confirm callback; the smithy mode clears mConfirmCall, so only one
        // of the two fires.
        if (null != mOperationCall)
        {
            mOperationCall(argUiRef);
            argUiRef = null;
            mOperationCall = null;
        }
    }
    //----------------------------------------------------
    private void onDestroyClick(GameObject go)
    {
        CloseDialog();

        if (null != mDestroyCall)
        {
            mDestroyCall();
            mDestroyCall = null;
        }
    }

    private void onEnhanceClick(GameObject go)
    {
        CloseDialog();

        if (null != mEnhanceCall)
        {
            mEnhanceCall();
            mEnhanceCall = null;
        }
    }

    //----------------------------------------------------
    private void onCancelClick(GameObject go)
    {
        CloseDialog();

        if (null != mCancelCall)
        {
            mCancelCall();
            mCancelCall = null;
        }
    }
    
    private void onIntegToClick(GameObject go)
    {
        CloseDialog();
        if (null != mIntegToCall)
        {
            // Passes the icon stored at open time; this handler does not clear argUiRef, and only
            // confirm or a close button does.
            mIntegToCall(argUiRef);
            mIntegToCall = null;
        }
    }

    private void onIntegFromClick(GameObject go)
    {
        CloseDialog();
        if (null != mIntegFromCall)
        {
            mIntegFromCall(argUiRef);
            mIntegFromCall = null;
        }
    }

    //----------------------------------------------------
    private void clearDelegetes()
    {
        // Resets every callback and the stored icon, so a later Open in another mode cannot fire
        // leftovers from this one.
        argUiRef = null;
        mConfirmCall = null;
        mDestroyCall = null;
        mOperationCall = null;
        mCancelCall = null;
        mEnhanceCall = null;
        mIntegToCall = null;
        mIntegFromCall = null;
    }
}
