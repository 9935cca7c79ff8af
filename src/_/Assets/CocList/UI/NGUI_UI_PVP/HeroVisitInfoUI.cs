/*
 * Shows the opponent's heroes one at a time. Each hero gets a spawned 3D model, equipment icons
 * placed on cells that match their part, a localized name with level, and a GS value. Init copies
 * the opponent's heroDict into a list and selects the first entry, and the previous/next handlers
 * move an index through that list and run Show again. Show rebuilds the equipment icons, which
 * also loads mCurHeroData, then rebuilds the model from that data, fills the labels and opens the
 * panel. The model and the icons are owned here and destroyed on each rebuild; the model is also
 * destroyed on close.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroVisitInfoUI:  CocUIBase
{
    public Transform hero3dRoot;
    public UIRotateObject rotateTarget;
    public GameObject rootHeroEquipments;
    public GameObject rootHeroCells;
    /// <summary>
    /// Icons for the current hero's equipment; emptied and destroyed at the start of each
    /// successful rebuild.
    /// </summary>
    private List<UIItemRef> mUiEquipments = new List<UIItemRef>();
    /// <summary>
    /// Refetched on every Show; createHeroRef gives each icon the first cell here whose part
    /// matches its equipment part.
    /// </summary>
    private List<UICell> mEquipmentCells;

    public UILabelEx txtName;
    public UILabelEx txtGS;
    private Transform mHeroTrans = null;
    private EFObjectID mCurObjectID;
    private HeroData mCurHeroData;

    /// <summary>
    /// The opponent's heroes in dictionary enumeration order; mCurHero indexes into this list.
    /// </summary>
    private List<HeroData> heroData = new List<HeroData>();
    public UIEventListener goPreHero;
    public UIEventListener goNextHero;
    int mCurHero = 0;

    PlayerData mPlayerData = null;

    Hero mHero = null;

    public void Init()
    {
        goPreHero.onClick = onHeroClick;
        goNextHero.onClick = onHeroClick;

        heroData.Clear();
        foreach (var h in XCPlayerManager.instance.Opponent.heroDict)
        {
            heroData.Add(h.Value);
        }

        int heroDataCount = heroData.Count;
        // The arrows appear only when there is more than one hero to cycle through. With no heroes
        // nothing is selected and the panel is not opened.
        if (heroDataCount > 0)
        {
            if (heroDataCount > 1)
            {
                goPreHero.gameObject.SetActive(true);
                goNextHero.gameObject.SetActive(true);
            }
            else
            {
                goPreHero.gameObject.SetActive(false);
                goNextHero.gameObject.SetActive(false);
            }

            mCurObjectID = (EFObjectID)heroData[0].objectID;
            mCurHero = 0;
            Show();
        }
    }
    private void Show()
    {
        // Cells must be fetched before initHeroEquipments, because createHeroRef looks cells up in
        // this list.
        mEquipmentCells = XCItemDataManager.Instance.getSortUICells(rootHeroCells, false);
        {
            // initHeroEquipments loads mCurHeroData by mCurObjectID, and both MakeHero and the
            // level label read it, so it must succeed first. If the id is not in the opponent's
            // heroDict, nothing is rebuilt or opened.
            if (initHeroEquipments())
            {
                MakeHero();

                rotateTarget.target = mHeroTrans;
                // The name key is the hero id's enum name with "HID_" replaced by "HM_", followed
                // by "  LV" and the level.
                txtName.text = COCLocalization.L.GetString(mCurObjectID.ToString().Replace("HID_", "HM_")) + "  LV" + mCurHeroData.level;
                // GS is computed from the spawned Hero component's HP, armor and attack stats,
                // each truncated to int. If the model has no Hero component, the label is blanked.
                if (mHero != null)
                {
                    txtGS.text = COCLocalization.L.ITEM_GS + ":" + EFUtility.GetGSValue(mHero.totalHP, mHero.Armor,
                    (int)mHero.attackComponent.damage, (int)mHero.attackComponent.crtDamagePercent,
                    (int)mHero.attackComponent.crtRate, (int)mHero.attackComponent.dodgeRate);
                }
                else
                {
                    txtGS.text = string.Empty;
                }
                Open(true);
            }
        }
    }

    /// <summary>
    /// Steps the index with wrap-around. With 3 heroes at index 0, previous gives -1, which wraps
    /// to 2; next from 2 gives 3, which wraps to 0. Any other sender leaves the index as it is and
    /// re-shows the current hero.
    /// </summary>
    void onHeroClick(GameObject go)
    {
        if (go == goPreHero.gameObject)
        {
            mCurHero--;
            if (mCurHero < 0)
            {
                mCurHero = heroData.Count - 1;
            }
        }
        else if (go == goNextHero.gameObject)
        {
            mCurHero++;
            if (mCurHero >= heroData.Count)
            {
                mCurHero = 0;
            }
        }

        mCurObjectID = (EFObjectID)heroData[mCurHero].objectID;
        Show();
    }

    /// <summary>
    /// Only the model is destroyed before Close; the equipment icons stay until the next rebuild.
    /// </summary>
    public void OnClickClose()
    {
        ClearHeroTrans();
        Close();
    }

    /// <summary>
    /// Returns false when the opponent has no heroes, and caches the opponent in mPlayerData either
    /// way.
    /// </summary>
    public bool HasHeroReady()
    {
        mPlayerData = XCPlayerManager.instance.Opponent;

        if (mPlayerData.heroDict.Count == 0)
        {
            return false;
        }

        return true;
    }

    bool initHeroEquipments()
    {
        UIItemRef uiRef = null;

        mPlayerData = XCPlayerManager.instance.Opponent;
        if (mPlayerData.heroDict.ContainsKey(mCurObjectID) == true)
        {
            if (mPlayerData.heroDict.TryGetValue(mCurObjectID, out mCurHeroData) == true)
            {
                // Old icons are removed only after the lookup succeeds, so a failed lookup leaves
                // the previous hero's icons in place.
                clearUIBagRefs(mUiEquipments);

                Debug.Log("this.mCurHeroData.equipment_list" + this.mCurHeroData.equipment_list.Count);
                // Icons are created in equipment_list order, and a null result from createHeroRef
                // is skipped.
                foreach (ValvaTix.Item itRef in mCurHeroData.equipment_list)
                {
                    uiRef = createHeroRef(itRef);
                    if (null == uiRef)
                    {
                        continue;
                    }
                    this.mUiEquipments.Add(uiRef);
                }
                return true;
            }
            return false;
        }
        else
            return false;
    }

    UIItemRef createHeroRef(ValvaTix.Item itRef)
    {
        UIItemRef uiRef = null;
        uiRef = XCItemDataManager.Instance.createUIItemRef(this.rootHeroEquipments, null, itRef);
        uiRef.cell = getEquipmentCell(uiRef);

        // Skill and recall parts get a 0.75 target zoom; every other part uses 1.
        if (uiRef.cell.mParts == EConfig.Parts.skill || uiRef.cell.mParts == EConfig.Parts.recall)
        {
            uiRef.mTargetZoom = 0.75f;
        }
        else
        {
            uiRef.mTargetZoom = 1;
        }
        // Drop and drag are switched off, so a click is the only interaction with these icons.
        uiRef.evtOnBagRefClick = onEquipmentClick;
        uiRef.evtOnBagRefDrop = null;
        uiRef.useDrag = false;

        uiRef.refresh(false);
        return uiRef;
    }

    /// <summary>
    /// Opens the item dialog only for equipment configs, and only when the dialog instance exists.
    /// </summary>
    void onEquipmentClick(UIItemRef uiRef)
    {
        if (uiRef.itRef.ItCf is EquipmentConfig)
        {
            if (null != UIItemDialogBox.sInstance)
            {
                UIItemDialogBox.sInstance.openDialogViewItem(uiRef.itRef);
            }
        }
    }

    /// <summary>
    /// Returns the first cell whose part equals the item's equipment part, or null when no cell
    /// matches.
    /// </summary>
    UICell getEquipmentCell(UIItemRef uiRef)
    {
        EquipmentConfig cnf = null;

        cnf = uiRef.itRef.ItCf as EquipmentConfig;
        foreach (UICell cell in mEquipmentCells)
        {
            if (cell.mParts == cnf.part)
            {
                return cell;
            }
        }

        return null;
    }
    /// <summary>
    /// Handlers are cleared before each Destroy so a destroyed icon stops calling back into this
    /// panel. The list is emptied at the end.
    /// </summary>
    void clearUIBagRefs(List<UIItemRef> uiRefs)
    {
        int i = 0;
        for (i = 0; i < uiRefs.Count; i++)
        {
            uiRefs[i].evtOnBagRefClick = null;
            uiRefs[i].evtOnBagRefDrop = null;
            Destroy(uiRefs[i].gameObject);
            uiRefs[i] = null;
        }
        uiRefs.Clear();
    }


    /// <summary>
    /// Plays the animation on the AnimControl found at "Root/Avatar" under the model. It does
    /// nothing if the transform, that child or the component is missing.
    /// </summary>
    void SetHeroAnim(Transform tran,AnimationType type)
    {
        if (tran == null)
        {
            return;
        }
        Transform avaterTransform = tran.Find("Root/Avatar");
        AnimControl roleAnim = null;
        if (null != avaterTransform)
        {
            roleAnim = avaterTransform.GetComponent<AnimControl>();
        }
        if (roleAnim != null)
        {
            roleAnim.ActionChange(type, false);
        }
    }

    /// <summary>
    /// Replaces the displayed model: destroys the previous one and resets hero3dRoot's rotation to
    /// zero, so each hero starts from the same orientation. It then spawns the current hero id,
    /// initializes it from mCurHeroData, and seats it under hero3dRoot at the origin with unit
    /// scale and a 160-degree yaw, idling.
    /// </summary>
    void MakeHero()
    {
        if (mHeroTrans != null)
        {
            Destroy(mHeroTrans.gameObject);
            mHeroTrans = null;
        }
        hero3dRoot.localEulerAngles = Vector3.zero;
        if (mHeroTrans == null)
        {
            mHeroTrans = EFCamera.instance.activeSceneManager.OnCreate(mCurObjectID, 1);
            mHero = mHeroTrans.GetComponent<Hero>();
            if (mHero != null)
            {
                // PutOnUI runs before Init, which receives the hero data.
                mHero.PutOnUI();
                mHero.Init(mCurHeroData);
            }
            mHeroTrans.parent = hero3dRoot;
            mHeroTrans.localPosition = Vector3.zero;
            mHeroTrans.localScale = Vector3.one;
            mHeroTrans.localEulerAngles = new Vector3(0.0f, 160.0f, 0.0f);

            SetHeroAnim(mHeroTrans, AnimationType.Idle);
        }
    }
    void ClearHeroTrans()
    {
        if (mHeroTrans != null)
        {
            Destroy(mHeroTrans.gameObject);
            mHeroTrans = null;
        }
    }
}
