/*
 * Test screen that lists every item config as a clickable cell and adds items to the bag through
 * UIHerosAndBags. It saves the bag through ItemDataTester and sends inventory messages through
 * WorseAgent. Start loads the stored profile and queues all configs. Update then runs a small
 * state machine that builds one cell per frame and repositions the grid once the queue is empty. A
 * login reply handled in snsReceived supplies the uid that onGetItems needs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 生产物品的测试界面。
/// </summary>
public class UIItemFactoryTest : MonoBehaviour {

	public UIConfigCellRef prefabCfCellRef;
    public GameObject      rootConfigGrids;
	public GameObject      rootTestItem;
	public UISprite        sprSelectBox;

	public bool isAddHero = false;
	
	int mCurSelectedHero = 0;
	public UIPopupList popupList;
    public UILabel txtLbl;
	public UIEventListener btnEnhancement;

	enum F_SK
	{
		Idle,
		Creating,
		Ready,
	}

	/// <summary>
	/// Moves one way only, Idle then Creating then Ready. Idle only fetches the bag reference.
	/// </summary>
	F_SK mStatus = F_SK.Idle;
	
	/// <summary>
	/// Queue of configs still waiting for a cell; Update takes entries off the front.
	/// </summary>
	List<ItemConfig> mItems = null;
	
	BagItemData mBagItemData = null;
	
	UIConfigCellRef mSelectedRef = null;

	// Use this for initialization
	void Awake () {
        XCSingletonManager.Init();
	}

	void Start () {
        txtLbl.transform.parent.gameObject.SetActive(true);
        txtLbl.text = "demoplayer";

        // Runs before the first Update. After it the static bag is non-null, either loaded from
        // storage or freshly saved, so initData gets a real bag.
        ItemDataTester.checkProfile();
		loadAllConfigs ();
		updateSelectedUI ();
		mStatus = F_SK.Idle;

        btnEnhancement.onClick = onEnterEnhancement;

        // Routes incoming WorseAgent messages to snsReceived.
        WorseAgent.AddListener(this, snsReceived, false);

        // Defaults the drop code to the first popup entry, so the popup needs at least one item.
        item_code = popupList.items[0];
        popupList.onSelectionChange = onPopupList;

        CWorseFloat fVal = 10.0f;
        int iVal = 12;

        iVal = iVal + (int)(float)fVal;
	}

    void OnDestroy()
    {
        // Removes the listener only while the agent still exists.
        if (WorseAgent.IsCreated)
        {
            WorseAgent.RemoveListener(this);            
        }
    }
	
	// Update is called once per frame
	void Update ()
	{
		switch (mStatus)
		{
		case F_SK.Idle:
			initData();
			mStatus = F_SK.Creating;
			break;

		case F_SK.Creating:
			// Builds one cell per frame. For 40 configs, cells appear over 40 frames and the grid
			// is repositioned on the 41st.
			if( mItems.Count > 0 )
			{
				createConfigCellRef (mItems[0]);
				mItems.RemoveAt (0);
			}
			else
			{
				UIGrid grid = rootConfigGrids.GetComponent<UIGrid>();
				grid.Reposition();
				mStatus = F_SK.Ready;
			}
			break;

		case F_SK.Ready:
			break;
		}

		// Inspector toggle that adds one empty hero to the bag. The Idle case in the first Update
		// has already set mBagItemData.
		if (isAddHero)
		{
			isAddHero = false;
			HeroData heroData = null;
			heroData = new HeroData ();
			mBagItemData.heros.Add (heroData);
			Debug.Log ("Hero number = " + mBagItemData.heros.Count);
		}
	}
	
	void loadAllConfigs()
	{
		List<ConsumableConfig> lstConsumCf   = null;
		List<EquipmentConfig> lstEquipCf     = null;
		List<DecompositionConfig> lstDecompCf = null;
		List<CompoundsConfig> lstCompoundsCfg = null;
		
		lstConsumCf = ItemAssets.Instance.cnf_item_consumables;
		lstEquipCf = ItemAssets.Instance.cnf_item_equipments;
		lstDecompCf = ItemAssets.Instance.cnf_item_decompositions;
		lstCompoundsCfg = ItemAssets.Instance.cnf_item_compounds;
		
		// Cells are queued in this order: consumables, equipment, decompositions, then compounds.
		mItems = new List<ItemConfig> ();
		
		foreach (ConsumableConfig itemCfg in lstConsumCf)
		{
			mItems.Add (itemCfg);
		}
		
		foreach (EquipmentConfig itemCfg in lstEquipCf)
		{
			mItems.Add (itemCfg);
		}
		
		foreach (DecompositionConfig itemCfg in lstDecompCf)
		{
			mItems.Add (itemCfg);
		}
		
		foreach (CompoundsConfig itemCfg in lstCompoundsCfg)
		{
			mItems.Add (itemCfg);
		}
	}
	
	void initData ()
	{
		mBagItemData = ItemDataTester.debugBagItemData ();
	}
	
	void createConfigCellRef (ItemConfig itCf)
	{
		UIConfigCellRef cfCellRef = null;
		// The new cell is parented under the grid root and wired to the click handlers. Its local
		// position and scale are reset after refreshUI.
		cfCellRef = GameObject.Instantiate (prefabCfCellRef) as UIConfigCellRef;
		cfCellRef.transform.parent = rootConfigGrids.transform;
		cfCellRef.itemCf = itCf;
		cfCellRef.evtOnCellClick = onCellClick;
		cfCellRef.evtOnDoubleClick = onCellDoubleClick;
		cfCellRef.refreshUI ();
		cfCellRef.transform.localPosition = Vector3.zero;
		cfCellRef.transform.localScale = Vector3.one;
	}

	void onCellClick (UIConfigCellRef cellRef)
	{
		// Clicking the selected cell again clears the selection.
		if (cellRef == mSelectedRef)
		{
			mSelectedRef = null;
		}
		else
		{
			mSelectedRef = cellRef;
			sprSelectBox.cachedTransform.localPosition = cellRef.transform.localPosition;
		}
		
		updateSelectedUI ();
	}

	void onCellDoubleClick (UIConfigCellRef cellRef)
	{
        // A double-click adds that cell's item straight to the bag, whatever is selected.
        UIHerosAndBags.sInstance.addItemToBag(cellRef.itemCf);
	}

	void updateSelectedUI ()
	{
		if (null == mSelectedRef)
		{
			sprSelectBox.gameObject.SetActive(false);
            return;
		}
		
		sprSelectBox.gameObject.SetActive(true);
		sprSelectBox.cachedTransform.localPosition = mSelectedRef.transform.localPosition;
	}

	void generateItem ()
	{
		if (null == mSelectedRef)
		{
			return;
		}

		UIHerosAndBags.sInstance.addItemToBag (mSelectedRef.itemCf);

		//如果是消耗品，则物品可以一直生产下去，直到背包已满
		if (mSelectedRef.itemCf is ConsumableConfig)
		{
        }
        else
        {
			mSelectedRef = null;
		}

		updateSelectedUI ();
	}

	void useItem(UIItemRef uiRef)
	{
		if (null == uiRef)
		{
			return;
		}

		// Lowers the stack by one; the last unit removes the item from the bag.
		if (uiRef.itRef.stack > 1)
		{
			--uiRef.itRef.stack;
		}
		else
		{
			mBagItemData.removeItem (uiRef.itRef);
		}
	}

	void clear ()
	{
		if (null != mBagItemData)
		{
			// The bag is saved even when there is none, and saveData then creates an empty one.
			mBagItemData.Clear ();
		}

		save ();
	}
	
	void onBagClear()
    {
        BagItemData bagItDt = ItemDataTester.debugBagItemData ();
        // Clears the shared bag, reloads the bag view with 0, then persists the now empty bag.
        bagItDt.Clear();

        UIHerosAndBags.sInstance.reload(0);

        onBagSave ();
    }
	
	void onBagSave()
	{
		Debug.Log("=============onBagSave=============");
		ItemDataTester.saveData ();
	}

	void save ()
	{
        ItemDataTester.saveData();
    }
	
	void onPreHero()
	{
		--mCurSelectedHero;
		
		// Wraps to the last hero. With no heroes the index becomes -1.
		if (mCurSelectedHero < 0)
		{
			mCurSelectedHero = mBagItemData.heros.Count - 1;
        }
	}
	
	void onNextHero()
	{
		++mCurSelectedHero;
		
		// Wraps to the first hero. With no heroes the index stays 0.
		if (mCurSelectedHero >= mBagItemData.heros.Count)
		{
			mCurSelectedHero = 0;
		}
	}

    private void onEnterEnhancement(GameObject go)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("ForgeEditor");
    }

	string item_code;
	private void onLogin (GameObject go)
    {
        // Sends a login message built from the device id. The reply arrives in snsReceived, which
        // stores the uid.
        EvtDTLogin evt = new EvtDTLogin ();
        evt.setData (SystemInfo.deviceUniqueIdentifier, Config.IntSite, 3);
        WorseAgent.PushMessage (evt);
    }

	private void onGetItems(GameObject go)
	{
		// mPlayerUID stays null until a login reply has arrived.
		XCItemDataManager.Instance.getItemsFromServerByUID (mPlayerUID, onLoadItemComplete);
	}

	private void onPopupList (string code)
	{
		item_code = code;
    }

    private void onDropItems(GameObject go)
    {
        EvtInvDropItems evt = null;
        evt = new EvtInvDropItems();
        // Uses the code last picked in the popup, or the first entry if none was picked.
        evt.setItemCode(item_code);
        WorseAgent.PushMessage (evt);
    }

    private void onBuyBag (GameObject go)
    {
        EvtInvBuyBag evt = null;
        evt = new EvtInvBuyBag ();
        WorseAgent.PushMessage (evt);
    }

    private void onClearItems(GameObject go)
    {
        EvtInvClearItems evt = null;
        evt = new EvtInvClearItems();
        WorseAgent.PushMessage(evt);
    }

    private void onMoveItems(GameObject go)
    {
        if( null != UIHerosAndBags.sInstance )
        {
            UIHerosAndBags.sInstance.uploadMovedItems ();
        }
    }

    private void onLoadItemComplete( int val )
    {
        if( null != UIHerosAndBags.sInstance )
        {
            UIHerosAndBags.sInstance.reload(0);
        }
    }

    string mPlayerUID = null;
    /// <summary>
    /// Returns true for every message. Only login replies are read, and their "uid" entry becomes
    /// null if it is not a string.
    /// </summary>
    public bool snsReceived(WWWObject evt)
    {
        if( evt is EvtDTLogin )
        {
            EvtDTLogin login = evt as EvtDTLogin;
            Hashtable data = login.Data;
            mPlayerUID = data["uid"] as string;
            Debug.Log("uid==>" + mPlayerUID);
        }
        return true;
    }
}
