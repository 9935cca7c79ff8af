/*
 * A click opens ArmyUI's display with argument 1; BOTrainM passes 2.
 */
using UnityEngine;

public class BOTrain : BuildingOperate
{
	protected override void OnClick()
	{
		ArmyUI.instance.Display(1);
	}

	public override string type { get { return "OPERATE_Train"; } }
}
