using System.Collections;
using UnityEngine;

/// <summary>
/// 地图编辑面板：显示当前地图的对象数，应用时确认后交给EditMode上传
/// </summary>
public class PanelEdit : MonoBehaviour
{
	public UILabel m_MapInfo;
	public EditMode m_EditMode;
	public UILabel m_BuildInfo;

	// 显示选中建筑的类型、等级和位置
	public void SetBuildInfo(EFBuilding building)
	{
		if (building == null)
		{
			m_BuildInfo.text = string.Empty;
			return;
		}
		MapPos pos = building.BuildingRect.leftTop;
		m_BuildInfo.text = building.objectID + " Lv" + building.level + " (" + pos.x + "," + pos.y + ")";
	}

	public void SetMapInfo()
	{
		ArrayList map = XCDataManager.instance.SaveToString(true, true)["map"] as ArrayList;
		m_MapInfo.text = (map == null ? 0 : map.Count).ToString();
	}

	public void OnClickApply()
	{
		EFGlobal.instance.dialogUI.InitComplex(OnApplyConfirm, COCLocalization.L.IET_EDIT_SAVE + "?");
	}

	void OnApplyConfirm(bool ret)
	{
		m_EditMode.SendMessage("OnSaveServerConfirmClick", ret);
	}
}
