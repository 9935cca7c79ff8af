/*
 * A click creates the blacksmith shop UI the first time and reopens the existing instance
 * afterwards.
 */
using UnityEngine;

public class BOViewSmithy : BuildingOperate
{
	protected override void OnClick()
	{
		if (null == UIBlacksmithshopCreator.sInstance) {
			UIBlacksmithshopCreator.create();
		} else {
			UIBlacksmithshopCreator.sInstance.Open();
		}
	}
	
	public override string type { get { return "OPERATE_ViewSmithy"; } }
}
