/// <summary>
/// Uses the same visibility rule for reinforcement, except that base.Init runs before the check;
/// clicking does nothing.
/// </summary>
public class CWCityOperationButtonReinforce : CWCityOperationButton
{
	protected override void OnClick()
	{
	}

	public override void Init(CWCity city)
	{
		base.Init(city);
		if (!CityWarPredefinedData.Instance.m_EnableReinforce || (CityWarData.Instance.mStatus != CityWarData.Status.War && CityWarData.Instance.mStatus != CityWarData.Status.Ready))
		{
			base.gameObject.SetActive(false);
		}
	}
}
