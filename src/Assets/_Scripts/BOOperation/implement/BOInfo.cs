/*
 * A click opens the shared building info panel and fills it from this button's building.
 */
using UnityEngine;

public class BOInfo : BuildingOperate
{
    protected override void OnClick()
    {
        BuildingInfoUI bldInfo = BrareVioManager.instance.buildingInfoUI;
        bldInfo.Init(mBuilding);
    }

    public override string type { get { return "OPERATE_Info"; } }
}
