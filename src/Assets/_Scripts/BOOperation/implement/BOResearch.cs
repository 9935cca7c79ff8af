/*
 * Opens the research panel for this building, but only when it is a Laboratory; any other building
 * leaves the panel untouched.
 */
using UnityEngine;

public class BOResearch : BuildingOperate
{
	public ResearchUI researchUI;

	protected override void OnClick()
	{
		Laboratory lab = mBuilding as Laboratory;
		if (lab == null)
			return;

		researchUI.gameObject.SetActive(true);
		researchUI.Init(lab);
	}

	public override string type { get { return "OPERATE_Research"; } }
}
