/*
 * Speed-up button driven by the player's magic boost end time: while a boost runs the button is
 * disabled and shows the time left, otherwise it offers a speed-up whose confirmation leads to
 * TrainSpeedUp for the temple.
 */
using UnityEngine;

public class BOSpeedupM : BuildingOperate
{
	private UIButtonEx2		btnSpeedup;
	public  UILabelEx lblInfo;

	void Start()
	{
		btnSpeedup = gameObject.GetComponent<UIButtonEx2>();
		UpdateButtonStatus();
	}

	private void UpdateButtonStatus()
	{
		int endTime = (int)XCPlayerManager.instance.mMagicData.boostEndTime;
		int nowTime = (int)EFGlobal.ServerTimeStamp;
		if (endTime > nowTime)
		{
			btnSpeedup.Disable();	
			lblInfo.text = EFUtility.ConvertToStringShort(endTime - nowTime);
		}
		else
		{
			btnSpeedup.Enable();
			lblInfo.text = COCLocalization.L.ITT_SpeedUp;
		}
	}

	protected override void OnClick()
	{
		// The status is refreshed on click because otherwise it is only set in Start.
		UpdateButtonStatus();
		if ((int)XCPlayerManager.instance.mMagicData.boostEndTime < EFGlobal.ServerTimeStamp)
		{
			int discount = XCPlayerManager.instance.GetSpeedUpDiscount(false);
			// A zero discount fills the tip with a fixed figure in red NGUI colour markup; any
			// other discount is shown in green.
			if (discount == 0)
			{
				EFGlobal.instance.dialogUI.InitComplex(new DialogUI.deResult(OnSpeedHandle),string.Format(COCLocalization.L.ITT_SpeedUpTips,"[ff0000]12[-]"));
			}
			else
			{
				EFGlobal.instance.dialogUI.InitComplex(new DialogUI.deResult(OnSpeedHandle),string.Format(COCLocalization.L.ITT_SpeedUpTips,"[00ff00]" + discount + "[-]"));
			}
		}
	}

	private void OnSpeedHandle(bool ret) 
	{
		if (ret) {
			EFGameManager.instance.TrainSpeedUp(EvtSpeedup.SpeedUpType.SU_Temple);
		}
	}

	public override string type { get { return "OPERATE_SpeedupM"; } }
}
