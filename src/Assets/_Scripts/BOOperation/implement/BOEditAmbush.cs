/*
 * Enables the ambush edit button only when the upgrade data for the building's current level has a
 * positive m_AmbVol; a disabled click reports the unlock level, an enabled click opens Ambsys.
 */
using UnityEngine;

public class BOEditAmbush : BuildingOperate
{
	private bool dis;

	public override void Init(EFBuilding building)
	{
		base.Init(building);
		var data = EFUtility.GetBuildingPredefinedData().GetUpgradeData(building.objectID, building.level) as CollectorUpgradePredefinedData;
		UIButtonEx2 btn = this.GetComponent<UIButtonEx2>();
		dis = data == null || data.m_AmbVol <= 0;
		if (dis)
		{
			btn.Disable();
		}
		else
		{
			btn.Enable();
		}
	}

	protected override void OnClick()
	{
		if (dis)
		{
			var tp = EFUtility.GetBuildingPredefinedData().GetData(mBuilding.objectID) as CollectorPredefinedData;
			if (tp == null) return;
			// level is the index of the first upgrade entry with a positive m_AmbVol, or the array
			// length if none has one; for m_AmbVol values 0, 0, 5 it is 2.
			int level = tp.upgradeData.Length;
			for (int i = 0; i < tp.upgradeData.Length; i++ )
			{
				if (tp.upgradeData[i].m_AmbVol > 0)
				{
					level = i;
					break;
				}
			}
			EFGlobal.instance.popupTips.PushTip(string.Format(COCLocalization.L.WM_LVUNLOCKTIP, level));
            
		}
		else
		{
			Ambsys.Show(mBuilding);
		}
	}

	public override string type { get { return "OPERATE_EditAmbush"; } }
}
