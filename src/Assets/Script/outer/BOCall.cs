/*
 * Opens the hero panel with no hero id selected.
 */
using UnityEngine;

public class BOCall : BuildingOperate
{
    protected override void OnClick()
    {
        HeroUI.Init(EFObjectID.ID_None);
    }
    public override string type { get { return "OPERATE_Call"; } }
}
