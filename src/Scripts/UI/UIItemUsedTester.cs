/*
 * Shows a popup for a selected item and enables one action button that fits the item. Awake
 * publishes the instance in a static field. Both open methods go through open, which hides the
 * popup when given null. Otherwise open shows the popup, hides every button and stores the
 * selection, and the caller then turns on its button.
 */
using UnityEngine;

/// <summary>
/// 使用单个配置物品的控件。
/// </summary>
public class UIItemUsedTester : MonoBehaviour {
	
	public GameObject  goPopsRoot;
	public UIButton    btnArmed;
    public UIButton    btnUnarmed;
    public UIButton    btnUse;
	
	UIItemRef mSelBagRef = null;
	
	public static UIItemUsedTester sInstance = null;
	
	// Use this for initialization
	void Awake () {
		// Set in Awake, so other scripts can reach the dialog through sInstance once every Awake
		// has run.
		sInstance = this;
	}

    void Start ()
    {
        hideButtons ();
        goPopsRoot.SetActive (false);
    }

    void Update ()
    {
	    
    }

	public void openPopDialog(UIItemRef uiRef)
	{
		bool isOpen = open (uiRef);
		if( !isOpen )
		{
			return;
        }

        // Equipment configs get the armed button, and any other config gets the use button; this
        // reads the selection that open just stored.
        if( mSelBagRef.itRef.ItCf is EquipmentConfig )
        {
            btnArmed.gameObject.SetActive (true);
        }
        else
        {
            btnUse.gameObject.SetActive (true);
        }
	}

    public void openUnarmedDialog(UIItemRef uiRef)
    {
        bool isOpen = open (uiRef);
        if( !isOpen )
        {
            return;
        }

        //如果物品不为空就开启功能
        if( null != uiRef )
        {
            btnUnarmed.gameObject.SetActive (true);
        }
    }

    bool open (UIItemRef uiRef)
    {
        if( null == uiRef )
        {
            goPopsRoot.SetActive (false);
            hideButtons ();
            return false;
        }
            
        goPopsRoot.SetActive (true);
        // All buttons are cleared on each open, so only the one the caller enables stays visible.
        hideButtons ();
        mSelBagRef = uiRef;

        return true;
    }

    private void hideButtons()
    {
        btnArmed.gameObject.SetActive (false);
        btnUnarmed.gameObject.SetActive (false);
        btnUse.gameObject.SetActive (false);
    }
}
