/*
 * Keeps the player's bag as one BagItemData in mSelfData and answers queries, stacking, removal
 * and grouping by place over its item list. Data arrives three ways: snsReceived replaces the
 * whole bag when an EvtInvGetItems reply comes back; loadDataFromServer fills it from
 * ItemDataTester; and setRecvItem, RecieveRewardItem and CollectLoots merge single items. Start
 * registers snsReceived with WorseAgent and OnDestroy removes it, and nearly every member reads
 * mSelfData without a null check, so the bag must be loaded first. Bag cells are the positions of
 * items whose place is 0 or 8, while places 1 and 9 are what HasItemInHero checks. The class also
 * builds UIItemRef views from prefabs and computes suit bonuses and the cells a reward needs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ValvaTix;

public class XCItemDataManager : MonoBehaviour
{
	public Action<UICell> onEquipmentChanged;
	
	/// <summary>
	/// Raised by setRecvItem after a merge or an append, always with the received item rather than
	/// the stored copy.
	/// </summary>
	public event Action<Item> onReceiveItem;
	/// <summary>
	/// Set by getItemsFromServerByUID, so a newer request replaces the callback of an older one;
	/// snsReceived calls it with 0 after rebuilding the bag.
	/// </summary>
	public Action<int> onLoadItemComplete;	// "int" means error code

    private static XCItemDataManager _instance = null;
    /// <summary>
    /// Lazily fetched from XCSingletonManager and cached; stays null until that manager is created,
    /// and the static helpers below dereference it directly.
    /// </summary>
    public static XCItemDataManager Instance {
		get {
			if(null == _instance){
				if(XCSingletonManager.IsCreated){
					_instance = XCSingletonManager.Instance.Singleton<XCItemDataManager>();
				}
			}
			return _instance;
		} 
	}
	/// <summary>
	/// Null until a load or the SelfData setter fills it.
	/// </summary>
	private BagItemData mSelfData;

	// Unity Method

	void Awake() {

    }

	void Start() {
        WorseAgent.AddListener(this, snsReceived, false);
    }

	void OnDestroy() {
        // Removal is skipped when WorseAgent no longer exists at teardown.
        if (WorseAgent.IsCreated) {
            WorseAgent.RemoveListener(this);
        }
    }

	// Data Handler

	public BagItemData SelfData {
        get { return mSelfData; }
        set { mSelfData = value; }
    }

	/// <summary>
	/// New items are flagged isNew unless their config is a DecompositionConfig; then a matching
	/// guid is updated in place, otherwise the item is appended.
	/// </summary>
	public void setRecvItem (Item itRef) {
        int i = 0;
		// newly added for decomposition
		if (itRef.ItCf is DecompositionConfig) {

		} else {
			itRef.isNew = true;
		}
        
		for(i=0; i<mSelfData.items.Count; i++) {
			if(itRef.item_guid == mSelfData.items[i].item_guid) {
				// The stored object keeps its identity and takes the new properties, so references
				// held elsewhere see the update.
				mSelfData.items[i].CopyProperties(itRef);
                if (onReceiveItem != null) {
                    onReceiveItem(itRef);
                }
				return;
			}
		}
		mSelfData.items.Add(itRef);
        
		if (onReceiveItem != null) {
            onReceiveItem(itRef);
        }
	}
	/// <summary>
	/// Returns null when the bag is empty; otherwise a list, possibly empty, because the list is
	/// created on the first loop pass before any match.
	/// </summary>
	public List<Item> MovedItems {
		get {
			List<Item> result = null;
			foreach(Item it in mSelfData.items) {
				if(null == result)
					result = new List<Item>();
				if(Item.CType.Moved == it.OpType)
					result.Add(it);
			}
			return result;
		}
		
	}
	/// <summary>
	/// Despite the name, the bag comes from ItemDataTester, after checkProfile.
	/// </summary>
	public void loadDataFromServer() {
		ItemDataTester.checkProfile();
		mSelfData = ItemDataTester.debugBagItemData();
	}

	// Inquirer

	public Item getItemByGuid(string item_guid, BagItemData searchData = null) {
		if(null == searchData) 
			searchData = mSelfData;

		return searchData.getItemByGuid(item_guid);
	}

	/// <summary>
	/// Returns null when the guid is not found or the item is not Equipment.
	/// </summary>
	public List<Item.Benefit> getEquipmentBenefits(string item_guid, BagItemData searchData = null) {
		Equipment eqRef = null;

		if(null == searchData) 
			searchData = mSelfData;

		eqRef = searchData.getItemByGuid(item_guid) as Equipment;
		if(null == eqRef)
			return null;
		return eqRef.Benefits;
	}

	public Item addItemToBagByCode(string item_code) {
		ItemConfig itCf = getItemConfigByCode(item_code);
		return addItemToBag(itCf);
	}

	/// <summary>
	/// A stackable item with room gets one more in its stack, with no free-cell check; otherwise
	/// the first free cell receives a new instance. Example: max_stack 5 and an existing stack of 3
	/// gives stack 4 and the same object back.
	/// </summary>
	public Item addItemToBag(ItemConfig itCf) {
		Item itRef = null;
		int emptyPos = -1;

		itRef = getUnfullItemRef(itCf);
		if(null != itRef) {
            itRef.stack++;
            return itRef;
		}

		emptyPos = getEmptyCell();
		// No free cell means nothing is added and null is returned.
		if(emptyPos < 0) {
			Debug.Log("Bag is full.");
			return null;
		}

		itRef = newItemInstance(itCf, emptyPos);
		if (null != itRef) {
			mSelfData.items.Add(itRef);
		}
		return itRef;
	}

	/// <summary>
	/// Only consumables are affected. The last unit removes the item from the bag and sets its
	/// stack to 0, so holders of the reference can see it is used up.
	/// </summary>
	public void usedItem(Item itRef) {
		int stack = 0;
		if(!(itRef.ItCf is ConsumableConfig))
			return;
		stack = itRef.stack;
		if(stack > 1)
			itRef.stack = stack - 1;
		else {
			mSelfData.removeItem(itRef);
			itRef.stack = 0;
		}
	}

	/// <summary>
	/// The guid must exist in the bag; the looked-up item is dereferenced unchecked.
	/// </summary>
	public ItemConfig getItemConfigByGuid(string item_guid) {
		Item itRef = getItemByGuid(item_guid, null);
		return getItemConfigByCode(itRef.item_code);
	}
	public ItemConfig getItemConfigByCode(string item_code) {
		return ItemAssets.Instance.getItemConfig(item_code);
	}
	
	/// <summary>
	/// Matches place exactly, without the 100/101 grouping that getCategories applies.
	/// </summary>
	public List<Item> getExclusionCategories<T>(int place) where T : Item {
		List<Item> lstRef = null;
		
		lstRef = new List<Item>();
		foreach(Item it in mSelfData.items) {
			if(place != it.place) 
				continue;
			if(it is T)
				continue;
			lstRef.Add(it);
		}
		return lstRef;
	}
	
	/// <summary>
	/// Place 101 takes items at places 1 or 9 and 100 takes places 0 or 8; any other value must
	/// match exactly. Example: getCategories&lt;Equipment&gt;(100) returns equipment at place 0 or
	/// 8.
	/// </summary>
	public List<Item> getCategories<T>(int place) where T : Item {
		List<Item> lstRef = null;
		lstRef = new List<Item>();
		if(101 == place) {
			foreach(Item it in mSelfData.items) {
				if(1 != it.place && 9 != it.place) 
					continue;
				if(it is T)
					lstRef.Add(it);
			}
		} else if (100 == place) {
			foreach(Item it in mSelfData.items) {
				if(0 != it.place && 8 != it.place) 
					continue;
				if(it is T)
					lstRef.Add(it);
			}
		} else {
			foreach(Item it in mSelfData.items) {
				if(place != it.place) 
					continue;
				if(it is T)
					lstRef.Add(it);
			}
		}
		return lstRef;
	}
	
	/// <summary>
	/// Same place grouping as getCategories, restricted to Equipment whose config is neither
	/// RecallConfig nor SkillConfig.
	/// </summary>
	public List<Item> getEquipmentCategories(int place) {
		List<Item> lstRef = null;
		lstRef = new List<Item>();
		if(101 == place) {
			foreach(Item it in mSelfData.items) {
				if(1 != it.place && 9 != it.place)
					continue;
				if(it.ItCf is RecallConfig || it.ItCf is SkillConfig) {
					continue;
				}
				if(it is Equipment)
					lstRef.Add(it);
			}								
		} else if (100 == place) {
			foreach(Item it in mSelfData.items) {
				if(0 != it.place && 8 != it.place) 
					continue;
				if(it.ItCf is RecallConfig || it. ItCf is SkillConfig) {
					continue;
				}
				if(it is Equipment)
					lstRef.Add(it);
			}				
		} else {
			foreach(Item it in mSelfData.items) {
				if(place != it.place) 
					continue;
				if(it.ItCf is RecallConfig || it. ItCf is SkillConfig) {
					continue;
				}
				if(it is Equipment)
					lstRef.Add(it);
			}
		}
		return lstRef;
	}

	/// <summary>
	/// Compares the exact runtime type of the configs. With isNeedCompound, a CompoundsConfig item
	/// passes the type and place test at any place. Levels are inclusive at both ends.
	/// </summary>
	public List<Item> getSameItemsByConfigType(ItemConfig config, int minLevel, int maxLeve, int place, bool isNeedCompound) {
		List<Item> lstRef = new List<Item>();

		foreach(Item item in mSelfData.items){

			if (isNeedCompound) {				

				if((config.GetType() != item.ItCf.GetType() || place != item.place) && !(item.ItCf is CompoundsConfig))
					continue;
			} else {

				if(config.GetType() != item.ItCf.GetType() || place != item.place)
					continue;
			}
			
			if(item.level>=minLevel && item.level<=maxLeve)
				lstRef.Add(item);
		}

		return lstRef;
	}

	/// <summary>
	/// Returns other items with the same code at the given place and level, leaving out the item
	/// with this guid.
	/// </summary>
	public List<Item> getSameItemsByGuid(string item_guid, int place, int level) {
		Item itRef = null;
		string item_code = null;
		List<Item> lstRef = null;
		itRef = getItemByGuid(item_guid, null);
		item_code = itRef.item_code;

		lstRef = getSameItemsByCode(item_guid, item_code, place, level);

		return lstRef;
	}

	public List<Item> getSameItemsByCode(string item_guid, string item_code, int place = 0, int level = 0) {
		List<Item> lstRef = new List<Item>();

		foreach(Item item in mSelfData.items){
			if(item_guid == item.item_guid || place != item.place)
				continue;
			if(item_code != item.item_code || level != item.level)
				continue;
			lstRef.Add(item);
		}
		return lstRef;
	}
	
	/// <summary>
	/// Total units across the list, adding stacks rather than counting entries.
	/// </summary>
	public int getLeftNumber(List<Item> lst) {
		int result = 0;
		
		foreach(Item it in lst)
			result += it.stack;
		return result;
	}

	public void saveData() {
		ItemDataTester.saveData();
	}
	
	
	/// <summary>
	/// Returns null when the item's config is not of type T.
	/// </summary>
	public T getCustomConfigByGuid<T>(string item_guid) where T : ItemConfig {
		Item itRef = null;
		itRef = getItemByGuid(item_guid, null);
		return getCustomConfigByCode<T>(itRef.item_code);
	}
	public T getCustomConfigByCode<T>(string item_code) where T : ItemConfig {
		ItemConfig itCf = getItemConfigByCode(item_code);
		
		T result = null;
		result = itCf as T;
		return result;
	}
	// Generator && Destroyer

	public UIItemRef createTemporaryUIItemRef(string item_code, GameObject rootGo, GameObject dragGo = null) {
		ItemConfig itCf = null;
		Item itRef = null;
		
		itCf = ItemAssets.Instance.getItemConfig(item_code);
		itRef = newDefaultItem(itCf, 0, 0);

		return createTemporaryUIItemRef(itRef, rootGo, 1.0f, dragGo);
	}
	
	public UIItemRef createTemporaryUIItemRefPray(string item_code, GameObject rootGo, GameObject dragGo = null) {
		ItemConfig itCf = null;
		Item itRef = null;
		
		itCf = ItemAssets.Instance.getItemConfig(item_code);
		itRef = newDefaultItem(itCf, 0, 0);
		
		return createTemporaryUIItemRefPray(itRef, rootGo, dragGo);
	}
	
	/// <summary>
	/// Without dragGo dragging is turned off. targetZoom sets both the transform scale and
	/// mTargetZoom before the first refresh.
	/// </summary>
	public UIItemRef createTemporaryUIItemRef(Item itRef, GameObject rootGo, 
		float targetZoom = 1.0f, GameObject dragGo = null) {
		UIItemRef prefabUIItemRef = null;

		prefabUIItemRef = GameObject.Instantiate(LocalData<PrefabAssets>.Instance.prefabUIItemRef) as UIItemRef;
		
		prefabUIItemRef.itRef = itRef;
		if(null == dragGo) {
			prefabUIItemRef.useDrag = false;
		} else {
			prefabUIItemRef.setDragParent(dragGo);
		}
		prefabUIItemRef.setParent(rootGo, true);
		prefabUIItemRef.transform.localPosition = Vector3.zero;
		prefabUIItemRef.transform.localScale = Vector3.one * targetZoom;
		
		prefabUIItemRef.mTargetZoom = targetZoom;
		prefabUIItemRef.refresh(false);
		
		return prefabUIItemRef;
	}
	
	/// <summary>
	/// Same as the zoomable version but from the Pray prefab, at a fixed scale of 1 and without
	/// setting mTargetZoom.
	/// </summary>
	public UIItemRef createTemporaryUIItemRefPray(Item itRef, GameObject rootGo, GameObject dragGo = null) {
		UIItemRef prefabUIItemRef = null;
		prefabUIItemRef = GameObject.Instantiate(LocalData<PrefabAssets>.Instance.prefabUIItemRefPray) as UIItemRef;
		prefabUIItemRef.itRef = itRef;
		if(null == dragGo) {
			prefabUIItemRef.useDrag = false;
		} else {
			prefabUIItemRef.setDragParent(dragGo);
		}
		prefabUIItemRef.setParent(rootGo, true);
		prefabUIItemRef.transform.localPosition = Vector3.zero;
		prefabUIItemRef.transform.localScale = Vector3.one;
		prefabUIItemRef.refresh(false);
		
		return prefabUIItemRef;		
	}
	/// <summary>
	/// Unlike the temporary views, this calls Init with the item's place, always sets a drag parent
	/// and does not call refresh.
	/// </summary>
	public UIItemRef createUIItemRef(GameObject rootGo, GameObject dragGo, 
		Item itRef) {
		
		UIItemRef prefabUIItemRef = null;

		prefabUIItemRef = GameObject.Instantiate(LocalData<PrefabAssets>.Instance.prefabUIItemRef) as UIItemRef;
		prefabUIItemRef.Init((int)itRef.place);
		prefabUIItemRef.itRef = itRef;
		prefabUIItemRef.setDragParent(dragGo);
		prefabUIItemRef.setParent(rootGo, true);
		prefabUIItemRef.transform.localPosition = Vector3.zero;
		prefabUIItemRef.transform.localScale = Vector3.one;

		return prefabUIItemRef;
	}
	
	/// <summary>
	/// Only direct children with a UICell are collected, in child order unless sorted.
	/// </summary>
	public List<UICell> getSortUICells(GameObject rootGo, bool sorted = false) {
		UICell cell = null;
		List<UICell> dstLst = new List<UICell>();
		
		foreach (Transform cellSource in rootGo.transform) {
			cell = cellSource.GetComponent<UICell>();
			if (null != cell)
				dstLst.Add(cell);
		}
		
		if(sorted)
			dstLst.Sort(UICell.sortCell);
		
		return dstLst;
	}
	
	public bool IsFull {
		get {
			int emptyPos = -1;
			emptyPos = getEmptyCell();
			if(emptyPos < 0) 
				return true;
			return false;
		}
	}
	
	/// <summary>
	/// Each item at place 0 or 8 counts as one cell whatever its stack. Nothing clamps the result,
	/// so it is negative when such items outnumber capacity.
	/// </summary>
	public int EmptyCellNumber {
		get {
			int numberOccupied = 0;
			foreach(Item it in mSelfData.items) {
				if(0 == it.place || 8 == it.place)
					numberOccupied++;
			}
			int numberLeft = 0;
			numberLeft = mSelfData.capacity - numberOccupied;
			return numberLeft;
		}
	}
	
	public bool HasItem(string itemCode) {
		foreach(Item it in mSelfData.items) {
			if(it.item_code == itemCode)
				return true;
		}
		return false;
	}
	public bool HasItemInHero(string itemCode) {
		foreach(Item it in mSelfData.items) {
			if(it.item_code == itemCode)
				if(1 == it.place || 9 == it.place)
					return true;
		}
		return false;
	}
	/// <summary>
	/// Existing items take the reward's stack value rather than adding to it. Unlike setRecvItem,
	/// no onReceiveItem event fires.
	/// </summary>
	public void RecieveRewardItem (List<Item> items) {
		foreach (Item item in items) {
			Item temp = SelfData.getItemByGuid(item.item_guid);
			if (temp != null)
			{
				temp.stack = item.stack;
				temp.isNew = true;
			}
			else
			{
				item.isNew = true;
				SelfData.items.Add (item);
			}
		}
	}

	/// <summary>
	/// One entry per bonus attribute of each distinct suit found among the equipment. The piece
	/// count is read once per suit and picks reduce_percent[count-1], or 0 when out of range.
	/// Example: 3 pieces with reduce_percent [10,20,50] gives 50, so a bonus of 40 becomes 20.
	/// </summary>
	public List<Item.Benefit> GetSuitBenefitConfig(List<Item> Equipments) {
		List<Item.Benefit> result = new List<Item.Benefit>();
		List<EFObjectID> suitList = new List<EFObjectID>();
		List<int> numList = new List<int>();
		List<string> matchCodeList = new List<string>();
		result.Clear();

		foreach (Item it in Equipments) {
			matchCodeList.Add(it.item_code);
		}

		foreach (Item it in Equipments) {
			SuitConfig supConf = ItemAssets.Instance.GetSuitByCode(it.item_code);
			if (supConf != null) {
				EFObjectID id = supConf.ID;
				if (!suitList.Contains(id)) {
					suitList.Add(id);
					// The count is measured against the codes of all the equipment given.
					numList.Add(ItemAssets.Instance.GetSuitMatchNumber(it.item_code, matchCodeList));
				}
			}
		}
		
		for (int i = 0; i < suitList.Count; i++) {
			SuitConfig conf = ItemAssets.Instance.GetSuitByID(suitList[i]);
		    int per = 0;
		    int num = numList[i];
		    if (num - 1 < conf.reduce_percent.Count && num - 1 >= 0)
		    {
		        per = (int)conf.reduce_percent[num - 1];
		    }
			foreach (SuitItemBonus sub in conf.att_bonus) {
				Item.Benefit benefit = new Item.Benefit();
				benefit.att = sub.att;
			    benefit.val = (WorseFloat) (((float) sub.val*per) / 100f);
				benefit.upgradeVal = 0;
				result.Add(benefit);
			}				
		}
		return result;

	}


	/// <summary>
	/// Returns the first suit whose matched count equals its target_items count, or null.
	/// </summary>
	public SuitConfig GetHeroSuit(List<Item> Equipments) {
		List<string> matchCodeList = new List<string>();
		foreach (Item it in Equipments) {
			matchCodeList.Add(it.item_code);
		}
		foreach (Item it in Equipments) {
			SuitConfig supConf = ItemAssets.Instance.GetSuitByCode(it.item_code);
			if (supConf != null) {
				if (ItemAssets.Instance.GetSuitMatchNumber(it.item_code, matchCodeList) == supConf.target_items.Count) {
					return supConf;
				}
			}
		}
		return null;
	}
	
	
	/// <summary>
	/// Sums stacks across a fixed list of codes, at every place.
	/// </summary>
	public int GetSpeedUpItemAllCount () {
		
		string [] codes = new string[]{
			"2070001", "2070002", "2070003", "2070004", "2070005",
		};
		
		int sum = 0;
		for (int i = 0; i < codes.Length; i++)
			sum += GetItemCount(codes[i]);
		
		return sum;
	}
	
	public int GetBloodItemAllCount () {
		
		string [] codes = new string[]{
			"2080003", "2080004", "2080005",
		};
		
		int sum = 0;
		for (int i = 0; i < codes.Length; i++)
			sum += GetItemCount(codes[i]);
		
		return sum;
	}
	// Implementation

	public int getEmptyCell() {
		int i = 0;
		for(i=0; i<mSelfData.capacity; i++) {
			if(!isOccupied(i))
				return i;
		}
		return -1;
	}
	
	/// <summary>
	/// Returns null for an unknown code instead of creating an item.
	/// </summary>
	public Item newDefaultItem(string prop_code, int level = 0, int exp = 0) {

		ItemConfig itCf = null;
		Item result = null;
		itCf = ItemAssets.Instance.getItemConfig(prop_code);
		if (itCf == null)
		{
			return null;
		}

		result = newDefaultItem(itCf, level, exp);
		return result;
	}

	/// <summary>
	/// Places the item at position 0 without adding it to the bag; itCf must produce an Item, since
	/// the result is dereferenced.
	/// </summary>
	public Item newDefaultItem(ItemConfig itCf, int level, int exp) {
		Item result = null;
		result = newItemInstance(itCf, 0);
		result.level = level;
		result.exp = exp;
		return result;
	}

    /// <summary>
    /// Adds stacks over every place, so items outside the bag cells count too.
    /// </summary>
    public int GetItemCount(string itemCode)
    {
        int count = 0;
        for (int i = 0; i < SelfData.items.Count; i++)
        {
            if (SelfData.items[i].item_code == itemCode)
            {
                count += SelfData.items[i].stack;
            }
        }
        return count;
    }

    public Item GetItemByCode(string itemCode)
    {
        for (int i = 0; i < SelfData.items.Count; i++)
        {
            if (SelfData.items[i].item_code == itemCode)
            {
                return SelfData.items[i];
            }
        }
        return null;
    }

	/// <summary>
	/// Non-stackable configs (max_stack of 1 or less) never reuse an item. Otherwise returns the
	/// first item with this code whose stack is below its own config's max_stack.
	/// </summary>
	private Item getUnfullItemRef(ItemConfig itCf) {
		if(itCf.max_stack <= 1)
			return null;
		foreach(Item it in mSelfData.items) {
			if (itCf.item_code != it.item_code)
				continue;
			if(it.stack >= it.ItCf.max_stack)
				continue;
			return it;
		}
		return null;
	}
	
	/// <summary>
	/// Only items at place 0 or 8 occupy a bag position.
	/// </summary>
	private bool isOccupied(int pos) {
		foreach(Item it in mSelfData.items) {
			if(0 != it.place && 8 != it.place)
				continue;
			if(pos == it.position)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Creates the item by reflection from the config's ItemType, with a new guid and a stack of 1;
	/// returns null when that type is not an Item.
	/// </summary>
	private Item newItemInstance(ItemConfig itCf, int position) {
		Item result = null;
		result = Activator.CreateInstance(itCf.ItemType) as Item;
		if(null != result) {
			result.item_guid = System.Guid.NewGuid().ToString();
			result.item_code = itCf.item_code;
			result.position = position;
			result.stack = 1;
			result.ItCf = itCf;
		}
		return result;
	}
	
	// Removing methods

	public void removeItem(Item itRef) {
		mSelfData.removeItem(itRef);
	}
	
	/// <summary>
	/// Copies the stack from the given item onto the stored item with the same guid and drops it
	/// when the stack is 0 or less; the found/not-found result is discarded.
	/// </summary>
	public void removeItemWithCheck(Item itRef) {
		changedItemFromNew(itRef);
	}
	/// <summary>
	/// Takes rmNum units from the front of leftRefs, removing whole items until one has more than
	/// needed. Example: stacks [2,5] and rmNum 4 removes the first item and leaves the second with
	/// 3. The list must hold at least rmNum units, or indexing the emptied list throws.
	/// </summary>
	public void removeItems(List<Item> leftRefs, int rmNum, Action<Item> evtRemove) {
		Item itRef = null;
		while(rmNum > 0) {
			itRef = leftRefs[0];
			if (itRef.stack > rmNum) {
				itRef.stack -= rmNum;
				if (evtRemove != null) {
					evtRemove(itRef);
				}
				return;
			} else {
				rmNum -= itRef.stack;
				itRef.stack = 0;
				leftRefs.Remove(itRef);
				removeItem(itRef);
				
				if (evtRemove != null) {
					evtRemove(itRef);
				}
			}
			
			
		}
	}

	public void getPlayerItemsFromServer(Action<int> completeCall) {
		getItemsFromServerByUID(XCPlayerManager.instance.Player.GUID, completeCall);
	}

	// Net storage I/O

	public void getItemsFromServerByUID(string uid, Action<int> completeCall) {
		
		onLoadItemComplete = completeCall;

		EvtInvGetItems evt = null;
		evt = new EvtInvGetItems();
		evt.playerUID = uid;
		WorseAgent.PushMessage(evt);
	}

	// SNS Response
	public bool snsReceived(WWWObject evt) {

		if (evt is EvtInvGetItems) {
			mSelfData = new BagItemData();
			mSelfData.deserializeBagItems((evt as EvtInvGetItems).Data);
			if (onLoadItemComplete != null) {
				onLoadItemComplete(0);
			}
		}
		
		else if(evt is EvtInvBuyBag){
			(evt as EvtInvBuyBag).reinitGem();
		}
		else if(evt is EvtBuyItem) {
			EvtBuyItem e = evt as EvtBuyItem;
			List<Item> itReFs  = Instance.deserializeItems(e.GetArrayList("items"));
			
			EFGlobal.instance.popupItems.pushItems(itReFs, COCLocalization.L.DAILY_MailGet, 2.0f);
			CollectLoots(e);
			e.reinitGem();
		}
		
		return true;
    }

	public void buyBagCapacity() {
		
		EvtInvBuyBag invEvt = null;
		invEvt = new EvtInvBuyBag();
		WorseAgent.PushMessage(invEvt);
	}

	/// <summary>
	/// Returns an empty list when sObj is not an ArrayList, and skips entries whose config cannot
	/// be resolved.
	/// </summary>
	public List<Item> deserializeItems(object sObj) {
		ArrayList jsonArray = null;
		Item itRef = null;
		List<Item> result = null;
		
		jsonArray = sObj as ArrayList;
		result = new List<Item>();
		if(null == jsonArray)
			return result;
		
		foreach (Hashtable tmp in jsonArray) {
			itRef = deserializeCustomItem(tmp);
			if(null != itRef)
				result.Add(itRef);
		}

		return result;
	}
	
	/// <summary>
	/// Returns null when ItemAssets is missing or the code is unknown. ItCf is set after reflection
	/// fills the other fields from the table.
	/// </summary>
	public Item deserializeCustomItem(Hashtable tmp) {
		Item itRef = null;
		ItemConfig itCf = null;
		ItemAssets assetHandler = null;
		string item_code = null;
		
		item_code = System.Convert.ToString(tmp["item_code"]);
		assetHandler = ItemAssets.Instance;
		if(assetHandler == null)
			return null;
		itCf = assetHandler.getItemConfig(item_code);
		if(itCf == null)
			return null;
		itRef = ItemReflector.getObjectFromJsonData(itCf.ItemType, tmp) as Item;
		itRef.ItCf = itCf;
		return itRef;
	}
	// Implemetation

	private  bool changedItemFromNew(Item newIt) {

			foreach(Item it in mSelfData.items) {
				if(newIt.item_guid == it.item_guid) {
					it.stack = newIt.stack;
					if(newIt.stack <= 0)
						mSelfData.items.Remove(it);
					return true;
				}
			}
		return false;
	}
	
	/// <summary>
	/// Copies rif onto every stored item with this guid, and only when both items are Equipment.
	/// </summary>
	public void updateItemEnhanceInfo (Item newIt) {
		foreach(Item it in mSelfData.items) {
			if (newIt.item_guid == it.item_guid) {
				if (it is Equipment && newIt is Equipment) {
					(it as Equipment).rif = (newIt as Equipment).rif;
				}
			}
		}
	}

	/// <summary>
	/// Returns 0 when the guid is not in the bag.
	/// </summary>
	public int GetItemStack (Item newIt) 
	{
		foreach(Item it in mSelfData.items) 
		{
			if(newIt.item_guid == it.item_guid) 
			{
				return it.stack;
			}
		}
		return 0;
	}

	/// <summary>
	/// Returns null when the message has no items. Each item goes through setRecvItem, so
	/// onReceiveItem fires once per item.
	/// </summary>
	internal static List<Item> CollectLoots(WWWMessage message) {
		var rewards = message.GetArrayList("items");
		if (rewards == null)
			return null;

		var itemDataMng = XCItemDataManager.Instance;
		var items = itemDataMng.deserializeItems(rewards);
		foreach (var it in items)
			itemDataMng.setRecvItem(it);
		return items;
	}


	/// <summary>
	/// Cells needed per reward are rounded up by stack size. Example: count 7 and max_stack 5 gives
	/// (7+4)/5 = 2 cells; a max_stack of 1 gives 7.
	/// </summary>
	internal static int GetReqItemCells(IEnumerable<PredefTasks.ItemReward> items) {
		if (items == null)
			return 0;

		int num = 0;
		foreach (var item in items) {
			var cont = ItemAssets.Instance.getItemConfig(item.m_Code);
			int stack = cont.max_stack;
			num += stack <= 1 ? item.m_Count : (item.m_Count + stack - 1) / stack;
		}

		return num;
	}
	/// <summary>
	/// Same rounding, using each item's own stack and config.
	/// </summary>
	internal static int GetReqItemCells(IEnumerable<Item> items) {
		if (items == null)
			return 0;

		int num = 0;
		foreach (var item in items) {
			var stack = (int)item.ItCf.max_stack;
			num += stack <= 1 ? item.stack :(item.stack + stack - 1) / stack;
		}

		return num;
	}

	/// <summary>
	/// False when the player has no heroes, showing a hint dialog if autoHint is set.
	/// </summary>
	static bool CheckHeroBuilding(bool autoHint) {
		if (XCPlayerManager.instance.Player.heroDict.Count <= 0) {
			if (autoHint)
				EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.ITEM_NoHeroHint);

			return false;
		} else {
			return true;
		}
	}

	/// <summary>
	/// Returns 2 when there are no heroes, 1 when the needed cells exceed EmptyCellNumber, and 0
	/// when the rewards fit. Room left in partial stacks is not taken into account.
	/// </summary>
	internal static int CheckBagCapacity(IEnumerable<PredefTasks.ItemReward> items, bool autoHint = true) {
		if (!CheckHeroBuilding(autoHint))
			return 2;

		if (XCItemDataManager.GetReqItemCells(items) > XCItemDataManager.Instance.EmptyCellNumber) {
			if (autoHint)
				EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.ITEM_BagFullHint);

			return 1;
		} else {
			return 0;
		}
	}
	/// <summary>
	/// Same result codes as the reward overload, computed from the items' stacks.
	/// </summary>
	internal static int CheckBagCapacity(IEnumerable<Item> items, bool autoHint = true) {
		if (!CheckHeroBuilding(autoHint))
			return 2;

		if (XCItemDataManager.GetReqItemCells(items) > XCItemDataManager.Instance.EmptyCellNumber) {
			if (autoHint)
				EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.ITEM_BagFullHint);

			return 1;
		} else {
			return 0;
		}
	}


}
