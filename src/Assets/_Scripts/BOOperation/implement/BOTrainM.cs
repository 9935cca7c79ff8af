/*
 * A click opens ArmyUI's display with argument 2, where BOTrain passes 1.
 */
using UnityEngine;

public class BOTrainM : BuildingOperate
{
	protected override void OnClick()
	{
		ArmyUI.instance.Display(2);
	}
	
	public override string type { get { return "OPERATE_TrainM"; } }
}
