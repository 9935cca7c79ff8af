/*
 * Shares out ambush space during a battle. Init computes the total space once from the player's
 * gold mines and farms. Each GetSpawnCount call then takes its share from the shared _space, so
 * the order of calls decides which types still fit.
 */
using System.Collections.Generic;

/// <summary>
/// Provide calculation for ambushes in battles.
/// </summary>
public class AmbsysBattle {

	private XCSceneManager _sm;
	private WorseInt _space;
	private AvatarPredefinedData _apd;
	
	public AmbsysBattle(XCSceneManager sm) {
		_sm = sm;
	}
	
	public void Init() {
		// The null check makes Init run only once, so later calls keep the space already used.
		if (_apd == null) {
			_apd = EFUtility.GetAvatarPredefinedData();
			_space = GetTotalSpace(_sm, null);
		}
	}
	
	public int GetSpawnCount(EFObjectID id, int count) {
		if (!Ambsys.IsValidAmbushType(id) || count <= 0) {
			return 0;
		}
		int space = _space;
		if (space <= 0) {
			return 0;
		}
		AvatarBasePredefinedData abpd = _apd.GetData(id);
		int needSpace = abpd.housingSpace;
		if (space < needSpace) {
			return 0;
		}
		// With space 20, needSpace 6 and count 5, modCount is 3. It returns 3 and leaves 2 space.
		int modCount = space / needSpace;
		if (modCount < count) {
			_space = space - modCount * needSpace;
			return modCount;
		}
		_space = space - count * needSpace;
		return count;
	}
	
	
	public static int GetTotalSpace(XCSceneManager sm, List<EFObject> ambuildings) {
		float sum = 0;
		BuildingPredefinedData bpd = EFUtility.GetBuildingPredefinedData();
		if (ambuildings == null) {
			EFObjectID[] bIds = GetAmbushBuildings();
			ambuildings = sm.GetEFObjects(bIds, null);
		}
		foreach (EFObject iobj in ambuildings) {
			CollectorUpgradePredefinedData ud = bpd.GetUpgradeData(iobj.objectID, iobj.level) as CollectorUpgradePredefinedData;
			// Buildings whose upgrade data is not collector data add no space.
			if (ud == null) {
				continue;
			}
            sum += (float)ud.m_AmbVol;
		}
		// The sum is truncated to an int, then capped at GetSpaceLimit.
		int space = (int)sum;
		if (space > GetSpaceLimit()) {
			space = GetSpaceLimit();
		}
		return space;
	}
	
	public static EFObjectID[] GetAmbushBuildings() {
		return new EFObjectID[] {
			EFObjectID.BID_GoldMine,
			EFObjectID.BID_Farm,
		};
	}
	
	public static int GetSpaceLimit() {
		return 40;
	}
}
