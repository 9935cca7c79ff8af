/// <summary>
/// Hides the garrison button unless garrisons are enabled in predefined data and the war status is
/// War or Ready; clicking it does nothing.
/// </summary>
public class CWCityOperationButtonGarrison : CWCityOperationButton
{
	protected override void OnClick()
	{
	}

	public override void Init(CWCity city)
	{
		if (!CityWarData.sPredefinedData.m_EnableGarrison || (CityWarData.Instance.mStatus != CityWarData.Status.War && CityWarData.Instance.mStatus != CityWarData.Status.Ready))
		{
			base.gameObject.SetActive(false);
		}
		else
		{
			base.Init(city);
		}
	}
}
