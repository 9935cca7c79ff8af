/*
 * Sets up the entry button for one city war world from its predefined data, then locks or unlocks
 * it by town center level.
 */
using UnityEngine;

public class CW2WorldEnteranceButton : CWWorldEnteranceButton
{
	public void Init(GameObject messageReceiver, Transform dragObject, int worldId)
	{
		mWorldId = worldId;
		CW2WorldPredefinedData cW2WorldPredefinedData = CityWar2PredefinedData.Instance.m_AvailableWorlds[worldId];
		((UILabel)m_VisualWidgets[0]).text = COCLocalization.L.IBT_CITYWAR2Tips;
		// The lock tip is filled with the world's minimum and maximum town center levels.
		_lockTip = string.Format(COCLocalization.L.GetString("IBT_CITYWAR_SUIT"), cW2WorldPredefinedData.m_MinTownCenterLevel, cW2WorldPredefinedData.m_MaxTownCenterLevel);
		m_MessageReceiver = messageReceiver;
		GetComponent<UIDragObject>().target = dragObject;
	}

	public void RefreshState(int townCenterLevel)
	{
		CW2WorldPredefinedData cW2WorldPredefinedData = CityWar2PredefinedData.Instance.m_AvailableWorlds[mWorldId];
		// Both bounds are inclusive: with a range of 5 to 8, levels 5 and 8 unlock and level 9
		// stays locked.
		Unlock = (townCenterLevel >= cW2WorldPredefinedData.m_MinTownCenterLevel && townCenterLevel <= cW2WorldPredefinedData.m_MaxTownCenterLevel);
	}
}
