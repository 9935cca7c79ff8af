/*
 * Keeps the live scene's objects in separate maps by category and answers the lookups that
 * gameplay, combat and economy code make against them. Objects are cloned from a shared prefab
 * table built once in Awake. OnCreate assigns each new object a unique id and files it in the map
 * chosen by GetDictFromType, and that id later steers GetObjectFromID back to the right maps.
 * Targeting methods scan those maps, filter and rank candidates with a comparer that reads the
 * shared mArmy field. Resource methods spread a stored total across storage buildings and the town
 * center, and Clear destroys everything and resets the shared singletons.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
using ValvaTix;
using CustomPlugins;

[AutoRecycle("ClearStaticFields"), RequireComponent(typeof(Prefabs))]
public abstract class XCSceneManager : MonoBehaviour
{
	public Transform root;
	
	public enum GemEventType
	{
		None = 0,
		Build,
		Upgrade,
		Train,
		Research,
		FreeUp,
		FindOpponent,
		Repair,
		RepairAll,
	}

	#region mem func
	#region common
	public GameObject Selected
	{
		get { return mSelected; }
		set
		{
			mSelected = value;
		}
	}
	public bool createBuildingFromUI
	{
		get { return mCreateBuildingFromUI; }
	}
	public TownCenter townCenter
	{
		get
		{
			// The lookup is cached only once found; while no town center exists, every call scans
			// mDictOther again.
			if (mTownCenter == null)
			{
				foreach (EFObject obj in mDictOther.Values)
				{
					if (obj.objectID == EFObjectID.BID_TownCenter)
					{
						mTownCenter = obj as TownCenter;
						break;
					}
				}
			}

			return mTownCenter;
		}
	}

	public EmpireCastle empireCastle
	{
		get
		{
			// Unlike townCenter, the list is cached even when it comes out empty, so a castle
			// added later is not seen until Clear resets mCastleList to null.
			if (mCastleList == null)
			{
				mCastleList = new List<EmpireCastle>();
				foreach (EFObject obj in mDictOther.Values)
				{
					if (obj.objectID == EFObjectID.BID_EmpireCastle)
					{
						mCastleList.Add(obj as EmpireCastle);
					}
				}
			}

			return mCastleList.Count == 0 ? null : mCastleList[0];
		}
	}

	public Shrine shrine
	{
		get
		{
			if (mShrine == null)
			{
				foreach (EFObject obj in mDictOther.Values)
				{
					if (obj.objectID == EFObjectID.BID_Shrine)
					{
						mShrine = obj as Shrine;
						break;
					}
				}
			}

			return mShrine;
		}
	}

	public List<MilitaryCamp> militaryCampList
	{
		get
		{
			// Built fresh on every call rather than cached, so it always reflects the current
			// contents of mDictOther.
			List<MilitaryCamp> listRtn = new List<MilitaryCamp>();
			foreach (KeyValuePair<int, EFObject> pair in mDictOther)
			{
				if (pair.Value.objectID == EFObjectID.BID_MilitaryCamp)
				{
					listRtn.Add(pair.Value as MilitaryCamp);
				}
			}

			return listRtn;
		}
	}

	public WorseDictionary<int, EFObject> npcDict
	{
		get
		{
			return mDictNpc;
		}
	}

	protected GemEventType mEventType = GemEventType.None;
	public delegate void GemExchangeResDelegate(Resource resource, int gemNum, int resourceNum);
	public GemExchangeResDelegate gemExchangeResDelegate;

	/// <summary>
	/// All category maps are rebuilt per instance, but the prefab table is static and only filled
	/// when null, so later instances reuse it until ClearStaticFields drops it.
	/// </summary>
	protected void Awake()
	{
		mDictHut = new Dictionary<int, EFObject>();
		mDictResource = new Dictionary<int, EFObject>();
		mDictDefense = new Dictionary<int, EFObject>();
		mDictWall = new Dictionary<int, EFObject>();
		mDictOther = new Dictionary<int, EFObject>();
		mDictNpc = new Dictionary<int, EFObject>();
		mDictArmy = new Dictionary<int, EFObject>();
		mDictEnemyArmy = new Dictionary<int, EFObject>();
		mDictNatural = new Dictionary<int, EFObject>();
		mDictDecoration = new Dictionary<int, EFObject>();
		mDictTrap = new Dictionary<int, EFObject>();
		mDictRallyPoint = new Dictionary<int, EFObject>();

		_logicUnits = new Manger<ILogicObject>();
		
		if (mDictPrefabs == null)
		{
			mDictPrefabs = new Dictionary<EFObjectID, EFObject>();
			Prefabs prefabs = GetComponent<Prefabs>();
			for (int i = 0, imax = prefabs.prefabs.Length; i < imax; ++i)
			{
				EFObject obj = prefabs.prefabs[i];
				// When two prefabs share an objectID the first one in the array wins and later
				// ones are ignored.
				if (obj != null && !mDictPrefabs.ContainsKey(obj.objectID))
				{
					mDictPrefabs.Add(obj.objectID, obj);
				}
			}
		}
	}

	public virtual void UpdateLogic()
	{
		AStarPath.instance.UpdateLogic();
		MessageRouter.instance.UpdateLogic();
	}

	/// <summary>
	/// Runs the same two singleton ticks as UpdateLogic.
	/// </summary>
	public virtual void FixedUpdateLogic()
	{
		AStarPath.instance.UpdateLogic();
		MessageRouter.instance.UpdateLogic();
	}

	/// <summary>
	/// Lookup is by objectID alone; returns null when no prefab was registered for it, which each
	/// OnCreate overload treats as "create nothing".
	/// </summary>
	protected EFObject GetPrefab(EFObjectID objectID, int level)
	{
		EFObject prefab = null;
		if (mDictPrefabs.ContainsKey(objectID))
		{
			prefab = mDictPrefabs[objectID];
		}

		return prefab;
	}

	public abstract void OnPress(GameObject obj, Vector3 hitPos);

	/// <summary>
	/// Caches both players' data and empties their mGDecBinefit collections before rebuilding the
	/// scene from the saved list; null entries are skipped.
	/// </summary>
	public virtual void OnCreate(List<ObjectData> initData)
	{
		mPlayerData = XCPlayerManager.instance.Player;
		mPlayerData.mGDecBinefit.Clear();
		mOpponentData = XCPlayerManager.instance.Opponent;
		mOpponentData.mGDecBinefit.Clear();

		for (int i = 0; i != initData.Count; ++i)
		{
			ObjectData data = initData[i];
			if (data == null)
			{
				continue;
			}

			OnCreate(data);
		}
	}

	public virtual void OnSupportCall(EFObjectID armyId, int level, Vector3 originPos, bool friend, EFObject[] callArmyList, int formType)
	{
	}

	/// <summary>
	/// Farmers are spawned first because CreateFarmer picks random buildings to stand next to, then
	/// every building gets MSG_RESERVED_Enter with its own uID as both sender and receiver.
	/// </summary>
	public virtual void LateOnCreate()
	{
		CreateFarmer();

		foreach (EFBuilding building in GetBuildingList())
		{
			MessageRouter.instance.SendMessage(EFMessageID.MSG_RESERVED_Enter, building.uID, building.uID, 0);
		}

		CloudFadeUI.instance.FadeOut();
	}

	#region create
	public EFObject OnCreate(ObjectData data)
	{
		EFObjectID objectID = (EFObjectID)data.objectID;
		EFObject prefab = GetPrefab(objectID, data.level);
		if (prefab == null)
		{
			return null;
		}

		EFObject new_object = Instantiate(prefab, transform.position, Quaternion.identity) as EFObject;
		new_object.transform.parent = root;

		WorseDictionary<int, EFObject> dict = null;
		// Avatars always get a fresh id from refUID_Avatar, which starts at AVATAR_UID_MIN, so the
		// first avatar is 100001 and GetObjectFromID sends every avatar id to the army and npc
		// maps.
		if (data is AvatarData)
		{
			data.uniqueID = ++refUID_Avatar;
			dict = GetDictFromType(objectID, (data as AvatarData).friend);
		}
		else
		{
			// A saved building keeps its id and pulls refUID_Building up to it, so ids made later
			// never collide: loading ids 5 and 12 leaves the counter at 12 and the next new
			// building gets 13.
			if (data.uniqueID == 0)
			{
				data.uniqueID = ++refUID_Building;
				if (objectID == EFObjectID.BID_RallyPoint)
				{
					// Rally points are offset into their own band: with the counter at 7 the id
					// becomes 8 + 50000 = 50008, still below AVATAR_UID_MIN so lookups treat it as
					// a building, while the counter itself stays at 8.
					data.uniqueID += RALLY_POINT_UID_MIN;
				}
			}
			else if (refUID_Building < data.uniqueID)
			{
				refUID_Building = data.uniqueID;
			}

			dict = GetDictFromType(objectID);
		}

		if (dict != null)
		{
			dict.Add(data.uniqueID, new_object);
		}
		// Init runs after the object is filed under its id, then the subclass state machine is
		// attached before the object joins the logic units.
		new_object.Init(data);

		AttachStateMachine(new_object);
		AddLogicObject(new_object);

		return new_object;
	}

	/// <summary>
	/// Starts a building placement from the UI: the clone becomes the selection and gets "Build",
	/// but it is not filed in any category map and has no id until ConfirmCreateBuilding runs.
	/// </summary>
	public EFObject OnCreate(EFObjectID objectID, MapPos pos)
	{
		EFObject prefab = GetPrefab(objectID, 0);
		if (prefab == null)
		{
			return null;
		}

		EFObject obj = Instantiate(prefab, transform.position, Quaternion.identity) as EFObject;
		obj.transform.parent = root;

		// Only one pending placement may exist: an earlier UI-created building is told to cancel,
		// otherwise any ordinary selection is reverted.
		if (mSelected != null && mCreateBuildingFromUI)
		{
			mSelected.SendMessage("CancelBuild");
		}
		else
		{
			// auto cancel
			RevertBuilding();
		}

		mCreateBuildingFromUI = true;
		mSelected = obj.gameObject;

		AttachStateMachine(obj);

		mSelected.SendMessage("Build", pos);
		AddLogicObject(obj);

		return obj;
	}

	/// <summary>
	/// Same placement flow as the overload above, after which a building clone is set to the
	/// requested level and its model is switched to match.
	/// </summary>
	public EFObject OnCreate(EFObjectID objectID, MapPos pos, int level)
	{
		EFObject prefab = GetPrefab(objectID, 0);
		if (prefab == null)
		{
			return null;
		}

		EFObject obj = Instantiate(prefab, transform.position, Quaternion.identity) as EFObject;
		obj.transform.parent = root;

		if (mSelected != null && mCreateBuildingFromUI)
		{
			mSelected.SendMessage("CancelBuild");
		}
		else
		{
			// auto cancel
			RevertBuilding();
		}

		mCreateBuildingFromUI = true;
		mSelected = obj.gameObject;

		AttachStateMachine(obj);

		mSelected.SendMessage("Build", pos);
		AddLogicObject(obj);

		Transform objRoot = obj.transform;
		if (obj is EFBuilding)
		{
			(obj as EFBuilding).level = level;

			ObjectAnim animComp = objRoot.GetComponentInChildren<ObjectAnim>();
			if (animComp != null)
			{
				animComp.SetLevel(level); // update model
				animComp.SetIdle();
			}
		}

		return obj;
	}

	/// <summary>
	/// Builds a display-only clone: every script on it is disabled, it is moved to the "Pop" layer,
	/// it is not parented under root, and it is never filed in a map or added to the logic units.
	/// </summary>
	public Transform OnCreate(EFObjectID objectID, int level)
	{
		if (!mDictPrefabs.ContainsKey(objectID))
		{
			return null;
		}

		EFObject obj = Instantiate(mDictPrefabs[objectID], transform.position, Quaternion.identity) as EFObject;

		MonoBehaviour[] scripts = obj.GetComponents<MonoBehaviour>();
		foreach (MonoBehaviour script in scripts)
		{
			script.enabled = false;
		}
		
		// This local shadows the root field, so the clone stays outside the scene root.
		Transform root = obj.transform;
		EFUtility.SetLayer(root, LayerMask.NameToLayer("Pop"));
		// except root, handle children
		if (obj is EFBuilding)
		{
			// Only the child named "BuildingRoot" stays active, with its rotation zeroed and its
			// model set to the requested level; all other children are hidden.
			for (int i = 0; i < root.childCount; ++i)
			{
				Transform child = root.GetChild(i);
				if (!child.name.Equals("BuildingRoot"))
				{
					child.gameObject.SetActive(false);
				}
				else
				{
					child.eulerAngles = Vector3.zero;
					ObjectAnim animComp = child.GetComponent<ObjectAnim>();
					if (animComp != null)
					{
						animComp.SetLevel(level); // update model
						animComp.SetIdle();
					}
				}
			}
		}

		return root;
	}

	/// <summary>
	/// Farmers are not spawned in PVP or edit scenes. Each of the FARMER_COUNT (6) farmers is a
	/// friendly level-1 avatar placed at the build position of a randomly chosen building.
	/// </summary>
	protected void CreateFarmer()
	{
		if (EFCamera.instance.activeSceneManager is XCPVPSceneManager
			|| EFCamera.instance.activeSceneManager is XCEditSceneManager)
		{
			return;
		}

		for (int i = 0; i < FARMER_COUNT; ++i)
		{
			EFBuilding obj = GetFarmerTarget();
			MapPos pos = obj.GetBuildPosition(EFObjectID.AID_Farmer);
			EFObject av = OnCreate(new AvatarData(EFObjectID.AID_Farmer, 1, pos, true));
			MessageRouter.instance.SendMessage(EFMessageID.MSG_RESERVED_Enter, av.uID, av.uID, 0);
		}
	}

	/// <summary>
	/// Ends a UI placement begun by OnCreate(objectID, pos): the building gets an id by the same
	/// counter rule as loaded data and is filed in its category map.
	/// </summary>
	public void ConfirmCreateBuilding(EFObject obj)
	{
		if (obj.uID == 0)
		{
			obj.uID = ++refUID_Building;
		}
		else if (refUID_Building < obj.uID)
		{
			refUID_Building = obj.uID;
		}

		WorseDictionary<int, EFObject> dict = GetDictFromType(obj.objectID);
		dict.Add(obj.uID, obj);

		mCreateBuildingFromUI = false;
	}

	public void ConfirmEditCreateBuilding()
	{
		mCreateBuildingFromUI = false;
	}

	protected abstract void AttachStateMachine(EFObject obj);

	/// <summary>
	/// If the selected building was being moved, the move is cancelled and the map graph is
	/// restored from OldBuildingRect before the selection is dropped.
	/// </summary>
	protected virtual void RevertBuilding()
	{
		if (mSelected == null)
		{
			return;
		}

		// oper move
		EFBuilding building = mSelected.GetComponent<EFBuilding>();
		if (building != null && building.operateState == EFBuilding.OperateState.Moved)
		{
			mSelected.SendMessage("CancelMove");

			// reset building
			XCMapManager.instance.UpdateGraph(building, building.OldBuildingRect, true);
		}

		mSelected.SendMessage("UnSelect");
	}
	#endregion

	#region destroy
	/// <summary>
	/// The map entry is removed only when present, so calling this for an object that never got an
	/// id still destroys its GameObject.
	/// </summary>
	public void DestroyObject(EFObject obj)
	{
		WorseDictionary<int, EFObject> dict = GetDictFromType(obj.objectID);
		if (dict.ContainsKey(obj.uID))
		{
			dict.Remove(obj.uID);
		}

		Destroy(obj.gameObject);
	}
	#endregion

	/// <summary>
	/// Battle buildings (huts, resources, defenses, walls, other) come first, then the natural,
	/// decoration, trap and rally point entries.
	/// </summary>
	public IEnumerable<EFBuilding> GetBuildingList()
	{
		List<EFBuilding> buildingList = new List<EFBuilding>();
		buildingList.AddRange(GetBattleBuildingList());
		buildingList.AddRange(GetUnBattleBuildingList());
		return buildingList;
	}

	public IEnumerable<EFBuilding> GetBattleBuildingList()
	{
		List<EFBuilding> buildingList = new List<EFBuilding>();
		foreach (KeyValuePair<int, EFObject> pair in mDictHut)
		{
			buildingList.Add(pair.Value as EFBuilding);
		}
		foreach (KeyValuePair<int, EFObject> pair in mDictResource)
		{
			buildingList.Add(pair.Value as EFBuilding);
		}
		foreach (KeyValuePair<int, EFObject> pair in mDictDefense)
		{
			buildingList.Add(pair.Value as EFBuilding);
		}
		foreach (KeyValuePair<int, EFObject> pair in mDictWall)
		{
			buildingList.Add(pair.Value as EFBuilding);
		}
		foreach (KeyValuePair<int, EFObject> pair in mDictOther)
		{
			buildingList.Add(pair.Value as EFBuilding);
		}

		return buildingList;
	}
	/// <summary>
	/// Walls are left out of this count; npc, army and the non-battle maps are not part of it
	/// either.
	/// </summary>
	protected int GetBattleBuildingCountExceptWall()
	{
		return mDictDefense.Count + mDictHut.Count + mDictOther.Count + mDictResource.Count;
	}
	
	public IEnumerable<EFBuilding> GetUnBattleBuildingList()
	{
		List<EFBuilding> buildingList = new List<EFBuilding>();
		foreach (KeyValuePair<int, EFObject> pair in mDictNatural)
		{
			buildingList.Add(pair.Value as EFBuilding);
		}
		foreach (KeyValuePair<int, EFObject> pair in mDictDecoration)
		{
			buildingList.Add(pair.Value as EFBuilding);
		}
		foreach (KeyValuePair<int, EFObject> pair in mDictTrap)
		{
			buildingList.Add(pair.Value as EFBuilding);
		}
		foreach (KeyValuePair<int, EFObject> pair in mDictRallyPoint)
		{
			buildingList.Add(pair.Value as EFBuilding);
		}

		return buildingList;
	}

	public IEnumerable<EFAvatar> GetAvatarList()
	{
		return null;
	}
	
	public IEnumerable<EFObject> GetArmyList()
	{
		return mDictArmy.Values;
	}

	/// <summary>
	/// Gets the object from its unique ID.
	/// </summary>
	/// <returns>The object, or null.</returns>
	/// <param name="uid">Uid.</param>
	public EFObject GetObjectFromID(int uid)
	{
		EFObject obj;
		if (uid > AVATAR_UID_MIN) // avatar dict
		{
			if (mDictArmy.TryGetValue(uid, out obj))
			{
				return obj;
			}
			if (mDictEnemyArmy.TryGetValue(uid, out obj))
			{
				return obj;
			}
			if (mDictNpc.TryGetValue(uid, out obj))
			{
				return obj;
			}
		}
		else // building dict
		{
			if (mDictDefense.TryGetValue(uid, out obj))
			{
				return obj;
			}
			if (mDictWall.TryGetValue(uid, out obj))
			{
				return obj;
			}
			if (mDictResource.TryGetValue(uid, out obj))
			{
				return obj;
			}
			if (mDictTrap.TryGetValue(uid, out obj))
			{
				return obj;
			}
			if (mDictOther.TryGetValue(uid, out obj))
			{
				return obj;
			}
			if (mDictNatural.TryGetValue(uid, out obj))
			{
				return obj;
			}
			if (mDictDecoration.TryGetValue(uid, out obj))
			{
				return obj;
			}
			if (mDictHut.TryGetValue(uid, out obj))
			{
				return obj;
			}
			if (mDictRallyPoint.TryGetValue(uid, out obj))
			{
				return obj;
			}
	
		}

		return null;
	}

	/// <summary>
	/// The friend flag only matters for army ids, where it picks the player's army or the enemy
	/// army; the map can hold several ids, so entries are filtered to the exact objectID.
	/// </summary>
	public List<EFObject> GetObjectsFromType(EFObjectID objectID, bool friend = true)
	{
		List<EFObject> objects = new List<EFObject>();
		WorseDictionary<int, EFObject> dict = GetDictFromType(objectID, friend);
		foreach (EFObject obj in dict.Values)
		{
			if (obj.objectID == objectID)
			{
				objects.Add(obj);
			}
		}
		return objects;
	}

	/// <summary>
	/// Several branches test ranges of EFObjectID, so they depend on the numeric order of that
	/// enum; any id not matched by a branch falls through to mDictOther.
	/// </summary>
	protected WorseDictionary<int, EFObject> GetDictFromType(EFObjectID objectID, bool friend = true)
	{
		if (objectID == EFObjectID.AID_Worker || objectID == EFObjectID.AID_Farmer || objectID == EFObjectID.BID_SmallCastle)
		{
			return mDictNpc;
		}
		else if (objectID == EFObjectID.BID_Hut)
		{
			return mDictHut;
		}
		else if (objectID == EFObjectID.BID_Wall)
		{
			return mDictWall;
		}
		else if ((objectID >= EFObjectID.BID_DarkElixirStorage && objectID <= EFObjectID.BID_ElixirCollector)
			|| objectID == EFObjectID.BID_GemBox)
		{
			return mDictResource;
		}
		else if ((objectID > EFObjectID.AID_Warrior && objectID < EFObjectID.AID_Friend)
			|| (objectID > EFObjectID.AID_Enemy_Giant && objectID < EFObjectID.AID_Enemy_Friend))
		{
			if (friend)
			{
				return mDictArmy;
			}
			else
			{
				return mDictEnemyArmy;
			}
		}
		else if (objectID > EFObjectID.BID_Natural_Stone && objectID < EFObjectID.BID_Natural_Cage)
		{
			return mDictNatural;
		}
		else if ((objectID >= EFObjectID.BID_ArcherTower && objectID <= EFObjectID.BID_CrystalTower)
			|| objectID == EFObjectID.BID_BombTower)
		{
			return mDictDefense;
		}
		else if (objectID > EFObjectID.BID_Decoration_BG && objectID < EFObjectID.BID_Decoration_TG)
		{
			return mDictDecoration;
		}
		else if (objectID > EFObjectID.TID_Poison && objectID < EFObjectID.TID_End)
		{
			return mDictTrap;
		}
		else if (objectID == EFObjectID.BID_RallyPoint)
		{
			return mDictRallyPoint;
		}

		return mDictOther;
	}

	/// <summary>
	/// Ids whose enum name contains "_Time" are moved 50 values down before counting, so they are
	/// tallied under whichever id sits 50 below them.
	/// </summary>
	public Dictionary<EFObjectID, int> GetBuildingOverview()
	{
		Dictionary<EFObjectID, int> listRtn = new Dictionary<EFObjectID, int>();
		foreach (EFBuilding b in GetBuildingList())
		{
			EFObjectID realID = b.objectID;
			if (realID.ToString().Contains("_Time"))
			{
				realID -= 50;
			}

			if (listRtn.ContainsKey(realID))
			{
				listRtn[realID]++;
			}
			else
			{
				listRtn.Add(realID, 1);
			}
		}

		return listRtn;
	}

	/// <summary>
	/// minLevel keeps only objects at that level or higher; with normalState set, objects currently
	/// in STATE_Upgrade are not counted.
	/// </summary>
	public int GetBuildingCount(EFObjectID objectID, int minLevel = 0, bool normalState = false)
	{
		int btnNum = 0;
		WorseDictionary<int, EFObject> dict = GetDictFromType(objectID);
		foreach (EFObject obj in dict.Values)
		{
			if (obj.objectID == objectID && obj.level >= minLevel)
			{
				if (normalState && obj.State == EFStateID.STATE_Upgrade)
				{
					continue;
				}
				btnNum++;
			}
		}
		return btnNum;
	}

	public List<EFObject> GetBuilding(EFObjectID objectID)
	{
		List<EFObject> list = new List<EFObject>();
		WorseDictionary<int, EFObject> dict = GetDictFromType(objectID);
		foreach (EFObject obj in dict.Values)
		{
			if (obj.objectID == objectID)
			{
				list.Add(obj);
			}
		}

		return list;
	}

	/// <summary>
	/// Results are appended to the caller's list when one is given, so one list can gather several
	/// calls.
	/// </summary>
	public List<EFObject> GetEFObjects(EFObjectID[] objectIDs, List<EFObject> list = null)
	{
		if (list == null)
		{
			list = new List<EFObject>();
		}

		foreach (EFObjectID objectID in objectIDs)
		{
			WorseDictionary<int, EFObject> dict = GetDictFromType(objectID);
			foreach (EFObject obj in dict.Values)
			{
				if (obj.objectID == objectID)
				{
					list.Add(obj);
				}
			}
		}

		return list;
	}

	/// <summary>
	/// Picks the nearest live player army that sits inside range but outside forbidRange and that
	/// the defence can hit (ground-only ignores air, air-only ignores ground).
	/// </summary>
	public EFObject GetTarget(Defence defence)
	{
		EFObject targetRtn = null;
		float distanceMin = float.PositiveInfinity;
		foreach (EFObject obj in mDictArmy.Values)
		{
			Army av = obj as Army;
			if (av == null || obj.State == EFStateID.STATE_Destroy)
			{
				continue;
			}

			if ((defence.attackComponent.targets == Targets.TARGETS_Ground && av.armyType == ArmyType.AT_Air)
				|| (defence.attackComponent.targets == Targets.TARGETS_Air && av.armyType == ArmyType.AT_Ground))
			{
				continue;
			}

			// is target in crossover attack zone
			if (EFUtility.InAttackRange(defence.transform.position, obj.transform.position, defence.attackComponent.range)
				&& !EFUtility.InAttackRange(defence.transform.position, obj.transform.position, defence.attackComponent.forbidRange))
			{
				float curDistance = EFUtility.Distance(defence.transform.position, obj.transform.position);
				if (curDistance < distanceMin)
				{
					distanceMin = curDistance;
					targetRtn = obj;
				}
			}
		}

		return targetRtn;
	}

	/// <summary>
	/// Unlike the defence version, this takes the first live army found in range, in map order, not
	/// the nearest.
	/// </summary>
	public EFObject GetTarget(EmpireCastle castle)
	{
		EFObject targetRtn = null;
		foreach (EFObject obj in mDictArmy.Values)
		{
			Army av = obj as Army;
			if (av == null || obj.State == EFStateID.STATE_Destroy)
			{
				continue;
			}

			// is target in crossover attack zone
			if (EFUtility.InAttackRange(castle.transform.position, obj.transform.position, castle.attackRange))
			{
				targetRtn = obj;
				break;
			}
		}

		return targetRtn;
	}

	/// <summary>
	/// With no hero assigned there is never a target; otherwise the first live army within
	/// attackRange of the hero is returned.
	/// </summary>
	public EFObject GetTarget(RallyPoint rallyPoint)
	{
		EFObject targetRtn = null;
		if (rallyPoint.hero != null)
		{
			foreach (EFObject obj in mDictArmy.Values)
			{
				Army av = obj as Army;
				if (av == null || obj.State == EFStateID.STATE_Destroy)
				{
					continue;
				}

				if (EFUtility.InAttackRange(rallyPoint.hero.transform.position, obj.transform.position, rallyPoint.attackRange))
				{
					targetRtn = obj;
					break;
				}
			}
		}

		return targetRtn;
	}

	/// <summary>
	/// Sets mArmy before sorting because SortTargetCompare ranks by distance to that army; returns
	/// the best live entry, or null when all are destroyed.
	/// </summary>
	public EFObject GetPotentialTargetSimple(EFObject[] armyList, Army army)
	{
		List<EFObject> newTargetList = new List<EFObject>();
		mArmy = army;
		for (int i = 0; i < armyList.Length; i++)
		{
			if (armyList[i].State != EFStateID.STATE_Destroy)
				newTargetList.Add(armyList[i]);
		}

		if (newTargetList.Count > 0)
		{
			newTargetList.Sort(SortTargetCompare);
			return newTargetList[0];
		}
		else
			return null;
	}

	/// <summary>
	/// Enemy-side units: a Flamen first looks at its own side's army and falls back to player
	/// buildings only when none qualify; every other enemy unit targets the player's army.
	/// </summary>
	public List<EFObject> GetPotentialTargetList(Army army)
	{
		List<EFObject> targetList = new List<EFObject>();
		mArmy = army;
		if (army.friend == false)
		{
			if (army.objectID == EFObjectID.AID_Flamen)
			{
				GetPotentialTargetHelper(mDictEnemyArmy, ref targetList, army);
				if (targetList.Count == 0)
				{
					GetPotentialTargetHelper(mDictHut, ref targetList, army);
					GetPotentialTargetHelper(mDictResource, ref targetList, army);
					GetPotentialTargetHelper(mDictDefense, ref targetList, army);
					GetPotentialTargetHelper(mDictOther, ref targetList, army);
				}
			}
			else
			{
				GetPotentialTargetHelper(mDictArmy, ref targetList, army);
			}
			return targetList;
		}

		// friend

		// OutPvP need find enemy
		if (EFCamera.instance.activeSceneManager is XCPVPSceneManager)
		{
			// enemy priority
			GetPotentialTargetHelper(mDictEnemyArmy, ref targetList, army);
			
			return targetList;
		}

		switch(army.attackComponent.favoriteTarget)
		{
		case FavoriteTarget.FTT_Resource:
			GetPotentialTargetHelper(mDictResource, ref targetList, army);
			break;
		case FavoriteTarget.FTT_Defense:
			GetPotentialTargetHelper(mDictDefense, ref targetList, army);
			break;
		// Wall-favouring units collect the regular buildings, then add just the single nearest
		// wall on top of them.
		case FavoriteTarget.FTT_Wall:
			GetPotentialTargetHelper(mDictHut, ref targetList, army);
			GetPotentialTargetHelper(mDictResource, ref targetList, army);
			GetPotentialTargetHelper(mDictDefense, ref targetList, army);
			GetPotentialTargetHelper(mDictOther, ref targetList, army);

			List<EFObject> wallList = new List<EFObject>();
			GetPotentialTargetHelper(mDictWall, ref wallList, army);
			if (wallList.Count != 0)
			{
				targetList.Add(wallList[0]);
			}
			break;

		default:
			break;
		}

		// With no favoured target found, a friendly Flamen looks at its own army and any other
		// unit widens to the enemy army plus all non-wall battle buildings.
		if (targetList.Count == 0)
		{
			// investigate all camp when no oppo was created
			if (army.objectID == EFObjectID.AID_Flamen)
			{
				GetPotentialTargetHelper(mDictArmy, ref targetList, army);
			}
			else
			{
				GetPotentialTargetHelper(mDictEnemyArmy, ref targetList, army);
				GetPotentialTargetHelper(mDictHut, ref targetList, army);
				GetPotentialTargetHelper(mDictResource, ref targetList, army);
				GetPotentialTargetHelper(mDictDefense, ref targetList, army);
				GetPotentialTargetHelper(mDictOther, ref targetList, army);
			}
		}

		return targetList;
	}

	/// <summary>
	/// Each call re-sorts the whole accumulated list and keeps only the nearest
	/// POTENTIAL_TARGET_MAX (3), or 10 for BombTrojans, so a later call can push out targets added
	/// by an earlier one; the list is passed by ref because GetRange replaces it.
	/// </summary>
	private void GetPotentialTargetHelper(WorseDictionary<int, EFObject> dict, ref List<EFObject> targetList, Army army)
	{
		foreach (EFObject obj in dict.Values)
		{
			if (obj.State == EFStateID.STATE_Destroy || army.uID == obj.uID)
			{
				continue;
			}

			Army av = obj as Army;
			if (av != null)
			{
				if ((army.attackComponent.targets == Targets.TARGETS_Ground && av.armyType == ArmyType.AT_Air)
					|| (army.attackComponent.targets == Targets.TARGETS_Air && av.armyType == ArmyType.AT_Ground))
				{
					continue;
				}
			}

			// fix flamen
			if (army.objectID == EFObjectID.AID_Flamen && obj.curHP == obj.totalHP)
			{
				continue;
			}

			targetList.Add(obj);
		}

		if (targetList.Count != 0)
		{
			targetList.Sort(SortTargetCompare);
			int num = army.objectID == EFObjectID.AID_BombTrojans ? POTENTIAL_TARGET_MAX_BOMB : POTENTIAL_TARGET_MAX;
			int takeCount = targetList.Count > num ? num : targetList.Count;
			targetList = targetList.GetRange(0, takeCount);
		}
	}
	
	/// <summary>
	/// Flags Flamens on the same side as the given army for reseeking when they are seeking, have
	/// no target or a target with isHealth set, or are closer to this army than to their current
	/// target.
	/// </summary>
	public void TellFlamenReseek(Army army)
	{
		WorseDictionary<int, EFObject> dict = null;
		if (army.friend)
		{
			dict = mDictArmy;
		}
		else
		{
			dict = mDictEnemyArmy;
		}

		foreach (EFObject obj in dict.Values)
		{
			if (obj.objectID != EFObjectID.AID_Flamen || obj.State == EFStateID.STATE_Destroy)
			{
				continue;
			}

			// With no current target the distance is taken as 0, but that case already sets
			// needReseek through the null check below.
			float dCur = obj.target == null ? 0 : EFUtility.Distance(obj.transform.position, obj.target.transform.position);
			float d = EFUtility.Distance(obj.transform.position, army.transform.position);

			if (obj.State == EFStateID.STATE_Seek || obj.target == null
				|| obj.target.isHealth
				|| (dCur > d))
			{
				(obj as Army).needReseek = true;
			}
		}
	}

	/// <summary>
	/// Every live friendly non-Flamen army within 5 units of pos is flagged to pick a new target.
	/// </summary>
	public void TellArmyToAttackEnemy(Vector3 pos)
	{
		foreach (EFObject objRtn in mDictArmy.Values)
		{
			if (objRtn.objectID == EFObjectID.AID_Flamen || objRtn.State == EFStateID.STATE_Destroy)
			{
				continue;
			}

			if (EFUtility.InAttackRange(pos, objRtn.transform.position, 5))
			{
				(objRtn as Army).needReseek = true;
			}
		}
	}

	/// <summary>
	/// Chooses uniformly among hut, resource, defense, other, natural and decoration entries;
	/// walls, traps and rally points are never picked, and with none of these present the index
	/// access fails.
	/// </summary>
	public EFBuilding GetFarmerTarget()
	{
		List<EFBuilding> buildingList = new List<EFBuilding>();
		foreach (KeyValuePair<int, EFObject> pair in mDictHut)
		{
			buildingList.Add(pair.Value as EFBuilding);
		}
		foreach (KeyValuePair<int, EFObject> pair in mDictResource)
		{
			buildingList.Add(pair.Value as EFBuilding);
		}
		foreach (KeyValuePair<int, EFObject> pair in mDictDefense)
		{
			buildingList.Add(pair.Value as EFBuilding);
		}
		foreach (KeyValuePair<int, EFObject> pair in mDictOther)
		{
			buildingList.Add(pair.Value as EFBuilding);
		}
		foreach (KeyValuePair<int, EFObject> pair in mDictNatural)
		{
			buildingList.Add(pair.Value as EFBuilding);
		}
		foreach (KeyValuePair<int, EFObject> pair in mDictDecoration)
		{
			buildingList.Add(pair.Value as EFBuilding);
		}

		int index = UnityEngine.Random.Range(0, buildingList.Count);
		return buildingList[index];
	}

	/// <summary>
	/// Relies on mArmy being set by the caller. For a Flamen, armies rank before non-armies and
	/// other units before Flamens, and the Flamen itself ranks after every other Flamen; for a
	/// friendly unit, enemy units count 25 units nearer than they are.
	/// </summary>
	private int SortTargetCompare(EFObject target1, EFObject target2)
	{
		float distance1 = EFUtility.Distance(target1.transform.position, mArmy.transform.position);
		float distance2 = EFUtility.Distance(target2.transform.position, mArmy.transform.position);

		if (mArmy.objectID == EFObjectID.AID_Flamen)
		{
			Army target1_Army = target1 as Army;
			Army target2_Army = target2 as Army;

			if (target1_Army != null && target2_Army == null)
			{
				return -1;
			}
			else if (target2_Army != null && target1_Army == null)
			{
				return 1;
			}
			else if (target1_Army != null && target2_Army != null)
			{
				if (target1_Army.objectID != EFObjectID.AID_Flamen
					&& target2_Army.objectID == EFObjectID.AID_Flamen)
				{
					return -1;
				}
				else if (target2_Army.objectID != EFObjectID.AID_Flamen
					&& target1_Army.objectID == EFObjectID.AID_Flamen)
				{
					return 1;
				}
				else if (target1_Army.objectID == EFObjectID.AID_Flamen
					&& target2_Army.objectID == EFObjectID.AID_Flamen)
				{
					if (mArmy.uID == target2_Army.uID)
					{
						return -1;
					}
					else if (mArmy.uID == target1_Army.uID)
					{
						return 1;
					}
				}
			}
		}
		else if(mArmy.friend)
		{
			Army target1_Army = target1 as Army;
			Army target2_Army = target2 as Army;
			// weight Enemy
			if (target1_Army != null && target1_Army.friend == false)
			{
				distance1 -= 25;
			}
			if (target2_Army != null && target2_Army.friend == false)
			{
				distance2 -= 25;
			}
		}

		// Ties are not reported as equal; the first argument is placed after the second.
		if (distance1 < distance2)
		{
			return -1;
		}

		return 1;
	}
	#region area attack
	/// <summary>
	/// Gets the area attack target list. 
	/// </summary>
	/// <returns>The area attack target list.</returns>
	/// <param name="owner">Owner. from where</param>
	/// <param name="pos">Position. center of the attack area</param>
	public List<EFObject> GetAreaAttackTargetList(EFObject owner, Vector3 pos, float range, List<EFObject> targetList = null)
	{
		if (targetList == null)
		{
			targetList = new List<EFObject>();
		}

		// For army owners, friend == isFlamen picks the target side: a hostile non-Flamen or a
		// friendly Flamen hits the player's army; the other two cases hit the enemy army plus
		// player battle buildings.
		if (owner is Army)
		{
			WorseDictionary<int, EFObject> armies;
			if ((owner as AttackableObject).friend == (owner.objectID == EFObjectID.AID_Flamen))
			{
				armies = mDictArmy;
			}
			else
			{
				armies = mDictEnemyArmy;
				GetBuildingTargetList(targetList, pos, range);
			}
			GetArmyList(targetList, armies, owner.attackComponent.targets, pos, range);
		}
		else
		{
			GetArmyList(targetList, mDictArmy, owner.attackComponent.targets, pos, range);
			// Non-army owners, such as towers and traps, hit only the player's army; a Trapper's
			// hits are ordered nearest to the trap first.
			if (owner.objectID == EFObjectID.TID_Trapper)
			{
				targetList.Sort(new AreaAttackTargetComparer(owner.transform.position));
			}
		}

		return targetList;
	}

    public List<EFObject> GetAvaterSkillTargetList(Vector3 pos, float range, bool isEnemy = true)
    {
        List<EFObject> targetList = new List<EFObject>();
        GetArmyList(targetList, isEnemy? mDictEnemyArmy : mDictArmy, Targets.TARGETS_GroundAndAir, pos, range);
        return targetList;
    }

    /// <summary>
    /// For a single target kind, the numeric value of targets is compared directly with the army's
    /// armyType, so the two enums must keep matching values.
    /// </summary>
    protected void GetArmyList(List<EFObject> targetList, WorseDictionary<int, EFObject> armies, Targets targets, Vector3 pos, float range)
	{
		if (targets == Targets.TARGETS_GroundAndAir)
		{
			foreach (EFAvatar army in armies.Values)
			{
				// hit area
				if (army.State != EFStateID.STATE_Destroy && EFUtility.InAttackRange(pos, army.transform.position, range))
				{
					targetList.Add(army);
				}
			}
		}
		else
		{
			foreach (EFAvatar army in armies.Values)
			{
				if ((int)targets != (int)army.armyType || army.State == EFStateID.STATE_Destroy)
				{
					continue;
				}

				// hit area
				if (EFUtility.InAttackRange(pos, army.transform.position, range))
				{
					targetList.Add(army);
				}
			}
		}
	}

	/// <summary>
	/// A building is hit when any corner lies inside range; otherwise the point at distance range
	/// from pos toward the building centre is tested against the box between corners[3] (low x and
	/// z) and corners[1] (high x and z).
	/// </summary>
	protected void GetBuildingTargetList(List<EFObject> targetList, Vector3 pos, float range)
	{
		foreach (EFBuilding building in GetBattleBuildingList())
		{
			if (building == null || building.State == EFStateID.STATE_Destroy)
			{
				continue;
			}

			bool targetFound = false;
			foreach (Vector3 corner in building.corners)
			{
				// hit area
				if (EFUtility.InAttackRange(pos, corner, range))
				{
					targetList.Add(building);
					targetFound = true;
					break;
				}
			}

			if (!targetFound)
			{
				// check middle, no matter attack range
				Vector3 buildingPos = new Vector3((building.corners[0].x + building.corners[1].x) * 0.5f,
					0,
					(building.corners[0].z + building.corners[3].z) * 0.5f);
				
				// For example pos (0,0,0), range 2 and a centre at (5,0,0) give a test point of
				// (2,0,0), which counts only if the building's box reaches back to x = 2.
				Vector3 targetPos = pos + (buildingPos - pos).normalized * range;
				if (targetPos.x >= building.corners[3].x && targetPos.z >= building.corners[3].z
					&& targetPos.x <= building.corners[1].x && targetPos.z <= building.corners[1].z)
				{
					targetList.Add(building);
				}
			}
		}
	}

	/// <summary>
	/// Orders objects by ascending distance from the position given at construction.
	/// </summary>
	private struct AreaAttackTargetComparer : IComparer<EFObject>
	{
		private Vector3 _pos;

		public AreaAttackTargetComparer(Vector3 pos)
		{
			_pos = pos;
		}

		public int Compare(EFObject target1, EFObject target2)
		{
			float d1 = EFUtility.Distance(target1.transform.position, _pos);
			float d2 = EFUtility.Distance(target2.transform.position, _pos);

			return d1 < d2 ? -1 : 1;
		}
	}
	#endregion

	#region resource
	/// <summary>
	/// Any resource other than gold is treated as food; the town center's stored amount and every
	/// matching storage are set to 0.
	/// </summary>
	public void InitResourceStorages(Resource resource)
	{
		EFObjectID buildingID = EFObjectID.ID_None;
		if (resource == Resource.RESOURCE_Gold)
		{
			buildingID = EFObjectID.BID_GoldStorage;
			townCenter.curStoredGold = 0;
		}
		else
		{
			buildingID = EFObjectID.BID_Barn;
			townCenter.curStoredFood = 0;
		}

		foreach (EFObject b in mDictResource.Values)
		{
			if (b.objectID != buildingID)
			{
				continue;
			}

			(b as ResourceGarage).curStorageCapacity = 0;
		}
	}

	/// <summary>
	/// Assigns the resource to storages.
	/// </summary>
	/// <param name="resource">Resource.</param>
	/// <param name="resourceCount">Resource count.</param>
	public void AssignResourceToStorages(Resource resource, int resourceCount)
	{
		EFObjectID buildingID = EFObjectID.ID_None;
		List<ResourceGaragePacker> list = new List<ResourceGaragePacker>();
		if (resource == Resource.RESOURCE_Gold)
		{
			buildingID = EFObjectID.BID_GoldStorage;
		}
		else if (resource == Resource.RESOURCE_Food)
		{
			buildingID = EFObjectID.BID_Barn;
		}
		else if (resource == Resource.RESOURCE_Diamond)
		{
			// Diamonds go only to gem boxes; the town center is never added for them.
			buildingID = EFObjectID.BID_GemBox;
		}
		else
		{
			Debug.LogError("Err: no defination for resource " + resource + " in AssignResourceToStorages");
			return;
		}

		ResourceGaragePacker pack = null;
		foreach (EFObject b in mDictResource.Values)
		{
			if (b.objectID != buildingID)
			{
				continue;
			}

			pack = new ResourceGaragePacker();
			pack.building = b;

			ResourceGarage garage = b as ResourceGarage;
			pack.capacityMax = garage.totalStorageCapacity;
			pack.resource = garage.storageResource;

			// reset
			garage.curStorageCapacity = 0;

			list.Add(pack);
		}

		if (resource == Resource.RESOURCE_Gold
			|| resource == Resource.RESOURCE_Food)
		{
			pack = new ResourceGaragePacker();
			pack.building = townCenter;
			pack.resource = resource;

			int capacityMax = 0;
			if (resource == Resource.RESOURCE_Gold)
			{
				capacityMax = townCenter.maxStoredGold;
				townCenter.curStoredGold = 0;
			}
			else if (resource == Resource.RESOURCE_Food)
			{
				capacityMax = townCenter.maxStoredFood;
				townCenter.curStoredFood = 0;
			}
			pack.capacityMax = capacityMax;
			list.Add(pack);
		}

		// Sorted by ascending capacityMax so list[0] is always the smallest remaining capacity.
		list.Sort(SortWithCapacityMax);
		while (resourceCount != 0 && list.Count != 0)
		{
			// The division remainder is given one extra unit at a time to the first packers, so 10
			// over 3 assigns 4, 3 and 3.
			int avaialbayleGarageNum = list.Count;
			int avaliableStorageCapacity = resourceCount / avaialbayleGarageNum;
			int remains = resourceCount % avaialbayleGarageNum;

			ResourceGaragePacker littlestPacker = list[0];
			if (avaliableStorageCapacity <= littlestPacker.capacityMax)
			{
				foreach (ResourceGaragePacker p in list)
				{
					int assignCount = avaliableStorageCapacity;
					if (remains != 0)
					{
						assignCount++;
						remains--;
					}
					AssignResourceHelper(p, assignCount);
					resourceCount -= assignCount;
				}
			}
			else
			{
				AssignResourceHelper(littlestPacker, littlestPacker.capacityMax);
				resourceCount -= littlestPacker.capacityMax;
				list.RemoveAt(0);
			}
		}
	}

	/// <summary>
	/// The town center keeps gold and food in separate counters, so it is updated according to the
	/// packer's resource; every other packer is a ResourceGarage.
	/// </summary>
	private void AssignResourceHelper(ResourceGaragePacker packer, int count)
	{
		if (packer.building.objectID == EFObjectID.BID_TownCenter)
		{
			if (packer.resource == Resource.RESOURCE_Gold)
			{
				(packer.building as TownCenter).curStoredGold += count;
			}
			else if (packer.resource == Resource.RESOURCE_Food)
			{
				(packer.building as TownCenter).curStoredFood += count;
			}
		}
		else
		{
			(packer.building as ResourceGarage).curStorageCapacity += count;
		}
	}

	private int SortWithCapacityMax(ResourceGaragePacker rgp1, ResourceGaragePacker rgp2)
	{
		if (rgp1.capacityMax < rgp2.capacityMax)
		{
			return -1;
		}
		return 1;
	}
	#endregion
	#endregion

	#region mng
	/// <summary>
	/// Destroy the scene's objects in every map, let the logic units run their clear hook, drop the
	/// cached town center, castles and shrine, and reset the shared pathfinding, map, messaging and
	/// material state.
	/// </summary>
	protected void Clear()
	{
		ClearHelper(mDictHut);
		ClearHelper(mDictResource);
		ClearHelper(mDictDefense);
		ClearHelper(mDictWall);
		ClearHelper(mDictOther);

		ClearHelper(mDictArmy);
		ClearHelper(mDictEnemyArmy);
		ClearHelper(mDictNpc);

		ClearHelper(mDictNatural);
		ClearHelper(mDictDecoration);
		ClearHelper(mDictTrap);
        ClearHelper(mDictRallyPoint);

		// Unity's Destroy only takes effect after the current update, so the objects still exist
		// when OnLogicClear is called here.
		ClearLogicUnits();

		mCastleList = null;
		mTownCenter = null;
		mShrine = null;

		AStarPath.instance.Clear();
		XCMapManager.instance.Clear();
		MessageRouter.instance.Clear();
		SharedMaterialManager.ClearSharedMaterials();
	}

	protected void ClearLogicUnits()
	{
		foreach (ILogicObject lo in _logicUnits)
		{
			lo.OnLogicClear();
		}
		_logicUnits.Clear();
	}
	
	protected void ClearHelper(WorseDictionary<int, EFObject> dict)
	{
		foreach (EFObject obj in dict.Values)
		{
			if (obj != null)
				Destroy(obj.gameObject);
		}
		dict.Clear();
	}
	#endregion

	public void UpdateButtonDownPos(Vector3 pos)
	{
	    mOrginalSelectPos = EFUtility.WorldPosToMapPos(pos, ObjectType.OT_Building);
	}

	public virtual void OnContinuePress(GameObject obj, Vector3 hitPos)
	{
	}

	public virtual void OnRelease()
	{
	}

	public virtual bool OnDrag(GameObject obj, Vector3 hitPos)
	{
		return false;
	}

	/// <summary>
	/// Resets the building id counter on entry, so building ids restart at 1 for each scene.
	/// </summary>
	public virtual void Enter()
	{
		refUID_Building = 0;
		EFCamera.instance.Reset();
		RandomManager.instance.Reset();
	}

	/// <summary>
	/// The avatar id counter is reset only here, so avatar ids keep rising until the scene is
	/// exited.
	/// </summary>
	public virtual void Exit()
	{
		// reset
		Clear();
		refUID_Avatar = AVATAR_UID_MIN;
	}

	public virtual void FindOpponent()
	{

	}

	protected virtual void EventGemExchangeRes(Resource resource, int gemNum, int resourceNum)
	{
	}
	#endregion

	#region construct member variable
	/// <summary>
	/// The manager returns the slot index, which is stored on the object so RemoveLogicObject can
	/// free it directly.
	/// </summary>
	public void AddLogicObject(ILogicObject lo)
	{
		lo.MangerIndex = _logicUnits.Feed(lo);
	}

	public void RemoveLogicObject(ILogicObject lo)
	{
		// An index of -1 marks an object that is not registered, so a second removal does nothing.
		int index = lo.MangerIndex;
		if (index != -1)
		{
			_logicUnits.Eat(lo, index);
			lo.MangerIndex = -1;
		}
	}

	/// <summary>
	/// Drops the shared prefab table so the next Awake rebuilds it from the Prefabs component.
	/// </summary>
	public static void ClearStaticFields()
	{
		if (mDictPrefabs != null)
		{
			mDictPrefabs.Clear();
			mDictPrefabs = null;
		}
	}
	#endregion

    #region mem var
	/// <summary>
	/// Ids above this value are avatars; building ids, including rally points from
	/// RALLY_POINT_UID_MIN up, stay below it.
	/// </summary>
	protected const int AVATAR_UID_MIN = 100000;
    protected const int RALLY_POINT_UID_MIN = 50000;
    protected int refUID_Avatar = AVATAR_UID_MIN;
    #region common

    protected GameObject mSelected;
    protected MapPos mOrginalSelectPos;
    /// <summary>
    /// True while a UI-started placement is pending; set by the placement overloads of OnCreate and
    /// cleared by the two Confirm methods.
    /// </summary>
    protected bool mCreateBuildingFromUI;

    /// <summary>
    /// Static, so it is shared by every scene manager instance and survives scene changes until
    /// ClearStaticFields.
    /// </summary>
    static Dictionary<EFObjectID, EFObject> mDictPrefabs;
    protected WorseDictionary<int, EFObject> mDictHut;            
    protected WorseDictionary<int, EFObject> mDictResource;
    protected WorseDictionary<int, EFObject> mDictDefense;             
    protected WorseDictionary<int, EFObject> mDictWall;                
    protected WorseDictionary<int, EFObject> mDictOther;          
    protected WorseDictionary<int, EFObject> mDictArmy;
    protected WorseDictionary<int, EFObject> mDictNpc;                 // npc
    protected WorseDictionary<int, EFObject> mDictEnemyArmy;
    protected WorseDictionary<int, EFObject> mDictNatural;
    protected WorseDictionary<int, EFObject> mDictDecoration;
    protected WorseDictionary<int, EFObject> mDictTrap;                
    protected WorseDictionary<int, EFObject> mDictRallyPoint;          // rally point

    protected CustomPlugins.Manger<ILogicObject> _logicUnits;

    /// <summary>
    /// Scratch state for SortTargetCompare: the unit whose position targets are ranked against, set
    /// just before each sort.
    /// </summary>
    protected Army mArmy;
    protected MePlayerData mPlayerData;
    protected PlayerData mOpponentData;

    protected TownCenter mTownCenter;
    protected List<EmpireCastle> mCastleList;
    protected Shrine mShrine;

    #endregion
    #region cache data

    protected int refUID_Building;

    /// <summary>
    /// Caps the list kept by GetPotentialTargetHelper; BombTrojans use the larger cap.
    /// </summary>
    const int POTENTIAL_TARGET_MAX = 3;
    const int POTENTIAL_TARGET_MAX_BOMB = 10;
    const int FARMER_COUNT = 6;

    const float NOTICE_RANGE = 5;
    #endregion
	#endregion
}
