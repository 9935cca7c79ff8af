/*
 * Cancels defence for the rally point's hero at the active scene's shrine. It does nothing unless
 * the building is a rally point and the scene has a shrine.
 */
using UnityEngine;

public class BOCancelDefence : BuildingOperate
{
    protected override void OnClick()
    {
        RallyPoint point = mBuilding as RallyPoint;
        Shrine shrine = EFCamera.instance.activeSceneManager.shrine;
        if (point != null && shrine != null)
        {
            shrine.CancelDefence(point.heroID);
        }
    }

    public override string type { get { return "OPERATE_CancelDefence"; } }

}
