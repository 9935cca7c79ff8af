/*
 * Shows a hangar info panel for one item and forwards the player's choice to the hero-and-bag
 * screen. A caller passes a selected item reference to the public open. That method picks one of
 * four info sections by the item's config type, shows the action buttons that fit, and fills the
 * section's labels. Arm, Unarm and Use hand the remembered reference to UIHerosAndBags.sInstance
 * and then hide the panel. A single live instance is published through sInstance from Awake until
 * OnDestroy.
 */
using UnityEngine;
using ValvaTix;

public class UIInfoManager : MonoBehaviour
{
    [System.Serializable]
    public class ItemInfoCf
    {
        [HideInInspector]
        public Item itRef;
		[HideInInspector]
		public ItemConfig itCf;
		
        public GameObject rootUi;
        public UISprite spriteItem;
        public UILabel txtName;
		
        public UILabel txtInfo;
		
        /// <summary>
        /// Looks the config up again by itRef.item_code, replacing itCf, so itRef must be set
        /// first. The info text starts as "Lv==&gt;" plus the level and a newline. Subclasses
        /// append to it, so for level 3 equipment it ends up as "Lv==&gt;3\nEquipment==&gt;"
        /// followed by the description.
        /// </summary>
        public virtual void refreshUI()
        {
            itCf = ItemAssets.Instance.getItemConfig(itRef.item_code);
            txtName.color = ItemAssets.Instance.getQualityColor(itCf);
            txtName.text = itCf.name;
            spriteItem.spriteName = itCf.sprite;
            txtInfo.text = "Lv==>" + itRef.level + "\n";
        }
    }

    [System.Serializable]
    public class EquipmentInfoCf : ItemInfoCf
    {
        public override void refreshUI()
        {
            base.refreshUI();
            txtInfo.text += "Equipment==>" + itCf.desc;
        }
    }

    [System.Serializable]
    public class ConsumableInfoCf : ItemInfoCf
    {
        public override void refreshUI()
        {
            base.refreshUI();
            txtInfo.text += "Consumable==>" + itCf.desc;
        }
    }

    [System.Serializable]
    public class DecomposerInfoCf : ItemInfoCf
    {
        public override void refreshUI()
        {
            base.refreshUI();
            txtInfo.text += "Decomposer==>" + itCf.desc;
        }
    }

    [System.Serializable]
    public class PlansInfoCf : ItemInfoCf
    {
        public override void refreshUI()
        {
            base.refreshUI();
            txtInfo.text += "Plans==>" + itCf.desc;
        }
    }

    public UIEventListener btnClose;
    public UIEventListener btnArm;
    public UIEventListener btnUnarm;
    public UIEventListener btnUse;
    
    public GameObject rootInfos;
    
    public EquipmentInfoCf equipmentCf;
    public ConsumableInfoCf consumableCf;
    public PlansInfoCf plansCf;
    public DecomposerInfoCf decomposerCf;
    
    /// <summary>
    /// Only the public open sets this, and the button handlers read it. A panel opened any other
    /// way would act on whatever reference was stored last.
    /// </summary>
    private UIItemRef uiSelectedRef;
    public static UIInfoManager sInstance = null;

    void Awake()
    {
        sInstance = this;
    }

    // Use this for initialization
    void Start()
    {
        attachButtonEvents();

        // Hides the panel, all four sections and all three action buttons, so nothing shows until
        // open is called.
        closed();
    }
    void OnDestroy()
    {
        detachButtonEvents();
        sInstance = null;
    }

    /// <summary>
    /// Stores the reference before showing its item so that Arm, Unarm and Use know which entry to
    /// act on.
    /// </summary>
    public void open(UIItemRef uiRef)
    {
        uiSelectedRef = uiRef;
        open(uiRef.itRef);
    }

    void open(Item itRef)
    {
        ItemInfoCf showRef = null;
        rootInfos.SetActive(true);
        // The checks run in order and the first match wins. Any other ItemConfig falls through to
        // the decomposer section.
        if (itRef.ItCf as EquipmentConfig != null)
        {
            showRef = equipmentCf;
            // For equipment, Arm appears only when the item's place is Armor or Warship, and Unarm
            // only when it is Package1 or Package2. For any other place, neither button is shown.
            if (UIHerosAndBags.BagIndex.Armor == itRef.place
                || UIHerosAndBags.BagIndex.Warship == itRef.place)
                btnArm.gameObject.SetActive(true);
            else if (UIHerosAndBags.BagIndex.Package1 == itRef.place
                || UIHerosAndBags.BagIndex.Package2 == itRef.place)
                btnUnarm.gameObject.SetActive(true);
        }
        else if (itRef.ItCf as ConsumableConfig != null)
        {
            showRef = consumableCf;
            btnUse.gameObject.SetActive(true);
        }
        else if (itRef.ItCf as CompoundsConfig != null)
        {
            showRef = plansCf;
            btnUse.gameObject.SetActive(true);
        }
        else if (itRef.ItCf as ItemConfig != null)
        {
            showRef = decomposerCf;
            btnUse.gameObject.SetActive(true);
        }
        // Stays null if ItCf matches none of the checks, and then no section is filled.
        if (showRef != null)
        {
            showRef.rootUi.SetActive(true);
            showRef.itRef = itRef;
            showRef.refreshUI();
        }
    }


    void closed()
    {
        rootInfos.SetActive(false);
        closeInfos();
    }

    void closeInfos()
    {
        equipmentCf.rootUi.SetActive(false);
        consumableCf.rootUi.SetActive(false);
        decomposerCf.rootUi.SetActive(false);
        plansCf.rootUi.SetActive(false);
        btnArm.gameObject.SetActive(false);
        btnUnarm.gameObject.SetActive(false);
        btnUse.gameObject.SetActive(false);
    }

    #region Button Events
    void attachButtonEvents()
    {
        btnClose.onClick = onButtonClose;
        btnArm.onClick = onButtonArm;
        btnUnarm.onClick = onButtonUnarm;
        btnUse.onClick = onButtonUse;
    }

    /// <summary>
    /// Clears the handlers that attachButtonEvents set, so the listeners no longer call into this
    /// destroyed panel.
    /// </summary>
    void detachButtonEvents()
    {
        btnClose.onClick = null;
        btnArm.onClick = null;
        btnUnarm.onClick = null;
        btnUse.onClick = null;
    }

    /// <summary>
    /// Forwards the stored reference and closes the panel, so the same selection cannot be acted on
    /// twice without reopening.
    /// </summary>
    void onButtonArm(GameObject go)
    {
        UIHerosAndBags.sInstance.itemArmed(uiSelectedRef);
        closed();
    }

    void onButtonUnarm(GameObject go)
    {
        UIHerosAndBags.sInstance.itemUnarmed(uiSelectedRef);
        closed();
    }

    void onButtonUse(GameObject go)
    {
        UIHerosAndBags.sInstance.itemUsed(uiSelectedRef);
        closed();
    }

    void onButtonClose(GameObject go)
    {
        closed();
    }
    #endregion
}
