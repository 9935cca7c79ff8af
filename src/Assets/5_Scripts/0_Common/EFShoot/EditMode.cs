/*
 * Edit-mode toolbar. It shows the version, tracks which map is selected and which is loaded,
 * switches between the local and server save buttons by map id, and creates single buildings at
 * the camera center. Opening a different map clears the build scene, refreshes the edit panel and
 * clears the soldier panel. Map data is uploaded only after confirmation, and only when the loaded
 * map is "Server".
 */
using UnityEngine;


public class EditMode : MonoBehaviour
{
	public UIPopupList m_MapList;
	public GameObject SaveObject;
	public GameObject SaveServerObject;

	private string mLoadedMapId;
	private string mSelectedMapId;

	public UILabel version;

	public PanelEdit panelEdit;

	public DebugSoldierMain soldierMain;

	void Awake()
	{
		version.text = Config.Version;
	}

	// Use this for initialization
	void Start ()
	{
		if (EFGlobal.instance.isEditMode)
		{
			mSelectedMapId = null;
			mLoadedMapId = null;
			SaveObject.SetActive(false);
			SaveServerObject.SetActive(true);
		}

		// The list is emptied and nothing is added, so the selection block below is skipped and
		// mSelectedMapId keeps its earlier value.
		m_MapList.items.Clear();

		if (m_MapList.items.Count > 0)
		{
			m_MapList.selection = m_MapList.items[0];
			mSelectedMapId = m_MapList.selection;
		}
	}
	
	void OnMapSelectionChange(string item)
	{
		mSelectedMapId = item;
	}

	void OnSaveClick()
	{
		panelEdit.OnClickApply();
	}

	void OnSaveServerClick()
	{
		OnSaveClick();
	}

	void OnSaveServerConfirmClick(bool ret)
	{
		if (ret)
		{
			if (mLoadedMapId == "Server")
			{
				EvtUploadMapData eum = new EvtUploadMapData();
				eum.setData();
				eum.encode();
				WorseAgent.PushMessage(eum);
			}
		}
	}
	
	void OnMessageOpenClick()
	{
		// Reopening the map that is already loaded does nothing.
		if (mLoadedMapId != mSelectedMapId)
		{
			mLoadedMapId = mSelectedMapId;
			EFCamera.instance.buildSceneManager.ClearInEditMode();
			panelEdit.SetMapInfo();
			
			if(mLoadedMapId == "Server")
			{
				SaveObject.SetActive(false);
				SaveServerObject.SetActive(true);
			}
			else
			{
				SaveObject.SetActive(true);
				SaveServerObject.SetActive(false);
			}
			
			soldierMain.Clear();
		}
	}

	void CreateMainBase()
	{
		CreateBuilding(EFObjectID.BID_TownCenter);
	}

	void CreateWall()
	{
		CreateBuilding(EFObjectID.BID_Wall);
	}

	void CreateHut()
	{
		CreateBuilding(EFObjectID.BID_Hut);
	}

	void CreateCampsite()
	{
		CreateBuilding(EFObjectID.BID_MilitaryCamp);
	}


	void CreateMine()
	{
		CreateBuilding(EFObjectID.BID_GoldMine);
	}

	void CreateBuilding(EFObjectID objectID)
	{
		EFCamera.instance.activeSceneManager.OnCreate(objectID, EFCamera.instance.GetCenter());
	}
}
