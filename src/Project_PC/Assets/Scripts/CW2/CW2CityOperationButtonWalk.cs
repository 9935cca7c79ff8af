/// <summary>
/// Moves the local avatar to the chosen city. Init hides the button outside a war, when
/// TestAvaterMove rejects the city, when the avatar is neither idle nor moving, or while data is
/// being requested. It also hides it when the city is the current position and the avatar is not
/// already moving.
/// </summary>
public class CW2CityOperationButtonWalk : CW2CityOperationButton
{
	protected override void OnClick()
	{
		// If the player is at their own home with an HP fraction below 1, the move waits for a
		// confirmation dialog. Anywhere else it goes ahead at once.
		if (CityWar2Data.Instance.CheckIsMyHome() && CityWar2Data.Instance.mPlayerData.GetHPPercent() < 1f)
		{
			EFGlobal.instance.dialogUI.InitComplex(OnClickHandle, COCLocalization.L.CW_LowHPTips);
		}
		else
		{
			OnClickHandle(true);
		}
	}

	private void OnClickHandle(bool ret)
	{
		// Only a confirmed choice moves the avatar; a declined dialog leaves the menu as it is.
		if (ret)
		{
			BattleChooseUI.instance.m_CityWar2Root.AvaterMove(mCity.m_Data.mCityId);
			gameObject.SetActive(false);
			BattleChooseUI.instance.m_CityWar2Root.SelectCity(null);
		}
	}

	public override void Init(CW2City city)
	{
		if (CityWar2Data.Instance.mWarStatus != CityWar2Data.Status.War)
		{
			gameObject.SetActive(false);
			return;
		}
		if (!BattleChooseUI.instance.m_CityWar2Root.TestAvaterMove(city.m_Data.mCityId))
		{
			gameObject.SetActive(false);
			return;
		}
		if (BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus != CW2CityManager.LocalAvaterStatus.None && BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus != CW2CityManager.LocalAvaterStatus.Move)
		{
			gameObject.SetActive(false);
			return;
		}
		if (BattleChooseUI.instance.m_CityWar2Root.mLockStatus == CW2CityManager.LockStatus.RequestData)
		{
			gameObject.SetActive(false);
			return;
		}
		if (city.m_Data.mCityId == CityWar2Data.Instance.mPlayerData.mCurPosCityID && BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus != CW2CityManager.LocalAvaterStatus.Move)
		{
			gameObject.SetActive(false);
			return;
		}
		base.Init(city);
		mCity = city;
		m_Tip.gameObject.SetActive(false);
	}
}
