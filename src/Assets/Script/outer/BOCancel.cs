/*
 * Cancels the building's upgrade through the gem prompt UI, passing the building's level.
 */
using UnityEngine;

public class BOCancel : BuildingOperate
{
    protected override void OnClick()
    {
        BrareVioManager.instance.gemPrompUI.CancelUpgrade(mBuilding.level);
    }
    public override string type { get { return "OPERATE_Cancel"; } }
}
