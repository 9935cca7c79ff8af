/// <summary>
/// Offers to join the defence of a city. Init hides the button unless four things hold: a war is
/// running, the city is not a home city, the local avatar is idle, and the city is both the
/// player's current position and held by the player's force. A click joins the city, hides the
/// button and clears the city selection.
/// </summary>
public class CW2CityOperationButtonDefence : CW2CityOperationButton
{
	protected override void OnClick()
	{
		BattleChooseUI.instance.m_CityWar2Root.JoinCity(mCity.m_Data.mCityId);
		gameObject.SetActive(false);
		BattleChooseUI.instance.m_CityWar2Root.SelectCity(null);
	}

	public override void Init(CW2City city)
	{
		if (CityWar2Data.Instance.mWarStatus != CityWar2Data.Status.War)
		{
			gameObject.SetActive(false);
			return;
		}
		if (CityWar2Data.Instance.CheckIsHome(city.m_Data.mCityId))
		{
			gameObject.SetActive(false);
			return;
		}
		if (BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus != CW2CityManager.LocalAvaterStatus.None)
		{
			gameObject.SetActive(false);
			return;
		}
		if (city.m_Data.mCityId != CityWar2Data.Instance.mPlayerData.mCurPosCityID || city.m_Data.mForceID != XCPlayerManager.instance.Player.FORCE_ID)
		{
			gameObject.SetActive(false);
			return;
		}
		base.Init(city);
		m_Tip.gameObject.SetActive(false);
	}

	private void LateUpdate()
	{
	}
}
