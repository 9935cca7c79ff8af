/// <summary>
/// Sets up a world entrance button from that world's predefined data: its name, a lock tip with its
/// town center level range, and an icon for the top level. RefreshState locks the button unless the
/// town center level falls in that range.
/// </summary>
public class CWWorldEnteranceButton : BCLockableButton
{
	[System.NonSerialized]
	public int mWorldId;

	public void Init(UnityEngine.GameObject messageReceiver, UnityEngine.Transform dragObject, int worldId)
	{
		this.mWorldId = worldId;
		CWWorldPredefinedData cWWorldPredefinedData = CityWarPredefinedData.Instance.m_AvailableWorlds[worldId];
		(this.m_VisualWidgets[0] as UILabel).text = CWCityManager.GetWorldName(cWWorldPredefinedData);
		this._lockTip = string.Format(COCLocalization.L.GetString("IBT_CITYWAR_SUIT"), cWWorldPredefinedData.m_MinTownCenterLevel, cWWorldPredefinedData.m_MaxTownCenterLevel);
		UISprite component = this.m_IconObject.GetComponent<UISprite>();
		// Uses a two-digit level; for example, 7 gives centerbuild_07.
		component.spriteName = "centerbuild_" + ((int)cWWorldPredefinedData.m_MaxTownCenterLevel).ToString("D2");
		component.MakePixelPerfect();
		this.m_MessageReceiver = messageReceiver;
		base.GetComponent<UIDragObject>().target = dragObject;
	}

	public void RefreshState(int townCenterLevel)
	{
		CWWorldPredefinedData cWWorldPredefinedData = CityWarPredefinedData.Instance.m_AvailableWorlds[this.mWorldId];
		// The range is inclusive: with 5 to 8, level 8 unlocks and level 9 locks.
		base.Unlock = (townCenterLevel >= cWWorldPredefinedData.m_MinTownCenterLevel && townCenterLevel <= cWWorldPredefinedData.m_MaxTownCenterLevel);
	}
}
