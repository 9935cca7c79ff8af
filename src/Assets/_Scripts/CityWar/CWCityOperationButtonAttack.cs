/// <summary>
/// Decides whether a city's attack button is hidden, disabled with a reason, or clickable. A click
/// runs the army check, then asks for confirmation in a dialog when the player already occupies a
/// city, and then starts a battle along the first reach path. When the button is disabled by a
/// shield or the attack interval, the component stays enabled, so LateUpdate shows a countdown and
/// calls Init again once the time runs out, which can make the button clickable.
/// </summary>
public class CWCityOperationButtonAttack : CWCityOperationButton
{
	/// <summary>
	/// Chooses which remaining time LateUpdate counts down; it is only read while the component is
	/// enabled.
	/// </summary>
	private enum DisableReason
	{
		Protected,
		Interval,
	}

	private DisableReason mDisableReason;

	protected override void OnClick()
	{
		if (this.mEnabled)
		{
			BattleChooseUI.instance.CheckArmyState(this.OnArmyChecked);
		}
	}

	private void OnArmyChecked()
	{
		// -1 means the player occupies no city; otherwise the player must confirm in a dialog
		// before attacking.
		if (CityWarData.Instance.mPlayerData.mOccupiedCityId != -1)
		{
			EFGlobal.instance.dialogUI.InitComplex(this.OnConfirmClick, COCLocalization.L.IBT_CITY_LOST_WARNING);
		}
		else
		{
			this.OnConfirmClick(true);
		}
		// Runs right after the dialog is shown, before the player answers it.
		this.mCity.mManager.SelectCity(null);
	}

	private void OnConfirmClick(bool ret)
	{
		if (ret)
		{
			System.Collections.Generic.List<int[]> reachPath = this.mCity.m_Data.ReachPath;
			if (reachPath == null || reachPath.Count == 0)
			{
				EFGlobal.instance.popupTips.PushTipDefault(COCLocalization.L.MSG_CB_Error06);
			}
			else
			{
				// Only the first reach path is passed to the battle.
				EFGameManager.instance.GoCityBattle(this.mCity.m_Data, reachPath[0]);
			}
		}
	}

	public override void Init(CWCity city)
	{
		if (CityWarData.Instance.mStatus != CityWarData.Status.War)
		{
			base.gameObject.SetActive(false);
		}
		else
		{
			base.Init(city);
			// Turned off so LateUpdate stays idle unless one of the timed reasons below turns it
			// back on.
			base.enabled = false;
			CWCityData mData = city.m_Data;
			if (mData.IsMine || mData.IsCollegueOccupied || !city.Reachable)
			{
				base.gameObject.SetActive(false);
			}
			else if (!EFCamera.instance.buildSceneManager.HasArmy)
			{
				this.Disable();
				this.m_Tip.text = COCLocalization.L.SCM_NOARMY;
			}
			else if (mData.IsProtected)
			{
				this.Disable();
				base.enabled = true;
				this.mDisableReason = CWCityOperationButtonAttack.DisableReason.Protected;
			}
			else if (mData.IsAttacked)
			{
				this.Disable();
				this.m_Tip.text = string.Format(COCLocalization.L.MSG_CB_Error03, (mData.mAttacker != null) ? mData.mAttacker.mName : string.Empty);
			}
			else if (!CityWarData.Instance.mPlayerData.CanAttack)
			{
				this.Disable();
				base.enabled = true;
				this.mDisableReason = CWCityOperationButtonAttack.DisableReason.Interval;
			}
			else
			{
				this.Enable();
				this.m_Tip.text = string.Empty;
			}
		}
	}

	private void LateUpdate()
	{
		long num;
		string str = null;
		switch (this.mDisableReason)
		{
		case CWCityOperationButtonAttack.DisableReason.Protected:
			num = this.mCity.m_Data.ProtectRemainTime;
			str = COCLocalization.L.MM_SHIELD;
			break;
		case CWCityOperationButtonAttack.DisableReason.Interval:
			num = CityWarData.Instance.mPlayerData.CanAttackRemainTime;
			str = COCLocalization.L.CW_ATTINTV;
			break;
		default:
			num = 0L;
			base.enabled = false;
			break;
		}
		if (num > 0L)
		{
			this.m_Tip.text = str + "\n" + EFUtility.ConvertToStringShort((int)num);
		}
		else
		{
			this.Init(this.mCity);
		}
	}
}
