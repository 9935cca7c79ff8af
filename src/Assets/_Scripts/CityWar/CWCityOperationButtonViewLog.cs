/// <summary>
/// Requests a city's war log only if more than 20 server timestamp units have passed since the last
/// request for that city. Otherwise it shows the cached logs again, or does nothing when none are
/// cached.
/// </summary>
public class CWCityOperationButtonViewLog : CWCityOperationButton
{
	protected override void OnClick()
	{
		long serverTimeStamp = EFGlobal.ServerTimeStamp;
		if (serverTimeStamp - this.mCity.m_Data.mLastRequestLogTime > 20L)
		{
			this.mCity.m_Data.mLastRequestLogTime = serverTimeStamp;
			new ValvaTix.EvtCityWarGetLog(this.mCity);
		}
		else if (this.mCity.m_Data.mLogs != null)
		{
			this.mCity.mManager.OnLogReceived(this.mCity);
		}
	}

	public override void Init(CWCity city)
	{
		base.Init(city);
		this.Enable();
	}
}
