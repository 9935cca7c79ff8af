/*
 * Opens the build speed-up panel and initializes its buttons for this building.
 */
using UnityEngine;

public class BOBuildSpeedUp : BuildingOperate
{
    protected override void OnClick()
    {
        BrareVioManager.instance.buildUI.mBuildSpeedUI.SetActive(true);
        BrareVioManager.instance.buildUI.mBuildSpeedUI.GetComponent<BuildSpeedUpUI>().Init(mBuilding);
    }
    public override string type { get { return "OPERATE_BuildSpeedUp"; } }
}
