/*
 * Shows a name and a level label above an object. On first use Init takes a pooled BriefInfo
 * element and delays its activation to the next Update. It then caches both labels and fills them.
 * Clear drops the cached labels together with the element.
 */
using UnityEngine;

public class BriefInfo : EFObjectUI
{
	protected UILabelEx mNameLabel;
	protected UILabelEx mLevelLabel;
	
	public void Init(float yOffset, string name, int level)
	{
		if(mObjectUI == null)
		{
			InitObjectUI(ObjectUIType.BriefInfo);
		}
		
		mActiveNextFrame = true;
		
		mYOffset = yOffset;
		
		if(mNameLabel == null)
		{
			Transform tempTrans = mObjectUI.ui.transform.FindChild("Name");
			mNameLabel = tempTrans.GetComponent<UILabelEx>();
		}
		// The name is set as a localization id, not as literal text.
		mNameLabel.localizationId = name;
		
		if(mLevelLabel == null)
		{
			Transform tempTrans = mObjectUI.ui.transform.FindChild("Level");
			mLevelLabel = tempTrans.GetComponent<UILabelEx>();
		}
		// A level of 0 leaves the label empty; level 3 shows the localized level prefix followed
		// by " 3". In both cases the level is also passed to the label's UpdateObjectLevelLabel
		// component.
		if(level != 0)
		{
			mLevelLabel.text = COCLocalization.L.IBI_LEVEL+" "+level.ToString();
		}
		else
		{
			mLevelLabel.text = string.Empty;
		}
		mLevelLabel.GetComponent<UpdateObjectLevelLabel>().level = level;
	}
	
	protected override void UpdateWorldPos()
	{
		mPos = transform.position;
		UpgradeBar upgradeBar = this.GetComponent<UpgradeBar>();
		TrainingBar trainingBar = this.GetComponent<TrainingBar>();
		ResearchBar researchBar = this.GetComponent<ResearchBar>();
		// While an upgrade, training or research bar on the same object is active, the label is
		// raised 1.8 units higher.
		if((upgradeBar != null && upgradeBar.active == true) || (trainingBar != null && trainingBar.active == true) || (researchBar != null && researchBar.active == true))
		{
			mPos.y += mYOffset+1.8f;
		}
		else
		{
			mPos.y += mYOffset;
		}
	}
	
	public override void Clear()
	{
		base.Clear();
		// Cleared so that the next Init looks the labels up again on whichever pooled element it
		// receives.
		mNameLabel = null;
		mLevelLabel = null;
	}
}
