/*
 * Fill button for a BombTower that offers the one resource type set in mResourceType: about once a
 * second it compares the tower's stored amount with the heal value GetResourceCost reports, and a
 * click asks the tower to fill that resource.
 */
using UnityEngine;

public class BOFillResource : BuildingOperate
{
	private UIButtonEx2		btnSpeedup;
	private BoxCollider 	btnCollider;
	public  UILabelEx 		lblDetail;  
	public  UILabelEx		lblInfo;
	private float			time;
	public  Resource		mResourceType = Resource.RESOURCE_None;

	private BombTower mBombTower;
	void Start()
	{
		btnSpeedup = gameObject.GetComponent<UIButtonEx2>();
		btnCollider = gameObject.GetComponent<BoxCollider>();
		btnCollider.enabled = false;
		// time starts at 1, so the first Update already runs a check.
		time = 1;
	}

	void OnEnable()
	{
		if(btnCollider != null)
			btnCollider.enabled = false;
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
		mBombTower = mBuilding as BombTower;
		if (mBombTower.mBTData.resourceType == mResourceType)
		{
			int lastStatus;
			int heal;

			mBombTower.GetResourceCost(mResourceType, out lastStatus, out heal);
			// A stored amount equal to heal leaves nothing to fill, so the button is disabled; 40
			// of 160 would instead show 25 percent.
			if (mBombTower.mBTData.resourceNum == heal)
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
			lblDetail.text = string.Format(COCLocalization.L.MSG_FillLeft, ((int)mBombTower.mBTData.resourceNum * 100 / heal));
		}
		else
		{
			// When the tower holds a different resource type, the button stays enabled and the
			// percentage label is hidden.
			btnSpeedup.Enable();
			btnCollider.enabled = true;

			lblDetail.gameObject.SetActive(false);
		}
	}

	protected override void OnClick()
	{
		mBombTower = mBuilding as BombTower;
		mBombTower.FillResource(mResourceType);
	}

	public override string type 
	{ 
		get
		{
			if (mResourceType == Resource.RESOURCE_Food)
				return "OPERATE_FillFood";
			else if (mResourceType == Resource.RESOUECE_Red)
			{
				return "OPERATE_FillRed";
			}
			else
				return "OPERATE_FillGold";
		}
	}
}
