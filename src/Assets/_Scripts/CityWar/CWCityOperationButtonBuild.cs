/// <summary>
/// Controls the build button for cities held by the player or a colleague. A click confirms a
/// gold-costing build event. When gold is short, it hands a gem-exchange callback to the build
/// scene manager; that callback tops up the resource and retries the build. While a cooldown blocks
/// building, the component stays enabled, so LateUpdate shows the remaining time and runs Init
/// again when the cooldown ends.
/// </summary>
public class CWCityOperationButtonBuild : CWCityOperationButton
{
	protected override void OnClick()
	{
		if (this.mEnabled)
		{
			CWCityData mData = this.mCity.m_Data;
			CWCityTierData mTierData = mData.mTierData;
			// The defense gain shown is capped by what the tier still allows. For example, max
			// defense 100, current 80 and recovery 30 give min(20, 30) = 20.
			string content = string.Format(COCLocalization.L.CW_BUILDTIP, mData.BuildCostGold, COCLocalization.L.RT_GOLD, UnityEngine.Mathf.Min(mTierData.m_MaxDefense - mData.mDefense, CityWarPredefinedData.Instance.m_BuildRecovery));
			EFGlobal.instance.dialogUI.InitComplex(this.ConfirmBuild, content, COCLocalization.L.DC_TITLE, COCLocalization.L.DC_YES, COCLocalization.L.DC_NO);
			this.mCity.mManager.SelectCity(null);
		}
	}

	private void ConfirmBuild(bool result)
	{
		if (result)
		{
			XCBuildSceneManager buildSceneManager = EFCamera.instance.buildSceneManager;
			int buildCostGold = this.mCity.m_Data.BuildCostGold;
			// The cost is passed as a negative change, matching the ChangeResource call below.
			if (buildSceneManager.HasEnoughResource(Resource.RESOURCE_Gold, -buildCostGold))
			{
				buildSceneManager.ChangeResource(Resource.RESOURCE_Gold, -buildCostGold, 31, true);
				new ValvaTix.EvtCityWarBuild(this.mCity);
			}
			else
			{
				// Nothing is built here; if the exchange callback later succeeds, it calls
				// ConfirmBuild again.
				buildSceneManager.gemExchangeResDelegate = new XCSceneManager.GemExchangeResDelegate(this.CallbackGemExchangeRes);
			}
		}
	}

	private void CallbackGemExchangeRes(Resource resource, int gemNum, int resourceNum)
	{
		XCBuildSceneManager buildSceneManager = EFCamera.instance.buildSceneManager;
		if (XCPlayerManager.instance.Player.GetGem() >= gemNum)
		{
			buildSceneManager.ChangeResource(Resource.RESOURCE_Diamond, -gemNum, EFUtility.EXR(resource), true);
			buildSceneManager.ChangeResource(resource, resourceNum, -1, true);
			BrareVioManager.instance.gemPrompUI.OnClickClose();
			// Checks gold again from scratch, so an exchange that still leaves gold short sets the
			// delegate again instead of building.
			this.ConfirmBuild(true);
		}
		else
		{
			BrareVioManager.instance.gemPrompUI.EnterGemShop();
		}
	}

	public override void Init(CWCity city)
	{
		if (!CityWarData.sPredefinedData.m_EnableBuild || (CityWarData.Instance.mStatus != CityWarData.Status.War && CityWarData.Instance.mStatus != CityWarData.Status.Ready))
		{
			base.gameObject.SetActive(false);
		}
		else
		{
			base.Init(city);
			base.enabled = false;
			CWCityData mData = city.m_Data;
			CWCityTierData mTierData = mData.mTierData;
			if (!mData.IsMine && !mData.IsCollegueOccupied)
			{
				base.gameObject.SetActive(false);
			}
			else if (mData.IsAttacked)
			{
				this.Disable();
				this.m_Tip.text = string.Format(COCLocalization.L.MSG_CB_Error03, (mData.mAttacker != null) ? mData.mAttacker.mName : string.Empty);
			}
			else if (mData.mDefense >= mTierData.m_MaxDefense)
			{
				this.Disable();
				this.m_Tip.text = COCLocalization.L.CW_ERR_BUILDFULL;
			}
			else if (mData.mIsNPC)
			{
				this.Disable();
				this.m_Tip.text = COCLocalization.L.CW_ERR_NPCBUILD;
			}
			else if (mData.CanBuild)
			{
				this.Enable();
				this.m_Tip.text = string.Empty;
			}
			else
			{
				// Timed block: staying enabled lets LateUpdate count down CanBuildRemainTime and
				// then re-evaluate.
				this.Disable();
				base.enabled = true;
			}
		}
	}

	private void LateUpdate()
	{
		long canBuildRemainTime = this.mCity.m_Data.CanBuildRemainTime;
		if (canBuildRemainTime > 0L)
		{
			this.m_Tip.text = EFUtility.ConvertToStringShort((int)canBuildRemainTime);
		}
		else
		{
			this.Init(this.mCity);
		}
	}
}
