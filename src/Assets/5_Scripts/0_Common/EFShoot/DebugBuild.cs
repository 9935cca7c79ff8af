/*
 * Debug button for one object id. Init builds its UI icon and a localized label, and a click asks
 * the active scene manager to create that object at the camera center.
 */
using UnityEngine;

public class DebugBuild : MonoBehaviour {

	public EFObjectID mObjectID;
	public UILabel m_Label;
	// Use this for initialization
	void Start () {
	
	}
	

	public void Init(EFObjectID objectId)
	{
		mObjectID = objectId;
		CocUIUtility.CreateBuildingUI(objectId, gameObject.transform, new Vector3(0, 0, -0.3f), new Vector3(0.3f,0.3f,0.3f));
		// Ids 501 to 571 take their name from decoration data, ids 101 to 112 from natural data,
		// and all other ids from building data. A missing entry falls back to the enum name.
		if ((int)objectId > 500 && (int)objectId < 572)
		{
			var predefinedData = EFUtility.GetDecorationPreData().GetData(objectId);
			m_Label.text = (predefinedData == null ? objectId.ToString () : COCLocalization.L.GetString(predefinedData.name));
		}
		else if ((int)objectId > 100 && (int)objectId < 113)
		{
			var predefinedData = EFUtility.GetNaturalPreData().GetData(objectId);
			m_Label.text = (predefinedData == null ? objectId.ToString () : COCLocalization.L.GetString(predefinedData.name));
		}
		else
		{
			var predefinedData = EFUtility.GetBuildingPredefinedData().GetData(objectId);
			m_Label.text = (predefinedData == null ? objectId.ToString () : COCLocalization.L.GetString(predefinedData.name));
		}
	}

	void OnDestroy()
	{

	}

	void Update () {
	
	}

	void OnClick()
	{
		EFCamera.instance.activeSceneManager.OnCreate(mObjectID, EFCamera.instance.GetCenter());
	}
}
