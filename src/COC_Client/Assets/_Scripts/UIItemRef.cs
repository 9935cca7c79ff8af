/*
 * Item icon for bag, selection or requirement grids. It shows an item's quality frame, icon, stack
 * count, level, name and status flags, and it can be dragged. A press disables its collider and
 * clears the item's new flag. The first OnDrag moves it under the drag parent and raises widget
 * depths by MaxSprites. Later drags move it by the pointer delta scaled to UIRoot units. On
 * release with useScale on, Update sees the Drop status and calls refresh, which reparents the
 * icon, restores depths and snaps it to its cell. Drops onto another icon go to evtOnBagRefDrop;
 * clicks go to evtOnBagRefClick, or else open UIItemDialogBox.
 */
using UnityEngine;
using System;
using ValvaTix;

public class UIItemRef : MonoBehaviour
{
    public enum ItemRefType
    {
        InBag,
        InSelect,
        InRequire
    }
    
    enum DragSK
    {
        None,
        Drag,
        Drop
    }
    /// <summary>
    /// Depth offset added while dragging and removed afterwards, so the dragged icon draws above
    /// its grid; a widget at depth 3 becomes 13 during the drag and 3 again after.
    /// </summary>
    const int MaxSprites = 10;
    /// <summary>
    /// Joined with the config quality to name the frame sprite, so quality 2 gives "V2-ITEM_2".
    /// </summary>
    public const string PreItemStr = "V2-ITEM_";

    public ItemRefType type;
    public bool useDrag = true;
    /// <summary>
    /// Start overwrites it with this object, so the icon itself is what moves.
    /// </summary>
    public GameObject dragRoot;

    public UISprite spriteQuality;
    public UISprite spriteIcon;
    public UISprite spriteLock;
    public UISprite sprEnhance;

    public UILabel  txtQty;
    public UILabel  txtLv;
    public UILabelEx  txtEquip;
    public UILabelEx txtName;
    public UILabelEx txtNew;
    public Transform    rootHammer;

    public bool          useScale = false;
    public Vector3       scaleTo = Vector3.one;
    public float         duration = 1f;
    public ValvaTix.Item itRef = null;
    public UICell cell = null;
    /// <summary>
    /// Uniform scale that refresh tweens to when useScale is on.
    /// </summary>
    public float      mTargetZoom = 1f;
    //----------------------------------------------------
    private GameObject mCachedParent;
    /// <summary>
    /// Parent used while dragging; OnDrag reads it on the first drag, so it must be set first.
    /// </summary>
    private GameObject mDragParent;
    private bool       mIsDragging = false;
    /// <summary>
    /// Becomes Drop on release when useScale is on; Update then calls refresh, which resets it to
    /// None.
    /// </summary>
    private DragSK     mStatus = DragSK.None;
    private UIRoot     mRoot;
    //----------------------------------------------------
    public Action<UIItemRef> evtOnBagRefClick = null;
    public Action<UIItemRef, UIItemRef> evtOnBagRefDrop = null;
    //外部需要的信息
    public int mPlace;//使用的位置，0身上，1，2，3背包，
    
    void Awake()
    {
        if (txtEquip != null)
            txtEquip.gameObject.SetActive(false);

        rootHammer.gameObject.SetActive(false);
    }

    //----------------------------------------------------
    protected void Start()
    {
        dragRoot = this.gameObject;
        // Cached for the pixelSizeAdjustment that OnDrag applies to drag deltas.
        mRoot = NGUITools.FindInParents<UIRoot>(dragRoot.gameObject);
    }
    //----------------------------------------------------
    public void Init(int place)
    {
        mPlace = place;
    }
    //----------------------------------------------------
    public void UpdateLockInfo()
    {
        if(spriteLock != null)
        {
            if(mPlace == (int)EFItemConfigure.COC_ITEM_MAX.PET 
                || mPlace == (int)EFItemConfigure.COC_ITEM_MAX.EPO)
            {
                spriteLock.gameObject.SetActive(true);
            }
            else
            {
                spriteLock.gameObject.SetActive(false);
            }
        }
    }
    //----------------------------------------------------
    public void SetEnhancement()
    {
        if (txtEquip != null)
        {
            // BODY and EPO places hide the equip label; every other place shows it.
            if (mPlace == (int)EFItemConfigure.COC_ITEM_MAX.BODY || mPlace == (int)EFItemConfigure.COC_ITEM_MAX.EPO)
            {
                txtEquip.gameObject.SetActive(false);
            }
            else
            {
                txtEquip.gameObject.SetActive(true);
            }
        }
    }

    //----------------------------------------------------
    protected void Update()
    {
        if (mStatus == DragSK.Drop )
        {
            refresh();
        }
    }
    //----------------------------------------------------
    private void OnDrag(Vector2 delta)
    {
        if (!useDrag)
            return;

        bool scaling = false;
        Vector3 localPos = Vector3.zero;

        // The scale tween starts only on the first drag event of a press, not on every move.
        if (useScale  && !mIsDragging)
        {
           scaling = true;
        }
        if (!mIsDragging)
        {
            mIsDragging = true;
            // Moves the icon under the drag layer and zeroes z so it lies in that layer's plane;
            // MarkParentAsChanged lets NGUI pick up the new parent.
            dragRoot.transform.parent = mDragParent.transform;

            mRoot = NGUITools.FindInParents<UIRoot>(dragRoot.gameObject);
            localPos = dragRoot.transform.localPosition;
            localPos.z = 0f;
            dragRoot.transform.localPosition = localPos;
            NGUITools.MarkParentAsChanged(dragRoot);
            // Lifts widget depths, because mIsDragging is now true.
            updateSprites();
        }
        else
        {
            // The delta is in screen pixels; multiplying by pixelSizeAdjustment converts it to
            // UIRoot units.
            dragRoot.transform.localPosition += (Vector3)(delta * mRoot.pixelSizeAdjustment);
        }

        if (scaling)
        {
            TweenScale.Begin(dragRoot, duration, scaleTo).method = UITweener.Method.EaseInOut;
        }

    }
    //----------------------------------------------------
    private void OnDrop(GameObject goDrag)
    {
        // This icon is the drop target and goDrag is the dragged object; drops from objects
        // without UIItemRef are ignored.
        UIItemRef itSource = null; 
        itSource  = goDrag.GetComponent<UIItemRef>();
        if( null == itSource)
        {
            return;
        }

        if (evtOnBagRefDrop != null)
        {
            evtOnBagRefDrop(this, itSource);
        }      
    }
    //----------------------------------------------------
    void UpdateNewIcon()
    {
        if (txtNew != null)
        {
            if (itRef.isNew)
            {
                txtNew.gameObject.SetActive(true);
            }
            else
            {
                txtNew.gameObject.SetActive(false);
            }
        }
    }

    //----------------------------------------------------
    void OnPress(bool isPressed)
    {
        // Any press clears the new flag, even when dragging is off.
        itRef.isNew = false;
        UpdateNewIcon();

        if (!useDrag)
            return;

        // Reset on press and release so the next OnDrag counts as the first and reparents the
        // icon.
        mIsDragging = false;

        if (null != GetComponent<Collider>())
        {
            // The collider is off while pressed so the icon under the pointer, not this one,
            // receives OnDrop.
            GetComponent<Collider>().enabled = !isPressed;
        }

        if (useScale && !isPressed)
        {
            mStatus = DragSK.Drop;
        }

    }
    //----------------------------------------------------
    void OnClick()
    {
        // A registered click callback takes priority; otherwise the shared dialog opens, if it
        // exists.
        if (evtOnBagRefClick != null)
        {
            evtOnBagRefClick(this);
        } else if(null != UIItemDialogBox.sInstance) {
            UIItemDialogBox.sInstance.OpenDialogWithItem(itRef);
        }
    }
    //----------------------------------------------------
    public void setHammer(bool isShow)
    {
        rootHammer.gameObject.SetActive(isShow);
    }
    //----------------------------------------------------
    public void setParent(GameObject p, bool immediately = false)
    {
        // Acts only when the parent changes; without immediately, the move waits for the next
        // refresh.
        if(mCachedParent != p)
        {
            mCachedParent = p;
            if(immediately)
            {
                dragRoot.transform.parent = mCachedParent.transform;
                NGUITools.MarkParentAsChanged(dragRoot);
                updateSprites();
            }
        }
    }
    //----------------------------------------------------
    public void setDragParent(GameObject p)
    {
        mDragParent = p;
    }
    //----------------------------------------------------
    public virtual void refresh(bool needNum = false)
    {
        ItemConfig   itConfig     = null;
        // Resetting the status before the null check clears a pending drop even when no item is
        // set.
        mStatus                   = DragSK.None;

        if (null == itRef)
            return;        

        // Reparents only when dragging is enabled and the icon is not already under mCachedParent,
        // which must have been set.
        if(  useDrag && (dragRoot.transform.parent != mCachedParent.transform))
        {
            dragRoot.transform.parent = mCachedParent.transform;
            NGUITools.MarkParentAsChanged(dragRoot);
        }
        updateSprites();

        if (this.useScale)
        {
            TweenScale.Begin(dragRoot, duration, new Vector3(mTargetZoom, mTargetZoom, 1f)).method = UITweener.Method.EaseInOut;
        }

        // Only bag icons with a cell snap back to that cell's position.
        if (type == ItemRefType.InBag && null != cell)
        {
            dragRoot.transform.localPosition = cell.transform.localPosition;
        }

        itConfig             = itRef.ItCf;
        spriteQuality.spriteName = PreItemStr + itConfig.quality;
        spriteIcon.spriteName    = itConfig.sprite;
        spriteIcon.MakePixelPerfect();

        if (txtQty != null)
        {
            // The count shows when the stack is above 1 or needNum is set; a stack of 1 with
            // needNum shows "x1".
            if( null != itRef && ( itRef.stack > 1 || needNum))
            {
                txtQty.transform.parent.gameObject.SetActive(true);
                txtQty.text = "x" + itRef.stack.ToString();
            }
            else
            {
                txtQty.transform.parent.gameObject.SetActive(false);
            }
        }
        // Level 0 hides the label, while level 3 shows "LV3".
        if (itRef.level > 0)
        {
            txtLv.transform.parent.gameObject.SetActive(true);
            txtLv.text = "LV" + itRef.level;
        }
        else
        {
            txtLv.transform.parent.gameObject.SetActive(false);
        }

        if (txtName != null)
        {
            // The sprite name also serves as the localization key for the item name.
            txtName.text = COCLocalization.L.GetString(itRef.ItCf.sprite);
        }

        if (sprEnhance != null)
        {
            sprEnhance.gameObject.SetActive(false);
            if (EFUtility.CheckInEnhancement(itRef))
            {
                sprEnhance.gameObject.SetActive(true);
            }
        }

        UpdateNewIcon();
        UpdateLockInfo();
    }
    //----------------------------------------------------
    private void updateSprites()
    {
        UIWidget[] ws = dragRoot.GetComponentsInChildren<UIWidget>();
        for (int i = 0; i < ws.Length; ++i)
        {
            UIWidget w = ws[i];

            // The depth direction follows mIsDragging at call time: raised while dragging, lowered
            // otherwise.
            if (mIsDragging)
            {
                if (w.depth < MaxSprites)
                {
                    w.depth += MaxSprites;
                }
            }
            else
            {
                if( w.depth >= MaxSprites )
                {
                    w.depth -= MaxSprites;
                }
            }
        }
    }
}
