/// <summary>
/// Shows a scout button for any non-NPC city except the one the player occupies. A click disables
/// the button and plays a cloud fade-in. When the fade ends, it closes the battle chooser if one
/// exists and raises a visit event with the city id.
/// </summary>
public class CWCityOperationButtonScout : CWCityOperationButton
{
	protected override void OnClick()
	{
		if (this.mEnabled && this.IsAvailable())
		{
			this.Disable();
			CloudFadeUI.instance.FadeIn();
			CloudFadeUI.instance.animEndDelegate = new System.Action(this.CloudFadeInEnd);
		}
	}

	private void CloudFadeInEnd()
	{
		if (!BattleChooseUI.isNull())
		{
			BattleChooseUI.instance.SendMessage("OnCloseClick");
		}
		new ValvaTix.EvtCityWarVisitOwner(this.mCity.m_Data.mCityId);
	}

	public override void Init(CWCity city)
	{
		base.Init(city);
		if (this.IsAvailable())
		{
			this.Enable();
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	private bool IsAvailable()
	{
		CWCityData mData = this.mCity.m_Data;
		return !mData.mIsNPC && mData.mCityId != CityWarData.Instance.mPlayerData.mOccupiedCityId;
	}
}
