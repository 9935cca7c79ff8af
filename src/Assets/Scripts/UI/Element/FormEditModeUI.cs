/*
 * Drives the panel of unplaced items shown while a defence layout is edited. It groups the pending
 * buildings in the data manager's edit list into one card per object and level, and keeps those
 * cards in step as buildings leave or return to the panel. Hero rally points go either onto the
 * map or into the panel. mFormEdit is rebuilt from the data manager on demand, while mFormCard
 * holds the live card objects. Button handlers go through confirm dialogs to save, copy, clear or
 * exit, and a save is sent as a layout message whose callback clears isDirty.
 */
using UnityEngine;
using ValvaTix;
using System.Collections;
using System.Collections.Generic;

public class FormEditModeUI : MonoBehaviour
{
  public  UICenterGrid                troopGrid;
  public  GameObject                  cardPrefab;
  public  UIButtonEx                  btnApply;
  public  UIButtonEx                  btnCopy;
  public  UIButtonEx                  btnExit;
  public  UILabelEx                   lblTips;

  /// <summary>
  /// Set by adds, removals and copies and cleared only by OnSaveCallBack; OnExitClick uses it to
  /// decide whether to ask about saving first.
  /// </summary>
  private bool                        isDirty = false;
  /// <summary>
  /// True when the edited map is the player's current match map (0–1) or current city war map
  /// (2–3); a save then requires every pending item to be placed.
  /// </summary>
  private bool                        isCurMap = false;
  /// <summary>
  /// One entry per object and level pair, with a count of pending copies, rebuilt by
  /// AddDataToFormList.
  /// </summary>
  public  List<FormEditData>          mFormEdit = new List<FormEditData>();
  public  List<FormEditCard>          mFormCard = new List<FormEditCard>();

  /// <summary>
  /// Rebuilds the cards from fresh pending data and then re-creates rally points; isReset true
  /// (from OnRemoveHandle) skips RemoveBuildIfCover.
  /// </summary>
  public void Init(bool isReset)
  {
    AddDataToFormList();
    foreach (FormEditCard item in mFormCard)
    {
      Destroy(item.gameObject);
    }

    mFormCard.Clear();
    foreach (FormEditData item in mFormEdit)
    {
      FormEditCard script = (Instantiate(cardPrefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<FormEditCard>();
      script.Init((EFObjectID)item.objectID, (int)item.number, (int)item.level);
      script.gameObject.transform.parent = troopGrid.transform;
      script.gameObject.transform.localPosition = Vector3.zero;
      script.gameObject.transform.localScale = Vector3.one;
      // The name is the enum name plus the level padded to two digits, so level 3 gives a suffix
      // of "03".
      script.gameObject.name = ((EFObjectID)item.objectID).ToString() + ((int)item.level).ToString("D2");
      mFormCard.Add(script);
    }
    troopGrid.repositionNow = true;

    isCurMap = false;
    btnApply.Enable();
    lblTips.gameObject.SetActive(false);
    // For example, with FormMapNo 2 and mCurCityWarMapNo 2 the tip is shown, apply is disabled and
    // isCurMap becomes true.
    if (BrareVioManager.instance.FormMapNo == XCPlayerManager.instance.Player.mCurCityWarMapNo &&
        BrareVioManager.instance.FormMapNo >= 2 && BrareVioManager.instance.FormMapNo <= 3)
    {
      lblTips.text = COCLocalization.L.IBT_CurCityWarMap;
      btnApply.Disable();
      isCurMap = true;
      lblTips.gameObject.SetActive(true);
    }

    if (BrareVioManager.instance.FormMapNo == XCPlayerManager.instance.Player.mCurMatchMapNo &&
        BrareVioManager.instance.FormMapNo >= 0 && BrareVioManager.instance.FormMapNo <= 1)
    {
      lblTips.text = COCLocalization.L.IBT_CurMatchMap;
      btnApply.Disable();
      isCurMap = true;
      lblTips.gameObject.SetActive(true);
    }

    CreateEditRallyPoint();
    if (!isReset)
    {
      RemoveBuildIfCover();
    }
  }

  /// <summary>
  /// A hero with defenceEditPos -1 or 0 is unplaced and gets a panel card only if its slotIndex is
  /// nonzero. Any other hero gets a rally point object created on the scene at that position.
  /// </summary>
  void CreateEditRallyPoint()
  {
    foreach (HeroData head in XCPlayerManager.instance.Player.heroDict.Values)
    {
      if(head.defenceEditPos == -1 || head.defenceEditPos == 0)
      {
        if(head.slotIndex != 0)
        {
          // AddUiItem never merges rally point cards, so each unplaced hero gets its own card,
          // tagged with its heroID.
          Transform tf = BrareVioManager.instance.formEditUI.AddUiItem(EFObjectID.BID_RallyPoint, 1);
          if(tf != null)
          {
            RallyPoint rp = tf.GetComponentInChildren<RallyPoint>();
            rp.heroID = (EFObjectID)head.objectID;
            tf.GetComponent<FormEditCard>().heroID = rp.heroID;
          }
        }

        continue;
      }

      BuildingData bd = new BuildingData((int)EFObjectID.BID_RallyPoint,1,head.defenceEditPos,EFStateID.STATE_Idle);
      RallyPoint rp1 = EFCamera.instance.activeSceneManager.OnCreate(bd) as RallyPoint;
      rp1.heroID = (EFObjectID)head.objectID;
    }
  }

	void Update()
  {
	}

  /// <summary>
  /// Pending counts are rebuilt first. If the pair still has pending copies and a matching
  /// non-rally card exists, that card takes the new count and the method returns without marking
  /// dirty. Otherwise the matching card is destroyed, and for rally points only the one whose
  /// heroID matches.
  /// </summary>
  public void RemoveUiItem(EFObjectID objectID, int level, EFObjectID heroID)
  {
    AddDataToFormList();
    bool bExist = false;
    FormEditCard removeItem = null;
    foreach (FormEditData item in mFormEdit)
    {
      if(item.objectID == (int)objectID && item.level == level)
      {
        foreach (FormEditCard script in mFormCard)
        {
          if (script.mObjectID == objectID && script.mLevel == level &&
            script.mObjectID != EFObjectID.BID_RallyPoint)
          {
            bExist = true;
            script.SetNumber(item.number);
            return;
          }
        }
      }
    }

    if (!bExist)
    {
      foreach (FormEditCard script in mFormCard)
      {
        if (script.mObjectID == objectID && script.mLevel == level)
        {
          if (script.mObjectID == EFObjectID.BID_RallyPoint)
          {
            if (script.heroID == heroID)
            {
              Destroy(script.gameObject);
              removeItem = script;
              // Destroy takes effect at the end of the frame, so repositioning waits a frame to
              // keep the destroyed card out of the layout.
              StartCoroutine(WaitAndRefresh());
            }
          }
          else
          {
            Destroy(script.gameObject);
            removeItem = script;
            StartCoroutine(WaitAndRefresh());
          }
        }
      }

      if (removeItem != null)
      {
        mFormCard.Remove(removeItem);
      }
    }
    isDirty = true;
  }

  /// <summary>
  /// For a non-rally item that already has a card, the count is raised and null is returned.
  /// Otherwise a new card is made and its transform returned, which CreateEditRallyPoint checks for
  /// null.
  /// </summary>
  public Transform AddUiItem(EFObjectID objectID, int level)
  {
    if (objectID != EFObjectID.BID_RallyPoint)
    {
      foreach (FormEditCard script in mFormCard)
      {
        if (script.mObjectID == objectID && script.mLevel == level)
        {
          script.AddNumber();
          isDirty = true;
          return null;
        }
      }
    }

    FormEditCard script1 = (Instantiate(cardPrefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<FormEditCard>();
    script1.Init(objectID, 1, level);
    script1.gameObject.transform.parent = troopGrid.transform;
    script1.gameObject.transform.localPosition = Vector3.zero;
    script1.gameObject.transform.localScale = Vector3.one;
    script1.gameObject.name = objectID.ToString() + level.ToString("D2");
    mFormCard.Add(script1);
    troopGrid.repositionNow = true;
    isDirty = true;
    return script1.gameObject.transform;
  }

  public void ClearUiItem()
  {
    foreach (FormEditCard item in mFormCard)
    {
      Destroy(item.gameObject);
    }

    // Repositioning is deferred a frame for the same reason as in RemoveUiItem: destroyed cards
    // still exist until the frame ends.
    StartCoroutine(WaitAndRefresh());
    mFormCard.Clear();
    mFormEdit.Clear();
  }

  IEnumerator WaitAndRefresh()
  {
    yield return null;
    troopGrid.repositionNow = true;
  }

  public void ClearAllSelect()
  {
    foreach (FormEditCard script in mFormCard)
    {
      script.UnSelect();
    }
  }

  /// <summary>
  /// Clicks the matching card only if the pending data, as of its last rebuild, holds that object
  /// and level pair.
  /// </summary>
  public void SelectAnotherBuilding(EFObjectID objectID, int level)
  {
    foreach (FormEditData item in mFormEdit)
    {
      if (item.objectID == (int)objectID && item.level == level)
      {
        foreach (FormEditCard script in mFormCard)
        {
          if (script.mObjectID == objectID && script.mLevel == level)
          {
            script.OnClick();
            return;
          }
        }
      }
    }
  }

  /// <summary>
  /// Reads mFormEdit as it stood at the last rebuild, reporting whether a wall of this level is
  /// still pending.
  /// </summary>
  public bool CheckAnotherWall(int level)
  {
    foreach (FormEditData item in mFormEdit)
    {
      if (item.objectID == (int)EFObjectID.BID_Wall && item.level == level)
      {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Counts duplicates by linear search. For example, pending [wall L2, wall L2, cannon L1] yields
  /// a wall L2 entry numbered 2 and a cannon L1 entry numbered 1.
  /// </summary>
  void AddDataToFormList()
  {
    mFormEdit.Clear();
    var buildingDataList = XCDataManager.instance.mEditUnBuildingData;

    foreach (BuildingData item in buildingDataList)
    {
      bool isAdd = false;
      foreach (FormEditData data in mFormEdit)
      {
        if (data.objectID == item.objectID && data.level == item.level)
        {
          data.number++;
          isAdd = true;
          break;
        }
      }

      if (!isAdd)
      {
        FormEditData data = new FormEditData((EFObjectID)item.objectID, 1, item.level);
        mFormEdit.Add(data);
      }
    }
  }

  /// <summary>
  /// With unsaved edits the confirm dialog calls ExitClickHandle with the user's choice; otherwise
  /// exit proceeds directly.
  /// </summary>
  void OnExitClick()
  {
    if (isDirty)
    {
      EFGlobal.instance.dialogUI.InitComplex(ExitClickHandle, COCLocalization.L.IBT_SaveTips);
    }
    else
    {
      ExitClickHandle(true);
    }
  }

  void ExitClickHandle(bool ret)
  {
    if (ret)
    {
      CloudFadeUI.instance.FadeIn();
      // The delegate is assigned after FadeIn is called, and CloudFadeInEnd_EditEnd runs when the
      // fade animation ends.
      CloudFadeUI.instance.animEndDelegate = CloudFadeInEnd_EditEnd;
    }
  }

  void CloudFadeInEnd_EditEnd()
  {
    (EFCamera.instance.activeSceneManager as XCEditSceneManager).ResetAllBuildingInFormEdit();
    ClearUiItem();
    BrareVioManager.instance.FormEditToBuild();
  }

  void OnCopyClick()
  {
    EFGlobal.instance.dialogUI.InitComplex(onCopyClickCallback, COCLocalization.L.IBT_CopyFormTips);
  }

  /// <summary>
  /// Resets the scene and copies all buildings into the edit data. Each hero's edit position is
  /// then set to its defence position, and rally points are rebuilt. ClearUiItem runs before
  /// CreateEditRallyPoint so that the old rally cards are gone before new ones are made.
  /// </summary>
  void onCopyClickCallback(bool ret)
  {
    if (ret)
    {
      (EFCamera.instance.activeSceneManager as XCEditSceneManager).ClearSelect();
      (EFCamera.instance.activeSceneManager as XCEditSceneManager).ResetAllBuildingInFormEdit();
      XCDataManager.instance.CopyAllToEditBuildData();
      ClearUiItem();
      foreach (HeroData head in XCPlayerManager.instance.Player.heroDict.Values)
      {
        head.defenceEditPos = head.defencePos;
      }
      CreateEditRallyPoint();
      isDirty = true;
    }
  }

  /// <summary>
  /// A current map saves only once nothing is left pending. A current match map (0–1) goes through
  /// a save-and-apply confirmation, while a current city war map is simply saved. Any other map is
  /// saved directly.
  /// </summary>
  void OnSaveClick()
  {
    if (isCurMap)
    {
      if (CheckMapIsReady())
      {
        // 地图需要提示服务器
        if (BrareVioManager.instance.FormMapNo >= 0 && BrareVioManager.instance.FormMapNo <= 1)
        {
          EFGlobal.instance.dialogUI.InitComplex(SaveAndApplyHandle, COCLocalization.L.IBT_ApplyMapTips);
        }
        else
        {
          WorseAgent.PushMessage(new EvtSetLayout(OnSaveCallBack, BrareVioManager.instance.FormMapNo));
        }
      }
      else
      {
        EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IBT_CurMapNotReady);
      }
    }
    else
    {
      WorseAgent.PushMessage(new EvtSetLayout(OnSaveCallBack, BrareVioManager.instance.FormMapNo));
    }
  }

  void SaveAndApplyHandle(bool ret)
  {
    if (ret)
    {
      WorseAgent.PushMessage(new EvtSetLayout(OnSaveAndApplyCallBack, BrareVioManager.instance.FormMapNo));
    }
  }

  /// <summary>
  /// Records the saved map as the player's current match or city war map by its number range, then
  /// builds an apply event whose callback offers a game reset.
  /// </summary>
  void OnSaveAndApplyCallBack()
  {
    if (BrareVioManager.instance.FormMapNo >= 0 && BrareVioManager.instance.FormMapNo <= 1)
    {
      XCPlayerManager.instance.Player.mCurMatchMapNo = BrareVioManager.instance.FormMapNo;
    }
    else if (BrareVioManager.instance.FormMapNo >= 2 && BrareVioManager.instance.FormMapNo <= 3)
    {
      XCPlayerManager.instance.Player.mCurCityWarMapNo = BrareVioManager.instance.FormMapNo;
    }

    new EvtApplyMapNo(OnApplyCallBack);
  }

  /// <summary>
  /// On confirmation, sends the layout for FormMapNo with OnSaveCallBack, the same message
  /// OnSaveClick sends.
  /// </summary>
  void OnSaveTipsHandle(bool ret)
  {
    if (ret)
    {
      WorseAgent.PushMessage(new EvtSetLayout(OnSaveCallBack, BrareVioManager.instance.FormMapNo));
    }
  }
  
  void OnSaveCallBack()
  {
    isDirty = false;
  }

  /// <summary>
  /// Overlaps are cleared first, so buildings removed by RemoveBuildIfCover are counted as pending
  /// when readiness is checked.
  /// </summary>
  void OnCopyApply()
  {
    RemoveBuildIfCover();
    if (CheckMapIsReady())
    {
      EFGlobal.instance.dialogUI.InitComplex(SaveAndApplyHandle, COCLocalization.L.IBT_ApplyMapTips);
    }
    else
    {
      EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IBT_ApplyMapNotReady);
    }
  }

  void OnApplyCallBack()
  {
    EFGlobal.instance.dialogUI.InitSimple(EFGlobal.ResetGame, COCLocalization.L.IBT_ApplyMapResetTips);
  }

  void OnRemoveClick()
  {
    EFGlobal.instance.dialogUI.InitComplex(OnRemoveHandle, COCLocalization.L.IBT_RemoveTips);
  }

  /// <summary>
  /// After everything is taken off the map, Init(true) rebuilds the panel from the data manager and
  /// skips RemoveBuildIfCover.
  /// </summary>
  void OnRemoveHandle(bool ret)
  {
    if (ret)
    {
      (EFCamera.instance.activeSceneManager as XCEditSceneManager).ClearSelect();
      (EFCamera.instance.activeSceneManager as XCEditSceneManager).ResetAllBuildingInFormEditWithoutNature();
      XCDataManager.instance.RemoveAllFromMap();
      ClearUiItem();
      Init(true);
    }
  }

  /// <summary>
  /// A map is ready only when the pending list is empty.
  /// </summary>
  bool CheckMapIsReady()
  {
    if(XCDataManager.instance.mEditUnBuildingData.Count == 0)
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// For every building that overlaps another in the edit map, a building outside the
  /// Obstacle0–Obstacle13 range removes itself. For an obstacle, the building covering it is
  /// removed instead, so obstacles stay in place.
  /// </summary>
  void RemoveBuildIfCover()
  {
    EFBuilding[] buildingList = EFCamera.instance.activeSceneManager.root.GetComponentsInChildren<EFBuilding>();
    foreach (EFBuilding bd in buildingList)
    {
      if (XCMapManager.instance.IsOccupancyForEdit(bd.BuildingRect, bd.uID))
      {
        if (bd.objectID < EFObjectID.BID_Obstacle0 || bd.objectID > EFObjectID.BID_Obstacle13)
        {
          RemoveBuilding(bd);
        }
        else
        {
          EFBuilding cover_building = XCMapManager.instance.FindOccupancyForEdit(bd.BuildingRect, bd.uID);
          if (cover_building != null)
          {
            RemoveBuilding(cover_building);
          }
        }
      }
    }
  }

  public void RemoveBuilding(EFBuilding building)
  {
    if (building != null)
    {
      (EFCamera.instance.activeSceneManager as XCEditSceneManager).RemoveBuildingBase(building);
    }
  }
}

/// <summary>
/// One panel entry. Note that the constructor takes number before level, matching the calls in
/// AddDataToFormList.
/// </summary>
public class FormEditData
{
  public int objectID;
  public WorseInt level;
  public WorseInt number;

  public FormEditData(EFObjectID id, WorseInt num, WorseInt lv)
  {
    objectID = (int)id;
    number = num;
    level = lv;
  }
}
