/*
 * Keeps a decoration's fill button in step with how much it holds, rechecking about once a second,
 * and fills it with diamonds on click.
 */
using UnityEngine;

public class BOFillDiamond : BuildingOperate
{
	private UIButtonEx2		btnSpeedup;
	private BoxCollider		btnCollider;
	public  UILabelEx 		lblDetail;
	public  UILabelEx 		lblInfo;
	private float			time;

	private EFDecoration mDecoration;

	void Start()
	{
		btnSpeedup = gameObject.GetComponent<UIButtonEx2>();
		btnCollider = gameObject.GetComponent<BoxCollider>();
		btnCollider.enabled = false;
		time = 1;

		CheckButtomStatus();
	}

	void OnEnable()
	{
		if(btnCollider != null)
			btnCollider.enabled = false;
		// Resetting time to 1 makes the next Update run a check straight away after the button is
		// re-enabled.
		time = 1;
	}

	void Update()
	{
		time += Time.deltaTime;
		if (time > 1)
		{
			CheckButtomStatus();
			time = 0;
		}
	}

	private void CheckButtomStatus()
	{
		mDecoration = mBuilding as EFDecoration;

		if (mDecoration.mBineFitData != null)
		{
			int curStatus = (int)(mDecoration.BuildingData as SpcDecorationData).leftResource;
			int lastStatus = (int)mDecoration.mBineFitData.bineFit.maxValue;
			// A full decoration, where leftResource equals the bineFit maxValue, gets a disabled
			// button and collider.
			if (curStatus == lastStatus)
			{
				btnSpeedup.Disable();
				btnCollider.enabled = false;
			}
			else
			{
				btnSpeedup.Enable();
				btnCollider.enabled = true;
			}

			lblDetail.gameObject.SetActive(true);
			// Shows the fill as a whole percent: leftResource 30 of maxValue 120 gives 30 * 100 /
			// 120 = 25.
			lblDetail.text = string.Format(COCLocalization.L.MSG_FillLeft, ((int)(curStatus * 100 / lastStatus)));
		}
	}


	protected override void OnClick()
	{
		mDecoration = mBuilding as EFDecoration;
		mDecoration.FillDiamond();
	}

	public override string type { get { return "OPERATE_FillDiamond"; } }
}
