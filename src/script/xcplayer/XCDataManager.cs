/*
 * Converts building state between scene objects and Hashtable records, and keeps the building
 * lists used for syncing, loading and edit mode. Saving gathers dirty buildings, or all of them,
 * from a scene manager into mUpdateBuildingData and turns each into a Hashtable under "map" with
 * DataToJson. Loading fills the same list from Hashtable records (JsonToData) or from packed map
 * bytes, sorts it with SortBuilding and passes it to the active scene manager's OnCreate and then
 * LateOnCreate. Edit mode moves entries between mEditBuildingData (placed) and mEditUnBuildingData
 * (unplaced), matching them by uniqueID. InitData must have run before any list is used; the save
 * and load entry points call it, but the edit-mode methods do not.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class XCDataManager : MonoBehaviour {
	BrareVioManager ptrGameManager;
	
	public List<ObjectData> mBuildingData = null;						//!< 建筑物数据(同步数据)
	/// <summary>
	/// Shared scratch list: saving, CreateBuildingData and LoadSingleMap each clear and refill it,
	/// and this same instance is what gets passed to OnCreate, so a later save or load empties it.
	/// </summary>
	List<ObjectData> mUpdateBuildingData = null;					//!< 更新的建筑物列表(同步数据)

	public List<ObjectData> mEditUnBuildingData = null;				//!< 编辑模式里未布置在地图上的建筑物
	public List<ObjectData> mEditBuildingData = null;				//!< 编辑模式里已布置在地图上的建筑物

	/// <summary>
	/// Exposes the shared list itself, so callers see every later clear and refill.
	/// </summary>
	internal List<ObjectData> UpdateBuildingData {
		get {
			return mUpdateBuildingData;
		}
	}

	private static XCDataManager _instance = null;
	/// <summary>
	/// Returns whichever instance ran Awake first, and null before any has.
	/// </summary>
	public static XCDataManager instance {
		get {
			if ( null == _instance ) {
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// The first instance to wake keeps the static slot; any later instance is left running but
	/// never replaces it.
	/// </summary>
	void Awake() {
		if(null != _instance) {
			return;
		}
		
		_instance = this;
	}

	/// <summary>
	/// Creates only the lists that are still null, so calling it repeatedly keeps their contents.
	/// </summary>
	public void InitData() {
		if (ptrGameManager == null) {
			ptrGameManager = BrareVioManager.instance;
		}

		if (mBuildingData == null) {
			mBuildingData = new List<ObjectData>();
		}

		if (mUpdateBuildingData == null) {
			mUpdateBuildingData = new List<ObjectData>();
		}

		if (mEditUnBuildingData == null) {
			mEditUnBuildingData = new List<ObjectData>();
		}

		if (mEditBuildingData == null) {
			mEditBuildingData = new List<ObjectData>();
		}
	}

	/// <summary>
	/// With NeedUpdateAll, every building is collected and its Dirty flag is left as it is.
	/// Otherwise only dirty buildings are collected and their flag is reset, so a second call with
	/// no changes in between collects nothing.
	/// </summary>
	void ScriptToData(bool NeedUpdateAll, bool isPlayer) {
		bool IsUpdate = false;
		mUpdateBuildingData.Clear();

		IEnumerable<EFBuilding> buildingList;
		// isPlayer reads the build scene; otherwise the active scene is read.
		if (isPlayer) {
			buildingList = EFCamera.instance.buildSceneManager.GetBuildingList();
		} else {
			buildingList = EFCamera.instance.activeSceneManager.GetBuildingList();
		}
		foreach (EFBuilding building in buildingList) {
			if ( NeedUpdateAll ) {
				IsUpdate = true;
			} else if (building.Dirty) {
				IsUpdate = true;
				building.Dirty = false;
			} else {
				IsUpdate = false;
			}

			if(IsUpdate) {
				BuildingData buildingData = building.BuildingData;
				mUpdateBuildingData.Add(buildingData);
			}
		}
	}
	
	/// <summary>
	/// Returns the Hashtable built by MakeJsonData, or null when no building qualified, so callers
	/// must check for null.
	/// </summary>
	public Hashtable SaveToString(bool needAllUpdate, bool isPlayer) {
		Hashtable jsonObject = MakeJsonData(needAllUpdate, isPlayer);
 		return jsonObject;
	}
	
	Hashtable MakeJsonData(bool needAllUpdate, bool isPlayer) {
		Hashtable root = new Hashtable();

		InitData();

		ScriptToData(needAllUpdate, isPlayer);
		// Example: needAllUpdate false and no dirty building leaves the list empty, so null is
		// returned rather than a root with an empty "map".
		if (mUpdateBuildingData.Count < 1) {
			return null;
		}
		ArrayList buildingdataList = new ArrayList();

		BuildingData buildInfoData;
		for (int i = 0; i < mUpdateBuildingData.Count; i++) {
			buildInfoData = mUpdateBuildingData[i] as BuildingData;
			
			buildingdataList.Add(this.DataToJson(buildInfoData));
		}

		// "map" is the key that CreateBuildingData and LoadFormEditData read back.
		root["map"] = buildingdataList;

		return root;
	}

	/// <summary>
	/// Decodes the challenge index and difficulty from the game manager's single value, resets the
	/// opponent's resources from that challenge, then loads the challenge map.
	/// </summary>
	public void SetupLocalLevel() {
		PlayerData opponentPlayer = XCPlayerManager.instance.Opponent;

		int idx, dif;
		idx = RuntimeSingle.Unpack(EFGameManager.instance.single, out dif);
		SinglePlayData.Challenge cdata = SinglePlayData.GetChallenge(idx, dif);

		// 敵データリセット
		opponentPlayer.heroDict.Clear();
		// Gold is set to 0 first and overwritten below; the opponent's gems are set to 0 and its
		// food is taken from the challenge.
		opponentPlayer.InitGem(0);
		opponentPlayer.InitFood((int)cdata.Food);
		opponentPlayer.InitGold(0);
		opponentPlayer.GuildInfo.HasGuild = false;

		// A first play gives full Gold. Replays give Gold/(Star+2) with integer division, e.g.
		// Gold 1000 at Star 2 gives 250 and Gold 1001 at Star 0 gives 500; a star value outside
		// 0–3 gives 0.
		if (cdata.IsPlayed == false) {
			opponentPlayer.InitGold((int)cdata.Gold);
		} else {
			switch (cdata.Star) {
			case 0:
				opponentPlayer.InitGold((int)cdata.Gold / 2);
				break;
			case 1:
				opponentPlayer.InitGold((int)cdata.Gold / 3);
				break;
			case 2:
				opponentPlayer.InitGold((int)cdata.Gold / 4);
				break;
			case 3:
				opponentPlayer.InitGold((int)cdata.Gold / 5);
				break;
			default:
				opponentPlayer.InitGold(0);
				break;
			}
		}

		LoadSingleMap(idx, dif, cdata.Map);
	}

	/// <summary>
	/// Does nothing in edit mode or when the active scene is neither a battle nor a PVP scene. A
	/// negative idx skips setting the opponent's nickname.
	/// </summary>
	internal void LoadSingleMap(int idx, int dif, byte[] data) {
		if (EFGlobal.instance.isEditMode) {
			return;
		}

		XCSceneManager sceneManager = EFCamera.instance.activeSceneManager;
		if (!(sceneManager is XCBattleSceneManager) && !(sceneManager is XCPVPSceneManager)) {
			return;
		}

		InitData();

		if (idx >= 0) {
			XCPlayerManager.instance.Opponent.SetNickName(RuntimeSingle.GetName(idx, dif));
		}

		// Alias of the shared list; it is cleared before RuntimeSingle.LoadMap fills it from the
		// byte data.
		List<ObjectData> building_list = mUpdateBuildingData;
		building_list.Clear();
		RuntimeSingle.LoadMap(building_list, data);
		building_list.Sort(SortBuilding);
		sceneManager.OnCreate(building_list);
		sceneManager.LateOnCreate();
	}

	/// <summary>
	/// InitData comes first because CreateBuildingData clears lists that may still be null.
	/// </summary>
	public void LoadFromString(Hashtable str) {		
		InitData();

		CreateBuildingData(str);
	}
	
	/// <summary>
	/// A null table, or a "map" value that is not an ArrayList, passes an empty list to OnCreate
	/// and returns without calling LateOnCreate.
	/// </summary>
	private void CreateBuildingData(Hashtable data) {
		XCSceneManager sceneManager = EFCamera.instance.activeSceneManager;
		ArrayList buildingdataList = data == null ? null : data["map"] as ArrayList;
		if(buildingdataList == null) {
			sceneManager.OnCreate(new List<ObjectData>());
			return;
		}

		// Only the build scene rebuilds mBuildingData, the persistent list that edit mode reads;
		// other scenes leave it untouched.
		var buildSceneManager = sceneManager as XCBuildSceneManager;
		bool isBuild = buildSceneManager != null;
		int buildLength = buildingdataList.Count;

		mUpdateBuildingData.Clear();

		if (isBuild) {
			mBuildingData.Clear();
		}

		for (int i = 0; i < buildLength; i++) {
			// The direct cast throws if an entry is not a Hashtable.
			Hashtable jsonObject = (Hashtable)buildingdataList[i];
			
			//////////////////////////////////////////////////////
			// ゴミ構造対応
			if (jsonObject.ContainsKey("build_type") == false) {
				continue;
			}
			//////////////////////////////////////////////////////

			ObjectData objectData = JsonToData(jsonObject);
			// In the build scene the same object goes into both lists, so a change made through
			// one list shows in the other.
			mUpdateBuildingData.Add(objectData);
			if (isBuild) {
				mBuildingData.Add(objectData);
			}
		}

		mUpdateBuildingData.Sort(SortBuilding);
		if (isBuild) {
			mBuildingData.Sort(SortBuilding);

			// -1 is the position JsonToData uses when none could be read; here such entries are
			// moved to position 90.
			foreach(ObjectData odata in mBuildingData) {
				if (odata.leftTopPos == -1) {
					odata.leftTopPos = 90;
				}
			}
		} else if (sceneManager is XCBattleSceneManager) {
			// In battle, a position outside 0–1935 is invalid. With the KeepErrorPos toggle off,
			// such entries with a nonzero objectID are removed; otherwise their position is set to
			// 90. The loop runs backwards so that RemoveAt does not skip the next entry.
			bool keepPos = GameSettingAssets.Instance.HasToggle(GameSettingAssets.ToggleConfig.TType.KeepErrorPos);
			for(int i = mUpdateBuildingData.Count - 1; i >= 0; i--) {
				ObjectData odata = mUpdateBuildingData[i];
				if(0 <= odata.leftTopPos && odata.leftTopPos < 1936) {
					continue;
				} else if (!keepPos && odata.objectID != 0) {
					// 異常建造物の削除
					mUpdateBuildingData.RemoveAt(i);
				} else {
					odata.leftTopPos = 90;
				}
			}
		}

		// Scenes other than build and battle get the list without any position checks.
		sceneManager.OnCreate(mUpdateBuildingData);
		sceneManager.LateOnCreate();
	}

	/// <summary>
	/// Rebuilds only the placed list from saved edit data; an entry whose position is -1 is treated
	/// as not placed and left out. A table without "map" changes nothing and calls no scene method.
	/// </summary>
	void LoadFormEditData(Hashtable str) {
		Hashtable data;
	
		data = str;

		if(data!=null) { 
	        if (data.ContainsKey("map")) {
				ArrayList buildingdataList = data["map"] as ArrayList;
				
				mEditBuildingData.Clear();
				
				for (int i = 0; i < buildingdataList.Count; i++) {
					Hashtable jsonObject = buildingdataList[i] as Hashtable;

					//////////////////////////////////////////////////////
					// ゴミ構造対応
					if (jsonObject.ContainsKey("build_type") == false) {
						continue;
					}
					//////////////////////////////////////////////////////

					ObjectData objectData = JsonToData(jsonObject);
					
					if ((objectData as BuildingData).leftTopPos != -1) {
						mEditBuildingData.Add(objectData);
					}
				}
				
				mEditBuildingData.Sort(SortBuilding);
				EFCamera.instance.activeSceneManager.OnCreate(mEditBuildingData);
				EFCamera.instance.activeSceneManager.LateOnCreate();
			}
		} else {
			EFCamera.instance.activeSceneManager.OnCreate(new List<ObjectData>());
		}
	}

	/// <summary>
	/// Order matters: the saved placed list must be loaded before the loop below checks against it.
	/// Every other entry in mBuildingData becomes unplaced, except objectIDs 101 to 112. The placed
	/// entries are new objects from JsonToData, so they are matched by uniqueID and not by
	/// reference.
	/// </summary>
	public void InitEditBuildData() {
		mEditBuildingData.Clear();
		mEditUnBuildingData.Clear();

        LoadFormEditData(XCPlayerManager.instance.Player.BuildEditData);

		foreach (ObjectData d in mBuildingData) {
			if (FindInAleadyBuildData(d.uniqueID)) {
				continue;
			}
			else {
				//一般Build
				if(d.objectID > 100 && d.objectID < 113) {
					continue;
				}
			}
			mEditUnBuildingData.Add(d);
		}

		BrareVioManager.instance.formEditUI.Init(false);
	}

	bool FindInAleadyBuildData(int uid) {
		foreach (BuildingData d in mEditBuildingData) {
			if (d.uniqueID == uid) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first unplaced entry in list order with that objectID and level, or null.
	/// </summary>
	public BuildingData GetEditUnBuildData(EFObjectID objectID,int level) {
		foreach (ObjectData d in mEditUnBuildingData) {
			if (d.objectID == (int)objectID) {
				if (level == d.level) {
					return d as BuildingData;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Moves a building from placed to unplaced. If its uniqueID is already unplaced, nothing
	/// changes. The return right after Remove is needed because continuing a foreach over a list it
	/// has just changed would throw.
	/// </summary>
	public void RemoveEditBuildData(BuildingData inData) {
		foreach ( ObjectData d in mEditUnBuildingData ) {
			if ( d.uniqueID  == inData.uniqueID) {
				return;
			}
		}
		mEditUnBuildingData.Add(inData);

		foreach (ObjectData d in mEditBuildingData) {
			if(d.uniqueID == inData.uniqueID) {
				mEditBuildingData.Remove(d);
				return;
			}
		}
	}

	/// <summary>
	/// The reverse move: an unknown uniqueID does nothing, and a placed entry that already exists
	/// is not added twice. The break follows Remove because the list being looped over has changed.
	/// </summary>
	public void AddEditBuildData(int uniqueID) {
		foreach (ObjectData d in mEditUnBuildingData) {
			if (d.uniqueID == uniqueID) {
				bool isFind = false;

				foreach (ObjectData ed in mEditBuildingData) {
					if (d.uniqueID == ed.uniqueID) {
						isFind = true;
						break;
					}
				}

				if(!isFind)
					mEditBuildingData.Add(d);

				mEditUnBuildingData.Remove(d);

				break;
			}
		}
	}

	/// <summary>
	/// Resets edit mode so that every building is placed at leftTopEditOrgPos, the position
	/// recorded when it was loaded. These are the same objects as in mBuildingData, so their live
	/// position changes too.
	/// </summary>
	public void CopyAllToEditBuildData() {
		mEditUnBuildingData.Clear();
        mEditBuildingData.Clear();

		foreach (ObjectData d in mBuildingData) {
			d.leftTopPos = d.leftTopEditOrgPos;
            mEditBuildingData.Add(d);
		}

		EFCamera.instance.activeSceneManager.OnCreate(mEditBuildingData);
		EFCamera.instance.activeSceneManager.LateOnCreate();
	}

	/// <summary>
	/// Unplaces every placed entry whose objectID is below 100 or above 113, so 100 to 113
	/// inclusive stay placed. Removal happens through a second list because removing inside the
	/// foreach would throw.
	/// </summary>
	public void RemoveAllFromMap() {
		List<ObjectData> remove = new List<ObjectData>();
		foreach (ObjectData d in mEditBuildingData) {
			//一般Build
			if (d.objectID < 100 || d.objectID > 113) {
				mEditUnBuildingData.Add(d);
				remove.Add(d);
			}

		}

		foreach (ObjectData d in remove) {
			mEditBuildingData.Remove(d);
		}
		
		//邊境要塞の削除
		for (int i = 0; i < mEditUnBuildingData.Count; i++) {
			if ((EFObjectID)mEditUnBuildingData[i].objectID == EFObjectID.BID_BoundaryCastle) {
				mEditUnBuildingData.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Searches through the static instance's list, not this object's, by uniqueID.
	/// </summary>
	public bool FindInBuldingData(int uid) {
		foreach (BuildingData d in XCDataManager.instance.mBuildingData) {
			if (d.uniqueID == uid)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Ranks: TownCenter 0, MilitaryCamp 1, ids 501 to 571 get 2, Hut 4, Shrine 5, and all others
	/// 3. The range test comes before the switch.
	/// </summary>
	private static int _SortOrder(EFObjectID id) {
		/* 首都第一、要塞第二、トロイ第三か */
		if ((int)id > 500 && (int)id < 572) {
			return 2;
		}
		switch(id) {
		case EFObjectID.BID_TownCenter:	return 0;
		case EFObjectID.BID_MilitaryCamp:	return 1;
		case EFObjectID.BID_Hut:	return 4;
		case EFObjectID.BID_Shrine:	return 5;
		default: return 3;
		}
	}

	/// <summary>
	/// The same objectID sorts by position; different ids sort by rank, then by numeric id.
	/// Example: TownCenter against Hut is 0 against 4, so TownCenter comes first. List.Sort is not
	/// stable, so entries with equal id and position may swap.
	/// </summary>
	private static int SortBuilding(ObjectData data1, ObjectData data2) {
		EFObjectID id1 = (EFObjectID)data1.objectID;
		EFObjectID id2 = (EFObjectID)data2.objectID;
		if(id1 == id2) {
			return data1.leftTopPos.CompareTo(data2.leftTopPos);
		} else {
			int result1 = _SortOrder(id1);
			int result2 = _SortOrder(id2);
			if(result1 == result2) {
				return id1.CompareTo(id2);
			} else {
				return result1.CompareTo(result2);
			}
		}
	}

	/// <summary>
	/// Every record gets id, type, position and level; BuildingData adds status and end time, and
	/// at most one subtype branch below adds its own keys, mirroring those JsonToData reads.
	/// </summary>
	Hashtable DataToJson(ObjectData buildData) {
		Hashtable buildingdata = new Hashtable();
		buildingdata["build_id"] = buildData.uniqueID;
		buildingdata["build_type"] = buildData.objectID;
		buildingdata["position"] = buildData.leftTopPos;
		buildingdata["level"] = (int)buildData.level;

		if (buildData is BuildingData) {
			buildingdata["status"] = (buildData as BuildingData).buildingState;
			buildingdata["update_end_time"] = (buildData as BuildingData).updateEndTime;
		}

		if (buildData is ResourceCollectorData) {
			ResourceCollectorData cBuildData = (ResourceCollectorData)buildData;
			buildingdata["last_clear_time"] = cBuildData.lastClearTime;
			buildingdata["plundered_num"] = cBuildData.plunderedResourceNum;
			buildingdata["ambt"] = (int)cBuildData.ambushType;
			// Packs ambushCount into the low byte and ambOCount into the next byte, each truncated
			// to 0–255. Example: 3 and 2 give 3 | 512 = 515, which JsonToData splits with & 0xff
			// and >> 8.
			buildingdata["ambc"] = (byte)cBuildData.ambushCount | (byte)cBuildData.ambOCount << 8;
		} else if(buildData is GuildCastleData ) {
			ArrayList mildataList = new ArrayList();
			foreach (ArmyData armydata in (buildData as GuildCastleData).militaryList) {
				Hashtable mildata = new Hashtable();
				mildata["avatar_id"] = armydata.avatar_id;
				mildata["level"] = (int)armydata.level;
				mildata["num"] = armydata.num;

				mildataList.Add(mildata);
			}
			// The key must stay spelled exactly as JsonToData reads it.
			buildingdata["solider_list"] = mildataList;				
			buildingdata["total_vol"] = (buildData as GuildCastleData).totalStorage;
			buildingdata["cur_vol"] = (buildData as GuildCastleData).currentStorage;
			buildingdata["last_request_time"] = (buildData as GuildCastleData).lastRequestTime;

			if ((buildData as GuildCastleData).isComplete == true) {
				// Stored as 1 or 0; JsonToData reads any nonzero value as true.
				buildingdata["is_complete"] = 1;
			} else {
				buildingdata["is_complete"] = 0;
			}
		} else if (buildData is LaboratoryData){
			buildingdata["is_research"] = (buildData as LaboratoryData).isResearch;
			buildingdata["research_id"] = (buildData as LaboratoryData).researchID;
			buildingdata["research_end_time"] = (buildData as LaboratoryData).researchEndTime;				
		} else if (buildData is HutData) {
			buildingdata["upgrade_building_id"] = (buildData as HutData).upgradeBuildingID;
		} else if (buildData is TrapData) {
			buildingdata["effect_end_time"] = (buildData as TrapData).effectEndTime;
		} else if (buildData is BombTowerData) {
			buildingdata["resource_type"] = (int)(buildData as BombTowerData).resourceType;
			buildingdata["resource_num"] = (int)(buildData as BombTowerData).resourceNum;
			
		} else if (buildData is SpcDecorationData) {
			buildingdata["left_resource"] = (int)(buildData as SpcDecorationData).leftResource;
		}

		return buildingdata;
	}
	
	/// <summary>
	/// Chooses the data subtype from build_type and fills that subtype's fields, then fills the
	/// common fields. Missing keys given to Convert.ToInt32 become 0, because it returns 0 for
	/// null.
	/// </summary>
	private ObjectData JsonToData(Hashtable jObject) {
		ObjectData data;

		EFObjectID objID = (EFObjectID)Convert.ToInt32(jObject["build_type"]);
		switch (objID) {
		case EFObjectID.BID_GoldMine:
		case EFObjectID.BID_Farm:
			data = new ResourceCollectorData();			
			(data as ResourceCollectorData).lastClearTime = Convert.ToInt32(jObject["last_clear_time"]);
			(data as ResourceCollectorData).plunderedResourceNum = Convert.ToInt32(jObject["plundered_num"]);
			object ambt = jObject["ambt"];
			object ambc = jObject["ambc"];
			// Values equal to string.Empty leave the ambush fields at their defaults. A missing
			// key gives null, which passes this test and converts to 0.
			if (!string.Empty.Equals(ambt) && !string.Empty.Equals(ambc)) {
				(data as ResourceCollectorData).ambushType = Convert.ToInt32(ambt);
				int ambs = Convert.ToInt32(ambc);
				(data as ResourceCollectorData).ambushCount = ambs & 0xff;
				(data as ResourceCollectorData).ambOCount = (ambs >> 8) & 0xff;
			}
			break;
		case EFObjectID.BID_EmpireCastle:
			data = new GuildCastleData();

			// Rebuilds one ArmyData per soldier entry and appends it to the castle's list.
			if(((ArrayList)jObject["solider_list"]).Count > 0) {
				ArrayList tSoldierDataList = jObject["solider_list"] as ArrayList;
					
				for(int i = 0; i < tSoldierDataList.Count; i++) {
					Hashtable tSoldierData = tSoldierDataList[i] as Hashtable;
					ArmyData tArmy = new ArmyData();
						
					tArmy.avatar_id = Convert.ToInt32(tSoldierData["avatar_id"]);
					tArmy.level = Convert.ToInt32(tSoldierData["level"]);
					tArmy.num = Convert.ToInt32(tSoldierData["num"]);
						
					(data as GuildCastleData).militaryList.Add(tArmy);
				}
			}
			
			(data as GuildCastleData).totalStorage = Convert.ToInt32(jObject["total_vol"]);
			(data as GuildCastleData).currentStorage = Convert.ToInt32(jObject["cur_vol"]);
			(data as GuildCastleData).lastRequestTime = Convert.ToInt32(jObject["last_request_time"]);
			// Any nonzero value means complete.
			if (Convert.ToInt32(jObject["is_complete"]) == 0) {
				(data as GuildCastleData).isComplete = false;
			} else {
				(data as GuildCastleData).isComplete = true;
			}
			break;
		case EFObjectID.BID_Laboratory:
			data = new LaboratoryData();

			(data as LaboratoryData).isResearch = (bool)jObject["is_research"];
			(data as LaboratoryData).researchID = Convert.ToInt32(jObject["research_id"]);
			(data as LaboratoryData).researchEndTime = Convert.ToInt32(jObject["research_end_time"]);
			break;
		case EFObjectID.BID_Hut:
			data = new HutData();
			
			(data as HutData).upgradeBuildingID = Convert.ToInt32(jObject["upgrade_building_id"]);
			break;
		case EFObjectID.BID_BombTower:
			data = new BombTowerData();
			
			if (!jObject["resource_type"].Equals(string.Empty)) (data as BombTowerData).resourceType = (Resource)Convert.ToInt32(jObject["resource_type"]);
			if (!jObject["resource_num"].Equals(string.Empty)) (data as BombTowerData).resourceNum = Convert.ToInt32(jObject["resource_num"]);
			break;
		case EFObjectID.TID_Trapper:
		case EFObjectID.TID_Bomb:
		case EFObjectID.TID_BigBomb:
		case EFObjectID.TID_GoldenBomb:
		case EFObjectID.TID_FireworkBomb:
		case EFObjectID.TID_GFireworkBomb:
			data = new TrapData();
			
			(data as TrapData).effectEndTime = Convert.ToInt32(jObject["effect_end_time"]);
			break;
		case EFObjectID.AID_Footman:
		case EFObjectID.AID_Archer:
		case EFObjectID.AID_Thief:
		case EFObjectID.AID_Cavalry:
		case EFObjectID.AID_BombTrojans:
		case EFObjectID.AID_Griffin:
		case EFObjectID.AID_Imperian:
		case EFObjectID.AID_Flamen:
			data = new AvatarData();
			(data as AvatarData).friend = Convert.ToBoolean(jObject["friend"]);
			break;
		case EFObjectID.DID_Build01:
		case EFObjectID.DID_Build03:
			data = new SpcDecorationData();
			if (!jObject["left_resource"].Equals(string.Empty)) (data as SpcDecorationData).leftResource = Convert.ToInt32(jObject["left_resource"]);
			break;
		default:
			data = new BuildingData();			
			break;
		}
		data.uniqueID = Convert.ToInt32(jObject["build_id"]);
		data.objectID = Convert.ToInt32(jObject["build_type"]);
		// A position that cannot be read defaults to -1, which the load and edit code treats as
		// not placed.
		data.leftTopPos = WWWMessage.GetIntegerOrDefault(jObject["position"], -1);
		// Keeps the loaded position so that CopyAllToEditBuildData can restore it later.
		data.leftTopEditOrgPos = data.leftTopPos;
		data.level = Convert.ToInt32(jObject["level"]);

		// Only BuildingData subtypes read status and update end time.
		if (data is BuildingData) {
			(data as BuildingData).buildingState = Convert.ToInt32(jObject["status"]);
			(data as BuildingData).updateEndTime = Convert.ToInt32(jObject["update_end_time"]);
		}

		return data;
	}
}
