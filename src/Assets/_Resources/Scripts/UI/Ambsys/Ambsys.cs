/*
 * Runs a panel for placing ambush soldiers inside resource buildings. Init gathers soldier cards
 * and building cards, and soldier-card clicks move soldiers from a card's remaining count into the
 * selected building. Capacity is tracked in _totalSpace and _usedSpace, and confirm dialogs route
 * back into DoAddAmbush or the clear handlers. On close, a chain of validators checks the edited
 * state against the live scene before the used soldiers are removed and each changed building's
 * data is written and sent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class Ambsys : CocUIBase {
	
	/// <summary>
	/// Single shared panel: it is created on first Show and reused, so the card lists below persist
	/// between openings.
	/// </summary>
	static Ambsys _instance;
	
	/// <summary>
	/// Pooled cards, one per eligible building; surplus cards from earlier openings are hidden, not
	/// removed.
	/// </summary>
	List<AmbBuilding> _buildingCards;
	/// <summary>
	/// Indexed by (id - 202): slot i must hold the soldier with id 202 + i, which
	/// GetSingleAmbushSpace, GetAmbushAvatarName and ValidateAmbushExchange rely on.
	/// </summary>
	AmbSoldier[] _soldierCards;
	
	public AmbBuilding m_PfBuilding;
	public AmbSoldier m_PfSoldier;
	
	public UIDraggablePanel m_PnlBuilding;
	public Transform m_GridBuilding;
	public Transform m_GridSoldier;
	
	public UIFilledSprite m_ProgCurrpop;
	public UILabel m_ValueCurrpop;
	public GameObject m_BtnClear;
	
	public Transform m_BuildingArrow;
	public UISprite m_BtnFillAll;
	
	AmbBuilding _selected;
	AmbSoldier _pressingCard;
	/// <summary>
	/// Count held while the replace-confirm dialog is open, consumed by ConfirmReplaceAmbush.
	/// </summary>
	int _replaceCount;
	int _totalSpace;
	int _usedSpace;
	
	
	public static Ambsys Instance { get { return _instance; } }
	

	/// <summary>
	/// Does nothing at all while TutWidgetReference.sInstance is null.
	/// </summary>
	public static void Show(EFBuilding building) {
		if (TutWidgetReference.sInstance == null) {
			return;
		}
		if (_instance == null) {
			_instance = CocUIUtility.CreateUI<Ambsys>("AmbushSystem");
		}
		_instance.Init(building);
	}
	
	public void SelectBuildingCard(AmbBuilding selected) {
		// A null argument falls back to the first card, so at least one building card must exist.
		if (selected == null) {
			selected = _buildingCards[0];
		}
		
		StartCoroutine(UpdateArrowPosition(selected.mThisTrans));
		BrareVioManager.SetCameraPosition(selected.mBuilding.transform.position);
		foreach (AmbBuilding cd in _buildingCards) {
			cd.OnSelectionChanged(cd == selected);
		}
		_selected = selected;
		RefreshInterface(true, false, false);
	}
	
	
	/// <summary>
	/// Adds up to count soldiers of the pressed card's type to the selected building, clamped by
	/// free space and by that card's remaining soldiers. Example: total 50, used 20, and the
	/// building holds another type using 10, so rest is 40; with space 5, maxCount is min(8,
	/// mRestCount).
	/// </summary>
	void DoAddAmbush(int count, bool confirm) {
		if (_selected == null || !_selected.gameObject.activeSelf) {
			return;
		}
		if (UIState != State.Opened) {
			return;
		}
		if (count <= 0) {
			return;
		}
		EFObjectID id = _pressingCard.mId;
		if (!IsValidAmbushType(id)) {
			return;
		}
		bool diffType = _selected.mAmbType != id;
		// Switching a building that already holds another type first asks for confirmation; a yes
		// re-enters here with confirm true.
		if (!confirm && diffType && _selected.mAmbCount > 0) {
			_replaceCount = count;
			EFGlobal.instance.dialogUI.InitComplex(ConfirmReplaceAmbush, COCLocalization.L.AMB_REPLACE, COCLocalization.L.SBM_WARNING, COCLocalization.L.DC_YES, COCLocalization.L.DC_NO);
			return;
		}
		
		int rest = GetRestSpace(id);
		int space = GetSingleAmbushSpace(id);
		if (space > rest) {
			return;
		}
		int maxCount = Math.Min(rest / space, _pressingCard.mRestCount);
		if (count > maxCount) {
			count = maxCount;
		}
		
		_pressingCard.mRestCount -= count;
		// A new type replaces the old count rather than adding to it, which is why GetRestSpace
		// counts the building's old usage as free.
		if (diffType) {
			_selected.mAmbType = id;
			_selected.mAmbCount = count;
			_selected.mAmbSpace = space;
		} else {
			_selected.mAmbCount += count;
		}
		RefreshInterface(diffType, true, true);
		_pressingCard = null;
	}
	
	
	/// <summary>
	/// Consumed per type is mTotalCount - mRestCount; types with none are dropped and both arrays
	/// are shrunk to the same length before storage and scene are updated.
	/// </summary>
	void DoConsumeSoldiers() {
		EFObjectID[] ids = new EFObjectID[_soldierCards.Length];
		int[] counts = new int[_soldierCards.Length];
		int num = 0;
		
		foreach (AmbSoldier s in _soldierCards) {
			int count = s.mTotalCount - s.mRestCount;
			if (count <= 0) {
				continue;
			}
			ids[num] = s.mId;
			counts[num++] = count;
		}
		if (num != ids.Length) {
			Array.Resize(ref ids, num);
			Array.Resize(ref counts, num);
		}
		XCPlayerManager.instance.mArmyData.UseStorage(ids, counts);
		EFCamera.instance.buildSceneManager.DestroyArmy(ids, counts);
	}
	
	/// <summary>
	/// Only buildings whose type or count differs from their saved data are rewritten, marked Dirty
	/// and given a new sign.
	/// </summary>
	void DoUpdateAmbushData() {
		foreach (AmbBuilding cd in _buildingCards) {
			if (cd.mBuilding == null) {
				continue;
			}
			ResourceCollectorData data = (ResourceCollectorData)cd.mBuilding.BuildingData;
			if ((int)cd.mAmbType != (int)data.ambushType || data.ambushCount != cd.mAmbCount) {
				data.ambushType = (int)cd.mAmbType;
				data.ambOCount = cd.mAmbCount;
				data.ambushCount = cd.mAmbCount;
				cd.mBuilding.Dirty = true;
				
				UpdateSign(cd.mBuilding, cd.mAmbType, cd.mAmbCount);
			}
		}
	}
	
	/// <summary>
	/// Soldiers are consumed before building data is written, and the message is pushed only when
	/// setData returns true.
	/// </summary>
	void DoSaveConfig() {
		DoConsumeSoldiers();
		DoUpdateAmbushData();
		EvtCmdCall cmd = new EvtCmdCall();
		if (cmd.setData(false)) {
			WorseAgent.PushMessage(cmd);
		}
	}
	
	
	/// <summary>
	/// Closes at once unless the active scene manager is the build scene manager.
	/// </summary>
	void Init(EFBuilding initBuilding) {
		XCBuildSceneManager sm = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
		if (sm == null) {
			Close();
			return;
		}
		
		// 准备数据
		EFObjectID[] avatarIds = ShopItemDatabase.Data.m_AmbuAvatars;
		AvatarPredefinedData apd = EFUtility.GetAvatarPredefinedData();
		InitSoldierCards(avatarIds, apd);

		List<EFObject> ambuildings = sm.GetEFObjects(new EFObjectID[]{ EFObjectID.BID_GoldMine, EFObjectID.BID_Farm }, null);
		BuildingPredefinedData bpd = EFUtility.GetBuildingPredefinedData();
		InitBuildingCards(ambuildings, bpd);
		
		// 准备界面
		UpdateSoldierCards(sm.GetMilitary());
		AmbBuilding selected;
		UpdateBuildingCards(initBuilding, out selected);
		
		Open(true);
		SelectBuildingCard(selected);
	}
	
	/// <summary>
	/// Runs once per panel lifetime; later openings keep the existing soldier cards.
	/// </summary>
	void InitSoldierCards(EFObjectID[] avatarIds, AvatarPredefinedData apd) {
		if (_soldierCards != null) {
			return;
		}
		
		_soldierCards = new AmbSoldier[avatarIds.Length];
		for (int i = 0; i < avatarIds.Length; ++i) {
			EFObjectID id = avatarIds[i];
			AmbSoldier sd = CocUIUtility.CreateInstance(m_PfSoldier, m_GridSoldier);
			sd.mSpace = apd.GetData(id).housingSpace;
			sd.mRestCount = 0;
			sd.mId = id;
			sd.Init();
			_soldierCards[i] = sd;
		}
		m_GridSoldier.GetComponent<UIGrid>().repositionNow = true;
	}
	
	/// <summary>
	/// Reuses the first old cards, creates more when there are extra buildings and hides the rest;
	/// e.g. with 3 old cards and 2 eligible buildings, cards 0 and 1 are reused and card 2 is
	/// hidden. Buildings with zero ambush volume get no card. _totalSpace is the volume sum
	/// truncated to int.
	/// </summary>
	void InitBuildingCards(List<EFObject> ambuildings, BuildingPredefinedData bpd) {
		if (_buildingCards == null) {
			_buildingCards = new List<AmbBuilding>();
		}
		
		int idx = 0, old = _buildingCards.Count;
		float sum = 0; _usedSpace = 0;
		foreach (EFObject iobj in ambuildings) {
			ResourceCollector building = iobj as ResourceCollector;
			if (building == null) {
				continue;
			}
			float vol = (float)((CollectorUpgradePredefinedData)bpd.GetUpgradeData(building.objectID, building.level)).m_AmbVol;
			if (vol <= 0) {
				continue;
			}
			AmbBuilding card;
			if (idx >= old) {
				card = CocUIUtility.CreateInstance(m_PfBuilding, m_GridBuilding);
				_buildingCards.Add(card);
			} else {
				card = _buildingCards[idx++];
				card.gameObject.SetActive(true);
			}
			ResourceCollectorData data = (ResourceCollectorData)building.BuildingData;
			card.mAmbType = (EFObjectID)(int)data.ambushType;
			card.mAmbCount = (int)data.ambushCount;
			card.mAmbSpace = GetSingleAmbushSpace(card.mAmbType);
			card.mBuilding = building;
			
			_usedSpace += card.UsedSpace;
			sum += vol;
		}
		for (int i = idx; i < old; ++i) {
			_buildingCards[i].Hide();
		}
		m_GridBuilding.GetComponent<UIGrid>().repositionNow = true;

		_totalSpace = (int)sum;
	}
	
	void UpdateSoldierCards(Dictionary<EFObjectID, WorseInt> armyList) {
		foreach (AmbSoldier cd in _soldierCards) {
			WorseInt i;
			// Types absent from the army count as zero.
			cd.UpdateState(armyList.TryGetValue(cd.mId, out i) ? (int)i : 0);
		}
	}
	
	/// <summary>
	/// If several cards match, the last one wins; with no match the first card is chosen.
	/// </summary>
	void UpdateBuildingCards(EFBuilding initBuilding, out AmbBuilding ambb) {
		ambb = null;
		foreach (AmbBuilding cd in _buildingCards) {
			if (cd.mBuilding == initBuilding) {
				ambb = cd;
			}
			cd.UpdateState();
		}
		if (ambb == null) {
			ambb = _buildingCards[0];
		}
	}
	
	
	
	/// <summary>
	/// Recomputes total volume and each valid type's housing space from predefined data and fails
	/// if either differs from the cached values.
	/// </summary>
	bool ValidateCachedData() {
		BuildingPredefinedData bpd = EFUtility.GetBuildingPredefinedData();
		AvatarPredefinedData avppd = EFUtility.GetAvatarPredefinedData();
		float sum = 0;
		foreach (AmbBuilding ambb in _buildingCards) {
			if (ambb.mBuilding == null) {
				continue;
			}
			sum += (float)((CollectorUpgradePredefinedData)bpd.GetUpgradeData(ambb.mBuilding.objectID, 
				ambb.mBuilding.level)).m_AmbVol;
			if (!IsValidAmbushType(ambb.mAmbType)) {
				continue;
			}
			int space = avppd.GetData(ambb.mAmbType).housingSpace;
			if (space != ambb.mAmbSpace) {
				return false;
			}
		}
		if (_totalSpace != (int)sum) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Besides checking capacity, this zeroes the count of any building whose stored space is not
	/// positive.
	/// </summary>
	bool ValidateAmbushSpace() {
		int usedSpace = 0;
		foreach (AmbBuilding ambb in _buildingCards) {
			if (ambb.mBuilding == null) {
				continue;
			}
			if (ambb.mAmbCount > 0) {
				if (ambb.mAmbSpace <= 0) { // 人已经消耗了
					ambb.mAmbCount = 0;
				} else {
					usedSpace += ambb.UsedSpace;
				}
			}
		}
		if (usedSpace > _totalSpace) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Fails if any type's consumed count exceeds what the army holds now.
	/// </summary>
	bool ValidateAmbushComsume() {
		XCBuildSceneManager bm = EFCamera.instance.buildSceneManager;
		var curr = (WorseDictionary<EFObjectID, WorseInt>)bm.GetMilitary();
		foreach (AmbSoldier ambs in _soldierCards) {
			int count = ambs.mTotalCount - ambs.mRestCount;
			WorseInt restSoldierCount;
			if (curr.TryGetValue(ambs.mId, out restSoldierCount)) {
				if (count > (int)restSoldierCount) {
					return false;
				}
			} else if (count > 0) { // 一个都没有，却要消耗
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Each building's net new soldiers must be covered by the consumed pool of that type: the
	/// whole count when the type changed, only the growth when it stayed. Example: saved 3, now 5
	/// of the same type needs 2 from the pool; saved 5, now 3 needs none.
	/// </summary>
	bool ValidateAmbushExchange() {
		int[] offset = new int[_soldierCards.Length];
		for (int i = 0; i < _soldierCards.Length; ++i) {
			AmbSoldier ambs = _soldierCards[i];
			offset[i] = ambs.mTotalCount - ambs.mRestCount;
		}
		foreach (AmbBuilding ambb in _buildingCards) {
			if (ambb.mBuilding == null) {
				continue;
			}
			if (!IsValidAmbushType(ambb.mAmbType)) {
				continue;
			}
			EFObjectID newType = ambb.mAmbType;
			int newCount = ambb.mAmbCount;
			ResourceCollectorData data = (ResourceCollectorData)ambb.mBuilding.BuildingData;
			EFObjectID oldType = (EFObjectID)(int)data.ambushType;
			int oldCount = (int)data.ambushCount;
			if (newType == oldType) {
				if (newCount > oldCount) {
					newCount -= oldCount;
				} else if (newCount <= oldCount) {
					continue;
				}
			}
			int index = (int)newType - 202;
			int currCount = offset[index];
			if (currCount >= newCount) {
				offset[index] -= newCount;
			} else {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Runs in this order, treats an exception as failure and shows one error dialog at the first
	/// failure.
	/// </summary>
	bool ExecuteValidators() {
		Func<bool>[] validator = new Func<bool>[] {
			ValidateCachedData,
			ValidateAmbushComsume,
			ValidateAmbushExchange,
			ValidateAmbushSpace,
		};
		foreach (Func<bool> m in validator) {
			bool result;
			try {
				result = m();
			} catch (Exception) {
				result = false;
			}
			if (!result) {
				EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.AMB_SAVEERR, COCLocalization.L.SBM_WARNING);
				return false;
			}
		}
		return true;
	}

	
	void OnFillAllClick() {
		EFGlobal.instance.popupTips.PushTip("这个功能还没有做完", Color.grey);
	}
	
	void OnCloseClick() {
		Close();
	}
	
	void OnHelpClick() {
		HelpLog.Init(HelpLog.HelpType.Ambush, true);
	}
	
	void OnSoldierCardClick(LongPressData d) {
		_pressingCard = (AmbSoldier)d.Sender;
		// A long press asks for int.MaxValue, which DoAddAmbush clamps to as many as fit.
		DoAddAmbush(d.IsLongPress ? int.MaxValue : 1, false);
	}
	
	/// <summary>
	/// A long press offers to clear the whole building and a short one offers to remove a single
	/// soldier.
	/// </summary>
	void OnClearClick(LongPressData d) {
		DialogUI.deResult f;
		string confirm;
		if (d.IsLongPress) {
			f = ConfirmClearAllAmbush;
			confirm = COCLocalization.L.AMB_CLRACONF;
		} else {
			f = ConfirmClearOneAmbush;
			confirm = COCLocalization.L.AMB_CLROCONF;
		}
		EFGlobal.instance.dialogUI.InitComplex(f, confirm, COCLocalization.L.SBM_WARNING, COCLocalization.L.DC_YES, COCLocalization.L.DC_NO);
	}
	
	/// <summary>
	/// When any validator fails, nothing is consumed or saved.
	/// </summary>
	protected override void OnClose() {
		if (!ExecuteValidators()) {
			return;
		}
		DoSaveConfig();
	}
	
	protected override void OnOpenComplete() {
		enabled = true;
	}
	
	void ConfirmReplaceAmbush(bool result) {
		if (result && _pressingCard != null) {	// 原来有，现在不要
			if (_replaceCount > 0) {
				DoAddAmbush(_replaceCount, true);
			}
		}
		// Reset whether or not the player confirmed.
		_replaceCount = 0;
	}
	
	void ConfirmClearAllAmbush(bool result) {
		if (result == false) {
			return;
		}
		_selected.mAmbType = EFObjectID.ID_None;
		_selected.mAmbCount = 0;
		RefreshInterface(true, true, true);
	}
	
	void ConfirmClearOneAmbush(bool result) {
		if (result == false) {
			return;
		}
		_selected.mAmbCount -= 1;
		RefreshInterface(true, true, true);
	}
	
	
	public static bool IsValidAmbushType(EFObjectID id) {
		// Accepts ids 202 to 214 inclusive, 13 values in all, matching the soldier-card indexing.
		return (int)id >= 202 && (int)id < 215;
	}
		
	int GetSingleAmbushSpace(EFObjectID id) {
		return IsValidAmbushType(id) ? _soldierCards[(int)id - 202].mSpace : 0;
	}
	
	/// <summary>
	/// Needs a live instance and a valid id.
	/// </summary>
	public static string GetAmbushAvatarName(EFObjectID id) {
		return _instance._soldierCards[(int)id - 202].m_AvatarIcon.spriteName;
	}
	
	/// <summary>
	/// Free space, plus the selected building's own usage when the id differs from its current
	/// type, since replacing frees it. Example: total 50, used 30, selected uses 10 of another
	/// type, which gives 30.
	/// </summary>
	public int GetRestSpace(EFObjectID id) {
		int leave = _totalSpace - _usedSpace;
		if (_selected.mAmbType != id) {
			leave += _selected.UsedSpace;
		}
		return leave;
	}
	
	/// <summary>
	/// Waits one frame before reading the card's position, then tweens the arrow over 0.1 s to x
	/// 110, at the card's y offset by the grid's y.
	/// </summary>
	IEnumerator UpdateArrowPosition(Transform tsfSelectedBuilding) {
		yield return null;
		
		if (tsfSelectedBuilding != null) {
			TweenPosition.Begin(m_BuildingArrow.gameObject, 0.1f, 
				new Vector3(110, tsfSelectedBuilding.localPosition.y + m_GridBuilding.transform.localPosition.y, 0));
		}
	}
	
	/// <summary>
	/// Recounts _usedSpace from all cards only when asked; otherwise the cached value is drawn.
	/// </summary>
	void UpdateProgress(bool refreshUsedSpace) {
		if (refreshUsedSpace) {
			_usedSpace = 0;
			foreach (AmbBuilding cd in _buildingCards) {
				_usedSpace += cd.UsedSpace;
			}
		}

		m_ProgCurrpop.fillAmount = (float)_usedSpace / _totalSpace;
		m_ValueCurrpop.text = _usedSpace.ToString() + "/" + _totalSpace.ToString();
	}
	
	/// <summary>
	/// updateType redraws the selected card, diffType is passed to it, and updateCount recounts
	/// used space; the clear button shows only while the selection uses space.
	/// </summary>
	void RefreshInterface(bool diffType, bool updateType, bool updateCount) {
		if (updateType) _selected.UpdateAmbush(diffType);
		if (_pressingCard != null) _pressingCard.UpdateCount();
		UpdateProgress(updateCount);
		m_BtnClear.SetActive(_selected.UsedSpace > 0);
		foreach (AmbSoldier cd in _soldierCards) {
			cd.OnSelectionChanged();
		}
	}
	
	/// <summary>
	/// Removes the sign for an empty or invalid ambush. Otherwise it reuses or creates the child
	/// under BuildingRoot, slightly in front at z -0.01, and picks the sprite "AB_" plus the
	/// numeric id, e.g. "AB_205". Without a BuildingRoot it does nothing.
	/// </summary>
	public static void UpdateSign(EFBuilding bu, EFObjectID id, int count) {
		Transform trans = bu.transform;
		Transform ambs = trans.Find("BuildingRoot/AmbSign");
		if (count <= 0 || !IsValidAmbushType(id)) {
			if (ambs) {
				Destroy(ambs.gameObject);
			}
			return;
		}
		
		tk2dSprite si;
		if (ambs) { // update
			si = ambs.GetComponent<tk2dSprite>();
		} else {
			Transform buro = trans.Find("BuildingRoot");
			if (!buro) {
				return;
			}
			si = Resources.Load<tk2dSprite>("UI/Prefab/AmbSign");
			si = CocUIUtility.CreateInstance(si, buro, new Vector3(0, 0, -0.01f), Quaternion.identity, Vector3.one);
			si.name = "AmbSign";
		}
		si.spriteId = si.GetSpriteIdByName("AB_" + ((int)id).ToString());
	}
}
