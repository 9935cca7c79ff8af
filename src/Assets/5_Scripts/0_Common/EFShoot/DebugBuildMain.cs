/*
 * Fills a UIGrid in Start with one DebugBuild button for each id in a fixed list of buildings,
 * traps, natural objects and decorations, then lays the grid out once.
 */
using UnityEngine;

public class DebugBuildMain : MonoBehaviour {

	/// <summary>
	/// Will be added as a child of the scroll view.
	/// </summary>
	public GameObject debugBuildPrefab;

	public UIGrid parent;

	/// <summary>
	/// The buttons appear in the grid in this order. Each id goes through DebugBuild.Init, which
	/// picks its name table by numeric range.
	/// </summary>
	private EFObjectID[] items = new EFObjectID[]
	{
		EFObjectID.BID_AntiAirTower, EFObjectID.BID_ArcherTower, EFObjectID.BID_BallistaTower,
		EFObjectID.BID_Barn, EFObjectID.BID_Barracks, EFObjectID.BID_EmpireCastle,
		EFObjectID.BID_FireBombard, EFObjectID.BID_GoldStorage, EFObjectID.BID_GemBox,
		EFObjectID.BID_Hut, EFObjectID.BID_JupiterStatue, EFObjectID.BID_Laboratory,
		EFObjectID.BID_MilitaryCamp, EFObjectID.BID_TownCenter, EFObjectID.BID_VulcanStatue,
		EFObjectID.BID_Wall, EFObjectID.BID_BombTower, EFObjectID.BID_GoldMine,
		EFObjectID.BID_Farm, EFObjectID.TID_BigBomb, EFObjectID.TID_Bomb,
		EFObjectID.TID_Trapper, EFObjectID.TID_FireworkBomb, EFObjectID.TID_GFireworkBomb,
		
		EFObjectID.NID_AppleTree, EFObjectID.NID_Bush1, EFObjectID.NID_Bush2, EFObjectID.NID_CopperMineBig, EFObjectID.NID_CopperMineSmall,
		EFObjectID.NID_GoldAppleTree, EFObjectID.NID_GoldMineBig, EFObjectID.NID_GoldMineSmall, EFObjectID.NID_OrangeTree, EFObjectID.NID_PeachTree,
		EFObjectID.NID_SilverMineBig, EFObjectID.NID_SilverMineSmall,
		
		EFObjectID.DID_Build01,EFObjectID.DID_Build02,EFObjectID.DID_Build03,EFObjectID.DID_Build04,
	};

	// Use this for initialization
	void Start () {

		for(int i = 0 ; i < items.Length ; i++)
		{
			GameObject go = Instantiate(debugBuildPrefab) as GameObject;
			go.GetComponent<DebugBuild>().Init(items[i]);
			go.transform.parent = parent.gameObject.transform;
			// Setting the parent keeps the world scale, so local scale is reset to one to match
			// the grid.
			go.transform.localScale = Vector3.one;
		}
		// Reposition runs after all children are added, so the grid lays them out in one pass.
		parent.Reposition();
	}

	void OnDestroy()
	{

	}

	void Update () {
	
	}
}
